/*
 * Holds an error code, a domain string and a user-info dictionary, and can be created only through
 * errorWithDomain. description and localizedDescription both give "(NSError) code domain", and
 * Code is a read-only property over the public code field.
 */
using System.Diagnostics;

namespace cocos2d
{
    [DebuggerDisplay("(NSError) {code} {domain}")]
    public class NSError : NSObject
    {
        public int code;
        public string domain;
        public NSDictionary userInfo;

        private NSError(string domain, int errorCode, NSDictionary userInfo)
        {
            this.domain = domain;
            this.code = errorCode;
            this.userInfo = userInfo;
        }

        public static NSError errorWithDomain(string domain, int errorCode, NSDictionary userInfo)
        {
            return new NSError(domain, errorCode, userInfo);
        }

        public override string description()
        {
            return "(NSError) " + code + " " + domain;
        }

        public string localizedDescription()
        {
            return description();
        }

        public int Code
        {
            get { return code; }
        }
    }
}
