/*
 * Notification importance levels from None at 0 to Max at 5, with Unspecified set far below at
 * -1000.
 */
namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }
}
