using Microsoft.Xna.Framework.Graphics;

namespace XboxLiveWP7Sample
{
    /// <summary>
    /// Base of the Xbox LIVE screens' elements: a rectangle (Position, Size) whose layout Measure
    /// works out again on the next Draw after either changes.
    /// </summary>
    public class UIElement
    {
        protected SharpDX.Vector2 position;
        protected SharpDX.Vector2 size;
        private bool measured;
        public bool IsVisible = true;

        public SharpDX.Vector2 Position { get { return position; } set { position = value; measured = false; } }
        public SharpDX.Vector2 Size { get { return size; } set { size = value; measured = false; } }

        protected virtual void Measure()
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!measured)
            {
                Measure();
                measured = true;
            }
        }

        /// <summary>
        /// Breaks text at spaces into lines no wider than width in the font.
        /// </summary>
        public static string WordWrap(string text, int width, SpriteFont font)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            string line = "";
            foreach (string word in text.Split(' '))
            {
                string next = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && font.MeasureString(next).X > width)
                {
                    result.Append(line).Append('\n');
                    next = word;
                }
                line = next;
            }
            return result.Append(line).ToString();
        }
    }
}
