/*
 * Wraps a SharpDX Toolkit graphics device so XNA-style code can read its viewport and pass it
 * wherever a Toolkit device is expected.
 */
using Microsoft.Xna.Framework;
using SharpDX;
using SharpDX.Toolkit;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        internal SharpDX.Toolkit.Graphics.GraphicsDevice device;

        public static implicit operator SharpDX.Toolkit.Graphics.GraphicsDevice(GraphicsDevice d) { return d.device; }

        public GraphicsDevice(SharpDX.Toolkit.Graphics.GraphicsDevice device)
        {
            this.device = device;
        }

        public Viewport Viewport
        {
            get
            {
                // A new Viewport is built on each read. Only Bounds is filled, from the device
                // viewport truncated to int, so Width and Height keep their default of 0.
                Viewport viewport = new Viewport();
                viewport.Bounds = new RectangleF(0, 0, (int)device.Viewport.Width, (int)device.Viewport.Height);
                return viewport;
            }
        }
    }
}
