/// <summary>
/// Director loop kinds under kCC and CC names; Default equals NSTimer at 0, so those two names
/// compare equal.
/// </summary>
public enum ccDirectorType
{
    kCCDirectorTypeNSTimer = 0,
    kCCDirectorTypeMainLoop = 1,
    kCCDirectorTypeThreadMainLoop = 2,
    kCCDirectorTypeDisplayLink = 3,
    kCCDirectorTypeDefault = 0,
    CCDirectorTypeNSTimer = 0,
    CCDirectorTypeMainLoop = 1,
    CCDirectorTypeThreadMainLoop = 2,
    CCDirectorTypeDisplayLink = 3,
    CCDirectorTypeDefault = 0,
}
