public enum MenuState
{
    /// <summary>
    /// Each k and kCC pair shares a value, so either name compares equal.
    /// </summary>
    kMenuStateWaiting = 0,
    kMenuStateTrackingTouch = 1,
    kCCMenuStateTrackingTouch = 1,
    kCCMenuStateWaiting = 0,
    MENU_STATE_WAITING = 0,
    MENU_STATE_TRACKING_TOUCH = 1,
    /// <summary>
    /// A touch that began on no item.
    /// </summary>
    kMenuStateTouchedEmpty = 2,
}
