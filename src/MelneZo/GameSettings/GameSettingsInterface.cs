/*
 * The scene's offline game settings, used until the server answers: a GameSettingsScriptable made
 * from the settings file that ships with the game (Resources/OfflineGameSettings), which has the
 * form of the server's settings object.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelneZo.GameSettings
{
    public class GameSettingsInterface : MonoBehaviour, GameSettingsManager.IDelegate
    {
        private const string OFFLINE_SETTINGS_PATH = "OfflineGameSettings";

        private GameSettingsScriptable m_offlineSettings;

        public GameSettings GetGameSettings()
        {
            if (m_offlineSettings == null)
            {
                m_offlineSettings = ScriptableObject.CreateInstance<GameSettingsScriptable>();
                m_offlineSettings.gameSettings = new GameSettings();
                m_offlineSettings.gameSettings.Parse(JObject.Parse(Resources.Load<TextAsset>(OFFLINE_SETTINGS_PATH).text));
            }

            return m_offlineSettings.gameSettings;
        }
    }
}
