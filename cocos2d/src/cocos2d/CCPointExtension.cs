/*
 * Defines the value types used in place of Core Graphics: CGPoint, CGSize and CGRect with Zero
 * values and Make helpers, plus an affine transform stored as two column vectors and a
 * translation. Points and sizes convert into each other field by field, and can also be built from
 * Vector2. UIDevice is a singleton that reports fixed model and version strings.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using SharpDX.Direct3D11;
using SharpDX;

namespace cocos2d
{
	[DebuggerDisplay("{x}, {y}")]
	[DebuggerStepThrough]
	public struct CGPoint
	{
		public float x;
		public float y;
		public CGPoint(float a, float b) {x=a;y=b;}
		public CGPoint(CGSize s) {x=s.width;y=s.height;}
		public CGPoint(Vector2 p) {x=p.X;y=p.Y;}
		public static CGPoint Zero = new CGPoint ();
		public static CGPoint CGPointMake(float x, float y) { return new CGPoint(x, y); }
		public float X { get { return x; } }
		public float Y { get { return y; } }
		public CGPoint AsCGP() { return this; }
	}
	
	[DebuggerStepThrough]
	[DebuggerDisplay("{width}, {height}")]
	public struct CGSize
	{
		public float width;
		public float height;
		public CGSize(float a, float b) {width=a;height=b;}
		public CGSize(CGPoint p) {width=p.x;height=p.y;}
		public CGSize(Vector2 size) {width=size.X;height=size.Y;}
		public CGSize(Microsoft.Xna.Framework.Vector2 size) {width=size.X;height=size.Y;}
		public static CGSize Zero = new CGSize ();
		public static CGSize CGSizeMake(float w, float h) { return new CGSize(w, h); }
	}
	
	[DebuggerDisplay("{origin.x}, {origin.y} size={size.width}, {size.height}")]
	[DebuggerStepThrough]
	public struct CGRect
	{
		public CGPoint origin;
		public CGSize size;
		public CGRect(float x, float y, float w, float h) {
			origin = new CGPoint(x, y); size = new CGSize(w, h);
		}
		public CGRect(CGPoint origin, CGSize size) {
			this.origin = origin; this.size = size;
		}
		
		public static CGRect Zero = new CGRect();
		public static CGRect CGRectMake(float x, float y, float w, float h) { return new CGRect(x, y, w, h); }
		public CGRect CC_RECT_POINTS_TO_PIXELS() { return @global.CC_RECT_POINTS_TO_PIXELS(this); }
		
	}
	
	[DebuggerDisplay("(({a} {b}) ({c} {d}) ({tx} {ty}))")]
	public struct CGAffineTransform
	{
		/// <summary>
		/// col1 holds (a, c) and col2 holds (b, d), so a and c are read from one vector.
		/// translation holds tx and ty.
		/// </summary>
		public Vector2 col1, col2;
		public Vector2 translation;
		
		public float tx { get { return translation.X; } }
		public float ty { get { return translation.Y; } }
		public float a  { get { return col1.X; } }
		public float b  { get { return col2.X; } }
		public float c  { get { return col1.Y; } }
		public float d  { get { return col2.Y; } }
		
		public CGAffineTransform(float a, float b, float c, float d, float tx, float ty)
		{
			this.col1 = new Vector2 (a, c);
			this.col2 = new Vector2 (b, d);
			this.translation = new Vector2 (tx, ty);
		}

		/// <summary>
		/// Composes two transforms; the result maps a point as m first and then m2. Example: m
		/// translates by (1, 0) and m2 scales x by 2. The result has a = 2 and tx = 2, so x becomes
		/// 2x + 2.
		/// </summary>
		public static CGAffineTransform operator * (CGAffineTransform m, CGAffineTransform m2)
		{
			CGAffineTransform ret = new CGAffineTransform ();

			ret.col1 = m.col1 * m2.col1.X + m.col2 * m2.col1.Y;
			ret.col2 = m.col1 * m2.col2.X + m.col2 * m2.col2.Y;
			ret.translation.X = m.translation.X * m2.col1.X + m.translation.Y * m2.col1.Y + m2.translation.X;
			ret.translation.Y = m.translation.X * m2.col2.X + m.translation.Y * m2.col2.Y + m2.translation.Y;
			return ret;
		}
	}
	
	public class UIDevice : NSObject
	{
		/// <summary>
		/// Created once when the type loads; currentDevice always returns this same instance.
		/// </summary>
		static UIDevice instance = new UIDevice();
		
		public static UIDevice currentDevice ()
		{
			return instance;
		}
		
		public string model()
		{
			return "WindowsPhone";
		}

		
		public string systemVersion()
		{
			return "7.0";
		}
	}
}
