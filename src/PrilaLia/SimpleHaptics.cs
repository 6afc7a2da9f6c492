/*
 * Static entry point for haptic effects chosen by Type, with an on/off preference stored in
 * PlayerPrefs under "HAPTICS". Enabled is true only when the preference is on and the device check
 * passes. Both the preference and the device check are loaded lazily on the first read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrilaLia
{
    public static class SimpleHaptics
    {
        public enum Type
        {
            SELECTION,
            LIGHT,
            MEDIUM,
            HEAVU,
            NOTIFICATION,
            SUCCESS,
            WARNING,
            FAIL,
            BURST
        }

        private static Dictionary<Type, HapticFeedback> s_haptics = new Dictionary<Type, HapticFeedback>();
        private static bool s_supported = false;
        private static bool s_enabled = true;
        private static bool s_supportCheckDone = false;
        private static bool s_loadedEnabled = false;

        public static bool Enabled
        {
            get
            {
                if (!s_loadedEnabled)
                {
                    s_loadedEnabled = true;
                    s_enabled = PlayerPrefsExtension.GetBool("HAPTICS", true);

                    SupportCheck();
                }

                return s_supported && s_enabled;
            }

            set
            {
                s_enabled = value;
                PlayerPrefsExtension.SetBool("HAPTICS", value);
            }
        }

        /// <summary>
        /// Runs DeviceSupportsHaptic at most once, because s_supportCheckDone stays true after the
        /// first call.
        /// </summary>
        public static void SupportCheck()
        {
            if (!s_supported && !s_supportCheckDone)
            {
                s_supported = DeviceSupportsHaptic();
                s_supportCheckDone = true;
            }
        }

        //Call Trigger with enum
        public static void Trigger(Type type, int hapticBurstAmount = 15, float timeBetweenHapticsBurst = 0.1f)
        {
   
        }

        /// <summary>
        /// Fires MEDIUM haptics hapticBurstAmount times, each followed by a random pause below
        /// timeBetweenHaptics. With 15 and 0.1, that is 15 pulses spaced 0 to 0.1 seconds apart.
        /// </summary>
        static IEnumerator PlayFireworksHaptics(int hapticBurstAmount, float timeBetweenHaptics)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < hapticBurstAmount; i++){
                Trigger(Type.MEDIUM);
                var time = (float)r.NextDouble() * timeBetweenHaptics;
                yield return new WaitForSeconds(time);
            }
        }

        public static bool DeviceSupportsHaptic()
        {
            return false;
        }
    }
}
