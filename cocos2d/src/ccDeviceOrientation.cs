/// <summary>
/// Device orientations under two prefixes; each kCC name equals its CC twin, so both spellings
/// compare equal, values 0 to 3.
/// </summary>
public enum ccDeviceOrientation
{
    kCCDeviceOrientationPortrait = 0,
    kCCDeviceOrientationPortraitUpsideDown = 1,
    kCCDeviceOrientationLandscapeLeft = 2,
    kCCDeviceOrientationLandscapeRight = 3,
    CCDeviceOrientationPortrait = 0,
    CCDeviceOrientationPortraitUpsideDown = 1,
    CCDeviceOrientationLandscapeLeft = 2,
    CCDeviceOrientationLandscapeRight = 3,
}
