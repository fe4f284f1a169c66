public enum UIRemoteNotificationType
{
    /// <summary>
    /// Only the alert type is defined; zero makes it the default value.
    /// </summary>
    UIRemoteNotificationTypeAlert = 0,
    /// <summary>
    /// No type; kept apart from Alert, which already holds 0.
    /// </summary>
    None = -1,
}
