/// <summary>
/// CocosDenshion audio-manager resign behaviour: what audio does when the app resigns active.
/// </summary>
public enum kAMRB
{
    kAMRBStop = 2,
}
