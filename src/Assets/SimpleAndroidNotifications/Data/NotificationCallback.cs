/*
 * Plain data holder that pairs a notification's integer Id with a string Data payload.
 */
namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationCallback
    {
        public int Id;

        public string Data;
    }
}
