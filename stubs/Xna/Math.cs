// Stand-in for the XNA Framework math and value types (Microsoft.Xna.Framework): Vector2, Vector3,
// Color, Rectangle, Matrix, MathHelper, PlayerIndex, DisplayOrientation. Plain arithmetic.
using System;

namespace Microsoft.Xna.Framework
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0f, 0f);

		public Vector2(float x, float y) { X = x; Y = y; }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public float LengthSquared() { return X * X + Y * Y; }

		public void Normalize()
		{
			float l = Length();
			if (l == 0f) return;
			X /= l; Y /= l;
		}

		public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
		public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public bool Equals(Vector2 o) { return this == o; }
		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return HashCode.Combine(X, Y); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
	}

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
	}

	/// <summary>
	/// 8-bit RGBA colour. Int arguments are clamped to 0..255, float arguments (0..1) are scaled.
	/// </summary>
	public struct Color : IEquatable<Color>
	{
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
		public byte A { get; set; }

		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a)
		{
			R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
		}
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public Color(float r, float g, float b, float a)
			: this((int)Math.Round(r * 255f), (int)Math.Round(g * 255f), (int)Math.Round(b * 255f), (int)Math.Round(a * 255f)) { }

		static byte Clamp(int v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : v); }

		/// <summary>Premultiplies r, g, b by a (all 0..255).</summary>
		public static Color FromNonPremultiplied(int r, int g, int b, int a)
		{
			return new Color(r * a / 255, g * a / 255, b * a / 255, a);
		}

		public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }

		public bool Equals(Color o) { return this == o; }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
		public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }

		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Yellow { get { return new Color(255, 255, 0); } }
		public static Color DarkGray { get { return new Color(169, 169, 169); } }
	}

	public struct Rectangle : IEquatable<Rectangle>
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

		public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }

		public bool Equals(Rectangle o) { return this == o; }
		public override bool Equals(object o) { return o is Rectangle && this == (Rectangle)o; }
		public override int GetHashCode() { return HashCode.Combine(X, Y, Width, Height); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
	}

	/// <summary>
	/// 4x4 matrix, row-major fields. The project only holds it (BasicEffect's Projection/View/World).
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;
	}

	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		public const float PiOver2 = (float)(Math.PI / 2.0);
	}

	public enum PlayerIndex { One, Two, Three, Four }

	[Flags]
	public enum DisplayOrientation
	{
		Default = 0,
		LandscapeLeft = 1,
		LandscapeRight = 2,
		Portrait = 4,
	}
}
