/*
 * Analytics enums for resource flow, progression status, error severity and gender; each begins
 * with Undefined, which gets value 0 and so is the default.
 */
namespace GameAnalyticsSDK
{

    /**
     * Resource flow type
     */
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    /**
     * Progression status type
     */
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    /**
     * Error severity type
     */
    public enum GAErrorSeverity
    {
        /// <summary>
        /// Severity rises in declaration order, from Debug at 1 to Critical at 5.
        /// </summary>
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    /**
     * Gender enum type
     * Use with Design Events to indicate user gender
     */
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
