/*
 * Plugs an XNA-style surface onto the SharpDX Toolkit game loop. The constructor creates the
 * wrapper content manager. Each Update and Draw first calls the same method on the entries of
 * Components in list order, and then hands control to the base Toolkit implementation.
 */
using System.Collections.Generic;
using SharpDX.Xna.Framework.Content;

namespace Microsoft.Xna.Framework
{
    public class Game : SharpDX.Toolkit.Game
    {
        internal SharpDX.Toolkit.Content.ContentManager SharpDXToolkitContentManager { get { return base.Content; } }
        public SharpDX.Xna.Framework.Content.ContentManager Content { get { return _contentManager; } }
        private SharpDX.Xna.Framework.Content.ContentManager _contentManager;

        public List<GameComponent> Components = new List<GameComponent>();

        public Game()
            : base()
        {
            // This also makes the new manager the static ContentManager.instance. The SpriteBatch
            // constructor dereferences that instance, so a Game must exist before any SpriteBatch
            // is created.
            _contentManager = new ContentManager(this);
        }

        protected override void Update(SharpDX.Toolkit.GameTime gameTime)
        {
            foreach (var c in Components)
                c.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(SharpDX.Toolkit.GameTime gameTime)
        {
            foreach (var c in Components)
                c.Draw(gameTime);
            base.Draw(gameTime);
        }
    }

    public class GameComponent
    {
        public GameComponent(Game game)
        {
        }

        public virtual void Update(SharpDX.Toolkit.GameTime gameTime)
        { }

        public virtual void Draw(SharpDX.Toolkit.GameTime gameTime)
        { }
    }
}
