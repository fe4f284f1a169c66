/// <summary>
/// Three vertex indices of a layout triangle, kept ordered by x (left, mid, right), and the data
/// they index.
/// </summary>
public struct RENRETIXTriangle
{
    public short left;
    public short mid;
    public short right;
    public RENRETIXAnimationData _data;
}
