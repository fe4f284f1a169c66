/*
 * Hosts XNA-style game code inside a cocos2d layer. On init it builds a graphics device wrapper,
 * takes the game's content manager, runs the Initialize then LoadContent hooks, and schedules
 * tick, which feeds Update with accumulated game time. The draw method forwards to the Draw hook
 * after the base layer has drawn.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using SharpDX.Xna.Framework.Content;

using SharpDX.Toolkit;
using Microsoft.Xna.Framework.Input.Touch;

namespace cocos2d
{
    public class CCXnaLayer : CCLayer, CCTargetedTouchDelegate
    {
        protected GraphicsDevice GraphicsDevice;
        protected ContentManager Content;
        TimeSpan totalGameTime = TimeSpan.Zero;

        public override object init()
        {
            if (base.init() != null)
            {
                GraphicsDevice = new Microsoft.Xna.Framework.Graphics.GraphicsDevice(Cocos2DGame.graphicsDevice);
                Content = Cocos2DGame.instance.Content;
                // Initialize runs before LoadContent, so content loading can rely on anything
                // Initialize sets up.
                Initialize();
                LoadContent();

                schedule(new SEL("tick"));
            }
            return this;
        }

        public void tick(float delta)
        {
            TimeSpan elapsedTime = TimeSpan.FromSeconds(delta);
            // This is a running total across ticks: two ticks of 0.5 give an elapsed time of 0.5 s
            // and a total of 1 s.
            totalGameTime += elapsedTime;
            Update(new GameTime(totalGameTime, elapsedTime));
        }

        public override void draw()
        {
            base.draw();
            Draw(new GameTime());
        }

        protected virtual void Initialize() { }
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
    }
}
