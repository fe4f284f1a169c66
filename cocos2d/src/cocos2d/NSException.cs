/*
 * Exception whose message is "name: reason". exceptionWithName only builds one, while raise throws
 * it at once; both discard userInfo.
 */
using System;

namespace cocos2d
{
    public class NSException : Exception
    {
        private NSException(string name, string reason)
            : base(name + ": " + reason)
        {
        }

        // NSException(NSString* name, NSString* reason, NSDictionary* userInfo);
        public static NSException exceptionWithName(string name, string reason, object userInfo = null)
        {
            return new NSException(name, reason);
        }

        public static void raise(string name, string reason, object userInfo = null)
        {
            throw new NSException(name, reason);
        }
    }
}
