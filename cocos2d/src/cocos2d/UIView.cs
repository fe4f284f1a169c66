/*
 * Provides UIKit-shaped touch and event types and the CCConfiguration singleton. UITouch returns
 * its stored coordinates whatever view is passed in. CCConfiguration reports a 2048 maximum
 * texture size and resolves resources through the main bundle.
 */
using SharpDX;
using Microsoft.Xna.Framework.GamerServices;

namespace cocos2d
{
	public class UITouch : NSObject
	{
		public float x, y;
		public float prevX, prevY;
		internal float initialX, initialY;
		internal bool hasMoved;
		
		/// <summary>
		/// All three coordinate pairs start at the touch point, so the first move is measured from
		/// where the touch began.
		/// </summary>
		public UITouch(float x, float y)
		{
			this.x = prevX = initialX = x;
			this.y = prevY = initialY = y;
		}
		
		public UIView view () 
		{
			return null;
		}

		public CGPoint locationInView(UIView view)
		{
			return new CGPoint (x, y);
		}

		public CGPoint previousLocationInView(UIView view)
		{
			return new CGPoint (prevX, prevY);
		}
	}
	
	public class UIEvent : NSObject
	{
	}
}

namespace cocos2d
{
	public class CCConfiguration
	{
		static CCConfiguration instance = new CCConfiguration();
		
		// Returns a shared instance of the CCConfiguration (Singleton)
		public static CCConfiguration sharedConfiguration ()
		{
			return instance;
		}
		
		public int maxTextureSize()
		{
			return 2048;
		}
		
		public NSBundle LoadingBundle {
			get { return NSBundle.mainBundle(); }
		}
	}
}
