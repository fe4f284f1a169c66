/*
 * Vertex layout pairing a 3D position with a 2D texture coordinate, using SharpDX vectors.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    using SharpDX;

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
    }
}
