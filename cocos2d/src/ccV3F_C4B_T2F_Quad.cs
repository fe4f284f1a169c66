/// <summary>
/// Four vertices naming a quad's top-left, top-right, bottom-left and bottom-right corners.
/// </summary>
public struct ccV3F_C4B_T2F_Quad
{
    public ccV3F_C4B_T2F tl;
    public ccV3F_C4B_T2F tr;
    public ccV3F_C4B_T2F bl;
    public ccV3F_C4B_T2F br;
}
