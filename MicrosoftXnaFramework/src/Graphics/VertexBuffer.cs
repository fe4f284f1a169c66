/*
 * Declares a VertexBuffer type with no members or data.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer
    {
    }
}
