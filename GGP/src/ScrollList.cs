/*
 * A vertical scrolling menu clipped to a rectangle. prepareList stacks the items downward from
 * y=0. A touch that starts inside _totalRect is tracked, and each move past the swipe threshold
 * shifts every item by the vertical delta and adds it to _drag. After each shift, items with a
 * corner inside the rectangle are shown and enabled, and the rest are hidden and disabled. On
 * release, an out-of-range _drag is snapped back with 0.3-second moves that end in stopDragging.
 * The delegate receives _drag as a fraction of the maximum drag through listScrolledWithDrag.
 */
using System;
using Cocos2D;


public class ScrollList : CCMenu
{
	protected CGRect _totalRect;
	protected bool _isDragging;
	protected CGPoint _firstTouch;
	protected float _drag;
	protected float _maxHeight;
	protected object _delegate;
	
	public virtual object initWithPosition(CGPoint pos, CGPoint anchorPoint, CGSize size, NSMutableArray items, object @delegate)
	{
		// The menu starts with no items; setupWithItemArray adds them after the position and
		// rectangle are set.
		if(base.initWithItems((CCMenuItem)null, null) != null)
		{
			this.AnchorPoint = anchorPoint;
			// items must hold at least one element, because its size sets the offset.
			CCMenuItem content = (CCMenuItem)items.objectAtIndex(0);
			CGSize contentSize = content.ContentSize;
			// Shifts the menu by half the first item's size against the anchor. With anchor (0.5,
			// 0.5) the shift is zero; with anchor (0, 1) and a 100x40 item it is (+50, -20).
			this.Position = new CGPoint((pos.x + (contentSize.width * (0.5f - anchorPoint.x))), (pos.y + (contentSize.height * (0.5f - anchorPoint.y))));
			this._delegate = @delegate;
			// The viewing rectangle's top edge is at pos.y and it extends size.height downward.
			// Touch points are tested against it after conversion to GL coordinates.
			this._totalRect = new CGRect(pos.x, (pos.y - size.height), size.width, size.height);
			this.scheduleUpdate();
			this.setupWithItemArray(items);
		}
		return this;
	}
	
	public virtual object initWithPosition(CGPoint pos, CGSize size, NSMutableArray items, object @delegate)
	{
		return this.initWithPosition(pos, new CGPoint(0.5f, 0.5f), size, items, @delegate);
	}
	
	public float calcMaxDragValue()
	{
		CCMenuItem menuItem = (CCMenuItem)this.children_.objectAtIndex(0);
		// Uses the first child's height for every row. For example, 10 rows of 40 in a 300-tall
		// view allow a drag of 100.
		return (float)this.children_.count() * menuItem.ContentSize.height - this._totalRect.size.height;
	}
	
	public void setupWithItemArray(NSMutableArray items)
	{
		foreach(CCMenuItem current in items)
		{
			base.addChild(current);
		}
		this.prepareList();
	}
	
	public override void dealloc()
	{
		base.dealloc();
	}
	
	public void prepareList()
	{
		// Each item sits below the previous one: heights 40, 40 give y = 0, -40. _maxHeight ends
		// at the negative total height.
		this._maxHeight = 0f;
		foreach(CCMenuItem current in this.children_)
		{
			current.Position = new CGPoint(0f, this._maxHeight);
			this._maxHeight -= current.ContentSize.height;
		}
		this.updateItemVisibility();
	}
	
	public bool isItemInViewingArea(CCMenuItem item)
	{
		CGRect itemRect = item.rect();
		CGPoint position = base.Position;
		CGPoint bottomLeft = NSObject.ccpAdd(itemRect.origin, position);
		CGPoint topLeft = NSObject.ccpAdd(new CGPoint(itemRect.origin.x, itemRect.origin.y + itemRect.size.height), position);
		// An item counts as visible when either its bottom-left or top-left corner lies in the
		// rectangle, so partly shown rows stay active.
		return NSObject.CGRectContainsPoint(this._totalRect, bottomLeft) || NSObject.CGRectContainsPoint(this._totalRect, topLeft);
	}
	
	public void update(float dt)
	{
		// Runs every frame while dragging, which keeps visibility current during the snap-back
		// moves.
		if(this._isDragging)
		{
			this.updateItemVisibility();
		}
	}
	
	public void updateItemVisibility()
	{
		foreach(CCMenuItem current in this.children_)
		{
			if(this.isItemInViewingArea(current))
			{
				current.Visible = true;
				current.setIsEnabled(true);
			}
			else
			{
				current.Visible = false;
				current.setIsEnabled(false);
			}
		}
	}
	
	public void updateButtonState()
	{
		foreach(CCMenuItem current in this.children_)
		{
			// Only children that answer updateState are cast to ListButton.
			if(ObjectRTTID.respondsToSelector(current, new SEL("updateState")))
			{
				((ListButton)(object)current).updateState();
			}
		}
	}
	
	public void returnItemsToAcceptablePositionUp()
	{
		this._isDragging = true;
		foreach(CCMenuItem current in this.children_)
		{
			// An item that already has a running action gets no new move.
			if(current.numberOfRunningActions() == 0)
			{
				object[] paramArray = new object[]
				{
					CCCallFunc.actionWithTarget(this, new SEL("stopDragging")),
					null
				};
				// A negative _drag means the items were pulled down. For example, _drag = -50
				// moves them up by 50, and _drag then resets to 0.
				current.runAction(CCSequence.actions((CCFiniteTimeAction)CCMoveBy.actionWithDuration(0.3f, new CGPoint(0f, -this._drag)), paramArray));
			}
		}
		this._drag = 0f;
		this.updateItemVisibility();
	}
	
	public void returnItemsToAcceptablePositionDown()
	{
		this._isDragging = true;
		// The limit is clamped at 0 for lists shorter than the view.
		float maxDrag = Math.Max(0f, this.calcMaxDragValue());
		// The overshoot past the bottom limit. For example, _drag=130 with a limit of 100 moves
		// items back by 30.
		float overshoot = this._drag - maxDrag;
		foreach(CCMenuItem current in this.children_)
		{
			if(current.numberOfRunningActions() == 0)
			{
				object[] paramArray = new object[]
				{
					CCCallFunc.actionWithTarget(this, new SEL("stopDragging")),
					null
				};
				current.runAction(CCSequence.actions((CCFiniteTimeAction)CCMoveBy.actionWithDuration(0.3f, new CGPoint(0f, -overshoot)), paramArray));
			}
		}
		this._drag = maxDrag;
		this.updateItemVisibility();
	}
	
	public void handleScrollerDrag()
	{
		SEL sEL = new SEL("listScrolledWithDrag");
		if(this._delegate != null && ObjectRTTID.respondsToSelector(this._delegate, sEL))
		{
			ObjectRTTID.performSelector(this._delegate, sEL, new object[]
			{
				this._drag / this.calcMaxDragValue()
			});
		}
	}
	
	public void endDrag()
	{
		if(this._drag < 0f)
		{
			this.returnItemsToAcceptablePositionUp();
		}
		else
		{
			// Dragging beyond the limit means the bottom was pulled past the view; within range,
			// dragging just stops.
			if(this._drag > Math.Max(0f, this.calcMaxDragValue()))
			{
				this.returnItemsToAcceptablePositionDown();
			}
			else
			{
				this.stopDragging();
			}
		}
	}
	
	public void dragButtons(float offset)
	{
		// _drag is the running total offset, and a positive value means the content has moved up.
		this._drag += offset;
		foreach(CCMenuItem current in this.children_)
		{
			float y = current.Position.y + offset;
			current.Position = new CGPoint(current.Position.x, y);
		}
		this.updateItemVisibility();
		this.handleScrollerDrag();
	}
	
	public override bool ccTouchBegan(UITouch touch, UIEvent @event)
	{
		CGPoint location = touch.locationInView(touch.view());
		location = CCDirector.sharedDirector().convertToGL(location);
		bool result;
		if(NSObject.CGRectContainsPoint(this._totalRect, location))
		{
			this._firstTouch = location;
			result = base.ccTouchBegan(touch, @event);
		}
		else
		{
			result = false;
		}
		return result;
	}
	
	public override void ccTouchMoved(UITouch touch, UIEvent @event)
	{
		CGPoint location = touch.locationInView(touch.view());
		location = CCDirector.sharedDirector().convertToGL(location);
		CGPoint offset = NSObject.ccpSub(location, this._firstTouch);
		// Movement on either axis past the threshold starts dragging, but only the y delta is
		// applied.
		if(Math.Abs(offset.x) > global.SCROLL_SWIPE_OFFSET || Math.Abs(offset.y) > global.SCROLL_SWIPE_OFFSET)
		{
			this._isDragging = true;
			this.dragButtons(offset.y);
			base.ccTouchMoved(touch, @event);
		}
		else
		{
			base.ccTouchMoved(touch, @event);
		}
		// Resetting the anchor point makes each move's offset a delta from the previous event.
		this._firstTouch = location;
	}
	
	public void stopDragging()
	{
		this._isDragging = false;
		this.updateItemVisibility();
	}
	
	public override void ccTouchEnded(UITouch touch, UIEvent @event)
	{
		if(!this._isDragging)
		{
			base.ccTouchEnded(touch, @event);
		}
		else
		{
			// Cancelling the base menu's touch keeps a drag from activating the item under the
			// finger.
			base.ccTouchCancelled(touch, @event);
			this.endDrag();
		}
		this.handleScrollerDrag();
	}
	
	public override void ccTouchCancelled(UITouch touch, UIEvent @event)
	{
		base.ccTouchCancelled(touch, @event);
		this.stopDragging();
	}
	
	public CCMenuItem getButtonAtIndex(int index)
	{
		// This is a linear scan; an out-of-range index returns null.
		int i = 0;
		foreach(CCMenuItem current in this.children_)
		{
			if(index == i)
			{
				return current;
			}
			i++;
		}
		return null;
	}
}
