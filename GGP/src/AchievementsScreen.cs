/*
 * Shows the signed-in gamer's achievements as a scrolling list over a dimmed layer. LoadContent
 * loads fonts, builds the close button and starts the asynchronous fetch at once by calling
 * GamerSignedInCallback itself. GetAchievementsCallback then fills the item list and totals under
 * achievementsLockObject and moves to Ready. Update turns the polled touches into close clicks,
 * drags and momentum on yOffset, clamped to yOffsetMax. Draw renders the header, the visible items
 * and the buttons, and recomputes yOffsetMax from the item bottoms, so the limit Update applies
 * comes from the previous drawn frame.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Toolkit;
using SharpDX.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XboxLiveWP7Sample;

public class AchievementsScreen : XboxLiveScreen
{
    /// <summary>
    /// Moves from WaitingForSignIn to WaitingForAchivements and then to Ready, or to Error if the
    /// fetch fails; every state except Ready draws the fetching message.
    /// </summary>
    private enum GameState
    {
        Error,
        WaitingForSignIn,
        WaitingForAchivements,
        Ready,
    }

    private const float TOP_Y_OFFSET = 20f;
    private const float POSTHEADER_Y_OFFSET = 5f;
    private const int COLUMN_WIDTH = 550;
    private const float Deceleration = 500f;
    private const float MaxVelocity = 2000f;

    private SpriteBatch spriteBatch;
    private SpriteFont mainFont;
    private SpriteFont detailFont;
    private SpriteFont titleFont;
    private Texture2D closeTexture;

    private List<SharpDX.Xna.Framework.GamerServices.Achievement> achievements;
    private int earnedGamerScore;
    private int maxGamerScore;
    private int earnedAchievements;
    private int maxAchievements;

    private XboxLiveWP7Sample.Button exitButton;

    /// <summary>
    /// Scroll distance in pixels from the top; Update keeps it between 0 and yOffsetMax, and Draw
    /// shifts the content up by it.
    /// </summary>
    private float yOffset;
    private float yOffsetExtra;
    /// <summary>
    /// Scroll speed in pixels per second, positive when content moves up; capped at MaxVelocity and
    /// decayed while no finger is down.
    /// </summary>
    private float ySpeed;
    /// <summary>
    /// Largest allowed yOffset, recomputed in each Ready frame of Draw; it stays 0 before that, so
    /// nothing scrolls while data is being fetched.
    /// </summary>
    private float yOffsetMax;

    /// <summary>
    /// Guards achievementList and the totals, which GetAchievementsCallback rewrites while Draw may
    /// be reading the list.
    /// </summary>
    private object achievementsLockObject = new object();
    private List<AchievementListItem> achievementList = new List<AchievementListItem>();
    private GameState gamestate = GameState.WaitingForSignIn;

    public static AchievementsScreen node()
    {
        // Creates an instance, runs init and returns it autoreleased.
        return ((AchievementsScreen)new AchievementsScreen().init()).autorelease();
    }

    private int X_OFFSET
    {
        // With the fixed 800-pixel viewport this is (800 - 550) / 2 = 125.
        get { return (int)(ViewportBounds.Width - COLUMN_WIDTH) / 2; }
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);

        if (NSObject.CurrentCultureName == "zh-cn")
        {
            mainFont = Content.Load<SpriteFont>("Droid Sans Fallback37pt");
            titleFont = Content.Load<SpriteFont>("Droid Sans Fallback45pt");
            detailFont = Content.Load<SpriteFont>("Droid Sans Fallback30pt");
        }
        else
        {
            mainFont = Content.Load<SpriteFont>("XboxLiveMainFont");
            titleFont = Content.Load<SpriteFont>("XboxLiveTitleFont");
            detailFont = Content.Load<SpriteFont>("XboxLiveDetailFont");
        }
        closeTexture = Content.Load<Texture2D>("Close");

        RectangleF viewport = ViewportBounds;

        exitButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, "X");
        exitButton.Size = new Vector2(35f, 35f);
        // Right-aligned with a 30-pixel margin: X is 800 - 35 - 30 = 735, Y is TOP_Y_OFFSET.
        exitButton.Position = new Vector2(viewport.Width - exitButton.Size.X - 30f, TOP_Y_OFFSET);
        exitButton.OnClick += new XboxLiveWP7Sample.Button.ClickEventHandler(OnExitButtonClicked);
        // The button itself is hidden; Draw paints closeTexture at its position, and Update still
        // offers every touch to it through buttonList.
        exitButton.IsVisible = false;
        buttonList.Add(exitButton);

        // Calls the sign-in handler directly with a new gamer, so the fetch starts as soon as
        // content loads rather than waiting for a sign-in event.
        SignedInEventArgs args = new SignedInEventArgs { Gamer = new SignedInGamer() };
        GamerSignedInCallback(null, args);
    }

    public override void cleanup()
    {
        base.cleanup();
    }

    protected override void Update(GameTime gameTime)
    {
        base.Update(gameTime);

        // Zero or one touch, built by the base class from the layer's own touch events.
        List<TouchLocation> touches = GetTouchPanelState();
        bool handled = false;

        foreach (TouchLocation touch in touches)
        {
            foreach (XboxLiveWP7Sample.Button button in buttonList)
            {
                // Every button sees the touch, and handled records whether any of them claimed it.
                handled |= button.HandleTouch(touch);
            }

            // generous hit area around the close button
            if (!handled && touch.State == TouchLocationState.Pressed
                && touch.Position.X > exitButton.Position.X - 15f
                && touch.Position.X < exitButton.Position.X + exitButton.Size.X + 15f
                && touch.Position.Y < exitButton.Position.Y + exitButton.Size.Y + 10f)
            {
                // Reached on a fresh press that no button claimed, inside a widened box: with the
                // button at X 735 and width 35, that is X 720 to 785 and any Y above 65.
                OnExitButtonClicked(this);
                handled = true;
            }

            TouchLocation previous;
            if (!handled && touch.State == TouchLocationState.Moved && touch.TryGetPreviousLocation(out previous))
            {
                // Moving the finger up gives a negative delta.Y, which raises yOffset and scrolls
                // the list up.
                Microsoft.Xna.Framework.Vector2 delta = touch.Position - previous.Position;
                yOffset -= delta.Y;
                if (gameTime.ElapsedGameTime.TotalSeconds > 0)
                {
                    // Half the finger speed becomes momentum: a 12-pixel upward drag in a 1/60 s
                    // frame gives 0.5 * 12 * 60 = 360 pixels per second; the zero-time check
                    // avoids a division by zero.
                    ySpeed = 0.5f * -delta.Y / (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                handled = true;
            }
        }

        // Caps momentum at 2000 pixels per second in either direction.
        if (Math.Abs(ySpeed) > MaxVelocity)
        {
            ySpeed = Math.Sign(ySpeed) * MaxVelocity;
        }

        // keep scrolling and slow down when the finger is lifted
        if (touches.Count == 0)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            yOffset += ySpeed * elapsed;
            // Friction grows with speed: at 1000 px/s and 1/60 s the step is (100 + 2000) / 60 =
            // 35, leaving 965; once a step exceeds the remaining speed, the speed snaps to 0
            // instead of reversing.
            float deceleration = (100f + 2f * Math.Abs(ySpeed)) * elapsed;
            if (Math.Abs(ySpeed) < deceleration)
            {
                ySpeed = 0f;
            }
            else
            {
                ySpeed -= Math.Sign(ySpeed) * deceleration;
            }
        }

        // Reaching either end stops the momentum as well as clamping the offset.
        if (yOffset < 0f)
        {
            yOffset = 0f;
            ySpeed = 0f;
        }
        if (yOffset > yOffsetMax)
        {
            yOffset = yOffsetMax;
            ySpeed = 0f;
        }
    }

    protected override void Draw(GameTime gameTime)
    {
        // The title starts TOP_Y_OFFSET above the scrolled top, so the header scrolls with the
        // list; yOffsetExtra pushes further in the direction of yOffset's sign.
        Vector2 position = new Vector2(X_OFFSET, TOP_Y_OFFSET - (int)(yOffset + Math.Sign(yOffset) * yOffsetExtra));

        spriteBatch.Begin();

        RectangleF viewport = ViewportBounds;

        spriteBatch.DrawString(titleFont, NSObject.NSLocalizedString("Achievements", "Achievements screen").ToLower(), position, Microsoft.Xna.Framework.Color.White);
        spriteBatch.Draw(closeTexture, exitButton.Position, Microsoft.Xna.Framework.Color.White);

        switch (gamestate)
        {
            case GameState.Error:
            case GameState.WaitingForSignIn:
            case GameState.WaitingForAchivements:
                string fetching = NSObject.NSLocalizedString("Fetching data...", "Achievements screen");
                // Centred horizontally at mid-height; Error falls through to this case as well, so
                // a failed fetch keeps showing this text.
                position.X = (int)((viewport.Width - mainFont.MeasureString(fetching).X) / 2f);
                position.Y = viewport.Height / 2f;
                spriteBatch.DrawString(mainFont, fetching, position, Microsoft.Xna.Framework.Color.White);
                break;

            case GameState.Ready:
                // The summary line sits one title line plus 5 pixels below the title.
                position.Y += titleFont.LineSpacing + POSTHEADER_Y_OFFSET;

                string score = earnedGamerScore + " / " + maxGamerScore + " G";
                // Right-aligned so the score text ends at the column's right edge.
                position.X = X_OFFSET + COLUMN_WIDTH - mainFont.MeasureString(score).X;
                spriteBatch.DrawString(mainFont, score, position, Microsoft.Xna.Framework.Color.White);

                position.X = X_OFFSET + 10;
                string format = NSObject.NSLocalizedString("<NUMBER> / <TOTAL> achievements", "Achievements screen");
                // Translations keep the <NUMBER> and <TOTAL> markers, which become the
                // composite-format slots {0} and {1}.
                format = format.Replace("<NUMBER>", "{0}").Replace("<TOTAL>", "{1}");
                spriteBatch.DrawString(mainFont, string.Format(format, earnedAchievements, maxAchievements), position, Microsoft.Xna.Framework.Color.White);

                // Starts from the summary line; the loop then raises it to the lowest item bottom.
                yOffsetMax = position.Y;
                lock (achievementsLockObject)
                {
                    foreach (AchievementListItem item in achievementList)
                    {
                        // Only items with some part between 0 and 480 after the shift are drawn; a
                        // 75-high item at Y 600 appears once yOffset exceeds 120.
                        if (item.Position.Y - yOffset > -item.Size.Y && item.Position.Y - yOffset < 480f)
                        {
                            item.Draw(spriteBatch, new Vector2(0f, -yOffset));
                        }

                        // Bottoms count even for items that are not drawn, so the scroll limit
                        // covers the whole list.
                        float bottom = item.Position.Y + item.Size.Y;
                        if (bottom > yOffsetMax)
                        {
                            yOffsetMax = bottom;
                        }
                    }
                }

                // Subtracts one viewport height: ten items end at 95 + 10 * 75 = 845, giving a
                // limit of 365, while lists shorter than the screen get 0.
                yOffsetMax -= 480f;
                if (yOffsetMax < 0f)
                {
                    yOffsetMax = 0f;
                }
                break;
        }

        // Ends the batch before the buttons draw themselves with the same spriteBatch.
        spriteBatch.End();

        foreach (XboxLiveWP7Sample.Button button in buttonList)
        {
            button.Draw(spriteBatch);
        }

        base.Draw(gameTime);
    }

    protected void OnExitButtonClicked(object sender)
    {
        backButtonClick();
    }

    /// <summary>
    /// Acts only while waiting for sign-in, so a second call cannot start a second fetch; the gamer
    /// travels as the async state to GetAchievementsCallback.
    /// </summary>
    protected void GamerSignedInCallback(object sender, SignedInEventArgs args)
    {
        SignedInGamer gamer = args.Gamer;
        if (gamer != null && gamestate == GameState.WaitingForSignIn)
        {
            gamestate = GameState.WaitingForAchivements;
            gamer.BeginGetAchievements(GetAchievementsCallback, gamer);
        }
    }

    protected void GetAchievementsCallback(IAsyncResult result)
    {
        // Without the gamer from the async state the result cannot be ended, so the callback
        // returns and the state stays WaitingForAchivements.
        SignedInGamer gamer = result.AsyncState as SignedInGamer;
        if (gamer == null)
        {
            return;
        }

        lock (achievementsLockObject)
        {
            // List and totals are reset first, so a repeated fetch does not add to old numbers.
            achievementList.Clear();
            maxGamerScore = 0;
            earnedGamerScore = 0;
            maxAchievements = 0;
            earnedAchievements = 0;

            try
            {
                achievements = gamer.EndGetAchievements(result);
            }
            catch (Exception)
            {
                // On failure the list stays empty and Draw keeps showing the fetching text.
                gamestate = GameState.Error;
                return;
            }
            for (int i = 0; i < achievements.Count; i++)
            {
                SharpDX.Xna.Framework.GamerServices.Achievement achievement = achievements[i];
                // Achievements without DisplayBeforeEarned are left out of both the list and the
                // totals, even when earned.
                if (achievement.DisplayBeforeEarned)
                {
                    maxGamerScore += achievement.GamerScore;
                    maxAchievements++;
                    if (achievement.IsEarned)
                    {
                        earnedGamerScore += achievement.GamerScore;
                        earnedAchievements++;
                    }

                    AchievementListItem item = new AchievementListItem(GraphicsDevice, achievement, mainFont, detailFont);
                    item.Size = new Vector2(COLUMN_WIDTH, 75f);
                    // Items stack 75 pixels apart from Y 95 in list order (95, 170, 245 and so
                    // on); Draw shifts them by yOffset.
                    item.Position = new Vector2(X_OFFSET, 95f + achievementList.Count * item.Size.Y);
                    achievementList.Add(item);
                }
            }

            // Set only after every item and total has been filled in.
            gamestate = GameState.Ready;
        }
    }
}
