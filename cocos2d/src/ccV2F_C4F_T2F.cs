/// <summary>
/// Vertex made of a 2D position, a float color and a texture coordinate.
/// </summary>
public struct ccV2F_C4F_T2F
{
    public CGPoint Position;
    public ccColor4F colors;
    public ccVertex2F texCoords;
}
