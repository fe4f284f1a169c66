using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Cocos2D
{
    // Used to pass calls between a thread and the main thread safely
    public class XnaTaskQueue : GameComponent
    {
        /// <summary>
        /// Single instance; the constructor enforces it and RunOnMainThread needs it.
        /// </summary>
        internal static XnaTaskQueue instance;

        /// <summary>
        /// Two lists swapped under the lock, so actions run outside the lock and producers are
        /// never blocked by them.
        /// </summary>
        List<Action> queue = new List<Action>();
        List<Action> oldQueue = new List<Action>();

        object lockObject = new object();

        public XnaTaskQueue(Game game)
            : base(game)
        {
            if (instance != null)
            {
                throw new InvalidOperationException("Only one XnaTaskQueue component can be created");
            }
            instance = this;
        }

        /// <summary>
        /// Runs code on the main thread. The code will be run during the next GameComponent.Update call.
        /// </summary>
        public static void RunOnMainThread(Action a)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("XnaTaskQueue component has not been created");
            }

            lock (instance.lockObject)
            {
                instance.queue.Add(a);
            }
        }

        public override void Update(SharpDX.Toolkit.GameTime gameTime)
        {
            List<Action> q;
            lock (lockObject)
            {
                q = queue;
                queue = oldQueue;
                oldQueue = q;
            }

            // Actions queued while these run go into the other list and run on the next Update.
            foreach (var i in q)
            {
                i();
            }
            q.Clear();
        }
    }
}
