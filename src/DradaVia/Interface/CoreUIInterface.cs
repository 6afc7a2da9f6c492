/*
 * The scene's CoreUI delegate: hands out the force-connection popup prefab set in the inspector.
 */
using DradaVia.UI;
using UnityEngine;

namespace DradaVia.Interface
{
    public class CoreUIInterface : MonoBehaviour, CoreUI.IDelegate
    {
        [SerializeField] private GameObject m_forceConnectionPopUp;

        public GameObject GetForceConnectionPopUp()
        {
            return m_forceConnectionPopUp;
        }
    }
}
