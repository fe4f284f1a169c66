/// <summary>
/// Color with four float channels for red, green, blue and alpha.
/// </summary>
public struct ccColor4F
{
    public float r;
    public float g;
    public float b;
    public float a;
}
