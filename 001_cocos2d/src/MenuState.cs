public enum MenuState
{
    /// <summary>
    /// Each k and kCC pair shares a value, so either name compares equal.
    /// </summary>
    kMenuStateWaiting = 0,
    kMenuStateTrackingTouch = 1,
    kCCMenuStateTrackingTouch = 1,
    kCCMenuStateWaiting = 0,
}
