#region Using directives

using Microsoft.Xna.Framework.Graphics;
using SharpDX;

#endregion

namespace cocos2d
{
	/// <summary>
	/// Channels are bytes in 0..255.
	/// </summary>
	public struct ccColor3B
	{
		public ccColor3B(byte r, byte g, byte b)
		{
			this.r = r; this.g = g; this.b = b;
		}
		/// <summary>
		/// Fractions are truncated, so 200.9 becomes 200. Pass values already in 0..255; an
		/// out-of-range float-to-byte cast has an unspecified result in unchecked context.
		/// </summary>
		public ccColor3B(float r, float g, float b)
		{
			this.r = (byte)r; this.g = (byte)g; this.b = (byte)b;
		}

		public byte r, g, b;

		// constants
		public static ccColor3B ccWHITE = new ccColor3B (255, 255, 255);
		public static ccColor3B ccRED = new ccColor3B (255, 0, 0);
		public static ccColor3B ccGREEN = new ccColor3B (0, 255, 0);
		public static ccColor3B ccBLUE = new ccColor3B (0, 0, 255);
		public static ccColor3B ccYELLOW = new ccColor3B (255, 255, 0);
		public static ccColor3B ccBLACK   = new ccColor3B (0, 0, 0);
		public static ccColor3B ccGRAY = new ccColor3B (128, 128, 128);
		public static ccColor3B ccMAGENTA = new ccColor3B (255, 0, 255);
		public static ccColor3B ccORANGE = new ccColor3B (255, 128, 0);
	}

	public struct ccColor4B
	{
		public ccColor4B(byte r, byte g, byte b, byte a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}
		public byte r, g, b, a;
	}
	
	public struct ccVertex2F
	{
		public ccVertex2F(float u, float v)
		{
			this.u = u; this.v = v;
		}
		public float u, v; // IGNORE:A3006
	}
	
	public struct ccVertex3F
	{
		public ccVertex3F(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}
		public float x, y, z; // IGNORE:A3006
	}
	
	/// <summary>
	/// Each node has a ccBlendFunc variable. The variable is used to blend (GL_SRC_ALPHA, GL_ONT_MINUS_SRC_ALPHA) with the children
	/// the node alpha value. To change the blending mode call: blendFunc = (ccBlendFunc){GL_SRC_ALPHA, GL_ONT_MINUS_SRC_ALPHA}
	/// Default value is : (ccBlendFunc){GL_ONE, GL_ONT_MINUS_SRC_ALPHA}
	/// </summary>
	public struct ccBlendFunc
	{
		public ccBlendFunc(int src, int dst)
		{
			this.src = src; this.dst = dst;
		}
		/// <summary>
		/// src and dst hold integer blend-factor constants.
		/// </summary>
		public int src, dst; // IGNORE:A3006
	}
	
	/// <summary>
	/// Carries no data.
	/// </summary>
	public class CGImageRef {}
	public class CCBitmapFontAtlas
	{
		/// <summary>
		/// Does nothing; no bitmap font data is cached.
		/// </summary>
		public static void purgeCachedData()
		{
		}
	}
}
