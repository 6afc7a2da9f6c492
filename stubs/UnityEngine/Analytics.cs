/*
 * Stands in for the Unity engine's own analytics service: only its switches, which the consent
 * code sets.
 */
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; } = true;
        public static bool limitUserTracking { get; set; }
    }

    public static class PerformanceReporting
    {
        public static bool enabled { get; set; } = true;
    }
}
