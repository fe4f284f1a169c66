/*
 * Animates nodes over time through actions. A node binds an action with startWithTarget, then
 * step(dt) drives it until isDone, and then stop ends it. Interval actions turn elapsed time into
 * a fraction from 0 to 1 and pass it to update, where subclasses set opacity, color, position,
 * scale or rotation from values captured at start. Composite actions (sequence, spawn, repeat,
 * ease) drive their children by calling the children's update or step directly, so the action
 * manager never steps the children. copyWithZone yields an unstarted action that can run on
 * another target.
 */
using System;

namespace Cocos2D
{
    /// <summary>
    /// Base of every action. The action manager calls step(dt) each tick until isDone().
    /// </summary>
    public class CCAction : NSObject, NSCopying
    {
        /// <summary>
        /// stop clears this field, and CCSequence.update checks it to stop driving children.
        /// originalTarget_ keeps the node, so the action manager can still find the action's entry
        /// after stop.
        /// </summary>
        protected object target_;
        protected object originalTarget_;
        /// <summary>
        /// Holds the invalid-tag constant until setTag or Tag assigns a value; the manager's
        /// getActionByTag compares against this field.
        /// </summary>
        protected int tag_ = (int)CCAction_enum0.kCCActionTagInvalid;

        public int Tag { get { return tag_; } set { tag_ = value; } }
        public int tag() { return tag_; }
        public void setTag(int tag) { tag_ = tag; }

        public object Target { get { return target_; } }
        public object OriginalTarget { get { return originalTarget_; } }

        public virtual void startWithTarget(object target)
        {
            // Both fields are set together here; stop clears only target_, and copyWithZone clears
            // both.
            originalTarget_ = target_ = target;
        }

        public virtual void stop()
        {
            target_ = null;
        }

        public virtual bool isDone()
        {
            // The base action has no duration, so it finishes after its first step.
            return true;
        }

        public virtual void step(float dt)
        {
        }

        /// <summary>
        /// t runs from 0 (start) to 1 (end).
        /// </summary>
        public virtual void update(float t)
        {
        }

        /// <summary>
        /// The copy is not running: it has no target.
        /// </summary>
        public override object copyWithZone(NSZone zone)
        {
            // MemberwiseClone is shallow, so reference fields stay shared with the original;
            // subclasses that hold child actions override or extend this method to copy them.
            var copy = (CCAction)MemberwiseClone();
            // With no targets the copy is unstarted and must go through startWithTarget before it
            // is stepped.
            copy.target_ = copy.originalTarget_ = null;
            return copy;
        }
    }

    public class CCFiniteTimeAction : CCAction
    {
        /// <summary>
        /// Uses the same units as the dt passed to step; CCSequence sums these values and CCSpawn
        /// takes their maximum.
        /// </summary>
        protected float duration_;

        public float Duration { get { return duration_; } }
        public float duration() { return duration_; }
    }

    /// <summary>
    /// An action over a duration. The first step after start counts as time 0.
    /// </summary>
    public class CCActionInterval : CCFiniteTimeAction
    {
        /// <summary>
        /// Time since the first step, built up from dt. It can pass duration_ by the last step's
        /// overshoot, which CCRepeatForever carries into its next round.
        /// </summary>
        protected float elapsed_;
        /// <summary>
        /// initWithDuration and startWithTarget set this, so the first step reports time 0 instead
        /// of adding its dt.
        /// </summary>
        protected bool firstTick_;

        public virtual object initWithDuration(float d)
        {
            // A zero duration would divide by zero in step.
            duration_ = d == 0 ? float.Epsilon : d;
            // With a zero duration the first step still reports 0 and isDone stays false, because
            // 0 is below float.Epsilon; the next step with any positive dt reaches 1.
            elapsed_ = 0;
            firstTick_ = true;
            return this;
        }

        public float elapsed() { return elapsed_; }

        public override bool isDone()
        {
            // Example: a duration of 2 stepped with dt 0.5 reports 0, 0.25, 0.5, 0.75 and 1 over
            // five steps, and is done only after the fifth.
            return elapsed_ >= duration_;
        }

        public override void step(float dt)
        {
            // The first step's dt is dropped, so a long first frame after start does not skip into
            // the action.
            if (firstTick_)
            {
                firstTick_ = false;
                elapsed_ = 0;
            }
            else
            {
                elapsed_ += dt;
            }
            // Clamping to 0..1 keeps update in range when the last dt overshoots; the inner Max
            // guards against a zero duration_.
            update(Math.Max(0f, Math.Min(1f, elapsed_ / Math.Max(duration_, float.Epsilon))));
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Resetting here lets the same instance start again, as CCRepeatForever does every
            // round.
            elapsed_ = 0;
            firstTick_ = true;
        }
    }

    /// <summary>
    /// Done as soon as it starts; subclasses act in startWithTarget.
    /// </summary>
    public class CCActionInstant : CCFiniteTimeAction
    {
        public override bool isDone()
        {
            // Always done, so the manager stops and drops the action after one step; any effect
            // belongs in startWithTarget, which runs when the action is added.
            return true;
        }

        public override void step(float dt)
        {
            // Reports the end fraction on the single step the action gets.
            update(1);
        }
    }

    /// <summary>
    /// Runs its actions one after another. An action is started when its turn comes and stopped
    /// when its time is over, so instant actions in between run exactly once.
    /// </summary>
    public class CCSequence : CCActionInterval
    {
        /// <summary>
        /// Children in run order. current_ indexes the running child, currentStarted_ says whether
        /// it has been started, and currentStart_ is the sequence time at which it began.
        /// </summary>
        protected CCFiniteTimeAction[] actions_;
        protected int current_;
        protected bool currentStarted_;
        protected float currentStart_;

        /// <summary>
        /// The list ends at the first null, as the ObjC nil-terminated list did.
        /// </summary>
        public static CCSequence actions(object action1, params object[] rest)
        {
            // Example: actions(a, b, null, c) runs only a and b.
            return (CCSequence)new CCSequence().initWithActions(CCSequence.list(action1, rest));
        }

        public static CCSequence actionOne(object one, object two)
        {
            // Each argument is cast to CCFiniteTimeAction, so passing a non-action throws
            // InvalidCastException.
            return (CCSequence)new CCSequence().initWithActions(new CCFiniteTimeAction[] { (CCFiniteTimeAction)one, (CCFiniteTimeAction)two });
        }

        internal static CCFiniteTimeAction[] list(object action1, object[] rest)
        {
            var all = new System.Collections.Generic.List<CCFiniteTimeAction>();
            // A null first action gives an empty list, and a null rest counts as no further
            // actions.
            if (action1 != null)
            {
                all.Add((CCFiniteTimeAction)action1);
                foreach (var a in rest ?? new object[0])
                {
                    if (a == null) break;
                    all.Add((CCFiniteTimeAction)a);
                }
            }
            return all.ToArray();
        }

        public virtual object initWithActions(CCFiniteTimeAction[] actions)
        {
            float d = 0;
            // The sequence lasts the sum of its children's durations; an empty array gives 0,
            // which initWithDuration raises to float.Epsilon.
            foreach (var a in actions) d += a.Duration;
            initWithDuration(d);
            // The array itself is kept, so later changes to it change the sequence.
            actions_ = actions;
            return this;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Children are not started here; update starts each one when its turn comes.
            current_ = 0;
            currentStarted_ = false;
            currentStart_ = 0;
        }

        public override void update(float t)
        {
            // Example: children of duration 1 and 2 (total 3) at t 0.5 give now 1.5. The first
            // child ends because 1.5 is not below 1: it gets update(1) and stop, and currentStart_
            // becomes 1. The second child then starts and gets (1.5 - 1) / 2 = 0.25.
            float now = t * duration_;
            // One call can finish several children when a step jumps past them; the target_ check
            // ends the loop once the sequence has been stopped.
            while (current_ < actions_.Length && target_ != null)
            {
                var a = actions_[current_];
                if (!currentStarted_)
                {
                    a.startWithTarget(target_);
                    currentStarted_ = true;
                }
                float d = a.Duration;
                // A zero-duration child never passes this test, so it goes straight to update(1)
                // and stop, and the division below never sees a d of 0. At t 1 every remaining
                // child finishes, whatever rounding left in now.
                if (t < 1f && now < currentStart_ + d)
                {
                    a.update((now - currentStart_) / d);
                    return;
                }
                a.update(1f);
                a.stop();
                currentStarted_ = false;
                currentStart_ += d;
                current_++;
            }
        }

        public override void stop()
        {
            // Only a started, unfinished child is stopped here; update already stopped the
            // finished ones.
            if (currentStarted_ && current_ < actions_.Length)
            {
                actions_[current_].stop();
                currentStarted_ = false;
            }
            base.stop();
        }

        public override object copyWithZone(NSZone zone)
        {
            // Children are copied so the copy and the original keep separate child state.
            return new CCSequence().initWithActions(Array.ConvertAll(actions_, a => (CCFiniteTimeAction)a.copyWithZone(zone)));
        }
    }

    /// <summary>
    /// Runs its actions at the same time; it lasts as long as the longest.
    /// </summary>
    public class CCSpawn : CCActionInterval
    {
        /// <summary>
        /// All children are started together with the spawn and stopped only when the spawn stops.
        /// </summary>
        protected CCFiniteTimeAction[] actions_;

        public static CCSpawn actions(object action1, params object[] rest)
        {
            return (CCSpawn)new CCSpawn().initWithActions(CCSequence.list(action1, rest));
        }

        public static CCSpawn actionOne(object one, object two)
        {
            return (CCSpawn)new CCSpawn().initWithActions(new CCFiniteTimeAction[] { (CCFiniteTimeAction)one, (CCFiniteTimeAction)two });
        }

        public virtual object initWithActions(CCFiniteTimeAction[] actions)
        {
            float d = 0;
            // Example: children of 1 and 4 give a spawn lasting 4.
            foreach (var a in actions) d = Math.Max(d, a.Duration);
            initWithDuration(d);
            actions_ = actions;
            return this;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Every child binds to the same target at once, so an instant child such as CCCallFunc
            // acts here, at the spawn's start.
            foreach (var a in actions_) a.startWithTarget(target);
        }

        public override void update(float t)
        {
            float now = t * duration_;
            foreach (var a in actions_)
            {
                // Each child gets its own fraction of the shared clock. For children of 1 and 4 at
                // t 0.5, now is 2, so the first gets min(1, 2) = 1 and the second gets 0.5. A
                // shorter child keeps getting 1 until the spawn ends, and a zero-duration child
                // always gets 1.
                a.update(a.Duration > 0 ? Math.Min(1f, now / a.Duration) : 1f);
            }
        }

        public override void stop()
        {
            foreach (var a in actions_) a.stop();
            base.stop();
        }

        public override object copyWithZone(NSZone zone)
        {
            return new CCSpawn().initWithActions(Array.ConvertAll(actions_, a => (CCFiniteTimeAction)a.copyWithZone(zone)));
        }
    }

    /// <summary>
    /// Restarts its action whenever it ends, carrying the time left over into the next round.
    /// </summary>
    public class CCRepeatForever : CCAction
    {
        /// <summary>
        /// The inner action is restarted in place, so the same instance runs every round.
        /// </summary>
        protected CCActionInterval other_;

        public static CCRepeatForever actionWithAction(CCActionInterval action)
        {
            var r = new CCRepeatForever();
            r.other_ = action;
            return r;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Passing target straight through binds both actions to the same node.
            other_.startWithTarget(target);
        }

        public override void step(float dt)
        {
            other_.step(dt);
            // Example: an inner duration of 1 with elapsed 1.2 after this step leaves over at 0.2.
            // The restart, the step(0) that uses up the first-tick reset, and step(0.2) put the
            // new round at fraction 0.2 within the same frame. Only one restart happens per call,
            // so a dt longer than the inner duration carries into later calls.
            if (other_.isDone())
            {
                float over = other_.elapsed() - other_.Duration;
                other_.startWithTarget(target_);
                other_.step(0);
                other_.step(over);
            }
        }

        public override bool isDone()
        {
            // Never done, so the manager keeps the action until it is removed or the node's
            // actions are stopped.
            return false;
        }

        public override void stop()
        {
            other_.stop();
            base.stop();
        }

        public override object copyWithZone(NSZone zone)
        {
            // The inner action is copied, so the copy keeps its own round state.
            return actionWithAction((CCActionInterval)other_.copyWithZone(zone));
        }
    }

    public class CCDelayTime : CCActionInterval
    {
        public static CCDelayTime actionWithDuration(float d)
        {
            return (CCDelayTime)new CCDelayTime().initWithDuration(d);
        }
    }

    public class CCFadeIn : CCActionInterval
    {
        public static CCFadeIn actionWithDuration(float d)
        {
            return (CCFadeIn)new CCFadeIn().initWithDuration(d);
        }

        /// <summary>
        /// Example: at t 0.5 the opacity is 255 * 0.5 = 127.5, which the byte cast truncates to
        /// 127.
        /// </summary>
        public override void update(float t)
        {
            ((CCRGBAProtocol)target_).setOpacity((byte)(255 * t));
        }
    }

    public class CCFadeOut : CCActionInterval
    {
        public static CCFadeOut actionWithDuration(float d)
        {
            return (CCFadeOut)new CCFadeOut().initWithDuration(d);
        }

        /// <summary>
        /// Example: t 0.25 gives 255 * 0.75 = 191.25, stored as 191.
        /// </summary>
        public override void update(float t)
        {
            ((CCRGBAProtocol)target_).setOpacity((byte)(255 * (1 - t)));
        }
    }

    public class CCFadeTo : CCActionInterval
    {
        /// <summary>
        /// fromOpacity_ is read from the target at start, so the fade runs from whatever opacity
        /// the node has at that moment.
        /// </summary>
        protected byte toOpacity_, fromOpacity_;

        public static CCFadeTo actionWithDuration(float d, int opacity)
        {
            var a = new CCFadeTo();
            a.initWithDuration(d);
            // Only values from 0 to 255 come through the byte cast unchanged.
            a.toOpacity_ = (byte)opacity;
            return a;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            fromOpacity_ = ((CCRGBAProtocol)target).opacity();
        }

        /// <summary>
        /// Example: from 255 to 0 at t 0.5 gives 255 + (-255) * 0.5 = 127.5, stored as 127; the
        /// difference is computed in int, so fading downward works.
        /// </summary>
        public override void update(float t)
        {
            ((CCRGBAProtocol)target_).setOpacity((byte)(fromOpacity_ + (toOpacity_ - fromOpacity_) * t));
        }
    }

    public class CCTintTo : CCActionInterval
    {
        /// <summary>
        /// from_ is captured at start, and update interpolates each channel separately.
        /// </summary>
        protected ccColor3B to_, from_;

        public static CCTintTo actionWithDuration(float d, int r, int g, int b)
        {
            var a = new CCTintTo();
            a.initWithDuration(d);
            a.to_ = new ccColor3B((byte)r, (byte)g, (byte)b);
            return a;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            from_ = ((CCRGBAProtocol)target).color();
        }

        /// <summary>
        /// Example: red from 0 to 255 at t 0.5 gives 0 + 255 * 0.5 = 127.5, truncated to 127.
        /// </summary>
        public override void update(float t)
        {
            ((CCRGBAProtocol)target_).setColor(new ccColor3B((byte)(from_.r + (to_.r - from_.r) * t), (byte)(from_.g + (to_.g - from_.g) * t), (byte)(from_.b + (to_.b - from_.b) * t)));
        }
    }

    public class CCMoveTo : CCActionInterval
    {
        protected CGPoint endPosition_, startPosition_, delta_;

        public static CCMoveTo actionWithDuration(float d, CGPoint position)
        {
            var a = new CCMoveTo();
            a.initWithDuration(d);
            a.endPosition_ = position;
            return a;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            startPosition_ = ((CCNode)target).position();
            // The offset is stored once, so update reaches endPosition_ exactly at t 1, and
            // CCMoveBy can reuse the same update with an offset of its own.
            delta_ = ccpSub(endPosition_, startPosition_);
        }

        public override void update(float t)
        {
            ((CCNode)target_).setPosition(new CGPoint(startPosition_.x + delta_.x * t, startPosition_.y + delta_.y * t));
        }
    }

    /// <summary>
    /// Moves by a fixed offset from wherever the node is when the action starts.
    /// </summary>
    public class CCMoveBy : CCMoveTo
    {
        /// <summary>
        /// Hides CCMoveTo's factory; the given point is the offset, and endPosition_ stays at its
        /// default.
        /// </summary>
        public static new CCMoveBy actionWithDuration(float d, CGPoint delta)
        {
            var a = new CCMoveBy();
            a.initWithDuration(d);
            a.delta_ = delta;
            return a;
        }

        public override void startWithTarget(object target)
        {
            // The base recomputes delta_ from endPosition_ and the start position, so saving and
            // restoring delta_ keeps the given offset. Example: offset (10, 0) on a node at (5, 5)
            // ends at (15, 5).
            CGPoint delta = delta_;
            base.startWithTarget(target);
            delta_ = delta;
        }
    }

    public class CCScaleTo : CCActionInterval
    {
        /// <summary>
        /// Separate X and Y starts let a node with unequal axes converge on one uniform endScale_.
        /// </summary>
        protected float endScale_, startScaleX_, startScaleY_;

        public static CCScaleTo actionWithDuration(float d, float scale)
        {
            var a = new CCScaleTo();
            a.initWithDuration(d);
            a.endScale_ = scale;
            return a;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Reads ScaleX and ScaleY rather than scale(), so axes that differ are handled.
            startScaleX_ = ((CCNode)target).ScaleX;
            startScaleY_ = ((CCNode)target).ScaleY;
        }

        public override void update(float t)
        {
            ((CCNode)target_).setScaleX(startScaleX_ + (endScale_ - startScaleX_) * t);
            ((CCNode)target_).setScaleY(startScaleY_ + (endScale_ - startScaleY_) * t);
        }
    }

    public class CCRotateBy : CCActionInterval
    {
        /// <summary>
        /// angle_ is relative to startAngle_, which is read at start. Example: a start of 30 with
        /// angle 90 ends at 120.
        /// </summary>
        protected float angle_, startAngle_;

        public static CCRotateBy actionWithDuration(float d, float angle)
        {
            var a = new CCRotateBy();
            a.initWithDuration(d);
            a.angle_ = angle;
            return a;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            startAngle_ = ((CCNode)target).rotation();
        }

        public override void update(float t)
        {
            ((CCNode)target_).setRotation(startAngle_ + angle_ * t);
        }
    }

    /// <summary>
    /// Runs an inner action with its time bent by ease(t).
    /// </summary>
    public class CCActionEase : CCActionInterval
    {
        protected CCActionInterval other_;

        protected CCActionEase with(CCActionInterval action)
        {
            // The wrapper takes the inner action's duration; the inner action is driven only
            // through update, so its own step and elapsed are never used.
            initWithDuration(action.Duration);
            other_ = action;
            return this;
        }

        protected virtual float ease(float t)
        {
            return t;
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Both actions bind to the same target, so the inner action captures its start values
            // here.
            other_.startWithTarget(target);
        }

        public override void stop()
        {
            other_.stop();
            base.stop();
        }

        public override void update(float t)
        {
            // Only update is forwarded; this wrapper's own elapsed decides when the pair is done.
            other_.update(ease(t));
        }

        public override object copyWithZone(NSZone zone)
        {
            // The shallow base copy would share other_ with the original, so other_ is replaced
            // with a copy.
            var copy = (CCActionEase)base.copyWithZone(zone);
            copy.other_ = (CCActionInterval)other_.copyWithZone(zone);
            return copy;
        }
    }

    /// <summary>
    /// Fast start, slow end: t to the power 1/rate.
    /// </summary>
    public class CCEaseOut : CCActionEase
    {
        protected float rate_;

        public static CCEaseOut actionWithAction(CCActionInterval action, float rate)
        {
            var a = new CCEaseOut();
            a.with(action);
            a.rate_ = rate;
            return a;
        }

        protected override float ease(float t)
        {
            // Example: rate 2 turns t 0.25 into 0.5, ahead of linear time; rate 1 is linear.
            return (float)Math.Pow(t, 1 / rate_);
        }
    }

    /// <summary>
    /// Overshoots the end and settles on it in shrinking swings (the period sets their length).
    /// </summary>
    public class CCEaseElastic : CCActionEase
    {
        protected float period_;

        public static CCEaseElastic actionWithAction(CCActionInterval action)
        {
            return actionWithAction(action, 0.3f);
        }

        public static CCEaseElastic actionWithAction(CCActionInterval action, float period)
        {
            var a = new CCEaseElastic();
            a.with(action);
            a.period_ = period;
            return a;
        }

        protected override float ease(float t)
        {
            // Returning the ends exactly keeps the inner action at its true start and end values.
            if (t == 0 || t == 1) return t;
            float s = period_ / 4;
            // Example with the default period 0.3 (s = 0.075) at t 0.5: 2^-5 = 0.03125 times
            // sin(17π/6) = 0.5, plus 1, gives about 1.016, just past the end.
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * Math.PI * 2 / period_) + 1);
        }
    }

    /// <summary>
    /// Backs up a little before moving forward.
    /// </summary>
    public class CCEaseBackIn : CCActionEase
    {
        public static CCEaseBackIn actionWithAction(CCActionInterval action)
        {
            var a = new CCEaseBackIn();
            a.with(action);
            return a;
        }

        protected override float ease(float t)
        {
            const float overshoot = 1.70158f;
            // Example at t 0.5: 0.25 * (2.70158 * 0.5 - 1.70158) is about -0.088, below 0, so the
            // inner action moves slightly backward first.
            return t * t * ((overshoot + 1) * t - overshoot);
        }
    }

    public class CCShow : CCActionInstant
    {
        public static CCShow action()
        {
            return new CCShow();
        }

        public override void startWithTarget(object target)
        {
            // Visibility changes when the action starts; update(1) in step does nothing more for
            // this class.
            base.startWithTarget(target);
            ((CCNode)target).setVisible(true);
        }
    }

    /// <summary>
    /// Sends a selector to a target when it starts.
    /// </summary>
    public class CCCallFunc : CCActionInstant
    {
        protected object callTarget_;
        protected SEL selector_;

        public static CCCallFunc actionWithTarget(object target, SEL selector)
        {
            return new CCCallFunc() { callTarget_ = target, selector_ = selector };
        }

        public override void startWithTarget(object target)
        {
            base.startWithTarget(target);
            // Runs once each time the action starts, inside the manager's addAction or when a
            // sequence or spawn starts it.
            execute();
        }

        public virtual void execute()
        {
            // callTarget_ is the object given at creation, not the node running the action.
            ObjectRTTID.performSelector(callTarget_, selector_);
        }
    }

    /// <summary>
    /// Passes the node that runs the action.
    /// </summary>
    public class CCCallFuncN : CCCallFunc
    {
        public static new CCCallFuncN actionWithTarget(object target, SEL selector)
        {
            return new CCCallFuncN() { callTarget_ = target, selector_ = selector };
        }

        public override void execute()
        {
            // target_ is the node the action was started on.
            ObjectRTTID.performSelector(callTarget_, selector_, target_);
        }
    }

    /// <summary>
    /// Passes the object given at creation.
    /// </summary>
    public class CCCallFuncO : CCCallFunc
    {
        /// <summary>
        /// Held from creation and passed unchanged every time the action starts.
        /// </summary>
        protected object object_;

        public static CCCallFuncO actionWithTarget(object target, SEL selector, object obj)
        {
            return new CCCallFuncO() { callTarget_ = target, selector_ = selector, object_ = obj };
        }

        public override void execute()
        {
            ObjectRTTID.performSelector(callTarget_, selector_, object_);
        }
    }
}
