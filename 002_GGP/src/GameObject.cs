public class GameObject: CCNode
{
}
