/*
 * The version of the application, as embedded at build time.
 */
namespace DradaVia.Utils
{
    public static class Application
    {
        public static string GetApplicationVersion()
        {
            return EmbededVersion.Version;
        }
    }
}
