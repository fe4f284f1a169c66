/*
 * Holds viewport bounds plus separately settable width and height.
 */
using SharpDX;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Viewport
    {
        public RectangleF Bounds;
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
