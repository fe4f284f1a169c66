/// <summary>
/// Groups position, scale, a float rotation and the ap point as one transform snapshot.
/// </summary>
internal struct transformValues_
{
    public CGPoint pos;
    public CGPoint scale;
    public float rotation;
    public CGPoint ap;
}
