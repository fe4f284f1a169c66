/// <summary>
/// Other names for NSObject's statics and gl's constants, as some callers spell them.
/// </summary>
public class CC : NSObject
{
    /// <summary>
    /// The uint overloads cast to int and call the int versions, so GL constants typed as uint can
    /// be passed directly.
    /// </summary>
    public static void glEnable(uint state) { glEnable((int)state); }
    public static void glDisable(uint state) { glDisable((int)state); }
    public static void SAFE_RELEASE<T>(ref T a) where T : class { @global.SAFE_RELEASE(ref a); }
}

public static class GlDefines
{
    /// <summary>
    /// Each constant equals gl's value, so code using GlDefines gets the same numbers.
    /// </summary>
    public const int GL_BLEND = gl.GL_BLEND, GL_TEXTURE_2D = gl.GL_TEXTURE_2D, GL_TRIANGLES = gl.GL_TRIANGLES,
        GL_UNSIGNED_SHORT = gl.GL_UNSIGNED_SHORT, GL_FLOAT = gl.GL_FLOAT, GL_ARRAY_BUFFER = gl.GL_ARRAY_BUFFER,
        GL_ELEMENT_ARRAY_BUFFER = gl.GL_ELEMENT_ARRAY_BUFFER, GL_COLOR_ARRAY = gl.GL_COLOR_ARRAY;
}

public static class IGLDynamicStateHelper
{
    /// <summary>
    /// Its value equals gl.GL_SCISSOR_TEST, so casting the enum to int gives the GL constant.
    /// </summary>
    public enum GLDynamicStates { GL_SCISSOR_TEST = gl.GL_SCISSOR_TEST }
}
