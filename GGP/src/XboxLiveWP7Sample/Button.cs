using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace XboxLiveWP7Sample
{
    /// <summary>
    /// A text button for the Xbox LIVE screens: a touch pressed inside its rectangle holds it, and
    /// releasing inside clicks it.
    /// </summary>
    public class Button : UIElement
    {
        public delegate void ClickEventHandler(object sender);
        public event ClickEventHandler OnClick;

        private SpriteFont font;
        private string text;
        private bool pressed;

        /// <summary>
        /// Drawn highlighted while set, as the button of the shown board.
        /// </summary>
        public bool IsLatched;

        public Button(GraphicsDevice graphicsDevice, SpriteFont font, string text)
        {
            this.font = font;
            this.text = text;
        }

        private bool Contains(float x, float y)
        {
            return x >= Position.X && x <= Position.X + Size.X && y >= Position.Y && y <= Position.Y + Size.Y;
        }

        /// <summary>
        /// Returns true when the touch was taken by this button.
        /// </summary>
        public bool HandleTouch(TouchLocation touch)
        {
            if (!IsVisible)
            {
                pressed = false;
                return false;
            }
            bool inside = Contains(touch.Position.X, touch.Position.Y);
            if (touch.State == TouchLocationState.Pressed)
            {
                pressed = inside;
                return inside;
            }
            if (touch.State == TouchLocationState.Released && pressed)
            {
                pressed = false;
                if (inside && OnClick != null)
                {
                    OnClick(this);
                }
                return inside;
            }
            return pressed;
        }

        /// <summary>
        /// Draws the text centred in the rectangle, in its own batch.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!IsVisible)
            {
                return;
            }
            SharpDX.Vector2 textSize = font.MeasureString(text);
            SharpDX.Vector2 pos = Position + (Size - textSize) / 2f;
            spriteBatch.Begin();
            spriteBatch.DrawString(font, text, pos, (pressed || IsLatched) ? Microsoft.Xna.Framework.Color.Yellow : Microsoft.Xna.Framework.Color.White);
            spriteBatch.End();
        }
    }
}
