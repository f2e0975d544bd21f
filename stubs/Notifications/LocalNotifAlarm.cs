// Stand-in for the local-notification alarm plugin's namespace (LocalNotifAlarm). The game names
// the namespace in a using directive; its notifications go through the native classes instead.
namespace LocalNotifAlarm
{
    public static class LocalNotifAlarmPlugin { }
}
