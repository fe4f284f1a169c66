/*
 * Keeps two registries behind one lazily created shared instance: per-frame update targets, kept
 * sorted by priority, and interval timers, keyed by target and selector. tick(dt) walks snapshots
 * of both lists, so a callback can schedule or unschedule entries without breaking the loop. An
 * entry is only called if it is still in its live list and not paused. Pausing and resuming a
 * target flip flags on all of its entries without removing them.
 */
using System.Collections.Generic;

namespace Cocos2D
{
    /// <summary>
    /// tick(dt) runs, in order: update targets of negative priority, the action manager, the other
    /// update targets (lowest priority first), then the selectors due at their intervals.
    /// </summary>
    public class CCScheduler : NSObject
    {
        protected class Timer
        {
            public object target;
            public SEL selector;
            public float interval;
            /// <summary>
            /// -1 marks a timer that has never been ticked, so tick sets it to 0 on its first pass
            /// instead of adding dt.
            /// </summary>
            public float elapsed = -1;
            public bool paused;
        }

        protected class Updater
        {
            public object target;
            public int priority;
            public bool paused;
        }

        static CCScheduler shared;
        protected List<Timer> timers_ = new List<Timer>();
        protected List<Updater> updates_ = new List<Updater>();

        public static CCScheduler sharedScheduler()
        {
            if (shared == null) shared = new CCScheduler();
            return shared;
        }

        /// <summary>
        /// Matches the target by reference and the selector by Equals, and returns null when
        /// nothing matches. scheduleSelector relies on this to keep at most one timer per target
        /// and selector pair.
        /// </summary>
        protected Timer timer(SEL selector, object target)
        {
            foreach (var t in timers_) if (t.target == target && t.selector.Equals(selector)) return t;
            return null;
        }

        /// <summary>
        /// Scheduling a selector again only changes its interval. An interval of 0 runs every tick.
        /// </summary>
        public void scheduleSelector(SEL selector, object target, float interval, bool paused)
        {
            var t = timer(selector, target);
            if (t != null)
            {
                // The existing timer keeps its paused flag and its elapsed time.
                t.interval = interval;
                return;
            }
            timers_.Add(new Timer() { target = target, selector = selector, interval = interval, paused = paused });
        }

        public void unscheduleSelector(SEL selector, object target)
        {
            // When nothing matches, timer returns null and List.Remove finds nothing, so the call
            // has no effect.
            timers_.Remove(timer(selector, target));
        }

        public void unscheduleAllSelectorsForTarget(object target)
        {
            timers_.RemoveAll(t => t.target == target);
        }

        public void scheduleUpdateForTarget(object target, int priority, bool paused)
        {
            // A target that is already scheduled is ignored, so a second call cannot change its
            // priority or its paused state.
            if (updates_.Exists(u => u.target == target)) return;
            int i = 0;
            while (i < updates_.Count && updates_[i].priority <= priority) i++;
            updates_.Insert(i, new Updater() { target = target, priority = priority, paused = paused });
        }

        public void unscheduleUpdateForTarget(object target)
        {
            updates_.RemoveAll(u => u.target == target);
        }

        public void pauseTarget(object target)
        {
            foreach (var t in timers_) if (t.target == target) t.paused = true;
            foreach (var u in updates_) if (u.target == target) u.paused = true;
        }

        public void resumeTarget(object target)
        {
            foreach (var t in timers_) if (t.target == target) t.paused = false;
            foreach (var u in updates_) if (u.target == target) u.paused = false;
        }

        protected void update(Updater u, float dt)
        {
            // Skips targets unscheduled earlier in this tick.
            if (u.paused || !updates_.Contains(u)) return;
            // Targets that implement CCSchedulerUpdatable are called directly; any other target
            // gets "update:" through performSelector with dt.
            if (u.target is CCSchedulerUpdatable) ((CCSchedulerUpdatable)u.target).update(dt);
            else ObjectRTTID.performSelector(u.target, new SEL("update:"), dt);
        }

        public void tick(float dt)
        {
            var updates = updates_.ToArray();
            int i = 0;
            // Because updates_ is sorted, the negative priorities form a prefix. i carries over,
            // so the second loop resumes exactly where this one stopped.
            for (; i < updates.Length && updates[i].priority < 0; i++) update(updates[i], dt);
            CCActionManager.sharedManager().update(dt);
            for (; i < updates.Length; i++) update(updates[i], dt);

            foreach (var t in timers_.ToArray())
            {
                // The Contains check skips timers removed by an earlier callback in this tick;
                // timers added during the tick are not in the snapshot and start on the next one.
                if (t.paused || !timers_.Contains(t)) continue;
                // The first tick after scheduling only starts the clock.
                if (t.elapsed < 0) t.elapsed = 0;
                else t.elapsed += dt;
                // The whole accumulated time is passed on and reset, so overshoot is dropped
                // rather than carried. With interval 0.5 and ticks of 0.2, elapsed goes 0, 0.2,
                // 0.4, 0.6, then the timer fires with 0.6 and restarts at 0.
                if (t.elapsed >= t.interval)
                {
                    float elapsed = t.elapsed;
                    t.elapsed = 0;
                    ObjectRTTID.performSelector(t.target, t.selector, elapsed);
                }
            }
        }
    }
}
