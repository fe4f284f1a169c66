/*
 * Runs timers from a static list that advances only when Update is called with a frame's delta
 * time. A timer fires by calling performSelector on its target with its userInfo once its
 * accumulated time reaches the interval. A repeating timer keeps the remainder, and a one-shot
 * timer invalidates itself. Update walks a copy of the list, so callbacks may schedule or
 * invalidate timers during the pass.
 */
using System.Collections.Generic;

namespace cocos2d
{
    public class NSTimer : NSObject
    {
        internal double Interval;
        internal object target;
        internal SEL selector;
        internal object userInfo;
        internal bool repeats;
        internal double elapsedTime;
        internal bool _isValid = true;

        private NSTimer()
        {

        }

        internal static void Update(float deltaT)
        {
            var timersCopy = new List<NSTimer>(timers);
            foreach (var timer in timersCopy)
            {
                if (timer.isValid())
                {
                    // Delta is clamped to the interval, so a timer fires at most once per Update:
                    // with interval 0.5 and delta 2.0, only 0.5 is added and the rest is dropped.
                    timer.elapsedTime += (deltaT > timer.Interval ? timer.Interval : deltaT);
                    if (timer.elapsedTime >= timer.Interval)
                    {
                        timer.target.performSelector(timer.selector, timer.userInfo);
                        if (timer.repeats)
                        {
                            // Subtracting keeps the overshoot: elapsed 0.6 at interval 0.5 leaves
                            // 0.1 toward the next firing.
                            timer.elapsedTime -= timer.Interval;
                        }
                        else
                        {
                            timer.invalidate();
                        }
                    }
                }
            }
        }

        //+ (NSTimer *)scheduledTimerWithTimeInterval:(NSTimeInterval)interval target:(id)target selector:(SEL)aSelector userInfo:(id)userInfo repeats:(BOOL)repeats;
        public static NSTimer scheduledTimerWithTimeInterval(double interval, object target, SEL selector, object userInfo, bool repeats)
        {
            var nst = new NSTimer() { Interval = interval, target = target, selector = selector, userInfo = userInfo, repeats = repeats };
            timers.Add(nst);
            return nst;
        }

        public bool isValid()
        {
            return _isValid;
        }

        /// <summary>
        /// Clearing the flag makes a pass that already holds a copy skip this timer. Only the first
        /// list entry equal to it is removed.
        /// </summary>
        public void invalidate()
        {
            _isValid = false;
            for (int i = 0; i < timers.Count; i++)
            {
                if (timers[i] == this)
                {
                    timers.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every timer whose target is this object by reference, and advances the index
        /// only when nothing was removed. _isValid is left unchanged.
        /// </summary>
        public static void _removeTimer(object target)
        {
            for (var i = 0; i < timers.Count; /* don't increment */ )
            {
                if (timers[i].target == target)
                {
                    timers.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        static List<NSTimer> timers = new List<NSTimer>();
    }
}
