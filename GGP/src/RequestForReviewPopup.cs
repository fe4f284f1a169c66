/*
 * Decides whether to show a "requestForReview" message box and records the user's answers in the
 * savegame's RequestForReviewData. On the first run of a version, init resets that data to zero
 * refusals and not reviewed. showPopupWithDelegate checks a chain of conditions before adding the
 * box and retaining the delegate: no popup open, a URL available, not yet shown this session, key
 * not used before, not reviewed, and refusals under the limit. userPressedLater and
 * userPressedRate record the answer, log it, then notify and release the delegate. A single shared
 * instance exists and is never released.
 */
using System;
using cocos2d;

public class RequestForReviewPopup : NSObject
{
    protected ReviewPopupDelegate _delegate;
    /// <summary>
    /// Set when a keyed popup is shown and cleared when the app resigns active, allowing one keyed
    /// popup per session.
    /// </summary>
    protected bool _shownInSession;
    private static RequestForReviewPopup sharedRequestForReviewPopup_;

    public string urlString()
    {
        string retVal = null;
        return retVal;
    }

    public override object init()
    {
        if (base.init() != null)
        {
            // Resets the stored answers once per app version, so refusals and an earlier rating
            // count only within a version. Later reads of "refusalCount" and "hasReviewed" rely on
            // these keys being present.
            if (Savegame.sharedSavegame().IsFirstRunInVersion)
            {
                Savegame.sharedSavegame().RequestForReviewData.removeAllObjects();
                Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithInt(0), "refusalCount");
                Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithBool(false), "hasReviewed");
            }
            _shownInSession = false;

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
    /// Returns true only when the box was added. A non-null key limits the popup to once per key
    /// and once per session, and needs fewer refusals than "ReviewPopup.refusalsPerVersion". A null
    /// key skips the per-key and session marks and ignores the refusal count, but still needs
    /// hasReviewed to be false.
    /// </summary>
    public bool showPopupWithDelegate(ReviewPopupDelegate @delegate, CCNode parent, string key)
    {
        string urlString_ = this.urlString();
        // A popup already open, shown by a held delegate, or no review URL blocks a new one.
        if (_delegate != null || urlString_ == null)
        {
            return false;
        }
        if (_shownInSession)
        {
            return false;
        }
        // Once a key's popup was shown, it is stored under "k" combined with the key.
        if (key != null
            && NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().RequestForReviewData, NSString.stringByAppendingString("k", key)) != null)
        {
            return false;
        }
        if (NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().RequestForReviewData, "hasReviewed").boolValue() == false)
        {
            int refusalCount = NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().RequestForReviewData, "refusalCount").intValue();
            // Example: with a limit of 3 and 3 stored refusals, a keyed call returns false, while
            // a null-key call treats the count as 0 and shows the box.
            if (key == null)
            {
                refusalCount = 0;
            }
            if (refusalCount < GlobalVariables.sharedGlobalVariables().getSystemValue("ReviewPopup.refusalsPerVersion"))
            {
                var msgBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("requestForReview", this);
                parent.addChild(msgBox, 5000);
                if (key != null)
                {
                    _shownInSession = true;
                    Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithBool(true), NSString.stringByAppendingString("k", key));
                }
                _delegate = ((ReviewPopupDelegate)(@delegate)).retain();
                _delegate.reviewPopupShown();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each Later press adds one refusal, e.g. 2 becomes 3, which then blocks keyed popups at a
    /// limit of 3.
    /// </summary>
    public void userPressedLater()
    {
        int refusalCount = NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().RequestForReviewData, "refusalCount").intValue();

        Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithInt(refusalCount + 1), "refusalCount");
        FlurryAPI.logEvent("ReviewPopup", NSDictionary.dictionaryWithObjectsAndKeys("Later", "outcome", null));
        _delegate.reviewPopupHidden(false);
        @global.SAFE_RELEASE_VAR(ref _delegate);
    }

    /// <summary>
    /// Marks the user as having reviewed, which blocks every later popup until the next version
    /// reset. The delegate is notified and released before the review page opens.
    /// </summary>
    public void userPressedRate()
    {
        Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithBool(true), "hasReviewed");
        string urlString_ = urlString();
        FlurryAPI.logEvent("ReviewPopup", NSDictionary.dictionaryWithObjectsAndKeys("Rate", "outcome", null));
        _delegate.reviewPopupHidden(true);
        @global.SAFE_RELEASE_VAR(ref _delegate);

        // open the review page
        if (urlString_ != null)
        {
            Utils.openURL(urlString_);
        }
    }

    /// <summary>
    /// Called for UIApplicationWillResignActiveNotification as registered in init.
    /// </summary>
    public void applicationLeaving(NSNotification notification)
    {
        _shownInSession = false;
    }


    /// <summary>
    /// Double-checked locking builds the single instance once.
    /// </summary>
    public static RequestForReviewPopup sharedRequestForReviewPopup()
    {
        // to assure the creation of the global
        if (sharedRequestForReviewPopup_ == null)
        {
            lock (typeof(RequestForReviewPopup))
            {
                if (sharedRequestForReviewPopup_ == null)
                {
                    sharedRequestForReviewPopup_ = (RequestForReviewPopup)new RequestForReviewPopup().init();
                }
            }
        }

        return sharedRequestForReviewPopup_;
    }

    /// <summary>
    /// Hands out storage only for the first allocation; later calls get null.
    /// </summary>
    public static Object allocWithZone(NSZone zone)
    {
        lock (typeof(RequestForReviewPopup))
        {
            if (sharedRequestForReviewPopup_ == null)
            {
                sharedRequestForReviewPopup_ = NSObject.allocWithZone<RequestForReviewPopup>(zone);
                return sharedRequestForReviewPopup_;  // assignment and return on purpose
            }
        }
        return null;
    }

    public override object copyWithZone(NSZone zone)
    {
        return this;
    }

    /// <summary>
    /// These overrides keep reference counting from freeing the shared instance.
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
