/*
 * A second name for KWAnalytics.Analytics.AnalyticsHandler, so its Param is the same type.
 */
namespace ObdaTix.Analytics
{
    public class AnalyticsHandler : KWAnalytics.Analytics.AnalyticsHandler
    {
    }
}
