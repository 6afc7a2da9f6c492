/*
 * Request queue states, numbered in sequence from NEW_REQUEST at 0 through REFRESH at 7.
 */
using DradaVia.Utils;

namespace KWServer.Server
{
    public enum QueueStatus
    {
        NEW_REQUEST = 0,
        IN_PROGRESS,
        CANCELED,
        TIMEOUT,
        ERROR,
        REPEAT,
        FINISHED,
        REFRESH,
    }
}
