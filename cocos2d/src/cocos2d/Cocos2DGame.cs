/*
 * Runs a cocos2d scene graph inside a SharpDX Toolkit game loop and turns the loop's lifecycle
 * into UIApplication-style delegate selectors. The constructor registers the game and delegate
 * statically, and sets fullscreen landscape, a variable time step and the XnaTaskQueue component.
 * LoadContent initializes XNAGlue and the shared sprite batch, and on its first run only it sends
 * the delegate's launch selectors. Update polls the back button, pushes touches, ticks NSTimer and
 * advances the CCScheduler in fixed 1/60 s steps. Draw clears, resets render state and draws the
 * director's scene. The updatesSinceDraw counter links the two: after three updates with no Draw,
 * Update skips game work.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using SharpDX;
using DLCFramework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Tasks;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Info;
using Microsoft.Xbox;
using Microsoft.Xna.Framework.GamerServices;
using Windows.Storage;
using System.Windows;
using Windows.ApplicationModel;
namespace Cocos2D
{
    /// <summary>
    /// Every try block in this class catches only DummyException, so any other exception thrown
    /// inside still propagates to the caller.
    /// </summary>
    class DummyException : Exception { }

    public class Cocos2DGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Number of Update calls allowed between two Draw calls; past it Update skips all game
        /// work until Draw resets the count.
        /// </summary>
        const int maxUpdatesSinceDraw = 3;

        Stopwatch updateStopwatch = new Stopwatch();
        Stopwatch drawStopwatch = new Stopwatch();

        SharpDX.Toolkit.GraphicsDeviceManager graphics;
        UIApplicationDelegate appDelegate;
        public UIApplicationDelegate AppDelegate
        {
            get
            {
                return appDelegate;
            }
        }

        public SharpDX.Toolkit.GraphicsDeviceManager GraphicsDeviceManager
        {
            get
            {
                return graphics;
            }
        }

        /// <summary>
        /// Static so that XNAGlue.DrawFont can reach the sprite batch and device; LoadContent
        /// assigns both again on each reload.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.SpriteBatch batch;
        public static SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice;
        public static ContentManager contentManager;
        private XBoxLIVE xboxLive;

        public bool EnableClearColor = true;

        public static Cocos2DGame instance;

        /// <summary>
        /// Records whether foreground events were delivered, so delegate events fire once per
        /// inactive-to-active or active-to-inactive transition even if the platform repeats the
        /// callbacks.
        /// </summary>
        bool isActivated = false;
        internal static Microsoft.Xna.Framework.Graphics.SpriteFont debugFont;

        /// <summary>
        /// False until the first LoadContent gets past its device check; later loads take the
        /// reload path and do not send the launch selectors again.
        /// </summary>
        bool doneInit;

        public Cocos2DGame(UIApplicationDelegate appDelegate, bool enableXboxLive = false) : base()
        {
            instance = this;
            this.appDelegate = appDelegate;
            this.Content.RootDirectory = "Content";

            UIApplication._delegate = appDelegate;
            UIApplication._game = this;

            if(enableXboxLive)
            {
                xboxLive = new XBoxLIVE(); 
            }
            

            graphics = new SharpDX.Toolkit.GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;

            // XNAGlue.Init reads this in LoadContent: with it true, ScreenSize keeps
            // ScreenSizeInternal unswapped and glOrthof adds a quarter-turn rotation to the
            // projection.
            XNAGlue.hackPortrait = true;
            graphics.SupportedOrientations = SharpDX.Toolkit.Graphics.DisplayOrientation.LandscapeLeft | SharpDX.Toolkit.Graphics.DisplayOrientation.LandscapeRight;
		
            // 166667 ticks of 100 ns is about 16.67 ms; Update itself splits elapsed time into
            // 0.0166667 s scheduler ticks.
            this.TargetElapsedTime = System.TimeSpan.FromTicks(166667); // 60 fps

            IsFixedTimeStep = false;

            // XnaTaskQueue throws InvalidOperationException if one already exists, so a second
            // Cocos2DGame construction fails here; its queued actions run when base.Update updates
            // components.
            this.Components.Add(new XnaTaskQueue(this));

            // Only the instance depends on enableXboxLive; Update calls the static XBoxLIVE
            // helpers whatever the flag was.
            if (xboxLive != null){
                xboxLive.Initialize(this);
            }
        }

        public Microsoft.Xna.Framework.Graphics.PresentInterval PresentationInterval { get; set; }

        protected override void Initialize()
        {
            try
            {
                base.Initialize();
            }
            catch (DummyException)
            {
            }
        }

        /// <summary>
        /// base runs on every activation, but the foreground, time-change and became-active events
        /// go to the delegate only when switching from inactive, in that order.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs args)
        {
            try
            {
                base.OnActivated(sender, args);

                if (isActivated) return;

                isActivated = true;
                SentUIApplicationEvent("applicationWillEnterForeground");
                SentUIApplicationEvent("applicationSignificantTimeChange");
                SentUIApplicationEvent("applicationDidBecomeActive");
            }
            catch (DummyException)
            {
            }
        }

        /// <summary>
        /// When already inactive this returns before base.OnDeactivated; otherwise delegate events,
        /// the resign-active notification and the DLC state save all happen before base runs.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            try
            {
                if (!isActivated) return;

                isActivated = false;

                SentUIApplicationEvent("applicationWillResignActive");
                SentUIApplicationEvent("applicationDidEnterBackground");
                NSNotificationCenter.defaultCenter().postNotificationName("UIApplicationWillResignActiveNotification", null);
                if (DLCManager.Instance != null)
                {
                    DLCManager.Instance.SaveState();
                }

                base.OnDeactivated(sender, args);
            }
            catch (DummyException)
            {
            }
        }

        /// <summary>
        /// Same sequence as deactivation minus the DLC save; if the game was already deactivated,
        /// nothing is sent again and base.OnExiting is not called.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            try
            {
                if (!isActivated) return;

                isActivated = false;
                SentUIApplicationEvent("applicationWillResignActive");
                SentUIApplicationEvent("applicationDidEnterBackground");
                NSNotificationCenter.defaultCenter().postNotificationName("UIApplicationWillResignActiveNotification", null);

                base.OnExiting(sender, args);
            }
            catch (DummyException)
            {
            }
        }

        /// <summary>
        /// Performs the named selector on the delegate with the shared application as argument;
        /// returns false without sending when the delegate does not respond.
        /// </summary>
        private bool SentUIApplicationEvent(string name)
        {
            SEL sel = new SEL(name);
            if (appDelegate.respondsToSelector(sel))
            {
                appDelegate.performSelector(sel, UIApplication.sharedApplication());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accumulates text from DebugText calls; Update empties it at the start of each full step.
        /// </summary>
        static string debugText = "";
        public static void DebugText(string text)
        {
            debugText += text;
        }

        protected override void LoadContent()
        {
            // Nothing is loaded while no graphics device exists, and doneInit stays unchanged.
            if (this.GraphicsDevice == null) return;

            try
            {
                // doneInit doubles as the device-reset flag: on reloads Init only rebinds device
                // and content and keeps the existing projection.
                XNAGlue.Init(this.GraphicsDevice, this.Content, doneInit);

                batch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(this.GraphicsDevice);
                graphicsDevice = this.GraphicsDevice;

                debugFont = this.Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("DebugFont");

                // On a reload, content is reloaded onto the new device and the method stops before
                // the launch selectors.
                if (doneInit)
                {
                    this.Content.Reload(graphicsDevice);
                    return;
                }

                // Set before the launch selectors run, so even if they throw, a later LoadContent
                // takes the reload path.
                doneInit = true;

                SEL sel;
                sel = new SEL("application");
                if (appDelegate.respondsToSelector(sel))
                {
                    appDelegate.performSelector(sel, UIApplication.sharedApplication(), null);
                }
                sel = new SEL("applicationDidFinishLaunching");
                if (appDelegate.respondsToSelector(sel))
                {
                    appDelegate.performSelector(sel, UIApplication.sharedApplication());
                }
            }
            catch (DummyException)
            {
            }
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Upper bound on scheduler ticks per Update, which caps how much simulated time one frame
        /// can catch up.
        /// </summary>
        const int MAX_STEPS = 4;

        /// <summary>
        /// Running totals of elapsed seconds and timed Update calls; neither is reset in this
        /// class.
        /// </summary>
        float updatesGameTime = 0;
        int numUpdatesTimed = 0;

        /// <summary>
        /// Back button state from the previous Update, so a press acts only on its up-to-down edge,
        /// not while held.
        /// </summary>
        bool prevBackButtonDown = false;

        int updatesSinceDraw = 0;

        protected override void Update(SharpDX.Toolkit.GameTime gameTime)
        {
            // Queued before the skip check, so FrameworkDispatcher.Update is requested on the UI
            // dispatcher on every Update call, skipped ones included.
            XNAGlue.UIDispatcher.BeginInvoke(() =>
            {
                FrameworkDispatcher.Update();
            });

            // Fourth consecutive Update with no Draw: components still update and ResetElapsedTime
            // drops the skipped time, but input, timers and the scheduler are not advanced.
            if (++updatesSinceDraw > maxUpdatesSinceDraw)
            {
                base.Update(gameTime);
                this.ResetElapsedTime();
                return;
            }

            updateStopwatch.Start();

            updatesGameTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            numUpdatesTimed++;

            try
            {
                bool buttonDown = false;

                // With touchpad reading disabled the back button is ignored too.
                if (!XNAGlue.DisableReadingTouchpad)
                {
                    if (Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                    {
                        buttonDown = true;
                    }
                }

                if (buttonDown && !prevBackButtonDown)
                {
                    // If the delegate has no applicationBackButton handler, the back press exits
                    // the game.
                    bool handled = SentUIApplicationEvent("applicationBackButton");
                    if (!handled)
                    {
                        this.Exit();
                    }
                }

                prevBackButtonDown = buttonDown;

                debugText = "";

                // XNAGlue.Update drains the queued touch points and forwards them to
                // UIView.touchDelegate, so touches arrive before timers and the scheduler run.
                XNAGlue.Update(this, gameTime);

                {
                    NSTimer.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                    // With IsFixedTimeStep false, dt above 0.2 s (under 5 fps) is cut to 0.2 s; a
                    // 0.5 s stall counts as 0.2 s.
                    float dt = (float)(gameTime.ElapsedGameTime.TotalSeconds);

                    if (!this.IsFixedTimeStep)
                    {
                        const float MIN_FRAME_RATE = 5;
                        const float MAX_T = 1f / MIN_FRAME_RATE;

                        if (dt > MAX_T)
                        {
                            dt = MAX_T;
                        }
                    }

                    CCDirector.sharedDirector().calculateDeltaTime();

                    if (!CCDirector.sharedDirector().isPaused)
                    {
                        float dt2 = CCDirector.sharedDirector().CCDirectorDeltaTime;

                        if (dt2 == 0f)
                        {
                            // hack; first tick is always a bit weird
                            ResetElapsedTime();
                        }

                        // Takes the clamped frame time, or 0 when the director reported a zero
                        // delta, in which case one tick of 0 runs.
                        float dt3 = (dt2 == 0) ? 0f : dt;

                        int numSteps = 1;

                        // Steps are frame time in 1/60 s units, rounded: dt3 = 0.05 gives floor(1
                        // + 2 + 0.5) = 3 steps; dt3 = 0.1 gives 6, which the cap lowers to 4.
                        if (dt3 > 0.0166667f)
                        {
                            numSteps = (int)Math.Floor((1f + (dt3 - 0.0166667f) / 0.0166667f + 0.5f));
                        }

                        if (numSteps > MAX_STEPS)
                        {
                            numSteps = MAX_STEPS;
                        }

						// Each tick then uses a fixed 0.0166667 s, so simulated time per Update is
						// numSteps times that, not the measured dt.
						if(dt3 != 0)
						{
							dt3 = 0.0166667f;
						}

                        for (int i = 0; i < numSteps; ++i)
                        {
                            CCScheduler.sharedScheduler().tick(dt3);
                        }
                    }

                    // Only this base.Update is wrapped for GameUpdateRequiredException; the one in
                    // the skip path above is not.
                    XBoxLIVE.DisplayTitleUpdateMessageIfRequired();
                    try
                    {
                        base.Update(gameTime);
                    }
                    catch (GameUpdateRequiredException ex)
                    {
                        XBoxLIVE.HandleGameUpdateRequired(ex);
                    }
                }
            }
            catch (DummyException)
            {
            }

            updateStopwatch.Stop();
        }

        protected override void Draw(SharpDX.Toolkit.GameTime gameTime)
        {
            drawStopwatch.Reset();
            drawStopwatch.Start();

            // Resetting the counter here is what lets Update resume full steps after it started
            // skipping.
            updatesSinceDraw = 0;

            try
            {
                // With EnableClearColor false the back buffer is not cleared and the scene draws
                // over its old contents.
                if (EnableClearColor)
                {
                    this.GraphicsDevice.Clear(this.GraphicsDevice.BackBuffer, gl.clearColor);
                }

                NSObject.glGetMatrixStackCurDepth();

                graphicsDevice.SetRasterizerState(gl.defaultRasterizerState);
                // Scissor is set to the full back buffer before anything draws.
                graphicsDevice.SetScissorRectangles(0, 0, graphicsDevice.BackBuffer.Width, graphicsDevice.BackBuffer.Height);

                batch.Begin(gl.defaultRasterizerState);
                batch.DrawString(debugFont, String.Format("."), new SharpDX.Vector2(-1000, -1000), Microsoft.Xna.Framework.Color.White);

                batch.End();

                // Rasterizer and non-premultiplied blend state are set again after the sprite
                // batch so drawScene starts from them; DrawFont restores the same blend state
                // after its own text.
                graphicsDevice.SetRasterizerState(gl.defaultRasterizerState);
                graphicsDevice.SetBlendState(graphicsDevice.BlendStates.NonPremultiplied);

                CCDirector.sharedDirector().drawScene();
                // base.Draw runs after the scene, once the director has drawn.
                base.Draw(gameTime);
            }
            catch (DummyException)
            {
            }
        }
    }
}
