/// <summary>
/// Marker for the application delegate; its callbacks are sent by selector
/// (applicationDidFinishLaunching, applicationDidBecomeActive...).
/// </summary>
public interface UIApplicationDelegate
{
}
