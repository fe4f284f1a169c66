/*
 * Wraps a SharpDX Toolkit sprite batch for XNA-style drawing and converts XNA colours to SharpDX
 * colours on each call. The constructor registers the wrapper with the static
 * ContentManager.instance, so Reload can later replace the inner batch. When the static
 * hackPortrait flag is set, the simple Draw and DrawString overloads route positions through
 * HackTransform. That method scales from a 768-pixel-wide reference and turns the sprite a quarter
 * turn. It adds a further half turn when hackPortrait180 is set. The full DrawString overload
 * draws without that transform.
 */
using System;
using System.Text;
using SharpDX;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using SharpDX.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch
    {
        /// <summary>
        /// Internal so ContentManager.Reload can swap in a new Toolkit batch built on the device it
        /// is given.
        /// </summary>
        internal SharpDX.Toolkit.Graphics.SpriteBatch batch;
        private SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice;

        /// <summary>
        /// Static, so it switches the transform for every SpriteBatch at once. It also changes
        /// SpriteFont's internal scale to 0.625.
        /// </summary>
        public static bool hackPortrait = false;
        public static bool hackPortrait180 = false;

        public static implicit operator SharpDX.Toolkit.Graphics.SpriteBatch(SpriteBatch b) { return b.batch; }

        public SpriteBatch(SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            batch = new SharpDX.Toolkit.Graphics.SpriteBatch(graphicsDevice);
            // Registered with an empty path and keyed by this wrapper, so each new SpriteBatch
            // adds its own entry.
            ContentManager.instance.spriteBatches.Add(this, "");
        }
        public void Begin(SharpDX.Toolkit.Graphics.RasterizerState rs = null)
        {
            // Uses deferred sorting, alpha blending, linear-wrap sampling and no depth testing.
            // Culling is off unless a rasterizer state is supplied.
            batch.Begin(SpriteSortMode.Deferred, graphicsDevice.BlendStates.AlphaBlend, graphicsDevice.SamplerStates.LinearWrap, graphicsDevice.DepthStencilStates.None, rs == null ? graphicsDevice.RasterizerStates.CullNone : rs);
        }

        public void End()
        {
            batch.End();
        }

        private SharpDX.Vector2 HackTransform(SharpDX.Vector2 position, SharpDX.Vector2 size, out float scale, out SharpDX.Vector2 origin, out float rotation)
        {
            // The scale comes from the game's device, reached through ContentManager.instance,
            // while the axis swap below uses this batch's own device height.
            scale = ContentManager.instance.game.GraphicsDevice.Viewport.Width / 768f;

            var S = 1.6f * scale;
            position.X *= S;
            position.Y *= S;

            // Origin is half the unscaled size, so the sprite rotates about its centre. Adding
            // origin times S moves the draw point from the top-left corner to that centre.
            origin = size * 0.5f;
            position += origin * S;

            // Example: viewport width 768 gives scale 1 and S 1.6. Position (100,50) with size
            // (40,20) becomes (160,80), then (192,96). The swap then gives x 96 and y equal to
            // viewport height minus 192, drawn at minus a quarter turn.
            var X = position.X;
            position.X = position.Y;
            position.Y = graphicsDevice.Viewport.Height - X;
            rotation = -(float)(Math.PI / 2);
            // Mirrors the point through the viewport centre. Adding a half turn leaves a net
            // rotation of plus a quarter turn.
            if (hackPortrait180)
            {
                position.X = graphicsDevice.Viewport.Width - position.X;
                position.Y = graphicsDevice.Viewport.Height - position.Y;
                rotation += (float)Math.PI;
            }
            // On displays that report 150 percent resolution scale, y moves by 70 pixels: toward
            // larger y when flipped, and smaller y otherwise.
            if (Windows.Graphics.Display.DisplayProperties.ResolutionScale == Windows.Graphics.Display.ResolutionScale.Scale150Percent)
                position.Y += (hackPortrait180 ? 70 : -70);
            return position;
        }

        public void Draw(Texture2D texture, SharpDX.Vector2 position, Color color)
        {
            float rotation = 0;
            float scale = 1;
            var origin = new SharpDX.Vector2(0, 0);
            // Without hackPortrait the texture is drawn unrotated at its top-left corner at scale
            // 1.
            if (hackPortrait)
            {
                position = HackTransform(position, new SharpDX.Vector2(texture.Width, texture.Height), out scale, out origin, out rotation);

                batch.Draw(texture, new SharpDX.Vector2(position.X, position.Y), null, new SharpDX.Color(color.R, color.G, color.B, color.A), rotation, origin, scale, SharpDX.Toolkit.Graphics.SpriteEffects.None, 0);
            }
            else
            {
                batch.Draw(texture, new SharpDX.Vector2(position.X, position.Y), new SharpDX.Color(color.R, color.G, color.B, color.A));
            }
        }
        public void DrawString(SpriteFont font, string text, SharpDX.Vector2 position, Color color)
        {
            var c = new SharpDX.Color(color.R, color.G, color.B, color.A);
            float rotation = 0;
            // Despite its name, this receives the scale that HackTransform outputs.
            float style = 1;
            var origin = new SharpDX.Vector2(0, 0);
            if (hackPortrait)
                position = HackTransform(position, font.MeasureString(text), out style, out origin, out rotation);
            // Dividing by the same factor brings the origin back into the Toolkit font's units. A
            // raw width of 160 measures 100, giving origin 50, which becomes 80 after dividing by
            // 0.625. Without hackPortrait the origin stays zero.
            origin /= SpriteFont.SpriteFontInternalScale;
            batch.DrawString(font, text, new SharpDX.Vector2(position.X, position.Y), c, rotation, origin, style, SharpDX.Toolkit.Graphics.SpriteEffects.None, 0);
        }

        public void DrawString(SpriteFont font, System.Text.StringBuilder text, SharpDX.Vector2 position, Color color)
        {
            // Calls ToString on the builder, so a null StringBuilder throws here.
            this.DrawString(font, text.ToString(), position, color);
        }

        public void DrawString(SpriteFont font, string text, SharpDX.Vector2 position, Color color, float rotation, SharpDX.Vector2 origin, float scale, SpriteEffects spriteEffects, float depth)
        {
            var c = new SharpDX.Color(color.R, color.G, color.B, color.A);
            // Applies no portrait transform. It passes the caller's rotation, origin, scale and
            // depth with Toolkit SpriteEffects.None.
            batch.DrawString(font, text, new SharpDX.Vector2(position.X, position.Y), c, rotation, new SharpDX.Vector2(origin.X, origin.Y), scale, SharpDX.Toolkit.Graphics.SpriteEffects.None, depth);
        }
    }
}
