/*
 * Gathers Objective-C and cocos2d style helpers as static members of a base class, along with a
 * small instance protocol that subclasses override. The geometry helpers build and combine
 * CGPoint, CGSize, CGRect and CGAffineTransform values. The *FromString parsers pull successive
 * numbers out of text through ReadNextFloat, which moves a shared cursor. The GL-style matrix
 * calls share static state: a 16-slot SharpDX matrix stack, the index of its top and the current
 * matrix mode, while most other gl* calls are forwarded to gl or XNAGlue. Localized strings come
 * from an override table first, then from a resource manager using the current culture, and the
 * static constructor must set the matrix mode and stack before _glInit runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SharpDX;

#pragma warning disable 109

/// <summary>
/// Derives from id, which derives from StdC, so subclasses can call sqrtf, NSLog and the other
/// C-style helpers without a class prefix.
/// </summary>
public class NSObject : id
{
    /// <summary>
    /// Angles whose magnitude is below this are returned as exactly 0 by ccpAngle and
    /// ccpAngleSigned.
    /// </summary>
    private const float kCGPointEpsilon = 1e-06f;
    /// <summary>
    /// Same value as uint.MaxValue; a -1 index cast to uint, as in ccArrayGetIndexOfObject, comes
    /// out equal to it.
    /// </summary>
    public const uint NSUIntegerMax = 4294967295u;
    public const uint NSUIntegerMin = 0u;
    public const ccDeviceOrientation CCDeviceOrientationLandscapeLeft = ccDeviceOrientation.kCCDeviceOrientationLandscapeLeft;
    public const ccDeviceOrientation CCDeviceOrientationLandscapeRight = ccDeviceOrientation.kCCDeviceOrientationLandscapeRight;
    /// <summary>
    /// Characters ReadNextFloat accepts as part of a number; the same set is written again as a
    /// literal inside ReadNextFloat and as numberCharsArray, so all three must change together.
    /// </summary>
    private const string numberChars = "0123456789.-";
    public const string UIApplicationDidBecomeActiveNotification = "UIApplicationDidBecomeActiveNotification";
    public const string UIApplicationWillResignActiveNotification = "UIApplicationWillResignActiveNotification";
    public const string UIApplicationWillTerminateNotification = "UIApplicationWillTerminateNotification";
    public const string kEAGLColorFormatRGBA8 = "kEAGLColorFormatRGBA8";
    public const string kEAGLColorFormatRGB565 = "kEAGLColorFormatRGB565";
    public const int NSNotFound = -1;
    public const NSSearchPathDirectory NSDocumentDirectory = NSSearchPathDirectory.NSDocumentDirectory;
    public const NSSearchPathDomainMask NSUserDomainMask = NSSearchPathDomainMask.NSUserDomainMask;
    public const NSComparisonResult NSOrderedAscending = NSComparisonResult.NSOrderedAscending;
    public const NSComparisonResult NSOrderedSame = NSComparisonResult.NSOrderedSame;
    public const NSComparisonResult NSOrderedDescending = NSComparisonResult.NSOrderedDescending;
    public const int NSIntegerMax = 2147483647;
    public const int NSIntegerMin = -2147483648;
    public const int NSAtomicWrite = 123;
    public const NSStringEncoding NSUTF8StringEncoding = NSStringEncoding.NSUTF8StringEncoding;
    public const NSNumberFormatterStyle NSNumberFormatterDecimalStyle = NSNumberFormatterStyle.NSNumberFormatterDecimalStyle;
    public const string NSInvalidArgumentException = "NSInvalidArgumentException";
    public const string GKPlayerAuthenticationDidChangeNotificationName = "GKPlayerAuthenticationDidChangeNotification";
    public const int GKErrorNotSupported = 1478959105;
    public const int GKErrorInvalidPlayer = 1478959106;
    public const int GKErrorGameUnrecognized = 1478959107;
    public const int GKErrorInvalidParameter = 1478959108;
    public const int GKErrorUnknown = 1478959109;
    /// <summary>
    /// Array form of numberChars for String.IndexOfAny; filled in the static constructor.
    /// </summary>
    private static char[] numberCharsArray;
    /// <summary>
    /// Index of the current matrix in stack; the reported depth is top + 1.
    /// </summary>
    private static int top;
    /// <summary>
    /// Fixed at 16 slots with no growth, so at most 15 glPushMatrix calls can nest above the base
    /// slot.
    /// </summary>
    internal static SharpDX.Matrix[] stack;
    /// <summary>
    /// Compared with the value the static constructor stores to decide whether glLoadIdentity
    /// resets the stack or the projection matrix.
    /// </summary>
    private static int matrixMode;
    protected bool _isDisposed;
    /// <summary>
    /// A single handler slot; setting a new handler replaces the old one.
    /// </summary>
    private static Action<Exception> uncaughtExceptionHandler;
    /// <summary>
    /// Written only through CurrentCulture, so CurrentLanguage and CurrentCultureName always match
    /// it.
    /// </summary>
    private static CultureInfo culture;
    public static string CurrentLanguage;
    public static string CurrentCultureName;
    /// <summary>
    /// Created by LoadLocalizedResources, or lazily with null arguments by NSLocalizedString if
    /// that was never called.
    /// </summary>
    private static LegacyResourceManager resourceMan;
    /// <summary>
    /// Keyed by localization key and consulted before resourceMan.
    /// </summary>
    private static readonly Dictionary<string, string> stringOverrides;
    private static MatchEvaluator toUpperEvaluator;
    public static NSMutableArray ccArrayNew(int capacity)
    {
        return NSMutableArray.arrayWithCapacity(capacity);
    }
    public static NSMutableArray<T> ccArrayNew<T>(int capacity) where T : class
    {
        return NSMutableArray<T>.arrayWithCapacity(capacity);
    }
    public static void ccArrayFree<T>(NSArray<T> a) where T : class
    {
    }
    public static void ccArrayDoubleCapacity<T>(NSMutableArray<T> a) where T : class
    {
    }
    public static void ccArrayInsertObjectAtIndex<T>(NSMutableArray<T> a, T o, uint i) where T : class
    {
        a.insertObject(o, (int)i);
    }
    public static void ccArrayRemoveObjectAtIndex<T>(NSMutableArray<T> a, uint i) where T : class
    {
        a.removeObjectAtIndex((int)i);
    }
    /// <summary>
    /// The int index is reinterpreted as uint, so a negative result such as -1 becomes 4294967295,
    /// equal to NSUIntegerMax.
    /// </summary>
    public static uint ccArrayGetIndexOfObject<T>(NSMutableArray<T> a, T o) where T : class
    {
        return (uint)a.indexOfObject(o);
    }
    public static void ccArrayRemoveAllObjects<T>(NSMutableArray<T> a) where T : class
    {
        a.removeAllObjects();
    }
    public static bool ccArrayContainsObject<T>(NSMutableArray<T> a, T o) where T : class
    {
        return a.containsObject(o);
    }
    public static void ccArrayAppendObject<T>(NSMutableArray<T> a, T o) where T : class
    {
        a.addObject(o);
    }
    public string cocos2dVersion()
    {
        return global.cocos2dVersion();
    }
    public static CGPoint ccp(float x, float y)
    {
        return new CGPoint(x, y);
    }
    public static float ccpLength(CGPoint v)
    {
        return StdC.sqrtf(v.x * v.x + v.y * v.y);
    }
    /// <summary>
    /// Squared length, for comparing distances without taking a square root.
    /// </summary>
    public static float ccpLengthSQ(CGPoint v)
    {
        return v.x * v.x + v.y * v.y;
    }
    /// <summary>
    /// Scales by the reciprocal of the length; a zero vector gives NaN components because 1/0 is
    /// infinity and 0 times infinity is NaN.
    /// </summary>
    public static CGPoint ccpNormalize(CGPoint v)
    {
        return ccpMult(v, 1f / ccpLength(v));
    }
    /// <summary>
    /// Alpha 0 gives a and 1 gives b, and values outside 0..1 extrapolate; a = (0,0), b = (10,20),
    /// alpha 0.25 gives (2.5,5).
    /// </summary>
    public static CGPoint ccpLerp(CGPoint a, CGPoint b, float alpha)
    {
        return new CGPoint(a.x + alpha * (b.x - a.x), a.y + alpha * (b.y - a.y));
    }
    public static CGPoint ccpAdd(CGPoint a, CGPoint b)
    {
        return new CGPoint(a.x + b.x, a.y + b.y);
    }
    public static CGPoint ccpSub(CGPoint a, CGPoint b)
    {
        return new CGPoint(a.x - b.x, a.y - b.y);
    }
    public static CGPoint ccpMult(CGPoint a, float b)
    {
        return new CGPoint(a.x * b, a.y * b);
    }
    public static float ccpDot(CGPoint a, CGPoint b)
    {
        return a.x * b.x + a.y * b.y;
    }
    public static float ccpDistance(CGPoint a, CGPoint b)
    {
        return ccpLength(ccpSub(a, b));
    }
    public static CGPoint ccpNeg(CGPoint a)
    {
        return new CGPoint(-a.x, -a.y);
    }
    public static CGPoint ccpFromSize(CGSize a)
    {
        return new CGPoint(a.width, a.height);
    }
    /// <summary>
    /// Unsigned angle in radians from 0 to π, the arc cosine of the dot product of the two unit
    /// vectors; for (1,0) and (0,1) the dot is 0 and the result is about 1.5708.
    /// </summary>
    public static float ccpAngle(CGPoint a, CGPoint b)
    {
        float angle = StdC.acosf(NSObject.ccpDot(NSObject.ccpNormalize(a), NSObject.ccpNormalize(b)));
        if (StdC.fabs(angle) < NSObject.kCGPointEpsilon)
        {
            return 0f;
        }
        return angle;
    }
    /// <summary>
    /// Signed angle from a to b, from atan2 of the cross product and the dot product; a = (1,0), b
    /// = (0,1) gives a cross of 1 and a dot of 0, so about +1.5708, and swapping the arguments
    /// gives about -1.5708.
    /// </summary>
    public static float ccpAngleSigned(CGPoint a, CGPoint b)
    {
        CGPoint unitA = NSObject.ccpNormalize(a);
        CGPoint unitB = NSObject.ccpNormalize(b);
        float angle = StdC.atan2f(unitA.x * unitB.y - unitA.y * unitB.x, NSObject.ccpDot(unitA, unitB));
        if (StdC.fabs(angle) < NSObject.kCGPointEpsilon)
        {
            return 0f;
        }
        return angle;
    }
    /// <summary>
    /// Rotates v about pivot by angle radians, counterclockwise for positive angles: it moves pivot
    /// to the origin, rotates, then moves back. For v = (2,1), pivot = (1,1) and angle π/2, the
    /// offset (1,0) turns into (0,1), giving (1,2).
    /// </summary>
    public static CGPoint ccpRotateByAngle(CGPoint v, CGPoint pivot, float angle)
    {
        CGPoint offset = NSObject.ccpSub(v, pivot);
        // x is saved because offset.x is overwritten below while its old value is still needed for
        // the new y.
        float x = offset.x;
        float cos = StdC.cosf(angle);
        float sin = StdC.sinf(angle);
        offset.x = x * cos - offset.y * sin;
        offset.y = x * sin + offset.y * cos;
        offset = NSObject.ccpAdd(offset, pivot);
        return offset;
    }
    public static CGPoint ccpForAngle(float a)
    {
        return new CGPoint(StdC.cosf(a), StdC.sinf(a));
    }
    public static float ccpToAngle(CGPoint v)
    {
        return StdC.atan2f(v.y, v.x);
    }
    /// <summary>
    /// Multiplies as complex numbers, so v1 is turned by v2's angle and scaled by v2's length;
    /// (1,0) with (0,1) gives (0,1).
    /// </summary>
    public static CGPoint ccpRotate(CGPoint v1, CGPoint v2)
    {
        return new CGPoint(v1.x * v2.x - v1.y * v2.y, v1.x * v2.y + v1.y * v2.x);
    }
    /// <summary>
    /// Strict comparison per axis, so a difference exactly equal to epsilon counts as not equal.
    /// </summary>
    public static bool ccpFuzzyEqual(CGPoint a, CGPoint b, float epsilon)
    {
        return System.Math.Abs(a.x - b.x) < epsilon && System.Math.Abs(a.y - b.y) < epsilon;
    }
    /// <summary>
    /// Projects v1 onto v2's direction as v2 times dot(v1,v2)/dot(v2,v2); v1 = (3,4) onto v2 =
    /// (1,0) gives (3,0). A zero v2 divides by zero and yields NaN components.
    /// </summary>
    public static CGPoint ccpProject(CGPoint v1, CGPoint v2)
    {
        return NSObject.ccpMult(v2, NSObject.ccpDot(v1, v2) / NSObject.ccpDot(v2, v2));
    }
    public static void ccDrawLine(CGPoint a, CGPoint b)
    {
    }
    public static void ccDrawPoint(CGPoint a)
    {
    }
    public static void ccDrawPoly(CGPoint[] a, int b, bool c)
    {
    }
    /// <summary>
    /// Parses the next number at or after startIndex and leaves startIndex just past it, so
    /// repeated calls walk through text. For "{12.5, -3}" the first call returns 12.5 with
    /// startIndex 5, and the second returns -3 with startIndex 9. Once no number characters remain,
    /// startIndex becomes -1, and that call and every later one return 0.
    /// </summary>
    public static float ReadNextFloat(string text, ref int startIndex)
    {
        if (startIndex < 0)
        {
            return 0f;
        }
        // Skips every character outside the number set, such as braces, commas and spaces, up to
        // the first one that can begin a number.
        startIndex = text.IndexOfAny(NSObject.numberCharsArray, startIndex);
        if (startIndex < 0)
        {
            return 0f;
        }
        int length = 0;
        // Takes the whole run of number characters without checking its shape, so a run such as
        // "-" or "1.2.3" reaches Convert.ToSingle, which throws FormatException.
        while (startIndex + length < text.Length && "0123456789.-".IndexOf(text[startIndex + length]) >= 0)
        {
            length++;
        }
        // InvariantCulture makes '.' the decimal separator whatever the device culture is.
        float result = Convert.ToSingle(text.Substring(startIndex, length), CultureInfo.InvariantCulture);
        startIndex += length;
        return result;
    }
    /// <summary>
    /// Reads the first two numbers in text as x and y; a missing number comes out as 0, so "{5}"
    /// gives (5,0).
    /// </summary>
    public static CGPoint CGPointFromString(string text)
    {
        int startIndex = 0;
        return new CGPoint(NSObject.ReadNextFloat(text, ref startIndex), NSObject.ReadNextFloat(text, ref startIndex));
    }
    /// <summary>
    /// Same scan as CGPointFromString, with the two numbers taken as width and height.
    /// </summary>
    public static CGSize CGSizeFromString(string text)
    {
        int startIndex = 0;
        return new CGSize(NSObject.ReadNextFloat(text, ref startIndex), NSObject.ReadNextFloat(text, ref startIndex));
    }
    /// <summary>
    /// Passes the first four numbers to the CGRect constructor in the order they appear;
    /// "{{1,2},{3,4}}" yields 1, 2, 3, 4.
    /// </summary>
    public static CGRect CGRectFromString(string text)
    {
        int startIndex = 0;
        return new CGRect(NSObject.ReadNextFloat(text, ref startIndex), NSObject.ReadNextFloat(text, ref startIndex), NSObject.ReadNextFloat(text, ref startIndex), NSObject.ReadNextFloat(text, ref startIndex));
    }
    /// <summary>
    /// Exact float equality with no tolerance; ccpFuzzyEqual compares within an epsilon.
    /// </summary>
    public static bool CGPointEqualToPoint(CGPoint a, CGPoint b)
    {
        return a.x == b.x && a.y == b.y;
    }
    public static bool CGSizeEqualToSize(CGSize a, CGSize b)
    {
        return a.width == b.width && a.height == b.height;
    }
    public static bool CGRectEqualToRect(CGRect a, CGRect b)
    {
        return NSObject.CGPointEqualToPoint(a.origin, b.origin) && NSObject.CGSizeEqualToSize(a.size, b.size);
    }
    /// <summary>
    /// Handles negative sizes by taking the min and max of the two edges on each axis, and points
    /// on an edge count as inside. With origin.x 10 and width -4, the accepted x range is 6 to 10.
    /// </summary>
    public static bool CGRectContainsPoint(CGRect r, CGPoint p)
    {
        float x = System.Math.Min(r.origin.x, r.origin.x + r.size.width);
        float x2 = System.Math.Max(r.origin.x, r.origin.x + r.size.width);
        if (p.x < x || p.x > x2)
        {
            return false;
        }
        float y = System.Math.Min(r.origin.y, r.origin.y + r.size.height);
        float y2 = System.Math.Max(r.origin.y, r.origin.y + r.size.height);
        return p.y >= y && p.y <= y2;
    }
    public static CGRect CGRectApplyAffineTransform(CGRect rect, CGAffineTransform transform)
    {
        if (transform.a == 1f && transform.b == 0f && transform.c == 0f && transform.d == 1f)
        {
            return new CGRect(rect.origin.x + transform.tx, rect.origin.y + transform.ty, rect.size.width, rect.size.height);
        }
        return new CGRect(rect.origin.x + transform.tx, rect.origin.y + transform.ty, rect.size.width, rect.size.height);
    }
    public static CGPoint CGPointApplyAffineTransform(CGPoint point, CGAffineTransform transform)
    {
        return NSObject.CGPointApplyAffineTransform(point, ref transform);
    }
    /// <summary>
    /// Maps the point as x' = col1.X·x + col1.Y·y + translation.X and y' = col2.X·x + col2.Y·y +
    /// translation.Y; the by-value overload forwards here to use the same formula.
    /// </summary>
    public static CGPoint CGPointApplyAffineTransform(CGPoint point, ref CGAffineTransform transform)
    {
        return new CGPoint(transform.col1.X * point.x + transform.col1.Y * point.y + transform.translation.X, transform.col2.X * point.x + transform.col2.Y * point.y + transform.translation.Y);
    }
    public static CGAffineTransform CGAffineTransformIdentity
    {
        get
        {
            return new CGAffineTransform(1f, 0f, 0f, 1f, 0f, 0f);
        }
    }
    public static CGAffineTransform CGAffineTransformMake(float a, float b, float c, float d, float tx, float ty)
    {
        return new CGAffineTransform(a, b, c, d, tx, ty);
    }
    /// <summary>
    /// Keeps m's 2x2 part and sets the new translation to (x, y) mapped through m, so the offset is
    /// applied in m's own axes. If m's 2x2 part is identity and its translation is (5,0),
    /// translating by (1,2) gives a translation of (6,2).
    /// </summary>
    public static CGAffineTransform CGAffineTransformTranslate(CGAffineTransform m, float x, float y)
    {
        CGPoint translation = NSObject.CGPointApplyAffineTransform(new CGPoint(x, y), ref m);
        return new CGAffineTransform(m.col1.X, m.col2.X, m.col1.Y, m.col2.Y, translation.x, translation.y);
    }
    /// <summary>
    /// Builds a pure rotation from cos and sin and combines it with m through CGAffineTransform's
    /// multiplication operator, with the rotation on the left.
    /// </summary>
    public static CGAffineTransform CGAffineTransformRotate(CGAffineTransform m, float angleInRadians)
    {
        float cos = StdC.cos(angleInRadians);
        float sin = StdC.sin(angleInRadians);
        CGAffineTransform value = new CGAffineTransform(cos, sin, -sin, cos, 0f, 0f);
        return value * m;
    }
    /// <summary>
    /// Multiplies the coefficients acting on the input x by x and those acting on the input y by y,
    /// the same as scaling the point by (x, y) before m's 2x2 part; the translation is unchanged.
    /// </summary>
    public static CGAffineTransform CGAffineTransformScale(CGAffineTransform m, float x, float y)
    {
        return new CGAffineTransform(x * m.col1.X, x * m.col2.X, y * m.col1.Y, y * m.col2.Y, m.translation.X, m.translation.Y);
    }
    public static CGAffineTransform CGAffineTransformInvert(CGAffineTransform m)
    {
        CGAffineTransform result;
        NSObject.CGAffineTransformInvert(out result, ref m);
        return result;
    }
    public static void CGAffineTransformInvert(out CGAffineTransform B, ref CGAffineTransform m)
    {
        B = default(CGAffineTransform);
        float x = m.col1.X;
        float x2 = m.col2.X;
        float y = m.col1.Y;
        float y2 = m.col2.Y;
        // Determinant of the 2x2 part. If it is zero, det stays 0 and the result is an all-zero
        // transform instead of an exception.
        float det = x * y2 - x2 * y;
        if (det != 0f)
        {
            det = 1f / det;
        }
        B.col1.X = det * y2;
        B.col2.X = -det * x2;
        B.col1.Y = -det * y;
        B.col2.Y = det * x;
        // The inverse translation is minus the inverse 2x2 part applied to m's translation, so
        // mapping a point through m and then through B returns it. With m scaling by 2 and
        // translating by (4,6), det is 4, and B scales by 0.5 and translates by (-2,-3): (1,1)
        // goes to (6,8) and back to (1,1).
        B.translation.X = -(B.col1.X * m.translation.X + B.col1.Y * m.translation.Y);
        B.translation.Y = -(B.col2.X * m.translation.X + B.col2.Y * m.translation.Y);
    }
    public static CGAffineTransform CGAffineTransformConcat(CGAffineTransform m, CGAffineTransform m2)
    {
        return m * m2;
    }
    /// <summary>
    /// Puts the 2x2 part into M11, M12, M21 and M22 and the translation into M41 and M42. This
    /// follows SharpDX's row-vector layout, where x' = x·M11 + y·M21 + M41, the same formula
    /// CGPointApplyAffineTransform uses.
    /// </summary>
    public static void CGAffineToGL(ref CGAffineTransform t, out Matrix m)
    {
        m = new Matrix(t.col1.X, t.col2.X, 0f, 0f, t.col1.Y, t.col2.Y, 0f, 0f, 0f, 0f, 1f, 0f, t.translation.X, t.translation.Y, 0f, 1f);
    }
    public static void glColor4ub(byte r, byte g, byte b, byte a)
    {
    }
    public static void glBlendFunc(int src, int dst)
    {
        gl.BlendFunc(src, dst);
    }
    public static void glPointSize(float a)
    {
    }
    /// <summary>
    /// gl.Enable takes an on/off flag, so enabling and disabling share one call.
    /// </summary>
    public static void glDisable(int state)
    {
        gl.Enable(state, false);
    }
    public static void glEnable(int state)
    {
        gl.Enable(state, true);
    }
    public static void glEnableClientState(int state)
    {
        gl.EnableClientState(state, true);
    }
    public static void glDisableClientState(int state)
    {
        gl.EnableClientState(state, false);
    }
    public static void glBindTexture(int which, CCTexture2D texture)
    {
        gl.BindTexture(which, texture);
    }
    public static void glBindBuffer(int which, int num)
    {
    }
    public static void glTexParameteri(int a, int b, int c)
    {
        gl.TexParameteri(a, b, c);
    }
    public static void glCCQuadPointer(ref ccV3F_C4B_T2F_Quad quad)
    {
        gl.CCQuadPointer(ref quad);
    }
    public static void glDrawArrays(int type, int start, int count, ref CCDXTextureAtlas vertexBuffer)
    {
        gl.DrawArrays(type, start, count, ref vertexBuffer, null, 0);
    }
    /// <summary>
    /// Indexed drawing goes through gl.DrawArrays, starting from vertex 0 with the index array and
    /// offset attached.
    /// </summary>
    public static void glDrawElements(int type, int count, ref CCDXTextureAtlas vertexBuffer, int indexType, short[] indices, int indicesOffset = 0)
    {
        gl.DrawArrays(type, 0, count, ref vertexBuffer, indices, indicesOffset);
    }
    public static void glVertexPointer(int components, int type, int stride, float[] data, int offset = 0)
    {
        gl.VertexPointer(components, type, stride, data, offset);
    }
    public static void glColorPointer(int components, int type, int stride, byte[] data, int offset = 0)
    {
        gl.ColorPointer(components, type, stride, data, offset);
    }
    public static void glTexCoordPointer(int components, int type, int stride, float[] data, int offset = 0)
    {
        gl.TexCoordPointer(components, type, stride, data, offset);
    }
    public static void glHint(int hint, int value)
    {
    }
    public static void glClearDepthf(float depth)
    {
    }
    public static void glDepthFunc(int func)
    {
        gl.DepthFunc(func);
    }
    public static void glColor4f(float r, float g, float b, float a)
    {
    }
    public static void glLineWidth(float width)
    {
    }
    public static void glClearColor(float r, float g, float b, float a)
    {
        gl.ClearColor(r, g, b, a);
    }
    public static void glScissor(float x, float y, float width, float height)
    {
        gl.Scissor(x, y, width, height);
    }
    public static void glViewport(float x, float y, float width, float height)
    {
        gl.Viewport(x, y, width, height);
    }
    /// <summary>
    /// Returns the stack to its base slot and loads identity there; it relies on matrixMode already
    /// holding the stack mode, otherwise the projection matrix would be reset instead.
    /// </summary>
    internal static void _glInit()
    {
        NSObject.top = 0;
        NSObject.glLoadIdentity();
    }
    /// <summary>
    /// In the mode the static constructor selects, the top of the matrix stack becomes identity; in
    /// any other mode XNAGlue's projection matrix is reset to identity and flagged as modified.
    /// </summary>
    public static void glLoadIdentity()
    {
        if (NSObject.matrixMode == 121)
        {
            NSObject.stack[NSObject.top] = Matrix.Identity;
            return;
        }
        XNAGlue.projectionMatrixModified = true;
        XNAGlue.projectionMatrix = Matrix.Identity;
    }
    /// <summary>
    /// When z is 0, the translation is folded in directly: the new M41 and M42 are x times row 1
    /// plus y times row 2 plus row 4, the same entries glMultMatrixf(Matrix.Translation(x, y, 0))
    /// would give, without a full 4x4 multiply. Only M41 and M42 change, and any other z goes
    /// through glMultMatrixf.
    /// </summary>
    public static void glTranslatef(float x, float y, float z)
    {
        if (z == 0f)
        {
            float m = x * NSObject.stack[NSObject.top].M11 + y * NSObject.stack[NSObject.top].M21 + NSObject.stack[NSObject.top].M41;
            float m2 = x * NSObject.stack[NSObject.top].M12 + y * NSObject.stack[NSObject.top].M22 + NSObject.stack[NSObject.top].M42;
            NSObject.stack[NSObject.top].M41 = m;
            NSObject.stack[NSObject.top].M42 = m2;
            return;
        }
        NSObject.glMultMatrixf(Matrix.Translation(x,y,z));
    }
    /// <summary>
    /// The angle is converted from degrees to radians and applied as a rotation about Z; 90 degrees
    /// becomes about 1.5708 radians.
    /// </summary>
    public static void glRotatef(float a, float x, float y, float z)
    {
        NSObject.glMultMatrixf(Matrix.RotationZ(a * 0.017453292f));
    }
    public static void glScalef(float x, float y, float z)
    {
        NSObject.glMultMatrixf(Matrix.Scaling(x,y,z));
    }
    /// <summary>
    /// The new matrix goes on the left of the current one, so under SharpDX's row-vector convention
    /// it acts on vertices before the transforms already on the stack.
    /// </summary>
    public static void glMultMatrixf(Matrix m)
    {
        var temp = m * NSObject.stack[NSObject.top];
        NSObject.stack[NSObject.top] = temp;
    }
    public static void gluLookAt(float eyex, float eyey, float eyez, float atx, float aty, float atz, float upx, float upy, float upz)
    {
        SharpDX.Matrix matrix = SharpDX.Matrix.LookAtRH(new Vector3(eyex, eyey, eyez), new Vector3(atx, aty, atz), new Vector3(upx, upy, upz));
        NSObject.glMultMatrixf(matrix);
    }
    /// <summary>
    /// Copies the current matrix into the next slot so later changes can be undone by glPopMatrix;
    /// pushing past the 16th slot throws IndexOutOfRangeException.
    /// </summary>
    public static void glPushMatrix()
    {
        NSObject.stack[NSObject.top + 1] = NSObject.stack[NSObject.top];
        NSObject.top++;
    }
    /// <summary>
    /// Only moves the index down, and the popped slot keeps its contents until the next push
    /// overwrites it; pushes and pops must be balanced.
    /// </summary>
    public static void glPopMatrix()
    {
        NSObject.top--;
    }
    public static Matrix glGetMatrix()
    {
        return NSObject.stack[NSObject.top];
    }
    /// <summary>
    /// One more than top, so a fresh stack reports depth 1.
    /// </summary>
    public static int glGetMatrixStackCurDepth()
    {
        return NSObject.top + 1;
    }
    public static void glMatrixMode(int mode)
    {
        NSObject.matrixMode = mode;
    }
    internal static void glOrthof(float minx, float maxx, float miny, float maxy, float minz, float maxz)
    {
        XNAGlue.glOrthof(minx, maxx, miny, maxy, minz, maxz);
    }
    internal static void gluPerspective(float fovDegrees, float aspectRatio, float minz, float maxz)
    {
        XNAGlue.gluPerspective(fovDegrees, aspectRatio, minz, maxz);
    }
    /// <summary>
    /// The document directory in the user domain maps to a one-element array holding
    /// "isostore:Content"; any other combination returns a one-element array with a different fixed
    /// string.
    /// </summary>
    public static NSArray NSSearchPathForDirectoriesInDomains(NSSearchPathDirectory directory, NSSearchPathDomainMask domainMask, bool expandTilde)
    {
        if (directory == NSSearchPathDirectory.NSDocumentDirectory && domainMask == NSSearchPathDomainMask.NSUserDomainMask)
        {
            return NSArray.arrayWithObjects(new object[]
            {
                "isostore:Content"
            });
        }
        return NSArray.arrayWithObjects(new object[]
        {
            "NSSearchPathForDirectoriesInDomains_TODO:"
        });
    }
    public virtual object init()
    {
        return this;
    }
    /// <summary>
    /// Only sets the flag that _hackIsDisposed reports; overrides should call the base so the flag
    /// stays accurate.
    /// </summary>
    public virtual void dealloc()
    {
        this._isDisposed = true;
    }
    public object zone()
    {
        return null;
    }
    public bool _hackIsDisposed()
    {
        return this._isDisposed;
    }
    /// <summary>
    /// Returns this same instance rather than a copy, so callers share state with the original.
    /// </summary>
    public virtual object copyWithZone(NSZone zone)
    {
        return this;
    }
    /// <summary>
    /// For a non-nullable value type, default(T) is non-null and is returned as is; for a reference
    /// type, a new instance is made through its parameterless constructor.
    /// </summary>
    public static T allocWithZone<T>(NSZone zone) where T : new()
    {
        if (default(T) != null)
        {
            return default(T);
        }
        return Activator.CreateInstance<T>();
    }
    /// <summary>
    /// Fixed at 1; no reference counting takes place.
    /// </summary>
    public virtual int retainCount()
    {
        return 1;
    }
    /// <summary>
    /// Defaults to the runtime type name, which ToString also returns.
    /// </summary>
    public virtual string description()
    {
        return base.GetType().ToString();
    }
    public override string ToString()
    {
        return this.description();
    }
    public virtual bool isEqual(object other)
    {
        return this.Equals(other);
    }
    /// <summary>
    /// Calls, including their arguments, exist only when DEBUG is defined; a failed condition
    /// breaks into an attached debugger and otherwise execution continues.
    /// </summary>
    [Conditional("DEBUG")]
    public static void NSAssert(bool condition)
    {
        if (!condition && Debugger.IsAttached)
        {
            Debugger.Break();
        }
    }
    [Conditional("DEBUG")]
    public static void NSAssert(bool condition, string message)
    {
        if (!condition && Debugger.IsAttached)
        {
            Debugger.Break();
        }
    }
    /// <summary>
    /// Checks a reference for null instead of a condition.
    /// </summary>
    [Conditional("DEBUG")]
    public static void NSAssert(object notNull, string message)
    {
        if (notNull == null && Debugger.IsAttached)
        {
            Debugger.Break();
        }
    }
    /// <summary>
    /// Replaces any earlier handler; passing null removes it.
    /// </summary>
    public static void NSSetUncaughtExceptionHandler(Action<Exception> handler)
    {
        NSObject.uncaughtExceptionHandler = handler;
    }
    /// <summary>
    /// With no handler set, the exception goes nowhere.
    /// </summary>
    internal static void NotifyUncaughtException(Exception exception)
    {
        if (NSObject.uncaughtExceptionHandler != null)
        {
            NSObject.uncaughtExceptionHandler(exception);
        }
    }
    /// <summary>
    /// Order matters here: stack and matrixMode must be set before _glInit, and stringOverrides
    /// before any localization call. The culture is set through its property so the derived
    /// language strings are filled as well.
    /// </summary>
    static NSObject()
    {
        NSObject.numberCharsArray = new char[]
        {
            '0',
            '1',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9',
            '.',
            '-'
        };
        NSObject.top = 0;
        NSObject.stack = new Matrix[16];
        NSObject.matrixMode = 121;
        NSObject.uncaughtExceptionHandler = null;
        NSObject.stringOverrides = new Dictionary<string, string>();
        NSObject.CurrentCulture = CultureInfo.CurrentUICulture;
        NSObject._glInit();
    }
    public static CultureInfo CurrentCulture
    {
        get
        {
            return NSObject.culture;
        }
        // Derives lowercase forms from the culture; "en-US" gives CurrentLanguage "en" and
        // CurrentCultureName "en-us". A null value throws NullReferenceException.
        set
        {
            NSObject.culture = value;
            NSObject.CurrentLanguage = NSObject.culture.TwoLetterISOLanguageName.ToLowerInvariant();
            NSObject.CurrentCultureName = NSObject.culture.Name.ToLowerInvariant();
        }
    }
    /// <summary>
    /// Replaces any earlier resource manager, so later NSLocalizedString calls read from this one.
    /// </summary>
    public static void LoadLocalizedResources(string resourcesName, Assembly assembly)
    {
        NSObject.resourceMan = new LegacyResourceManager(resourcesName, assembly);
    }
    /// <summary>
    /// An override set by SetStringOverride wins; a key with no translation comes back as itself.
    /// </summary>
    public static string NSLocalizedString(string key, string comment)
    {
        string text;
        if (NSObject.stringOverrides.TryGetValue(key, out text))
        {
            return text;
        }
        // Falls back to a manager built with a null name and assembly when LoadLocalizedResources
        // was never called, and keeps it for later calls.
        if (NSObject.resourceMan == null)
        {
            NSObject.resourceMan = new LegacyResourceManager(null, null);
        }
        // The lookup uses the stored culture, so a change to CurrentCulture applies from the next
        // call on.
        return NSObject.resourceMan.GetString(key, NSObject.culture) ?? key;
    }
    /// <summary>
    /// A later call with the same text replaces the earlier override, and the override wins
    /// whatever the culture.
    /// </summary>
    public static void SetStringOverride(string text, string overrideText)
    {
        NSObject.stringOverrides[text] = overrideText;
    }
    /// <summary>
    /// Assignment of a property by name is handed to ObjectRTTID.
    /// </summary>
    public virtual void setValue(object value, string property)
    {
        ObjectRTTID.setValue(this, value, property);
    }
    public static void cancelPreviousPerformRequestsWithTarget(object target)
    {
        NSTimer._removeTimer(target);
    }
    public NSMethodSignature methodSignatureForSelector(SEL selector)
    {
        return new NSMethodSignature(selector);
    }
    /// <summary>
    /// Null or empty names give null instead of a selector.
    /// </summary>
    public static SEL NSSelectorFromString(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return new SEL(name);
    }
    /// <summary>
    /// A null selector gives the empty string.
    /// </summary>
    public static string NSStringFromSelector(SEL sel)
    {
        if (sel == null)
        {
            return "";
        }
        return sel.FullName;
    }
    /// <summary>
    /// Names must be namespace-qualified, as Assembly.GetType expects. The calling assembly is
    /// searched first, then the one holding NSObject, and null means neither has the type.
    /// </summary>
    public static Type NSClassFromString(string name)
    {
        Type type = Assembly.GetCallingAssembly().GetType(name);
        if (type != null)
        {
            return type;
        }
        type = Assembly.GetExecutingAssembly().GetType(name);
        if (type != null)
        {
            return type;
        }
        return null;
    }
    /// <summary>
    /// Fetched through the shared director's view on every access; nothing is cached.
    /// </summary>
    public static SharpDX.Direct3D11.Device CCID3D11Device
    {
        get
        {
            return CCDirector.sharedDirector().getOpenGLView().GetDevice();
        }
    }

    public static SharpDX.Direct3D11.DeviceContext CCID3D11DeviceContext
    {
        get
        {
            return CCDirector.sharedDirector().getOpenGLView().GetDeviceContext();
        }
    }
    /// <summary>
    /// CCD3DCLASS and CCOPENGLVIEW both return the director's current view.
    /// </summary>
    public static EAGLView CCD3DCLASS
    {
        get
        {
            return CCDirector.sharedDirector().getOpenGLView();
        }
    }
    public static EAGLView CCOPENGLVIEW
    {
        get
        {
            return CCDirector.sharedDirector().getOpenGLView();
        }
    }
    /// <summary>
    /// Takes a success flag and returns true on failure.
    /// </summary>
    public static bool FAILED(bool b)
    {
        return !b;
    }

    /// <summary>
    /// Disposes the object and clears the caller's variable through ref, so a second call sees null
    /// and does nothing.
    /// </summary>
    public static void CC_SAFE_RELEASE_NULL_DX<T>(ref T p) where T: class, IDisposable
    {
        if (p == null)
        {
            return;
        }
        p.Dispose();
        p = default(T);
    }
    private static string ToUpperMatch(Match m)
    {
        return m.Value.ToUpper();
    }
}
#pragma warning restore 109
