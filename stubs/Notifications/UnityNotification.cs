// Stand-in for the notification plugin's C# namespace (UnityNotification). The game names the
// namespace in a using directive; its notifications go through the native classes instead.
namespace UnityNotification
{
    public static class UnityNotificationPlugin { }
}
