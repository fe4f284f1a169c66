using Microsoft.Xna.Framework.Input.Touch;

#if MONOTOUCH
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;
#endif

namespace cocos2d
{
    // CCPoint is interchangeable with CGPoint
    public struct ccp
    {
        public float x;
        public float y;

        public ccp(float a, float b)
        {
            x = a;
            y = b;
        }

        public static implicit operator CGPoint(ccp p)
        {
            return new CGPoint(p.x, p.y);
        }
    }

}
