// The game's own enums for resources and devices.

/// <summary>
/// A resource group's own load state.
/// </summary>
public enum ResourceLoadState
{
    RLS_NotLoaded = 0,
    RLS_BeforeLoad = 1,
    RLS_Loaded = 2,
}

/// <summary>
/// Passed to Resource.changeToState: the same numbers as its LSNotLoaded and LSLoaded.
/// </summary>
public enum ResourceState
{
    RS_NotLoaded = 0,
    RS_Ready = 2,
}

/// <summary>
/// Device kinds compared with Utils.detectDevice (which answers 10 here, neither retina kind).
/// </summary>
public static class DeviceType_
{
    public const uint IPhoneRetinaDisplay = 2;
    public const uint IPadRetinaDisplay = 4;
}
