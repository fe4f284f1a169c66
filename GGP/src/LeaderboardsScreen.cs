/*
 * Shows a leaderboard screen where three selection buttons pick a leaderboard by id, a table lists
 * each entry's gamertag and BestScore, and Page Up/Page Down step through results ten at a time. A
 * GameState field drives the flow. Update waits for a signed-in gamer, then loads the initial id.
 * LoadLeaderboard and the paging handlers start asynchronous reads on the UI dispatcher, and their
 * callbacks set button visibility and move to ViewingLeaderboard or Error. Draw picks a status
 * message or the table from that state, and touches go to the shared button list, with a wider hit
 * zone for the close button.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SharpDX.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XboxLiveWP7Sample;
using Vector2 = SharpDX.Vector2;
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using SpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

public class LeaderboardsScreen : XboxLiveScreen
{
    /// <summary>
    /// Entries requested per read; passed to BeginRead as the page size.
    /// </summary>
    private const int LeaderboardPageSize = 10;
    private const float TITLE_Y_OFFSET = 25f;

    /// <summary>
    /// Right edge, in pixels from screenPosition.X, that the score column is right-aligned to; the
    /// status message is also centered within this width.
    /// </summary>
    private const int tableWidth = 450;

    //
    // XNA data members
    //
    SpriteBatch spriteBatch;
    SpriteFont mainFont;
    SpriteFont detailFont;
    SpriteFont titleFont;
    Texture2D closeTexture;

    //
    // UI elements
    //
    XboxLiveWP7Sample.Button exitButton, bestScoresButton, bestScoresButton2, bestScoresButton3, bestTimesButton;
    XboxLiveWP7Sample.Button pageUpButton, pageDownButton;

    /// <summary>
    /// Reader from the latest accepted read; the table lists its Entries and the paging handlers
    /// call BeginPageUp/BeginPageDown on it, so it must be set before ViewingLeaderboard or any
    /// page click.
    /// </summary>
    LeaderboardReader leaderboardReader;
    /// <summary>
    /// Left margin added to the title, table and status positions; the Y of 0 leaves their own
    /// vertical offsets unchanged.
    /// </summary>
    Vector2 screenPosition = new Vector2(40, 0);

    /// <summary>
    /// Leaderboard id loaded automatically once a signed-in gamer appears: 0 is Global Scores, 1
    /// Best Distance, 2 Most Coins.
    /// </summary>
    int InitialLeaderboardId;

    /// <summary>
    /// Wrapped and centered error message, built on the first Error frame and reused afterwards.
    /// </summary>
    string errorStatusText;

    /// <summary>
    /// init stores the id before the base init runs, and the new screen is autoreleased before
    /// being returned.
    /// </summary>
    public static LeaderboardsScreen node(int leaderboardId = 0)
    {
        return ((LeaderboardsScreen)new LeaderboardsScreen().init(leaderboardId)).autorelease();
    }
    public object init(int leaderboardId)
    {
        this.InitialLeaderboardId = leaderboardId;
        return base.init();
    }

    protected override void Initialize()
    {
        base.Initialize();
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);

        // For the zh-cn culture, three other font assets fill the same main, title and detail
        // roles.
        if (CurrentCultureName == "zh-cn")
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

        RectangleF bounds = ViewportBounds;

        // initially the buttons will appear at y = 105
        float buttonY = 105;

        // button size settings
        Vector2 buttonSize = new Vector2(250, 45);
        float buttonHorizontalOffset = 15;
        float buttonVerticalOffset = 10;

        // Vertical step between stacked buttons: 45 + 10 = 55 pixels.
        float buttonOffset = buttonSize.Y + buttonVerticalOffset;

        // Buttons are right-aligned 15 pixels from the viewport edge; on a 480-wide viewport, X =
        // 480 - 250 - 15 = 215.
        Vector2 buttonPosition = new Vector2(bounds.Width - buttonSize.X - buttonHorizontalOffset, buttonY);

        bestTimesButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, NSLocalizedString("Global Scores", "Leaderboards screen"));
        bestTimesButton.Position = buttonPosition;
        bestTimesButton.Size = buttonSize;
        // Selection buttons start hidden; Update shows them once a gamer is signed in.
        bestTimesButton.IsVisible = false;
        // Each selection button loads its own leaderboard id, and LoadLeaderboard latches the
        // button that matches.
        bestTimesButton.OnClick += delegate(Object o) { LoadLeaderboard(0); };
        buttonPosition.Y += buttonOffset;
        buttonList.Add(bestTimesButton);

        bestScoresButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, NSLocalizedString("Best Distance", "Leaderboards screen"));
        bestScoresButton.Position = buttonPosition;
        bestScoresButton.Size = buttonSize;
        bestScoresButton.IsVisible = false;
        bestScoresButton.OnClick += delegate(Object o) { LoadLeaderboard(1); };
        buttonPosition.Y += buttonOffset;
        buttonList.Add(bestScoresButton);

        bestScoresButton2 = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, NSLocalizedString("Most Coins", "Leaderboards screen"));
        bestScoresButton2.Position = buttonPosition;
        bestScoresButton2.Size = buttonSize;
        bestScoresButton2.IsVisible = false;
        bestScoresButton2.OnClick += delegate(Object o) { LoadLeaderboard(2); };
        buttonPosition.Y += buttonOffset;
        buttonList.Add(bestScoresButton2);

        // An extra 55 + 10 pixel gap separates the paging buttons: selection buttons sit at Y 105,
        // 160 and 215, Page Up at 335 and Page Down at 390.
        buttonPosition.Y += buttonOffset;
        buttonPosition.Y += 10;

        pageUpButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, NSLocalizedString("Page Up", "Leaderboards screen"));
        pageUpButton.Position = buttonPosition;
        pageUpButton.Size = buttonSize;
        // Paging buttons stay hidden until a read callback reports that the reader can page in
        // that direction.
        pageUpButton.IsVisible = false;
        pageUpButton.OnClick += OnPageUpButtonClicked;
        buttonPosition.Y += buttonOffset;
        buttonList.Add(pageUpButton);

        pageDownButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, NSLocalizedString("Page Down", "Leaderboards screen"));
        pageDownButton.Position = buttonPosition;
        pageDownButton.Size = buttonSize;
        pageDownButton.IsVisible = false;
        pageDownButton.OnClick += OnPageDownButtonClicked;
        buttonPosition.Y += buttonOffset;
        buttonList.Add(pageDownButton);

        exitButton = new XboxLiveWP7Sample.Button(GraphicsDevice, mainFont, "X");
        exitButton.Size = new Vector2(35, 35);
        // Placed 30 pixels in from the right edge and 20 from the top, so for the 35-pixel button
        // X = width - 65.
        exitButton.Position = new Vector2(bounds.Width - exitButton.Size.X - 30, 20);
        exitButton.OnClick += OnExitButtonClicked;
        exitButton.IsVisible = false;
        buttonList.Add(exitButton);

        // Resets the state so Update waits for sign-in again whenever content is loaded.
        gameState = GameState.WaitingForSignIn;
    }

    private enum GameState
    {
        Error,
        WaitingForSignIn,
        WaitingForLeaderboard,
        ViewingLeaderboard,
        Idle
    }

    private GameState gameState = GameState.WaitingForSignIn;

    protected override void Update(GameTime gameTime)
    {
        // Runs only while waiting for sign-in; LoadLeaderboard switches the state to
        // WaitingForLeaderboard, so this block fires once per wait.
        if (gameState == GameState.WaitingForSignIn && Gamer.SignedInGamers.Count > 0)
        {
            if (bestScoresButton != null)
            {
                bestScoresButton.IsVisible = true;
            }

            if (bestScoresButton2 != null)
            {
                bestScoresButton2.IsVisible = true;
            }

            if (bestScoresButton3 != null)
            {
                bestScoresButton3.IsVisible = true;
            }

            if (bestTimesButton != null)
            {
                bestTimesButton.IsVisible = true;
            }

            LoadLeaderboard(InitialLeaderboardId);
        }

        List<TouchLocation> touches = this.GetTouchPanelState();
        bool handled = false;


        // Every touch is offered to every button; once any button accepts a touch, handled stays
        // true for the rest of this frame.
        foreach (TouchLocation touch in touches)
        {
            foreach (XboxLiveWP7Sample.Button button in buttonList)
            {
                handled |= button.HandleTouch(touch);
            }


            // Only a fresh press that no button took gets the enlarged close-button test.
            if (!handled && touch.State == TouchLocationState.Pressed)
            {
                // Some buttons are hard to hit on the phone because
                // the user needs to use a really small target and
                // also is usually using their finger.  This checks
                // to see if one of these buttons have been pressed
                // and also adds a few pixel buffer to the button
                // hit detection to make it easier for the user.
                // (The right and top edges already have a buffer acceptable
                // for the user)

                if (touch.Position.X > exitButton.Position.X - 15
                    && touch.Position.X < exitButton.Position.X + exitButton.Size.X + 15
                    && touch.Position.Y < exitButton.Position.Y + exitButton.Size.Y + 10)
                {
                    // The zone reaches 15 pixels past each side of the button and 10 below it,
                    // with no top limit; for the exit button at X = width - 65, Y = 20, it covers
                    // X from width - 80 to width - 15 and any Y below 65.
                    OnExitButtonClicked(this);
                    handled = true;
                }

            }
        }

        base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
        // After screenPosition is added, the lowercased title lands at (40, 25).
        Vector2 titlePosition = new Vector2(0, TITLE_Y_OFFSET);
        RectangleF bounds = ViewportBounds;

        spriteBatch.Begin();
        spriteBatch.DrawString(
            titleFont,
            NSLocalizedString("Leaderboards", "Leaderboards screen").ToLower(),
            titlePosition + screenPosition,
            Microsoft.Xna.Framework.Color.White);

        //
        // Draw the exit button
        //
        spriteBatch.Draw(closeTexture,
                         exitButton.Position,
                         Microsoft.Xna.Framework.Color.White);

        //
        // Draw the status text
        //
        String statusText = null;
        switch (gameState)
        {
            case GameState.Error:
                // Wrapping to 400 pixels and center alignment run once; later Error frames reuse
                // the cached string.
                if (errorStatusText == null)
                {
                    errorStatusText = NSLocalizedString("Unable to connect to Xbox at this time. Please check your connection.", "Leaderboards screen");
                    errorStatusText = UIElement.WordWrap(errorStatusText, 400, mainFont);
                    errorStatusText = CCLabel.ApplyTextAlignment(errorStatusText, mainFont, UITextAlignment.Center);
                }

                statusText = errorStatusText;

                break;

            // Both waiting states show the same fetching message.
            case GameState.WaitingForSignIn:
            case GameState.WaitingForLeaderboard:
                statusText = NSLocalizedString("Fetching data...", "Leaderboards screen");
                break;

            case GameState.ViewingLeaderboard:
                // The table draws itself here; statusText stays null, so the status block below is
                // skipped.
                DrawBestScoreLeaderboard();
                break;
        }

        if (!String.IsNullOrEmpty(statusText))
        {
            // Centers the text horizontally within the table width and vertically in the viewport,
            // truncated to whole pixels; a 200-pixel-wide message gets X = 40 + (450 - 200) / 2 =
            // 165.
            Vector2 statusDrawPosition = new Vector2(
                (int)(screenPosition.X + ((float)tableWidth - mainFont.MeasureString(statusText).X) / 2),
                (int)((bounds.Height - mainFont.MeasureString(statusText).Y) / 2));

            spriteBatch.DrawString(mainFont, statusText, statusDrawPosition, Microsoft.Xna.Framework.Color.White);
        }

        spriteBatch.End();

        //
        // Draw the buttons
        //
        for (int i = 0; i < buttonList.Count; i++)
        {
            // The exit button is in buttonList too, so it is drawn here as well as by the
            // closeTexture draw above.
            buttonList[i].Draw(spriteBatch);
        }

        base.Draw(gameTime);
    }

    protected void DrawBestScoreLeaderboard()
    {
        Microsoft.Xna.Framework.Color titleColour = Microsoft.Xna.Framework.Color.DarkGray;
        Microsoft.Xna.Framework.Color localGamerColour = Microsoft.Xna.Framework.Color.Yellow;

        string drawString;

        // Header row sits at Y = 100; gamertags are left-aligned at X 0 and scores end at
        // tableWidth.
        Vector2 position = new Vector2(0, 100);

        spriteBatch.DrawString(mainFont, NSLocalizedString("Gamer", "Leaderboards screen"), position + screenPosition, titleColour);

        drawString = NSLocalizedString("Highscore", "Leaderboards screen");
        position.X = tableWidth - mainFont.MeasureString(drawString).X;

        spriteBatch.DrawString(mainFont, drawString, position + screenPosition, titleColour);

        // Rows advance by the main font's line spacing even though entries use detailFont.
        position.Y += mainFont.LineSpacing;

        // Reached only in ViewingLeaderboard, which the read callback enters only after assigning
        // leaderboardReader.
        LeaderboardReader scoreBoard = leaderboardReader;

        for (int i = 0; i < scoreBoard.Entries.Count; i++)
        {
            LeaderboardEntry entry = scoreBoard.Entries[i];

            Microsoft.Xna.Framework.Color drawColour;

            // Rows belonging to the first signed-in gamer are highlighted yellow by gamertag
            // comparison.
            if (entry.Gamer.Gamertag == Gamer.SignedInGamers[0].Gamertag)
            {
                drawColour = localGamerColour;
            }
            else
            {
                drawColour = Microsoft.Xna.Framework.Color.White;
            }

            position.X = 0;
            spriteBatch.DrawString(detailFont, entry.Gamer.Gamertag, position + screenPosition, drawColour);

            // Score is the BestScore column read as a 32-bit integer; a score string 60 pixels
            // wide starts at X = 450 - 60 = 390 before the margin.
            drawString = entry.Columns.GetValueInt32("BestScore").ToString();
            position.X = tableWidth - detailFont.MeasureString(drawString).X;
            spriteBatch.DrawString(detailFont, drawString, position + screenPosition, drawColour);

            position.Y += mainFont.LineSpacing;
        }
    }

    protected void OnExitButtonClicked(object sender)
    {
        backButtonClick();
    }

    protected void LoadLeaderboard(int leaderboardId)
    {
        // Hide the Page Up and Page Down buttons
        pageUpButton.IsVisible = false;
        // Paging stays hidden until the new read reports which directions are available.
        pageDownButton.IsVisible = false;

        // Update the Leaderboard buttons (to show which is live)
        if (bestScoresButton != null)
        {
            // Latching marks only the button whose id matches; with id 2, only Most Coins is
            // latched.
            bestScoresButton.IsLatched = (leaderboardId == 1);
        }
        if (bestScoresButton2 != null)
        {
            bestScoresButton2.IsLatched = (leaderboardId == 2);
        }
        if (bestScoresButton3 != null)
        {
            bestScoresButton3.IsLatched = (leaderboardId == 3);
        }
        if (bestTimesButton != null)
        {
            bestTimesButton.IsLatched = (leaderboardId == 0);
        }

        gameState = GameState.WaitingForLeaderboard;
        // Recorded so LeaderboardReadCallback can drop results from earlier requests.
        currentlyLoadingLeaderboardId = leaderboardId;

        // The read starts on the UI dispatcher, with the gamer passed as the async state.
        XNAGlue.UIDispatcher.BeginInvoke(() =>
        {
            SignedInGamer gamer = Gamer.SignedInGamers[0];

            // Reads the BestScoreLifeTime key for the given id and asks for LeaderboardPageSize
            // entries.
            LeaderboardReader.BeginRead(LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, leaderboardId),
                                        gamer,
                                        LeaderboardPageSize,
                                        LeaderboardReadCallback,
                                        gamer);
        });
    }

    private int currentlyLoadingLeaderboardId = 0;

    protected void LeaderboardReadCallback(IAsyncResult result)
    {
        try
        {
            LeaderboardReader localLeaderboardReader = LeaderboardReader.EndRead(result);

            // is this the latest request the user has made?  we only want to show the latest
            if (currentlyLoadingLeaderboardId != localLeaderboardReader.LeaderboardIdentity.GameMode)
            {
                // A stale result leaves here, before the selection buttons are re-shown below;
                // tapping id 1 then id 2 quickly discards the id 1 result, because its GameMode of
                // 1 no longer matches.
                return;
            }

            leaderboardReader = localLeaderboardReader;

            // Paging buttons follow what the reader reports for the page just read.
            pageUpButton.IsVisible = leaderboardReader.CanPageUp;
            pageDownButton.IsVisible = leaderboardReader.CanPageDown;

            gameState = GameState.ViewingLeaderboard;
        }
        catch (Exception)
        {
            // Any exception from EndRead shows the connection error and hides paging.
            gameState = GameState.Error;
            pageUpButton.IsVisible = false;
            pageDownButton.IsVisible = false;
        }

        // Selection buttons are re-shown after both success and error, so another leaderboard can
        // be chosen.
        if (bestScoresButton != null)
        {
            bestScoresButton.IsVisible = true;
        }

        if (bestScoresButton2 != null)
        {
            bestScoresButton2.IsVisible = true;
        }

        if (bestScoresButton3 != null)
        {
            bestScoresButton3.IsVisible = true;
        }

        if (bestTimesButton != null)
        {
            bestTimesButton.IsVisible = true;
        }
    }

    protected void OnPageUpButtonClicked(object sender)
    {
        // The paging request is posted to the UI dispatcher, like the initial read.
        XNAGlue.UIDispatcher.BeginInvoke(() =>
        {
            real_OnPageUpButtonClicked(sender);
        });
    }

    protected void real_OnPageUpButtonClicked(object sender)
    {
        SignedInGamer gamer = Gamer.SignedInGamers[0];
        // Hiding paging and entering WaitingForLeaderboard keeps the fetching message up until the
        // callback sets the next state.
        pageUpButton.IsVisible = false;
        pageDownButton.IsVisible = false;

        gameState = GameState.WaitingForLeaderboard;

        // The gamer goes in as async state; LeaderboardPageUpCallback continues only if it gets a
        // SignedInGamer back.
        leaderboardReader.BeginPageUp(LeaderboardPageUpCallback, gamer);
    }

    protected void OnPageDownButtonClicked(object sender)
    {
        XNAGlue.UIDispatcher.BeginInvoke(() =>
        {
            real_OnPageDownButtonClicked(sender);
        });
    }

    protected void real_OnPageDownButtonClicked(object sender)
    {
        // Same sequence as the page-up handler, but calls BeginPageDown on the current reader.
        SignedInGamer gamer = Gamer.SignedInGamers[0];
        pageUpButton.IsVisible = false;
        pageDownButton.IsVisible = false;

        gameState = GameState.WaitingForLeaderboard;

        leaderboardReader.BeginPageDown(LeaderboardPageDownCallback, gamer);
    }

    protected void LeaderboardPageUpCallback(IAsyncResult result)
    {
        SignedInGamer gamer = result.AsyncState as SignedInGamer;

        // Proceeds only when the async state is the SignedInGamer passed by the click handler.
        if (gamer != null)
        {
            try
            {
                // The existing reader is kept; no new reader is assigned.
                leaderboardReader.EndPageUp(result);

                pageUpButton.IsVisible = leaderboardReader.CanPageUp;
                pageDownButton.IsVisible = leaderboardReader.CanPageDown;

                gameState = GameState.ViewingLeaderboard;
            }
            catch (Exception)
            {
                // A paging failure leads to the same Error state as a failed initial read.
                gameState = GameState.Error;
                pageUpButton.IsVisible = false;
                pageDownButton.IsVisible = false;
            }

            if (bestScoresButton != null)
            {
                bestScoresButton.IsVisible = true;
            }

            if (bestScoresButton2 != null)
            {
                bestScoresButton2.IsVisible = true;
            }

            if (bestScoresButton3 != null)
            {
                bestScoresButton3.IsVisible = true;
            }

            if (bestTimesButton != null)
            {
                bestTimesButton.IsVisible = true;
            }
        }
    }

    protected void LeaderboardPageDownCallback(IAsyncResult result)
    {
        SignedInGamer gamer = result.AsyncState as SignedInGamer;

        // After EndPageDown, the same checks and state changes as the page-up callback apply.
        if (gamer != null)
        {
            try
            {
                leaderboardReader.EndPageDown(result);

                pageUpButton.IsVisible = leaderboardReader.CanPageUp;
                pageDownButton.IsVisible = leaderboardReader.CanPageDown;

                gameState = GameState.ViewingLeaderboard;
            }
            catch (Exception)
            {
                gameState = GameState.Error;
                pageUpButton.IsVisible = false;
                pageDownButton.IsVisible = false;
            }
        }
    }
}
