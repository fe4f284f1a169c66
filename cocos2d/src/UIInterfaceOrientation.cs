/// <summary>
/// Interface orientations 0 to 3, numbered like UIDeviceOrientation, so a cast maps directly.
/// </summary>
public enum UIInterfaceOrientation
{
    UIInterfaceOrientationPortrait = 0,
    UIInterfaceOrientationPortraitUpsideDown = 1,
    UIInterfaceOrientationLandscapeLeft = 2,
    UIInterfaceOrientationLandscapeRight = 3,
}
