/*
 * Static broadcast point: GameSettingsManager raises GameSettingsUpdated after storing new server
 * settings. Sending with no subscribers does nothing.
 */
namespace MelneZo.GameSettings
{
    public class GameSettingsEvents
    {
        public delegate void BasicEvent();

        public static event BasicEvent GameSettingsUpdated;

        public static void SendGameSettingsUpdatedEvent()
        {
            if (GameSettingsUpdated != null)
            {
                GameSettingsUpdated();
            }
        }
    }
}
