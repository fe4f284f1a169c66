/// <summary>
/// Default shares value 1 with 3D, so a default projection compares equal to 3D.
/// </summary>
public enum ccDirectorProjection
{
    kCCDirectorProjection2D = 0,
    kCCDirectorProjection3D = 1,
    kCCDirectorProjectionCustom = 2,
    kCCDirectorProjectionDefault = 1,
    CCDirectorProjection2D = 0,
    CCDirectorProjection3D = 1,
    CCDirectorProjectionCustom = 2,
}
