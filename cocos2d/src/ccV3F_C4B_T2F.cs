/// <summary>
/// Vertex holding a byte color, a 3D position and a texture coordinate, with color declared first.
/// </summary>
public struct ccV3F_C4B_T2F
{
    public ccColor4B colors;
    public ccVertex3F vertices;
    public ccVertex2F texCoords;
}
