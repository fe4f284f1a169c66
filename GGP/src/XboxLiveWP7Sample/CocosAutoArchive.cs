/*
 * Holds an empty LevelProgression, an UndoManager whose queries report null or false, and
 * AchievementListItem, a list row that lays out and draws one achievement. Measure works out every
 * string and position from the row's position and size, font metrics, display scale and language,
 * and stores them in fields. Draw reads only those stored values, adding the offset it is given,
 * so the row shows the state of the last Measure call. The achievement picture is drawn as a
 * cocos2d sprite, while the texts go through the XNA SpriteBatch.
 */
using DLCFramework;
using Microsoft.Phone.Marketplace;
using cocos2d;
using Microsoft.Xna.Framework.Input.Touch;
using std;
using XboxLiveWP7Sample;
using System.Windows;
using System.Windows.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SharpDX;
using SharpDX.Toolkit.Audio;
using Vector2 = SharpDX.Vector2;
using Rectangle = SharpDX.Rectangle;
using Color = Microsoft.Xna.Framework.Color;

public class LevelProgression {

}

public class UndoManager
{
    public static UndoManager instance = new UndoManager();

    public object isUndoing()
    {
        return null;
    }

    public object isRedoing()
    {
        return null;
    }

    public void beginUndoGrouping()
    {
    }

    public void endUndoGrouping()
    {
    }

    public void enableUndoRegistration()
    {

    }

    public void disableUndoRegistration()
    {

    }

    public bool isUndoRegistrationEnabled()
    {
        return false;
    }
}

namespace XboxLiveWP7Sample {
    public class AchievementListItem : UIElement {
        private CCSprite picture;
        private CCSprite lockedPicture;
        protected SharpDX.Xna.Framework.GamerServices.Achievement achievement;
        protected SpriteFont spriteFont;
        protected SpriteFont spriteFont2;

        private Vector2 picturePosition;
        private Vector2 scorePosition;
        private Vector2 earnedPosition;
        private Vector2 namePosition;
        private Vector2 descriptionPosition;

        private string nameText;
        private string descriptionText;
        private string earnedText;
        private string scoreText;

        /// <summary>
        /// The picture sprite is looked up by the achievement key plus .png, and lockedPicture
        /// refers to that same sprite.
        /// </summary>
        public AchievementListItem(GraphicsDevice device, SharpDX.Xna.Framework.GamerServices.Achievement a, SpriteFont font, SpriteFont font2) {
            this.achievement = a;

            this.spriteFont = font;
            this.spriteFont2 = font2;
            this.picture = CCSprite.spriteWithSpriteFrameName(a.Key + ".png");
            this.lockedPicture = this.picture;
        }

        protected override void Measure() {
            Rectangle bounds = new Rectangle((int) this.position.X, (int)this.position.Y, (int)(this.position.X + this.size.X), (int) (this.position.Y + this.size.Y));
            int pictureAreaWidth = 74;
            float pictureScale = 0.625f;

            // Centres the picture in a 74 pixel column at scale 0.625. A 64 pixel wide sprite
            // takes 40 pixels, giving an x of bounds.X + 17. Vertically it is centred in the row,
            // and a null picture centres a zero size.
            this.picturePosition = new Vector2(bounds.X + (pictureAreaWidth - (this.picture == null ? 0 : this.picture.ContentSize.width*pictureScale)) / 2, bounds.Y + (bounds.Height - (this.picture == null ? 0 : this.picture.ContentSize.height*pictureScale)) / 2);
            // At a 150 percent display resolution scale the picture moves 30 pixels right.
            if ((int)Windows.Graphics.Display.DisplayProperties.ResolutionScale == 150) {
                this.picturePosition.X += 30;
            }

            // Width reserved for the score column: 100 by default, widened to 110 for Spanish and
            // to 130 for Brazilian Portuguese.
            int rightGap = 100;
            if (NSObject.CurrentLanguage == "es") {
                rightGap = 110;
            }
            if (NSObject.CurrentCultureName == "pt-br") {
                rightGap = 130;
            }

            this.scoreText = achievement.GamerScore + "G";
            // Right-aligns the score: the rightGap terms cancel, apart from rounding, to bounds.X
            // + bounds.Width minus the text width, so a 30 pixel score ends at the right edge.
            // Vertically, the score and earned lines together are centred in the row.
            this.scorePosition = new Vector2(bounds.X + bounds.Width - rightGap + (int)(rightGap - spriteFont.MeasureString(this.scoreText).X), (bounds.Y + (bounds.Height - spriteFont.LineSpacing - spriteFont.LineSpacing) / 2));

            this.earnedText = achievement.IsEarned ? NSObject.NSLocalizedString("Acquired", "Achievements screen") : NSObject.NSLocalizedString("Locked", "Achievements screen");
            // Replaces this one localized result with a different word before layout.
            if (this.earnedText == "Travado") {
                this.earnedText = "Bloqueada";
            }
            // Right-aligned the same way as the score, one score line below it.
            this.earnedPosition = new Vector2(bounds.X + bounds.Width - rightGap + (int)(rightGap - (achievement.IsEarned ? this.spriteFont2 : this.spriteFont2).MeasureString(this.earnedText).X), this.scorePosition.Y + spriteFont.LineSpacing);

            int descWidth = bounds.Width - pictureAreaWidth - rightGap;
            // Earned achievements show their description, unearned visible ones show how to earn
            // them, and hidden ones get fixed secret text.
            if (achievement.IsEarned) {
                this.nameText = achievement.Name;
                this.descriptionText = achievement.Description;
            } else if (achievement.DisplayBeforeEarned) {
                this.nameText = achievement.Name;
                this.descriptionText = achievement.HowToEarn;
            } else {
                this.nameText = "Secret";
                this.descriptionText = "Continue playing to unlock this secret achievement.";
            }
            // Wrapped to the width left between the picture column and the score column, so the
            // height measured below covers every wrapped line.
            this.descriptionText = WordWrap(this.descriptionText, descWidth, this.spriteFont2);

            // Centres the name line and the wrapped description block together; the description
            // starts one line below the name, pulled up 4 pixels.
            this.namePosition = new Vector2(bounds.X + pictureAreaWidth, bounds.Y + (int)(bounds.Height - spriteFont.LineSpacing - spriteFont2.MeasureString(this.descriptionText).Y) / 2);
            this.descriptionPosition = new Vector2(this.namePosition.X, this.namePosition.Y + spriteFont.LineSpacing - 4);
        }

        public void Draw(SpriteBatch spriteBatch,Vector2 position) {
            if (!IsVisible)
            {
                return;
            }
            
            base.Draw(spriteBatch);
            if (this.picture != null) {
                float SCALE = 1.6f;

                // Converts to cocos2d coordinates by scaling by 1.6 and flipping against a 768
                // high screen, since cocos2d's y runs upward. For example, a y of 100 becomes 768
                // - 160 = 608, and the (0,1) anchor puts the sprite's top-left corner there.
                this.picture.Position = new CGPoint((this.picturePosition.X + position.X) * SCALE, 768 - (this.picturePosition.Y + position.Y) * SCALE);
                this.picture.AnchorPoint = new CGPoint(0,1);
                this.picture.Scale = 1.2f;
                // Unearned pictures are tinted to 96 grey instead of drawn in full colour.
                this.picture.Color = achievement.IsEarned ? new ccColor3B(255,255,255) : new ccColor3B(96,96,96);
                this.picture.visit();
            }
            spriteBatch.DrawString(spriteFont, this.scoreText, this.scorePosition + position, achievement.IsEarned ? Color.White : Color.DarkGray);
            spriteBatch.DrawString(achievement.IsEarned ? this.spriteFont2 : this.spriteFont2, this.earnedText, this.earnedPosition + position, achievement.IsEarned ? Color.White : Color.DarkGray);
            spriteBatch.DrawString(spriteFont, this.nameText, this.namePosition + position, achievement.IsEarned ? Color.White : Color.DarkGray);
            spriteBatch.DrawString(spriteFont2, this.descriptionText, this.descriptionPosition + position, Color.DarkGray);
        }
    }
}
