public enum UIRemoteNotificationType
{
    /// <summary>
    /// Only the alert type is defined; zero makes it the default value.
    /// </summary>
    UIRemoteNotificationTypeAlert = 0,
}
