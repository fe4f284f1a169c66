/*
 * Extends UIView with the ScrollEnabled and Bounces flags and no behavior.
 */
using SharpDX;

namespace cocos2d
{
	public class UIScrollView : UIView
	{
		public bool ScrollEnabled;
		public bool Bounces;
	}
}
