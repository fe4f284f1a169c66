/*
 * Keeps one entry per target, holding the target's actions and a pause flag. Each update steps
 * every action of the unpaused targets, stops and drops the finished ones, then drops entries left
 * empty. Nodes reach this manager through runAction, the stop calls, and the pause and resume
 * calls in onEnter and onExit.
 */
using System.Collections.Generic;

namespace Cocos2D
{
    /// <summary>
    /// Runs the actions of every target; the scheduler calls update(dt) once a tick. A finished
    /// action is stopped and dropped. Removing an action does not stop it.
    /// </summary>
    public class CCActionManager : NSObject
    {
        protected class Element
        {
            public object target;
            /// <summary>
            /// Actions are stepped in the order they were added.
            /// </summary>
            public List<CCAction> actions = new List<CCAction>();
            public bool paused;
        }

        static CCActionManager shared;
        protected List<Element> targets_ = new List<Element>();

        public static CCActionManager sharedManager()
        {
            if (shared == null) shared = new CCActionManager();
            return shared;
        }

        protected Element element(object target)
        {
            // Matches by reference with a linear search.
            foreach (var e in targets_) if (e.target == target) return e;
            return null;
        }

        public void addAction(CCAction action, object target, bool paused)
        {
            var e = element(target);
            if (e == null)
            {
                // The paused flag is used only for a new entry; an existing entry keeps its own
                // state.
                e = new Element() { target = target, paused = paused };
                targets_.Add(e);
            }
            e.actions.Add(action);
            // The action starts at once, even on a paused target, so instant actions act here.
            action.startWithTarget(target);
        }

        public void removeAllActionsFromTarget(object target)
        {
            var e = element(target);
            if (e != null) e.actions.Clear();
        }

        public void removeAction(CCAction action)
        {
            // OriginalTarget is used because stop clears Target.
            var e = element(action.OriginalTarget);
            if (e != null) e.actions.Remove(action);
        }

        public void removeActionByTag(int tag, object target)
        {
            var a = getActionByTag(tag, target);
            // Only the first action with the tag is removed.
            if (a != null) element(target).actions.Remove(a);
        }

        public CCAction getActionByTag(int tag, object target)
        {
            var e = element(target);
            if (e != null) foreach (var a in e.actions) if (a.Tag == tag) return a;
            return null;
        }

        public int numberOfRunningActionsInTarget(object target)
        {
            var e = element(target);
            return e == null ? 0 : e.actions.Count;
        }

        public void pauseTarget(object target)
        {
            var e = element(target);
            if (e != null) e.paused = true;
        }

        public void resumeTarget(object target)
        {
            var e = element(target);
            if (e != null) e.paused = false;
        }

        public void update(float dt)
        {
            // The snapshots let actions add or remove actions and targets during the loop.
            foreach (var e in targets_.ToArray())
            {
                if (e.paused) continue;
                foreach (var a in e.actions.ToArray())
                {
                    // An earlier action's callback may have removed this one.
                    if (!e.actions.Contains(a)) continue;
                    a.step(dt);
                    // Checked again so that an action removed during its own step is not stopped
                    // here.
                    if (a.isDone() && e.actions.Contains(a))
                    {
                        a.stop();
                        e.actions.Remove(a);
                    }
                }
            }
            // Entries with no actions are dropped, so a target's pause state lasts only while it
            // has actions; the next addAction sets it afresh.
            targets_.RemoveAll(e => e.actions.Count == 0);
        }
    }
}
