/*
 * Lists the two primitive kinds available: triangle strips and triangle lists.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType
    {
        TriangleStrip,
        TriangleList
    }
}
