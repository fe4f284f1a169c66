using System.Text;
using SharpDX;
using SharpDX.Toolkit.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        /// <summary>
        /// Gets or sets the default character of the <see cref="SpriteFont"/>.
        /// </summary>
        /// <value>The default character.</value>
        public char? DefaultCharacter { get { return font.DefaultCharacter; } set { defaultCharacter = value; font.DefaultCharacter = value; } }
        internal SharpDX.Toolkit.Graphics.SpriteFont font;
        internal char? defaultCharacter;

        public SpriteFont(SharpDX.Toolkit.Graphics.SpriteFont font)
        {
            this.font = font;
        }

        public static implicit operator SharpDX.Toolkit.Graphics.SpriteFont(SpriteFont m) { return m.font; }

        /// <summary>
        /// In portrait mode fonts report metrics at 0.625 of their loaded size so layout code sees
        /// the smaller text.
        /// </summary>
        internal static float SpriteFontInternalScale { get { return SpriteBatch.hackPortrait ? 0.625f : 1f; } }

        /// <summary>
        /// Gets or sets the line spacing size in pixels between the base of two consecutive lines of text.
        /// </summary>
        /// <value>The height of the line.</value>
        public int LineSpacing
        {
            get { return (int)(font.LineSpacing * SpriteFontInternalScale); }
            // Setters divide by the same factor so reading back returns what was set, up to
            // integer truncation on LineSpacing.
            set { font.LineSpacing = value / SpriteFontInternalScale; }
        }

        /// <summary>
        /// Gets or sets spacing in pixels between characters in a string.
        /// </summary>
        /// <value>The spacing between this instance.</value>
        public float Spacing
        {
            get { return font.Spacing * SpriteFontInternalScale; }
            set { font.Spacing = value / SpriteFontInternalScale; }
        }

        public SharpDX.Vector2 MeasureString(StringBuilder text) { return this.MeasureString(text.ToString()); }

        public SharpDX.Vector2 MeasureString(string text)
        {
            var s = font.MeasureString(text);
            // Example: a 100-pixel-wide string reports 62.5 in portrait mode.
            s *= SpriteFontInternalScale;
            return new SharpDX.Vector2(s.X, s.Y);
        }
    }
}
