/*
 * Logging helpers that exist only when TRACE is defined; NSLog writes the text and a newline to an
 * attached debugger's log under the category "NSLog".
 */
using System.Diagnostics;

public class id : StdC
{
    [Conditional("TRACE")]
    private static void InitLogging()
    {
    }

    [Conditional("TRACE")]
    public static void NSLog(string text)
    {
        Debugger.Log(0, "NSLog", text + "\n");
    }

    [Conditional("TRACE")]
    public static void Log(string text)
    {
    }

    [Conditional("TRACE")]
    public static void LogOnce(string text)
    {
    }
}
