/*
 * valueWithPointer returns the object it was given and adds no wrapper.
 */
namespace cocos2d
{
    public class NSValue : NSObject
    {
        public static object valueWithPointer(object o)
        {
        	return o;
        }
    }
} 
