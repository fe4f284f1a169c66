/*
 * Holds a URL as a plain string; fileURLWithPath prepends the file scheme prefix to the path as
 * given, with no escaping or separator conversion.
 */
namespace cocos2d
{
    public class NSURL : NSObject
    {
        public string url { get; set; }

        public static NSURL URLWithString(string url)
        {
            return new NSURL() { url = url };
        }

        public static NSURL fileURLWithPath(string path)
        {
            return new NSURL() { url = "file:///" + path };
        }
    }
}
