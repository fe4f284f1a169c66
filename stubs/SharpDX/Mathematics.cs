// Stand-in for SharpDX's math types (SharpDX.Mathematics 4.0.1 plus DrawingSize from SharpDX 2.x):
// only the members the project calls, computing as SharpDX does (row vectors, right-handed builders).
using System;

namespace SharpDX
{
	public struct Vector2
	{
		public float X, Y;
		public static readonly Vector2 Zero = new Vector2(0, 0);

		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
		public static Vector3 Normalize(Vector3 v)
		{
			float l = (float)Math.Sqrt(Dot(v, v));
			return l == 0 ? v : new Vector3(v.X / l, v.Y / l, v.Z / l);
		}
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static readonly Matrix Identity = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

		public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			return new Matrix(
				a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
				a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
				a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
				a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
				a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
				a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
				a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
				a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
				a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
				a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
				a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
				a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
				a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
				a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
				a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
				a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
		}

		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M11 = x; m.M22 = y; m.M33 = z;
			return m;
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
			return m;
		}

		public static Matrix OrthoOffCenterRH(float left, float right, float bottom, float top, float znear, float zfar)
		{
			float zRange = 1f / (zfar - znear);
			Matrix m = Identity;
			m.M11 = 2f / (right - left);
			m.M22 = 2f / (top - bottom);
			m.M33 = -zRange;
			m.M41 = (left + right) / (left - right);
			m.M42 = (top + bottom) / (bottom - top);
			m.M43 = -znear * zRange;
			return m;
		}

		public static Matrix PerspectiveFovRH(float fov, float aspect, float znear, float zfar)
		{
			float yScale = (float)(1.0 / Math.Tan(fov * 0.5f));
			Matrix m = new Matrix();
			m.M11 = yScale / aspect;
			m.M22 = yScale;
			m.M33 = zfar / (znear - zfar);
			m.M34 = -1f;
			m.M43 = znear * zfar / (znear - zfar);
			return m;
		}

		public static Matrix LookAtRH(Vector3 eye, Vector3 target, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(eye - target);
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
				-Vector3.Dot(x, eye), -Vector3.Dot(y, eye), -Vector3.Dot(z, eye), 1);
		}

		public static void Transpose(ref Matrix value, out Matrix result)
		{
			result = new Matrix(value.M11, value.M21, value.M31, value.M41, value.M12, value.M22, value.M32, value.M42,
				value.M13, value.M23, value.M33, value.M43, value.M14, value.M24, value.M34, value.M44);
		}
	}

	public struct Color
	{
		public byte R, G, B, A;
		public static readonly Color White = new Color((byte)255, (byte)255, (byte)255, (byte)255);
		public static readonly Color Transparent = new Color((byte)0, (byte)0, (byte)0, (byte)0);

		public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
		public Color(float r, float g, float b, float a)
		{
			R = ToByte(r); G = ToByte(g); B = ToByte(b); A = ToByte(a);
		}

		static byte ToByte(float c) { return (byte)Math.Round(Math.Clamp(c, 0f, 1f) * 255f); }

		public static implicit operator Color4(Color c) { return new Color4(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f); }
	}

	public struct Color4
	{
		public float Red, Green, Blue, Alpha;

		public Color4(float red, float green, float blue, float alpha) { Red = red; Green = green; Blue = blue; Alpha = alpha; }
	}

	// (x, y, width, height) as in SharpDX 4.
	public struct Rectangle
	{
		public int X, Y, Width, Height;

		public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
	}

	public struct RectangleF
	{
		public float X, Y, Width, Height;

		public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
	}

	public struct Point
	{
		public int X, Y;

		public Point(int x, int y) { X = x; Y = y; }
	}

	public struct DrawingSize
	{
		public int Width, Height;

		public DrawingSize(int width, int height) { Width = width; Height = height; }
	}
}
