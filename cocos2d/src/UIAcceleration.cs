/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public struct UIAcceleration
{
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// Internal, so values are built within the assembly, as UIAccelerometer does after remapping
    /// axes. The fields and the properties hold the same values.
    /// </summary>
    internal UIAcceleration(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public float X
    {
        get
        {
            return this.x;
        }
    }

    public float Y
    {
        get
        {
            return this.y;
        }
    }

    public float Z
    {
        get
        {
            return this.z;
        }
    }
}
