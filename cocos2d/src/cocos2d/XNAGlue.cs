using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ContentManager = SharpDX.Xna.Framework.Content.ContentManager;
using Matrix = SharpDX.Matrix;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using System.Collections.Generic;
using System.Windows.Threading;
#if WINDOWS_PHONE
using System.Windows;
using Microsoft.Xna.Framework.Input.Touch;
#endif
namespace Cocos2D
{
	public class XNAGlue : NSObject
	{
        public static bool hackPortrait = false;
		static bool _hackPortrait180 = false;
		static public bool hackPortrait180
		{
			get
			{
				return _hackPortrait180;
			}
			set
			{
				_hackPortrait180 = value;
				if(projectionMatrix180 != _hackPortrait180)
				{
					projectionMatrix180 = _hackPortrait180;
					projectionMatrixModified = true;
					projectionMatrix *= Matrix.RotationZ (MathHelper.Pi);
				}
			}
		}

		public static CGSize ScreenSizeInternal = new CGSize (480, 800);
		public static CGSize ScreenSize
		{
			get
			{
				if (!hackPortrait)
				{
					return new CGSize (ScreenSizeInternal.height, ScreenSizeInternal.width);
				}
				return new CGSize (ScreenSizeInternal.width, ScreenSizeInternal.height);
			}
		}
        public static int DeviceWidth { get { return (int)ScreenSize.width; } }
        public static int DeviceHeight { get { return (int)ScreenSize.height; } }

        public static int DeviceWidthUnrotated
        {
            get
            {
                if (!hackPortrait) return DeviceWidth;
                return DeviceHeight;
            }
        }

        public static int DeviceHeightUnrotated
        {
            get
            {
                if (!hackPortrait) return DeviceHeight;
                return DeviceWidth;
            }
        }

        public static int PixelWidth
        {
            get
            {
                if (!hackPortrait) return (int)graphicsDevice.Viewport.Width;
                return (int)graphicsDevice.Viewport.Height;
            }
        }

        public static int PixelHeight
        {
            get
            {
                if (!hackPortrait) return (int)graphicsDevice.Viewport.Height;
                return (int)graphicsDevice.Viewport.Width;
            }
        }

        public static float PixelScale { get { return (float)PixelHeight / DeviceHeight;} }

        static float DeviceScale { get; set; }

        public static Func<float, float> SpriteFontScaleOverride = null;

        public static float SpriteFontScale
        {
            get
            {
                if (SpriteFontScaleOverride != null)
                    return SpriteFontScaleOverride(PixelScale);

                return PixelScale;
            }
        }

        internal static SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice;
        internal static ContentManager contentManager;

        internal static Matrix projectionMatrix;
        public static bool projectionMatrixModified = true;
        static bool projectionMatrix180 = false;        

        static CGRect xnaViewport;

        public static void Init(SharpDX.Toolkit.Graphics.GraphicsDevice device, ContentManager content, bool isDeviceReset = false)
        {
            graphicsDevice = device;
            contentManager = content;

            if (!isDeviceReset)
            {
                CGSize screenSize = XNAGlue.ScreenSize;
                
                float scale = 1f;

                xnaViewport = new CGRect(0, 0, screenSize.width, screenSize.height);

                DeviceScale = 1f / scale;

                _glInit();
                glMatrixMode(120);
                glLoadIdentity();
                glOrthof(xnaViewport.origin.x, xnaViewport.origin.x + xnaViewport.size.width, xnaViewport.origin.y, xnaViewport.origin.y + xnaViewport.size.height, 1, 10000);
                glMatrixMode(121);
            }

            SimpleAudioEngine.contentManager = contentManager;
            CCTexture2D.contentManager = contentManager;
            gl.SetDevice(graphicsDevice);
        }

        internal static void glOrthof(float minx, float maxx, float miny, float maxy, float minz, float maxz)
        {
            projectionMatrixModified = true;

            projectionMatrix *= Matrix.OrthoOffCenterRH(minx, maxx, miny, maxy, minz, maxz);

            if (hackPortrait)
            {
				projectionMatrix *= Matrix.RotationZ ((hackPortrait180 ? -1 : 1) * MathHelper.PiOver2);
            }
			projectionMatrix180 = hackPortrait180;
        }

        internal static void gluPerspective(float fovDegrees, float aspectRatio, float minz, float maxz)
        {
            projectionMatrixModified = true;

            projectionMatrix *= Matrix.PerspectiveFovRH(fovDegrees * MathHelper.Pi / 180, aspectRatio, minz, maxz);

            if (hackPortrait)
            {
                projectionMatrix *= Matrix.RotationZ((hackPortrait180 ? -1 : 1) * MathHelper.PiOver2);
            }
            projectionMatrix180 = hackPortrait180;
        }

        public static SharpDX.Vector2 ViewportToLCD(SharpDX.Vector2 p)
        {
            p.X -= stack[0].M41;
            p.Y -= stack[0].M42;

            SharpDX.Vector2 r = new SharpDX.Vector2(
                p.X / xnaViewport.size.width * PixelWidth - xnaViewport.origin.x * PixelScale, p.Y / xnaViewport.size.height * PixelHeight - xnaViewport.origin.y * PixelScale);

            if (hackPortrait)
            {
				int temp = PixelWidth;
				float tempr = r.X;
				r.X = r.Y;
				r.Y = temp - 1 - tempr;

				r.X = PixelHeight - 1 - r.X;
				if (hackPortrait180)
				{
				    r.X = PixelHeight-1-r.X;
				    r.Y = PixelWidth-1-r.Y;
				}
            }
            else
            {
                r.Y = PixelHeight - 1 - r.Y;
            }

            return r;
        }

        public static Microsoft.Xna.Framework.Rectangle ViewportToLCD(Microsoft.Xna.Framework.Rectangle r)
        {
            Microsoft.Xna.Framework.Rectangle r2 = new Microsoft.Xna.Framework.Rectangle();

            r2.X = (int)(r.X / xnaViewport.size.width * PixelWidth - xnaViewport.origin.x * PixelScale + 0.5f);
            r2.Y = (int)(r.Y / xnaViewport.size.height * PixelHeight - xnaViewport.origin.y * PixelScale + 0.5f);
            r2.Width = (int)(r.Width / xnaViewport.size.width * PixelWidth + 0.5f);
            r2.Height = (int)(r.Height / xnaViewport.size.height * PixelHeight + 0.5f);

            if (hackPortrait)
            {
                int temp = PixelWidth;
                int tempr = r2.X;
                r2.X = r2.Y;
                r2.Y = temp - 1 - tempr;

                r2.X = PixelHeight - 1 - r2.X;

                r2.Y -= r2.Width;
                r2.X -= r2.Height;

                tempr = r2.Width;
                r2.Width = r2.Height;
                r2.Height = tempr;

				if (hackPortrait180)
				{
					r2.X = PixelHeight - 1 - r2.X - r2.Width; // make sure to flip the width/height, otherwise we get weird hitzones
					r2.Y = PixelWidth - 1 - r2.Y - r2.Height;
				}
            }
            else
            {
                r2.Y = PixelHeight - 1 - r2.Y;
                r2.Y -= r2.Height;
            }

            return r2;
        }

        public static Matrix ProjectionMatrix
        {
            get
            {
                return projectionMatrix;
            }
        }

#if WINDOWS_PHONE
        public static Dispatcher UIDispatcher;
        public static UIElement UIElement;

        public static void SetWindow(UIElement window)
        {
            UIElement = window;
            System.Windows.Input.Touch.FrameReported -= Touch_FrameReported;
            System.Windows.Input.Touch.FrameReported += Touch_FrameReported;
        }

        static void Touch_FrameReported(object sender, System.Windows.Input.TouchFrameEventArgs e)
        {
            System.Windows.Input.TouchPointCollection points = e.GetTouchPoints(UIElement);

            lock (wp8TouchCollectionLock)
            {
                foreach (System.Windows.Input.TouchPoint point in points)
                {
                    TouchLocationState state = point.Action == System.Windows.Input.TouchAction.Down ? TouchLocationState.Pressed : point.Action == System.Windows.Input.TouchAction.Move ? TouchLocationState.Moved : TouchLocationState.Released;

                    float x = (float)(point.Position.X * ScreenSize.width / UIElement.RenderSize.Width);
                    float y = (float)(point.Position.Y * ScreenSize.height / UIElement.RenderSize.Height);

                    wp8TouchCollection.Add(new TouchLocation(point.TouchDevice.Id, state, new Microsoft.Xna.Framework.Vector2(x, y)));
                }
            }
        }

        enum TouchState
        {
            Pressed = 0,
            Released = 1,
            Moved = 2,

            None = 3,
        }

        static Dictionary<int, UITouch> touches = new Dictionary<int, UITouch>();
        public static bool DisableReadingTouchpad = false;

        private static List<TouchLocation> wp8TouchCollection = new List<TouchLocation>();
        private static object wp8TouchCollectionLock = new object();

        private static List<int> usedIds = new List<int>();

        public static void Update(Game game, SharpDX.Toolkit.GameTime gameTime)
	    {
		    if (DisableReadingTouchpad)
		    {
			    return;
		    }
            UIAccelerometer.Update(gameTime);
		
		    // save updated touches
		    TouchCollection touches;
            lock (wp8TouchCollectionLock)
            {
                touches = new TouchCollection(wp8TouchCollection.ToArray());
                wp8TouchCollection.Clear();
            }

		    usedIds.Clear();
            foreach (var t in touches)
            {
                usedIds.Add(t.Id);

                UITouch cmu = null;
                if (XNAGlue.touches.ContainsKey(t.Id))
                {
                    cmu = XNAGlue.touches[t.Id];
                }

                TouchState newState = TouchState.None;

                if (t.State == TouchLocationState.Pressed)
                {
                    newState = TouchState.Pressed;
                }
                else if (t.State == TouchLocationState.Released)
                {
                    newState = TouchState.Released;
                }
                else if (t.State == TouchLocationState.Moved)
                {
                    newState = TouchState.Moved;
                }

                float mx = t.Position.X;
                float my = t.Position.Y;

                UpdateMouseTouch(game, ref cmu, mx, my, newState);

                if (cmu == null)
                {
                    XNAGlue.touches.Remove(t.Id);
                }
                else
                {
                    XNAGlue.touches[t.Id] = cmu;
                }
            }
	    }

        static void UpdateMouseTouch(Game game, ref UITouch mouseTouch, float mx, float my, TouchState state)
        {
            var orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;

            if (((SharpDX.Toolkit.Game)game).IsActive)
            {
                if (mouseTouch == null)
                {
                    mouseTouch = new UITouch(0, 0);
                }
            }

            if (mouseTouch != null)
            {
                mx = (mx + xnaViewport.origin.x * DeviceScale) * xnaViewport.size.width / DeviceWidth;
                my = (my + xnaViewport.origin.y * DeviceScale) * xnaViewport.size.height / DeviceHeight;

                float width = UIScreen.mainScreen().bounds().width;
				float height = UIScreen.mainScreen().bounds().height;

                mouseTouch.prevX = mouseTouch.x;
                mouseTouch.prevY = mouseTouch.y;

                if (state == TouchState.Pressed)
                {
                    mouseTouch.hasMoved = false;
                    mouseTouch.initialX = mx;
                    mouseTouch.initialY = my;
                }

                if (state == TouchState.Moved)
                {
                    if (Math.Abs(mouseTouch.initialX - mx) > 15)
                    {
                        mouseTouch.hasMoved = true;
                    }
                    if (Math.Abs(mouseTouch.initialY - my) > 15)
                    {
                        mouseTouch.hasMoved = true;
                    }
                }

                switch (orientation)
                {
                    case Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft:
                        mouseTouch.x = width - my;
                        mouseTouch.y = mx;
                        break;

                    case Microsoft.Xna.Framework.DisplayOrientation.LandscapeRight:
                        mouseTouch.x = my;
                        mouseTouch.y = height - mx;
                        break;

                    default:
                        mouseTouch.x = mx;
                        mouseTouch.y = my;
                        break;
                }
            }

            if (!((SharpDX.Toolkit.Game)game).IsActive && mouseTouch != null)
            {
                UIView.touchDelegate.touchesCancelled(NSSet.setWithObjects(mouseTouch), new UIEvent());
                mouseTouch = null;
            }

            if (mouseTouch != null)
            {
                if (state == TouchState.Pressed)
                {
                    UIView.touchDelegate.touchesBegan(NSSet.setWithObjects(mouseTouch), new UIEvent());
                }
                else if (state == TouchState.Released)
                {
                    UIView.touchDelegate.touchesEnded(NSSet.setWithObjects(mouseTouch), new UIEvent());
                    mouseTouch = null;
                }
                else if (state == TouchState.Moved && mouseTouch.hasMoved)
                {
                    if (mouseTouch.x != mouseTouch.prevX || mouseTouch.y != mouseTouch.prevY)
                    {
                        UIView.touchDelegate.touchesMoved(NSSet.setWithObjects(mouseTouch), new UIEvent());
                    }
                }
            }
        }
#endif

		public XNAGlue() : base()
		{
		}

        public static void DrawFont(Microsoft.Xna.Framework.Graphics.SpriteFont font, String text, Microsoft.Xna.Framework.Color color, UITextAlignment alignment = UITextAlignment.UITextAlignmentCenter, CGSize? dimensions = null, float hack_y_offs = 0)
        {
            Matrix objectMatrix = glGetMatrix();

            SharpDX.Vector2 p = new SharpDX.Vector2(objectMatrix.M41, objectMatrix.M42);
            p = ViewportToLCD(p);

            float angle = 0f;
            float scale = 1f;
            SharpDX.Vector2 origin = SharpDX.Vector2.Zero;

            float scaleX = (float)Math.Sqrt(objectMatrix.M11 * objectMatrix.M11 + objectMatrix.M12 * objectMatrix.M12);
            scale = scaleX * DeviceScale * SpriteFontScale;

            float ca = 1, sa = 0;
            if (StdC.fabsf(objectMatrix.M12) > 0.001f * StdC.fabsf(scaleX))
            {
                ca = objectMatrix.M11 / scaleX;
                sa = -objectMatrix.M12 / scaleX;
                angle = StdC.atan2f(sa, ca);
            }



            SharpDX.Vector2 dim;
            SharpDX.Vector2 textSize = font.MeasureString(text);
            textSize = new SharpDX.Vector2(textSize.X, textSize.Y);
            if (dimensions != null)
            {
                dim = CocosExtensions.ToVector2(dimensions.Value);
            }
            else
            {
                dim = textSize;
            }

            textSize.Y += hack_y_offs;
            dim.Y += hack_y_offs;

            if (hackPortrait)
            {
                angle -= MathHelper.PiOver2;
                float temp = ca;
                ca = sa;
                sa = -temp;

				if (hackPortrait180)
				{
					angle += MathHelper.Pi;
					ca = -ca;
					sa = -sa;
				}
            }



            if (alignment == UITextAlignment.UITextAlignmentCenter)
            {
                origin.X = textSize.X / 2;
                p.X += dim.X * scale / 2 * ca + dim.Y * scale / 2 * sa;
                p.Y -= dim.Y * scale / 2 * ca - dim.X * scale / 2 * sa;
            }
            else if (alignment == UITextAlignment.UITextAlignmentRight)
            {
                origin.X = textSize.X;
                p.X += dim.X * scale * ca + dim.Y * scale / 2 * sa;
                p.Y -= dim.Y * scale / 2 * ca - dim.X * scale * sa;
            }

            origin.Y = textSize.Y / 2;
            origin.Y += (dim.Y - textSize.Y) / 2;

            color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(color.R, color.G, color.B, color.A);

            Cocos2DGame.batch.Begin(gl.defaultRasterizerState);

            Cocos2DGame.batch.DrawString(font, text, p, color, angle, origin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
            Cocos2DGame.batch.End();

            Cocos2DGame.graphicsDevice.SetBlendState(Cocos2DGame.graphicsDevice.BlendStates.NonPremultiplied);
        }
	}

}
