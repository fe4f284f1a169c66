/*
 * Base layer for overlay screens that read touch input in XNA style. init covers lower layers with
 * a mostly opaque black layer, pushes backButtonClick onto BackCallbackManager and turns off
 * exit-on-back, and onExit undoes both. The cocos touch callbacks convert each touch into 800 by
 * 480 screen coordinates and store it as a single TouchLocation, which a subclass polls once per
 * update through GetTouchPanelState. The layer removes itself from its parent when the back
 * handler fires or the application resigns active.
 */
using CocosSharp;
using SharpDX;
using Microsoft.Xna.Framework.Input.Touch;
using CocosSharp;
using System.Collections.Generic;
using XboxLiveWP7Sample;

	public class XboxLiveScreen : CCXnaLayer 
    {
        /// <summary>
        /// Buttons that subclasses create and drive; this class only holds the list.
        /// </summary>
        protected List<XboxLiveWP7Sample.Button> buttonList = new List<XboxLiveWP7Sample.Button>();
        /// <summary>
        /// Last converted touch, always with id 1; its state becomes the previous state of the next
        /// touch.
        /// </summary>
        private TouchLocation mouseTouch = new TouchLocation(1, TouchLocationState.Invalid, Microsoft.Xna.Framework.Vector2.Zero);
        /// <summary>
        /// What the next poll reports; null when no touch is active.
        /// </summary>
        protected TouchLocation? curMouseTouch = null;

        bool oldExitOnBackKeyPress;
        /// <summary>
        /// Set by every touch event and cleared by every poll, so a poll can tell whether anything
        /// happened since the previous one.
        /// </summary>
        private bool hasHadUpdate = false;
        
        public override object init()
        {
            if (base.init() != null)
            {
                IsTouchEnabled = true;
                CCColorLayer bgLayer = CCColorLayer.layerWithColor(new ccColor4B(0, 0, 0, 224));
                // Z order -10 keeps the black layer behind everything the screen adds.
                addChild(bgLayer, -10);

                // register for the back-callback
                BackCallbackManager.sharedManager().addCallback(this,
                    new SEL("backButtonClick"));

                // The old setting is kept so that onExit can restore it; while the screen is open
                // the back key no longer exits the app.
                oldExitOnBackKeyPress = SharpDXApp.MainPage.ExitOnBackKeyPress;
                SharpDXApp.MainPage.ExitOnBackKeyPress = false;
            }

            return this;
        }

        public override void dealloc()
        {
            // Removes any entry still registered for this layer.
            BackCallbackManager.sharedManager().removeCallback(this);
            base.dealloc();
        }

        public override void onEnter()
        {
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("applicationWillResignActive"),
                "UIApplicationWillResignActiveNotification", null);
			
            base.onEnter();
        }

        /// <summary>
        /// Called through the notification registered in onEnter, so the screen closes when the app
        /// resigns active.
        /// </summary>
        public void applicationWillResignActive()
        {
            Parent.removeChild(this, true);
        }

        public override void onExit()
        {
            BackCallbackManager.sharedManager().removeCallback(this);
            NSNotificationCenter.defaultCenter().removeObserver(this);
            SharpDXApp.MainPage.ExitOnBackKeyPress = oldExitOnBackKeyPress;

            base.onExit();
        }

        public override void registerWithTouchDispatcher()
        {
            // Priority -2147483647 puts this layer ahead of the usual touch delegates, and
            // swallowing keeps touches it claims from reaching the layers below.
            CCTouchDispatcher.sharedDispatcher().addTargetedDelegate(this, -2147483647, true);
        }

        public void playClickSound()
        {
            SoundUtils.sharedSoundUtils().playEffect("clickOut");
        }

        public void backButtonClick()
        {
            playClickSound();
            Parent.removeChild(this, true);
        }

        public override void draw()
        {
            // The portrait flags are copied from XNAGlue only for this layer's drawing and reset
            // right after, so other nodes draw without them.
            Microsoft.Xna.Framework.Graphics.SpriteBatch.hackPortrait = XNAGlue.hackPortrait;
            Microsoft.Xna.Framework.Graphics.SpriteBatch.hackPortrait180 = XNAGlue.hackPortrait180;

            base.draw();

            //Turn off the hack since we've drawn
            Microsoft.Xna.Framework.Graphics.SpriteBatch.hackPortrait = false;
            Microsoft.Xna.Framework.Graphics.SpriteBatch.hackPortrait180 = false;
        }

        public RectangleF ViewportBounds
        {
            // A fixed 800 by 480 rectangle for every device; the layout and the touch mapping
            // below assume it.
            get { return new RectangleF(0, 0, 800, 480); }
        }

        private void UpdateMouseTouch(TouchLocationState state, CGPoint newPosition, CGPoint oldPosition)
        {
            // this is the transform of the layer - eg. the transform of the node.
            SharpDX.Matrix matrix = NSObject.glGetMatrix();
            // The translation part of the current matrix, added so that the touch is measured
            // relative to this layer's position.
            Vector2 offset = new Vector2(matrix.M41, matrix.M42);
            
            // Update the new position
            Vector2 pos = XNAGlue.ViewportToLCD(new Vector2(newPosition.x,newPosition.y)+offset);
            // Both points go through the same steps: map to LCD coordinates, swap axes with X
            // flipped against 767, scale by 0.625, shift Y by 288, flip Y against the screen
            // height, then divide by PixelScale.
            Vector2 touchpos = new Vector2(pos.Y, (767 - pos.X))*0.625f;
            touchpos.Y += 288;
            touchpos.Y = XNAGlue.ScreenSize.height - 1 - touchpos.Y;

            // Update the old position
            pos = XNAGlue.ViewportToLCD(new Vector2(oldPosition.x, oldPosition.y) + offset);
            Vector2 oldtouchpos = new Vector2(pos.Y, (767 - pos.X))*0.625f;
            oldtouchpos.Y += 288;
            oldtouchpos.Y = XNAGlue.ScreenSize.height - 1 - oldtouchpos.Y;

            touchpos /= XNAGlue.PixelScale;
            oldtouchpos /= XNAGlue.PixelScale;

            if (Windows.Graphics.Display.DisplayProperties.ResolutionScale ==
                Windows.Graphics.Display.ResolutionScale.Scale150Percent)
            {
                // At the 150% resolution scale, X gets an extra 0.9375 factor.
                touchpos.X *= 0.9375f;
                oldtouchpos.X *= 0.9375f;
            }
                // Rotate if necessary
            if (!XNAGlue.hackPortrait180)
            {
                // Unless hackPortrait180 is set, both points are mirrored through the 800 by 480
                // viewport, so (100, 50) becomes (700, 430).
                touchpos = new Vector2(800 - touchpos.X, 480 - touchpos.Y);
                oldtouchpos = new Vector2(800 - oldtouchpos.X, 480 - oldtouchpos.Y);
            }

            // update our TouchLocation, previousTouchLocation
            mouseTouch = new TouchLocation(1, state,
                new Microsoft.Xna.Framework.Vector2(touchpos.X, touchpos.Y),
                state == TouchLocationState.Pressed ? TouchLocationState.Invalid : mouseTouch.State,
                new Microsoft.Xna.Framework.Vector2(oldtouchpos.X, oldtouchpos.Y));

            // A Pressed touch has Invalid as its previous state, and any other touch takes the
            // prior touch's state, so TryGetPreviousLocation succeeds for moves.
            curMouseTouch = mouseTouch;
            hasHadUpdate = true;
        }

        private void ClearMouseMove()
        {
            // Called only when no touch event has arrived since the last poll.
            if (!curMouseTouch.HasValue)
            {
                return;
            }

            // A release is reported by one poll and then dropped.
            if (curMouseTouch.Value.State == TouchLocationState.Released)
            {
                curMouseTouch = null;
                return;
            }

            // A held touch keeps its last state and position but loses its previous location, so
            // pollers get no drag delta from it.
            curMouseTouch = new TouchLocation(1, mouseTouch.State, mouseTouch.Position);
        }

        protected List<TouchLocation> GetTouchPanelState()
        {
            if(!hasHadUpdate)
            {
                ClearMouseMove();
            }
            // The list holds zero or one touch, never more.
            List<TouchLocation> currentState = curMouseTouch.HasValue
                                                   ? new List<TouchLocation>() { curMouseTouch.Value }
                                                   : new List<TouchLocation>();
            hasHadUpdate = false;
            return currentState;
        }

        public override bool ccTouchBegan(UITouch touch, UIEvent @event)
        {
            UpdateMouseTouch(TouchLocationState.Pressed, touch.locationInView(null), touch.previousLocationInView(null));
            return true; // so that we receive the ccTouchMoved and ccTouchEnded
        }

        public override void ccTouchMoved(UITouch touch, UIEvent @event)
        {
            UpdateMouseTouch(TouchLocationState.Moved, touch.locationInView(null), touch.previousLocationInView(null));
        }

        public override void ccTouchEnded(UITouch touch, UIEvent @event)
        {
            UpdateMouseTouch(TouchLocationState.Released, touch.locationInView(null), touch.previousLocationInView(null));
        }
	}
