using System;
using SharpDX;

namespace cocos2d
{
	// This class doesn't exist in WP7 and doesn't really make much sense on WP8 since window management isn't really necessary and Apple would have
	// deprecated it, but we need to maintain feature parity.
	public class UIView : NSObject
	{
		protected CGRect bounds_;
		public float Alpha;
		
		/// <summary>
		/// Static, so setTouchDelegate on any view replaces the delegate for all views.
		/// </summary>
		public static UITouchDelegate touchDelegate;

		public UIView ()
		{
		}
		
		/// <summary>
		/// Bounds start at the origin.
		/// </summary>
		public UIView (CGSize size)
		{
			bounds_ = new CGRect(CGPoint.Zero, size);
		}
		
		public UIView (CGRect rect)
		{
			bounds_ = rect;
		}
		
		#region WindowManagement
		internal void setTouchDelegate(UITouchDelegate touchDelegate)
		{
			UIView.touchDelegate = touchDelegate;
		}
		
		public CGRect bounds()
		{
			return bounds_;
		}
		#endregion // WindowManagement

		/// <summary>
		/// These calls record nothing and run no animation.
		/// </summary>
		public static void beginAnimations(params string[] names)
		{
		}
		
		public static void setAnimationDelay(double delay)
		{
		}
		
		public static void commitAnimations()
		{
		}
	}
	
	public class UIColor
	{
		public static ccColor4B clearColor()
		{
			// White with zero alpha.
			return new ccColor4B (255, 255, 255, 0);
		}
	}

	public class UIWebView : UIView
	{
		public bool Opaque = false;
		public ccColor4B BackgroundColor;
		public CGPoint Center;
		public object Delegate;
		public NSArray Subviews;
	}
}
