/// <summary>
/// Touch and mouse menu priorities both carry the same value, -128.
/// </summary>
public enum MenuPriority
{
    kCCMenuTouchPriority = -128,
    kCCMenuMousePriority = -128,
}
