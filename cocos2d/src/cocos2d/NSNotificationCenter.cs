/*
 * Keeps observer registrations per notification name and delivers a posted notification by calling
 * performSelector on each matching observer with an NSNotification. A registration stores an
 * observer, a selector and an optional sender object; a null object means it receives posts from
 * any sender. Posting walks a snapshot of the list, so handlers may add or remove observers while
 * it runs. defaultCenter returns one static instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace cocos2d
{
    public class NSNotificationCenter : NSObject
    {
        /// <summary>
        /// Registration lists keep registration order, which is also delivery order, and stay in
        /// the dictionary after being emptied.
        /// </summary>
        private Dictionary<string, List<ObserverInfo>> observers = new Dictionary<string, List<ObserverInfo>>();

        [DebuggerDisplay("{Selector.FullName} on {Observer}")]
        struct ObserverInfo
        {
            public NSObject Observer;
            public SEL Selector;
            public object Object;
        }

        [DebuggerStepThrough]
        public static NSNotificationCenter defaultCenter()
        {
            return instance;
        }

        private static NSNotificationCenter instance = new NSNotificationCenter();

        // observers

        public void addObserver(NSObject observer, SEL selector, string name, object @object)
        {
            // name is used as a dictionary key, so a null name throws ArgumentNullException.
            if (!observers.ContainsKey(name))
            {
                observers[name] = new List<ObserverInfo>();
            }

            // Check if it already exists
            for (int i = 0; i < observers[name].Count; i++)
            {
                // The Object fields are typed object, so == is reference equality here. A match on
                // observer, object and selector (both null, or the same FullName) makes the call
                // do nothing.
                if (observers[name][i].Observer == observer && observers[name][i].Object == @object)
                {
                    // Both observers are for the same object
                    if ((selector == null && observers[name][i].Selector == null) ||
                        (selector != null && observers[name][i].Selector != null && observers[name][i].Selector.FullName == selector.FullName))
                    {
                        // Both selectors are the same, do nothing
                        return;
                    }
                }
            }

            observers[name].Add(new ObserverInfo() { Observer = observer, Selector = selector, Object = @object });
        }

        // notifications
        public void postNotificationName(string name, object @object)
        {
            postNotificationName(name, @object, null);
        }

        public void postNotificationName(string name, object @object, NSDictionary userInfo)
        {
            if (!observers.ContainsKey(name))
            {
                return;
            }
            var notification = new NSNotification(name, @object, userInfo);
            // An observer removed by an earlier handler still receives this post, because the
            // snapshot was taken before dispatch.
            var observersCopy = new List<ObserverInfo>(observers[name]);
            for (int i = 0; i < observersCopy.Count; i++)
            {
                // A post with a null object reaches only registrations made with a null object. A
                // post from sender X reaches registrations made for X or for null.
                if (observersCopy[i].Object == @object || observersCopy[i].Object == null)
                {
                    var result = observersCopy[i].Observer;
                    result.performSelector(observersCopy[i].Selector, notification);
                }
            }
        }

        public void removeObserver(NSObject observer, string name, object @object)
        {
            // A null name removes the observer from every name, whatever object it registered for.
            if (name == null)
            {
                removeObserver(observer);
                return;
            }

            if (!observers.ContainsKey(name))
            {
                return;
            }
            // A null observer clears every registration for this name.
            if (observer == null)
            {
                if (name == null)
                {
                    // Note: This previously actually removes all observers on a nil name, we're not going to allow it
                    return;
                }
                observers[name].Clear();
                return;
            }
            var o = observers[name];
            for (int i = 0; i < o.Count; i++)
            {
                if (o[i].Observer == observer)
                {
                    // Removing with a specific object also removes that observer's registrations
                    // made with a null object. i-- keeps the index on the element that shifted
                    // into place.
                    if (o[i].Object == @object || o[i].Object == null)
                    {
                        o.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Drops every registration of the observer under all names and leaves the emptied lists in
        /// place.
        /// </summary>
        public void removeObserver(NSObject observer)
        {
            foreach (var names in observers.Values)
            {
                for (int i = 0; i < names.Count; i++)
                {
                    if (names[i].Observer == observer)
                    {
                        names.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}
