// Stand-in for the device's local notification plug-in: it schedules and clears nothing.
public static class NotificationSDK
{
    public static void CleanNotification() { }
    public static void NofificationGameCloseMessage() { }
    public static void NofificationGameOpenMessage() { }
}
