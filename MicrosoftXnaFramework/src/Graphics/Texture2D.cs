/*
 * Wraps a SharpDX Toolkit texture so XNA-style code can read its size. Implicit conversions hand
 * it on as a Toolkit texture or a Direct3D 11 shader resource view.
 */
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D
    {
        public int Width { get { return texture.Width; } }
        public int Height { get { return texture.Height; } }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; set; }

        /// <summary>
        /// Leaves texture null, so reading Width or Height throws until the field is set.
        /// </summary>
        public Texture2D()
        {
        }

        public Texture2D(SharpDX.Toolkit.Graphics.Texture2D t)
        {
            texture = t;
        }
        /// <summary>
        /// Both conversions turn a null wrapper into null instead of dereferencing it.
        /// </summary>
        public static implicit operator SharpDX.Toolkit.Graphics.Texture2D(Texture2D t) { return t == null ? null : t.texture; }
        public static implicit operator SharpDX.Direct3D11.ShaderResourceView(Texture2D t) { return t == null ? null : (SharpDX.Direct3D11.ShaderResourceView)t.texture; }

        public void Dispose()
        {
        }

        /// <summary>
        /// ContentManager.Reload replaces this field in place, so wrappers already held by game
        /// code see the reloaded texture.
        /// </summary>
        internal SharpDX.Toolkit.Graphics.Texture2D texture;
    }
}
