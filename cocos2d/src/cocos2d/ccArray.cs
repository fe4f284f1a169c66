#if MONOTOUCH
using MonoTouch.UIKit;
using MonoTouch.Foundation;
#endif

namespace cocos2d
{
    // Fast run-time array
    public class ccArray 
    {
    }

    public static class CCArrayExtensions
    {
        #region Some (probably silly) Extenders
        //For type safety

        public static NSArray getNSArray(this NSMutableArray array)
        {
            return (NSArray)(NSObject)array;
        }
        #endregion
    }
}
