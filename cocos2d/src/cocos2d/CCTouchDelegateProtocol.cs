/*
 * Wraps a touch delegate together with a priority and a bit mask recording which touch callbacks
 * it handles. The base handler stores the delegate and priority and starts with an empty mask. The
 * standard subclass then probes the delegate by selector name and sets one bit per callback it
 * finds, so the mask can be tested instead of querying the delegate on every touch.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace cocos2d
{
    public class CCTouchHandler : NSObject
    {
        protected ccTouchSelectorFlag enabledSelectors_;

        public object @delegate { get; set; }
        public int priority { get; set; }
        public ccTouchSelectorFlag enabledSelectors 
        {
            get { return enabledSelectors_; }
            set { enabledSelectors_ = value; }
        }

        // handlerWithDelegate
        public static CCTouchHandler handlerWithDelegate(object aDelegate, int aPriority)
        {
            // Initialises the new handler and hands it back autoreleased.
            return ((CCTouchHandler)new CCTouchHandler().initWithDelegate(aDelegate, aPriority)).autorelease<CCTouchHandler>();
        }

        // initWithDelegate:
        public virtual object initWithDelegate(object aDelegate, int aPriority) 
        {
            if (base.init() != null)
            {
                @delegate = aDelegate;
                priority = aPriority;
                // The mask is cleared here so that subclasses build it from zero, OR-ing in bits
                // after this base call returns.
                enabledSelectors_ = 0;
            }

            return this;
        }

        //-(void) dealloc
        public override void dealloc() 
        {
            // Releases the delegate stored by initWithDelegate before the base teardown runs.
            @delegate.release();
            base.dealloc();
        }
    }

    // standard delegate handler
    public class CCStandardTouchHandler : CCTouchHandler
    {
        //-(id) initWithDelegate:(id) aDelegate priority:(int)aPriority
        public override object initWithDelegate(object del, int pri)
        {
            if (base.initWithDelegate(del, pri) != null)
            {
				// The four checks are independent. A delegate that answers only to ccTouchesBegan
				// and ccTouchesEnded ends up with just the Began and Ended bits set.
				if (ObjectRTTID.respondsToSelector(del, new SEL("ccTouchesBegan")))
					enabledSelectors_ |= ccTouchSelectorFlag.ccTouchSelectorBeganBit;

				if (ObjectRTTID.respondsToSelector(del, new SEL("ccTouchesMoved")))
					enabledSelectors_ |= ccTouchSelectorFlag.ccTouchSelectorMovedBit;

                if (ObjectRTTID.respondsToSelector(del, new SEL("ccTouchesEnded")))
					enabledSelectors_ |= ccTouchSelectorFlag.ccTouchSelectorEndedBit;

                if (ObjectRTTID.respondsToSelector(del, new SEL("ccTouchesCancelled")))
					enabledSelectors_ |= ccTouchSelectorFlag.ccTouchSelectorCancelledBit;
            }

            return this;
        }

        //+(id) handlerWithDelegate:(id)aDelegate priority:(int)aPriority
        public static CCStandardTouchHandler handlerWithDelegate(object aDelegate, int aPriority)
        {
            return (CCStandardTouchHandler)new CCStandardTouchHandler().initWithDelegate(aDelegate, aPriority);
        }
    }

}
