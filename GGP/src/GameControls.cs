/// <summary>
/// Turns touch input into player jumps and platform gravity changes sent to a delegate, which is
/// cast to GameLayer and checked by selector before each call. The base class only stores the
/// delegate and ignores touches. The split-screen variant assigns each touch to the left or right
/// half when it begins and remembers it, so its release runs the matching end action; Savegame's
/// JumpType decides which half jumps. The swipe variant flips gravity on press, jumps on an upward
/// drag and calls changeGravityOfMovingPlatform on release.
/// </summary>
public class GameControls : NSObject
{
    protected object _delegate;

    public virtual object initWithDelegate(object @delegate)
    {
        if (base.init() != null) {
            _delegate = @delegate;
        }

        return this;
    }
    
    public virtual void ccTouchesBegan(NSSet touches, UIEvent @event)
    {
    }
    
    public virtual void ccTouchesMoved(NSSet touches, UIEvent @event)
    {
    }
    
    public virtual void ccTouchesEnded(NSSet touches, UIEvent @event)
    {
    }

    public virtual void ccTouchesCancelled(NSSet touches, UIEvent @event)
    {
    }
}

public class SplitScreenGameControls : GameControls
{
    protected NSMutableArray _leftTouches;
    
    protected NSMutableArray _rightTouches;

    public override object initWithDelegate(object @delegate)
    {
        if (base.initWithDelegate(@delegate) != null) {
            _leftTouches = new NSMutableArray().init();
            _rightTouches = new NSMutableArray().init();
        }

        return this;
    }
    
    public override void dealloc()
    {
        global.SAFE_RELEASE_VAR(ref _leftTouches, false);
        global.SAFE_RELEASE_VAR(ref _rightTouches, false);
        
        base.dealloc();
    }

    /// <summary>
    /// JumpType 0 makes a left press jump; any other value makes it flip platform gravity. Each
    /// call also needs the delegate to answer the selector and the matching control to be enabled.
    /// </summary>
    public void performStartLeftSideAction()
    {
        if (Savegame.sharedSavegame().JumpType  == 0) {
            if ((_delegate != null) && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlayerJump")) && global.CONTROL_MGR.JumpEnabled) 
            {
                (_delegate as GameLayer).notifyPlayerJump();
            }
        } else {
            if ((_delegate != null) && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlatformsGravityChanged")) && global.CONTROL_MGR.LiftEnabled) 
            {
                (_delegate as GameLayer).notifyPlatformsGravityChanged();
            }
        }
    }    

    /// <summary>
    /// Mirrors the left side: JumpType 1 jumps, and any other value flips gravity.
    /// </summary>
    public void performStartRightSideAction()
    {
        if ((int) Savegame.sharedSavegame().JumpType == 1) {
            if ((_delegate != null) && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlayerJump")) && global.CONTROL_MGR.JumpEnabled) 
            {
                (_delegate as GameLayer).notifyPlayerJump();
            }
        } else {
            if ((_delegate != null) && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlatformsGravityChanged")) && global.CONTROL_MGR.LiftEnabled) 
            {
                (_delegate as GameLayer).notifyPlatformsGravityChanged();
            }
        }
    }

    /// <summary>
    /// Releasing a lift-side touch calls changeGravityOfMovingPlatform: the left side does this for
    /// JumpType 1 and the right side for 0. The jump side does nothing on release.
    /// </summary>
    public void performEndLeftSideAction()
    {
        if ((int) Savegame.sharedSavegame().JumpType == 1 && _delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("changeGravityOfMovingPlatform")) && 
            global.CONTROL_MGR.LiftEnabled)
        {
            (_delegate as GameLayer).changeGravityOfMovingPlatform();
        }
    }

    public void performEndRightSideAction()
    {
        if ((int)Savegame.sharedSavegame().JumpType == 0 && _delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("changeGravityOfMovingPlatform")) && 
            global.CONTROL_MGR.LiftEnabled)
        {
            (_delegate as GameLayer).changeGravityOfMovingPlatform();
        }
    }
    
    public override void ccTouchesBegan(NSSet touches, UIEvent @event)
    {
        CGSize screenSize = Utils.winSize();

        if (touches != null) {
            foreach (UITouch touch in touches) {
                CGPoint touchLocation = touch.locationInView(touch.view());
                touchLocation = CCDirector.sharedDirector().convertToGL(touchLocation);

                // The location is converted to GL coordinates and split at half the screen width.
                // Each touch is kept on its side's list so its release is routed the same way.
                if (touchLocation.x < screenSize.width * 0.5f) {
                    _leftTouches.addObject(touch);
                    performStartLeftSideAction();
                } else {
                    _rightTouches.addObject(touch);
                    performStartRightSideAction();
                }
            }
        }
    }

    public override void ccTouchesMoved(NSSet touches, UIEvent @event)
    {
    }

    /// <summary>
    /// Matches by reference against the recorded right-side touches.
    /// </summary>
    public bool touchIsOnRightSide(UITouch touch)
    {
        if (_rightTouches != null) {
            foreach (UITouch aTouch in _rightTouches) {
                if (aTouch == touch)
                    return true;
            }
        }

        return false;
    }

    public override void ccTouchesEnded(NSSet touches, UIEvent @event)
    {
        if (touches != null) {
            foreach (UITouch touch in touches) {
                // Any touch not on the right list, including one never recorded, is handled as a
                // left release.
                if (touchIsOnRightSide(touch)) {
                    performEndRightSideAction();
                    _rightTouches.removeObject(touch);
                } else {
                    performEndLeftSideAction();
                    _leftTouches.removeObject(touch);
                }
            }
        }
    }
}

public class SwipeGameControls : GameControls
{
    protected CGPoint _startTouchPosition;
    
    /// <summary>
    /// Allows one jump per touch; cleared after a swipe and reset on end or cancel.
    /// </summary>
    protected bool _canMakeSwipe;

    /// <summary>
    /// Compared against the squared drag distance, so with IPTL 1 a drag longer than 24 units
    /// qualifies.
    /// </summary>
    static float SWIPE_THRESHOLD { get { return 576 * global.IPTL(); } }
    
    /// <summary>
    /// Only one touch of the set is tracked. Pressing immediately flips platform gravity when lift
    /// is enabled.
    /// </summary>
    public override void ccTouchesBegan(NSSet touches, UIEvent @event)
    {
        _canMakeSwipe = true;
        UITouch touch = touches.anyObject() as UITouch;
        _startTouchPosition = touch.locationInView(touch.view());
        
        if (_delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlatformsGravityChanged")) && global.CONTROL_MGR.LiftEnabled)
        {
            (_delegate as GameLayer).notifyPlatformsGravityChanged();
        }
    }
    
    public override void ccTouchesMoved(NSSet touches, UIEvent @event)
    {
        UITouch touch = touches.anyObject() as UITouch;
        CGPoint movedPoint = touch.locationInView(touch.view());
        float dx = movedPoint.x - _startTouchPosition.x;
        float dy = movedPoint.y - _startTouchPosition.y;
        
        float dxy = dx * dx + dy * dy;
        
        // UIKit view coordinates grow downward, so a smaller y means the finger moved up. The
        // start point then moves to the swipe point.
        if (dxy > SWIPE_THRESHOLD && _startTouchPosition.y > movedPoint.y && _canMakeSwipe && global.CONTROL_MGR.JumpEnabled) {

            (_delegate as GameLayer).notifyPlayerJump();
            _startTouchPosition = movedPoint;
            _canMakeSwipe = false;
        }
    }
    
    /// <summary>
    /// Releasing re-arms swiping and calls changeGravityOfMovingPlatform when the delegate answers
    /// notifyPlatformsGravityChanged and lift is enabled.
    /// </summary>
    public override void ccTouchesEnded(NSSet touches, UIEvent @event)
    {
        _startTouchPosition = CGPoint.Zero;
        _canMakeSwipe = true;
        
        if (_delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("notifyPlatformsGravityChanged")) && global.CONTROL_MGR.LiftEnabled)
        {
            (_delegate as GameLayer).changeGravityOfMovingPlatform();
        }
    }

    /// <summary>
    /// Cancel only resets the swipe state, without the gravity call made on release.
    /// </summary>
    public override void ccTouchesCancelled(NSSet touches, UIEvent @event)
    {
        _startTouchPosition = CGPoint.Zero;
        _canMakeSwipe = true;
    }
}
