/// <summary>
/// Bezier curve setup holding an end point plus two control points.
/// </summary>
public struct ccBezierConfig
{
    public CGPoint endPosition;
    public CGPoint controlPoint_1;
    public CGPoint controlPoint_2;
}
