/*
 * A layer base whose EnableTouch flag is mirrored into IsTouchEnabled, turned on after a
 * successful base init, with empty touch handlers that subclasses override.
 */
using System;

public class TouchInputLayer : CCLayer
{
    protected bool _enableTouch;
    
    public bool EnableTouch 
    { get { return enableTouch(); } set { setEnableTouch(value); } }
    
    public bool enableTouch()
    { return _enableTouch; }
    /// <summary>
    /// Writes both the field and IsTouchEnabled, so setting the flag anywhere else would leave the
    /// two out of step.
    /// </summary>
    public void setEnableTouch(bool touch)
    { _enableTouch = touch; IsTouchEnabled = _enableTouch; }
    
    public override Object init()
    {
        if (null != base.init())
        {
            EnableTouch = true;
        }
        return this;
    }

    public override void dealloc()
    {
        base.dealloc();
    }

    public override void ccTouchesBegan(NSSet touches, UIEvent _event) { }
    public override void ccTouchesMoved(NSSet touches, UIEvent _event) { }
    public override void ccTouchesEnded(NSSet touches, UIEvent _event) { }
}
