#if MONOTOUCH
using MonoTouch.OpenTK;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
#endif

namespace cocos2d
{	
	/** Base class for other kind of grids
	 */
	public class CCGridBase : NSObject
	{
		// whether or not the grid is active
		public bool Active { get; set; }
    }
}
