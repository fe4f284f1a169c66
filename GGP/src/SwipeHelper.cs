/*
 * Tracks one touch gesture as a list of positions, each with the time it stayed the newest
 * position. setTouchPos appends a point and trims old ones, and tick ages only the newest point.
 * swipeDirection turns the remaining points into an average velocity, and isClick reports whether
 * the gesture moved less than 10 points. clear resets it for the next gesture.
 */
using System;

public class SwipeHelper : NSObject
{
    protected NSMutableArray<SwipeHelperPos> _points;
    protected bool _isClick;
    public float MaxTimeInNode { get { return maxTimeInNode(); } set { setMaxTimeInNode(value); } }
    protected float _maxTimeInNode;
    public float maxTimeInNode()
    {
        return _maxTimeInNode;
    }
	public void setMaxTimeInNode(float maxTimeInNode)
    {
        _maxTimeInNode = maxTimeInNode;
    }
    public float TotalTime { get { return totalTime(); } set { setTotalTime(value); } }
    protected float _totalTime;
    public float totalTime()
    {
        return _totalTime;
    }
	public void setTotalTime(float totalTime)
    {
        _totalTime = totalTime;
    }
    public override Object init()
    {
        if (base.init()!=null)
        {
            _points = new NSMutableArray<SwipeHelperPos>().init();
            _isClick = true;
            // Defaults: a point held longer than 0.3 s, or points beyond 1 s of total time counted
            // back from the newest, end the part of the gesture that is kept.
            _maxTimeInNode = 0.3f;
            _totalTime = 1.0f;
        }
        return this;
    }
    public override void dealloc()
    {
        _points.release();
        base.dealloc();
    }
    /// <summary>
    /// Walks back from the newest point summing times, and stops at the first point whose own time
    /// is over the limit or that pushes the sum past the total. All points before it are dropped,
    /// so the kept list starts with that point. With times 0.1, 0.5, 0.1, 0.1, the walk stops at
    /// index 1, and only the first point is removed. If no point triggers, idx stays 0 and nothing
    /// is removed.
    /// </summary>
    public void removeLongNodes()
    {
        float timeCount = 0;
        int idx = 0;
        for(int i=_points.count() -1; i >= 0; i--)
        {
            SwipeHelperPos pos = _points.objectAtIndex(i);
            timeCount += pos.Time;
            if (pos.Time > _maxTimeInNode || timeCount > _totalTime)
            {
                idx = i;
                break;
            }
        }
        
        for(int i=0; i < idx; i++)
        {
            _points.removeObjectAtIndex(0);
        }
        
        if(_points.count()<2)
        {
            _isClick = true;
            return ;
        }
        
        CGPoint first = _points.objectAtIndex(0).Position;
        CGPoint last = _points.objectAtIndex(_points.count()-1).Position;
        // The click test compares only the first and last kept points, so a gesture that returns
        // to where it started still counts as a click.
        _isClick = NSObject.ccpDistance(last, first) < 10;
    }
    public CGPoint SwipeDirection { get { return swipeDirection(); } }
    
    /// <summary>
    /// The summed steps equal last minus first, divided by the time of every point but the last.
    /// For example, (0,0) then (30,0) with time 0.3 on the first point gives (100,0) per second.
    /// </summary>
    public CGPoint swipeDirection()
    {
        if (_points.count() > 0)
        {
            removeLongNodes();
            
            float timeSum = 0;
            CGPoint direction = CGPoint.Zero;
            for(int i=0; i < _points.count()-1; i++)
            {
                SwipeHelperPos pos = _points.objectAtIndex(i);
                SwipeHelperPos next = _points.objectAtIndex(i+1);
                
                timeSum += pos.Time;
                direction = NSObject.ccpAdd(direction, NSObject.ccpSub(next.Position, pos.Position));
            }
            
            // if we have states with 0 time
            if (timeSum < 0.01f)
            {
                timeSum = 0.01f;
            }
            
            return NSObject.ccpMult(direction,1.0f/timeSum);
        }
        return CGPoint.Zero;
    }
    public bool isClick()
    {
        return _isClick;
    }
    public void setTouchPos(CGPoint pos)
    {
        _points.addObject(SwipeHelperPos.swipePosWithPosition(pos));
        removeLongNodes();
    }
    /// <summary>
    /// Only the newest point ages, so each point's time ends up as how long it stayed the newest.
    /// </summary>
    public void tick(float delta)
    {
        if (_points.count() > 0)
        {
            _points.lastObject().tick(delta);
        }
    }
    public void clear()
    {
        _points.removeAllObjects();
        _isClick = true;
    }
    /// <summary>
    /// Forces the gesture to count as a swipe; the next trim or clear sets the flag again.
    /// </summary>
    public void disableClick()
    {
        _isClick = false;
    }

}
