/*
 * Defines a vertex layout of position, colour and texture coordinate using SharpDX types, plus
 * extension methods that turn Cocos point, size and rect values into SharpDX vectors and
 * rectangles.
 */
#region Using Directives

using SharpDX;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

#endregion

namespace Microsoft.Xna.Framework.Graphics
{
	public struct VertexPositionColorTexture 
	{
		public SharpDX.Vector3 Position;               
		public SharpDX.Color  Color;               
		public SharpDX.Vector2 TextureCoordinate;      
		public	VertexPositionColorTexture(SharpDX.Vector3 position, SharpDX.Color color , SharpDX.Vector2 textureCoordinate)
		{
			this.Position = position;
			this.Color = color;
			this.TextureCoordinate = textureCoordinate;
		}
	}
	
}

public static class CocosExtensions
{
	public static SharpDX.Vector2 ToVector2(this CGPoint p)
	{
		return new SharpDX.Vector2(p.x, p.y);
	}

	public static SharpDX.Vector2 ToVector2(this CGSize p)
	{
		return new SharpDX.Vector2(p.width, p.height);
	}

	public static SharpDX.Rectangle ToRectangle(this CGRect p)
	{
		// Each float is cast to int, which truncates toward zero: origin (10.7, -2.5) with size
		// 3.9 by 4.2 gives Rectangle(10, -2, 3, 4).
		return new SharpDX.Rectangle((int)p.origin.x, (int)p.origin.y, (int)p.size.width, (int)p.size.height);
	}
		
}
