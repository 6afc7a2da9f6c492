/*
 * Reads customSettings[param] cast to T, returning fallbackValue when the dictionary, the key or
 * the value is missing. A stored value of another type makes the cast throw.
 */
using KWServer.Requests;

namespace KWServer.Requests
{
    public static class CrossPromotionLocationExtension
    {
        public static T GetParam<T>(this CrossPromotionLocationInfo config, string param, T fallbackValue)
        {
            if ((config.customSettings != null) && (config.customSettings.ContainsKey(param)))
            {
                object data = config.customSettings[param];
                if (data == null)
                {
                    return fallbackValue;
                }

                return (T)config.customSettings[param];
            }

            return fallbackValue;
        }
    }
}
