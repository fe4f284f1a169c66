using Cocos2D;

/// <summary>
/// Raw RENRETIX file contents: the animation table, the vertices with their compression type, the
/// indices and the texture coordinates, each with its count.
/// </summary>
public class renretix_layout
{
    public uint animsAmount;
    public anim_layout[] anims;
    public uint verticesCompressionType;
    public uint verticesAmount;
    public float[] vertices;
    public uint indicesAmount;
    public short[] indices;
    public uint texcoordsAmount;
    public float[] texcoords;
}
