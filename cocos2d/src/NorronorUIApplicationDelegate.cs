/// <summary>
/// Extends UIApplicationDelegate with a read-only flag reporting retina mode.
/// </summary>
public interface NorronorUIApplicationDelegate : UIApplicationDelegate
{
    bool isRetinaMode { get; }
}
