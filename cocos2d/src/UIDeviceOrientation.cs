/// <summary>
/// Four device orientations numbered 0 to 3, matching UIInterfaceOrientation value for value.
/// </summary>
public enum UIDeviceOrientation
{
    UIDeviceOrientationPortrait = 0,
    UIDeviceOrientationPortraitUpsideDown = 1,
    UIDeviceOrientationLandscapeLeft = 2,
    UIDeviceOrientationLandscapeRight = 3,
}
