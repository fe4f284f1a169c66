/// <summary>
/// Empty scene-graph node deriving from CCNode; it adds no members.
/// </summary>
public class GameObject: CCNode
{
}
