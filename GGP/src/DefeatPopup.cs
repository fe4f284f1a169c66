/*
 * Decides, per level key, whether to show a "defeatPopup" message box after the player restarts or
 * is defeated. The counts behind that decision are kept in the savegame's DefeatPopupData. The two
 * public entry points set the restart flag and a threshold, then share one counting routine. A
 * shown popup holds the delegate until finishedAndViewSolution or useSolutionComplete logs the
 * outcome and releases it. Session counters reset whenever the app is about to resign active, and
 * a single instance built by sharedDefeatPopup is never released.
 */
using System;
using cocos2d;

public class DefeatPopup : NSObject
{
    /// <summary>
    /// Non-null while a popup is on screen, and it blocks any further popup until
    /// finishedAndViewSolution releases it.
    /// </summary>
    protected DefeatPopupDelegate _delegate;
    protected CCNode _parent;

    /// <summary>
    /// Counts popups shown since the app last resigned active, capped by the system value
    /// "DefeatPopup.timesToShownInSession".
    /// </summary>
    protected int _timesShownInSession;
    /// <summary>
    /// Added to the restart threshold and grown by "DefeatPopup.sessionIncrement" after each
    /// restart popup, so later restart popups in the same session need more restarts.
    /// </summary>
    protected int _sessionIncrement;

    /// <summary>
    /// Set by the two public entry points before the shared routine runs; it selects which other
    /// counter is checked for the already-shown mark.
    /// </summary>
    protected bool _isRestart;
    protected string _key;

    private static DefeatPopup sharedDefeatPopup_;

    public override object init()
    {
        if (base.init() != null)
        {
            _timesShownInSession = 0;
            _sessionIncrement = 0;

            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("applicationLeaving"), "UIApplicationWillResignActiveNotification", null);
        }
        return this;
    }

    public override void dealloc()
    {
        NSNotificationCenter.defaultCenter().removeObserver(this);
        base.dealloc();
    }

    /// <summary>
    /// Each call counts one restart or defeat for the key, and the popup appears only on the call
    /// where the count reaches maxCount exactly. Returns whether it was shown.
    /// </summary>
    public bool showPopupWithDelegate(DefeatPopupDelegate @delegate, CCNode parent, string key, string suffix, int maxCount)
    {
        if (_delegate != null)
        {
            return false;
        }
        if (_timesShownInSession >= GlobalVariables.sharedGlobalVariables().getSystemValue("DefeatPopup.timesToShownInSession"))
        {
            return false;
        }
        _key = (string)key.retain();
        // Counter key for this kind of event, combining the suffix "r" or "d" with the level key;
        // a missing counter starts at 0.
        string k = NSString.stringByAppendingString(suffix, key);
        NSNumber num = (NSNumber)NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().DefeatPopupData, k);
        if (num == null)
        {
            num = NSNumber.numberWithInt(0);
        }

        // Looks at the other kind's counter, where -1 means the popup was already shown for this
        // level, so neither kind shows it again.
        string suffix2 = _isRestart ? "d" : "r";
        string k2 = NSString.stringByAppendingString(suffix2, key);
        NSNumber num2 = (NSNumber)NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().DefeatPopupData, k2);
        if (num2 != null && num2.intValue() == -1)
        {
            return false;
        }

        // A stored -1 skips counting entirely. Example: with maxCount 3, a stored 1 becomes 2 and
        // is saved; the next call makes 3, shows the popup and saves -1.
        int n = num.intValue();
        if (n >= 0)
        {
            ++n;
            if (n == maxCount)
            { // no more popup for this level, if I fail or restart
                var msgBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("defeatPopup", this);
                parent.addChild(msgBox, 5000);

                ++_timesShownInSession;

                // The delegate is retained only once the box is actually added, so the early
                // returns leave no delegate held.
                _delegate = ((DefeatPopupDelegate)(@delegate)).retain();
                _parent = parent;
                _delegate.defeatPopupShown();

                Savegame.sharedSavegame().DefeatPopupData.setObject(NSNumber.numberWithInt(-1), k);
                return true;
            }
            else
            {
                Savegame.sharedSavegame().DefeatPopupData.setObject(NSNumber.numberWithInt(n), k);
            }
        }
        return false;
    }

    public bool showRestartPopupWithDelegate(DefeatPopupDelegate @delegate, CCNode parent, string key)
    {
        _isRestart = true;
        // Threshold is the configured restart count plus the current session increment, e.g. 3 + 0
        // for the first restart popup, then 3 plus the increment for the next.
        bool retVal = showPopupWithDelegate(@delegate, parent, key, "r", GlobalVariables.sharedGlobalVariables().getSystemValue("DefeatPopup.showOnRestartNumber") + _sessionIncrement);
        if (retVal)
        {
            _sessionIncrement += GlobalVariables.sharedGlobalVariables().getSystemValue("DefeatPopup.sessionIncrement");
        }
        return retVal;
    }

    public bool showDefeatPopupWithDelegate(DefeatPopupDelegate @delegate, CCNode parent, string key)
    {
        _isRestart = false;
        return showPopupWithDelegate(@delegate, parent, key, "d", GlobalVariables.sharedGlobalVariables().getSystemValue("DefeatPopup.showOnDefeatNumber"));
    }

    /// <summary>
    /// Ends a shown popup by notifying the delegate if it implements
    /// defeatPopupHiddenAndViewSolution and logging the outcome with the level key. It then
    /// releases the delegate and key so the next popup can be shown.
    /// </summary>
    public void finishedAndViewSolution(bool viewSolution)
    {
        _parent = null;
        if (ObjectRTTID.respondsToSelector(_delegate, new SEL("defeatPopupHiddenAndViewSolution")))
        {
            _delegate.defeatPopupHiddenAndViewSolution(viewSolution);
        }
        FlurryAPI.logEvent("RestartOrDefeatPopup", NSDictionary.dictionaryWithObjectsAndKeys(viewSolution ? "ViewSolution" : "None", "outcome", _key, "key", null));

        @global.SAFE_RELEASE_VAR(ref _delegate);
        @global.SAFE_RELEASE_VAR(ref _key);
    }

    public void useSolutionComplete(bool didUseSolution)
    {
        this.finishedAndViewSolution(didUseSolution);
    }

    /// <summary>
    /// Called for UIApplicationWillResignActiveNotification as registered in init, so a new session
    /// starts with no popups counted and no threshold increment.
    /// </summary>
    public void applicationLeaving(NSNotification notification)
    {
        _timesShownInSession = 0;
        _sessionIncrement = 0;
    }

    /// <summary>
    /// Double-checked locking builds the single instance once.
    /// </summary>
    public static DefeatPopup sharedDefeatPopup()
    {
        // to assure the creation of the global
        if (sharedDefeatPopup_ == null)
        {
            lock (typeof(DefeatPopup))
            {
                if (sharedDefeatPopup_ == null)
                {
                    sharedDefeatPopup_ = (DefeatPopup)new DefeatPopup().init();
                }
            }
        }

        return sharedDefeatPopup_;
    }

    /// <summary>
    /// Hands out storage only for the first allocation; later calls get null.
    /// </summary>
    public static Object allocWithZone(NSZone zone)
    {
        lock (typeof(DefeatPopup))
        {
            if (sharedDefeatPopup_ == null)
            {
                sharedDefeatPopup_ = NSObject.allocWithZone<DefeatPopup>(zone);
                return sharedDefeatPopup_;  // assignment and return on purpose
            }
        }
        return null;
    }

    public override object copyWithZone(NSZone zone)
    {
        return this;
    }

    /// <summary>
    /// retain, release, autorelease and retainCount are overridden so reference counting never
    /// frees the shared instance.
    /// </summary>
    public object retain()
    {
        return this;
    }

    public override int retainCount()
    {
        return Int32.MaxValue;
    }

    public void release()
    {
        // never release
    }

    public object autorelease()
    {
        return this;
    }

}
