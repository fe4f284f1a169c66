/*
 * Loads textures and sprite fonts through the game's Toolkit content manager and wraps each in its
 * XNA-style type. It records each wrapper together with its asset path. Reload loads those paths
 * again into the same wrappers and rebuilds each registered SpriteBatch's inner batch, so
 * references held elsewhere stay usable. The constructor publishes itself as the static instance
 * that SpriteBatch uses.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharpDX.Xna.Framework.Content
{
    public class ContentManager
    {
        public string RootDirectory { get { return game.SharpDXToolkitContentManager.RootDirectory; } set { game.SharpDXToolkitContentManager.RootDirectory = value; } }
        internal Microsoft.Xna.Framework.Game game;
        private Dictionary<SpriteFont, string> fonts = new Dictionary<SpriteFont, string>();
        private Dictionary<Texture2D, string> textures = new Dictionary<Texture2D, string>();
        internal Dictionary<SpriteBatch, string> spriteBatches = new Dictionary<SpriteBatch, string>();

        /// <summary>
        /// Overwritten by each new ContentManager, so the last one constructed is the one
        /// SpriteBatch reaches.
        /// </summary>
        internal static ContentManager instance;

        public ContentManager(Microsoft.Xna.Framework.Game game)
        {
            this.game = game;
            instance = this;
        }

        public void Reload(SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice)
        {
            foreach (var f in fonts)
            {
                f.Key.font = game.SharpDXToolkitContentManager.Load<SharpDX.Toolkit.Graphics.SpriteFont>(f.Value);
                // Re-applies the default character remembered on the wrapper to the newly loaded
                // font.
                f.Key.font.DefaultCharacter = f.Key.defaultCharacter;
            }
            foreach (var t in textures)
                t.Key.texture = game.SharpDXToolkitContentManager.Load<SharpDX.Toolkit.Graphics.Texture2D>(t.Value);
            foreach (var b in spriteBatches)
                b.Key.batch = new SharpDX.Toolkit.Graphics.SpriteBatch(graphicsDevice);
        }

        public T Load<T>(string path) where T: class
        {
            try
            {
                if (typeof(T) == typeof(Texture2D))
                {
                    // The extension is appended only when missing, so the stored path always ends
                    // in .dds and Reload asks for the same asset name.
                    if (!path.EndsWith(".dds"))
                        path = path + ".dds";
                    var t = new Texture2D(game.SharpDXToolkitContentManager.Load<SharpDX.Toolkit.Graphics.Texture2D>(path));
                    // Each call creates a new wrapper, so loading one path twice adds two entries,
                    // and both are reloaded.
                    textures[t] = path;
                    return t as T;
                }
                else if (typeof(T) == typeof(SpriteFont))
                {
                    if (!path.EndsWith(".tkfnt"))
                        path = path + ".tkfnt";
                    var f = new SpriteFont(game.SharpDXToolkitContentManager.Load<SharpDX.Toolkit.Graphics.SpriteFont>(path));
                    fonts[f] = path;
                    return f as T;
                }
            }
            catch (SharpDX.Toolkit.Content.AssetNotFoundException ex)
            {
                // Only a missing asset becomes a ContentLoadException; any other exception
                // propagates unchanged.
                throw new Microsoft.Xna.Framework.Content.ContentLoadException("Content " + path + " not found", ex);
            }
            // Any type other than Texture2D or SpriteFont gets null rather than an exception.
            return null;
        }
    }
}
