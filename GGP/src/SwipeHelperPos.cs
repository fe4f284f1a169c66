/*
 * A touch position with the time it has been held, starting at zero and growing by each tick's
 * delta; SwipeHelper adds one per touch and ticks only the newest.
 */
using System;

public class SwipeHelperPos : NSObject
{
    public CGPoint Position { get { return position(); } }
    protected CGPoint _pos;
    public CGPoint position()
    {
        return _pos;
    }
    public float Time { get { return time(); } }
    protected float _time;
    public float time()
    {
        return _time;
    }
    public static SwipeHelperPos swipePosWithPosition(CGPoint pos)
    {
        return (SwipeHelperPos) new SwipeHelperPos().initWithPosition(pos).autorelease();
    }
    new public virtual Object initWithPosition(CGPoint pos)
    {
        if (base.init() != null)
        {
            _pos = pos;
            _time = 0;
            
        }
        return this;
    }
    public void tick(float delta)
    {
        _time += delta;
    }
}
