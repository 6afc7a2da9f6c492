namespace MelneZo.GameSettings
{
    public static class GameSettingsExtensions
    {
        public static GameSettings.AdSettings GetAdSettings(this MelneZo.GameSettings.GameSettings obj)
        {
#if UNITY_ANDROID
            if (obj.adSettingsAndroid != null)
            {
                return obj.adSettingsAndroid;
            }
#endif

            return obj.adSettings;
        }
    }
}
