/*
 * Routes each touch phase from the view through two priority-sorted handler lists held by one
 * lazily created dispatcher. For each phase, touches works on a mutable copy of the incoming set.
 * Targeted handlers see touches one at a time, can claim them only in the began phase, and get
 * later phases only for touches they claimed. Standard handlers then receive the remaining set as
 * a whole, provided their enabled bits include that phase.
 */
using System.Collections.Generic;

namespace Cocos2D
{
    /// <summary>
    /// Marker for delegates that take whole sets of touches (ccTouchesBegan...).
    /// </summary>
    public interface CCStandardTouchDelegate
    {
    }

    /// <summary>
    /// A targeted delegate claims single touches in ccTouchBegan and then gets only those.
    /// </summary>
    public class CCTargetedTouchHandler : CCTouchHandler
    {
        public bool swallowsTouches { get; set; }
        /// <summary>
        /// Holds the touches this handler claimed in the began phase; they stay through moved and
        /// are dropped on ended or cancelled.
        /// </summary>
        public NSMutableSet claimedTouches = new NSMutableSet();

        public static CCTargetedTouchHandler handlerWithDelegate(object aDelegate, int aPriority, bool swallow)
        {
            var h = new CCTargetedTouchHandler();
            h.initWithDelegate(aDelegate, aPriority);
            h.swallowsTouches = swallow;
            return h;
        }
    }

    /// <summary>
    /// Hands the view's touches to the delegates: first the targeted ones by priority (lowest value
    /// first; a swallowing delegate keeps the touches it claims), then the standard ones get what
    /// is left.
    /// </summary>
    public class CCTouchDispatcher : NSObject, UITouchDelegate
    {
        static CCTouchDispatcher shared;
        protected List<CCTargetedTouchHandler> targetedHandlers_ = new List<CCTargetedTouchHandler>();
        protected List<CCStandardTouchHandler> standardHandlers_ = new List<CCStandardTouchHandler>();

        /// <summary>
        /// The table is indexed by (int)phase in touches, so its rows must follow the order of
        /// CCTouchDispatcher_enum0's values.
        /// </summary>
        static readonly ccTouchHandlerHelperData[] handlerHelperData = {
            new ccTouchHandlerHelperData(new SEL("ccTouchesBegan"), new SEL("ccTouchBegan"), ccTouchSelectorFlag.ccTouchSelectorBeganBit),
            new ccTouchHandlerHelperData(new SEL("ccTouchesMoved"), new SEL("ccTouchMoved"), ccTouchSelectorFlag.ccTouchSelectorMovedBit),
            new ccTouchHandlerHelperData(new SEL("ccTouchesEnded"), new SEL("ccTouchEnded"), ccTouchSelectorFlag.ccTouchSelectorEndedBit),
            new ccTouchHandlerHelperData(new SEL("ccTouchesCancelled"), new SEL("ccTouchCancelled"), ccTouchSelectorFlag.ccTouchSelectorCancelledBit) };

        public static CCTouchDispatcher sharedDispatcher()
        {
            if (shared == null) shared = new CCTouchDispatcher();
            return shared;
        }

        static void insert<T>(List<T> list, T handler) where T : CCTouchHandler
        {
            // Among equal priorities the one added last goes first, as in cocos2d.
            int i = 0;
            while (i < list.Count && list[i].priority < handler.priority) i++;
            // For example, adding priority 5 to [0, 5, 5] inserts it at index 1, ahead of both
            // older 5s.
            list.Insert(i, handler);
        }

        public void addStandardDelegate(CCStandardTouchDelegate d, int priority)
        {
            insert(standardHandlers_, CCStandardTouchHandler.handlerWithDelegate(d, priority));
        }

        public void addTargetedDelegate(CCTargetedTouchDelegate d, int priority, bool swallowsTouches)
        {
            insert(targetedHandlers_, CCTargetedTouchHandler.handlerWithDelegate(d, priority, swallowsTouches));
        }

        public void removeDelegate(object d)
        {
            // Every handler with this delegate is removed from both lists, whichever kind it was
            // added as.
            targetedHandlers_.RemoveAll(h => h.@delegate == d);
            standardHandlers_.RemoveAll(h => h.@delegate == d);
        }

        protected void touches(NSSet touches, UIEvent @event, CCTouchDispatcher_enum0 phase)
        {
            // The copy lets swallowed touches be removed without changing the caller's set.
            var set = touches.mutableCopy();
            int idx = (int)phase;
            // The snapshot lets a delegate add or remove handlers while the dispatch is still
            // running.
            foreach (var h in targetedHandlers_.ToArray())
            {
                // The touches are copied into a list because swallowing removes them from set
                // during this loop.
                foreach (var touch in new List<object>(set.objectEnumerator()))
                {
                    bool claimed = false;
                    if (phase == CCTouchDispatcher_enum0.ccTouchBegan)
                    {
                        // Only addTargetedDelegate fills this list, and it takes only
                        // CCTargetedTouchDelegate, so the cast matches.
                        claimed = ((CCTargetedTouchDelegate)h.@delegate).ccTouchBegan((UITouch)touch, @event);
                        if (claimed) h.claimedTouches.addObject(touch);
                    }
                    else if (h.claimedTouches.containsObject(touch))
                    {
                        claimed = true;
                        // A moved touch keeps its claim, while ended and cancelled release it, so
                        // each claim lasts one gesture.
                        if (phase != CCTouchDispatcher_enum0.ccTouchMoved) h.claimedTouches.removeObject(touch);
                        var sel = handlerHelperData[idx].touchSel;
                        // The per-touch methods for later phases are optional, so each one is
                        // checked before it is called.
                        if (ObjectRTTID.respondsToSelector(h.@delegate, sel)) ObjectRTTID.performSelector(h.@delegate, sel, touch, @event);
                    }
                    // Only claimed touches are swallowed; a non-swallowing handler leaves its
                    // claimed touches for later handlers as well.
                    if (claimed && h.swallowsTouches) set.removeObject(touch);
                }
                // Once every touch is swallowed, the rest of the targeted handlers and all
                // standard handlers are skipped; for example, two touches both claimed by one
                // swallowing handler end the dispatch here.
                if (set.count() == 0) return;
            }
            var flag = handlerHelperData[idx].type;
            foreach (var h in standardHandlers_.ToArray())
            {
                // Each standard handler gets the same remaining set object, not a copy of its own.
                if ((h.enabledSelectors & flag) != 0) ObjectRTTID.performSelector(h.@delegate, handlerHelperData[idx].touchesSel, set, @event);
            }
        }

        public void touchesBegan(NSSet touches, UIEvent @event) { this.touches(touches, @event, CCTouchDispatcher_enum0.ccTouchBegan); }
        public void touchesMoved(NSSet touches, UIEvent @event) { this.touches(touches, @event, CCTouchDispatcher_enum0.ccTouchMoved); }
        public void touchesEnded(NSSet touches, UIEvent @event) { this.touches(touches, @event, CCTouchDispatcher_enum0.ccTouchEnded); }
        public void touchesCancelled(NSSet touches, UIEvent @event) { this.touches(touches, @event, CCTouchDispatcher_enum0.ccTouchCancelled); }
    }
}
