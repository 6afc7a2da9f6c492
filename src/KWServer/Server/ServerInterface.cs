/*
 * The scene's server settings: the server URL and whether it is the live environment. The game's
 * subclass registers the game's own server object types.
 */
using UnityEngine;

namespace KWServer.Server
{
    public class ServerInterface : MonoBehaviour
    {
        [SerializeField] private string m_serverURL;
        [SerializeField] private bool m_liveEnvironment;

        public string ServerURL
        {
            get { return m_serverURL; }
            set { m_serverURL = value; }
        }

        public bool LiveEnvironment
        {
            get { return m_liveEnvironment; }
        }

        public virtual void RegisterServerObjects()
        {
        }
    }
}
