/*
 * Base of the classes that make requests for one system; its requests go to the queue under one
 * group name.
 */
namespace KWServer.Server
{
    public class BaseServer
    {
        protected string GetRequestGroup()
        {
            return GetType().Name;
        }
    }
}
