/// <summary>
/// One animation of a RENRETIX file: its texture and frames. Structs, so the reader fills
/// array elements in place.
/// </summary>
public struct anim_layout
{
    public string texturePath;
    public uint framesAmount;
    public frame_layout[] frames;
}

/// <summary>
/// Counts and offsets of one frame into the layout's shared vertex, index and texcoord blocks.
/// </summary>
public struct frame_layout
{
    public uint verticesAmount;
    public uint verticesOffset;
    public uint indicesAmount;
    public uint indicesOffset;
    public uint texcoordsAmount;
    public uint texcoordsOffset;
}
