/*
 * A touch menu that tells taps on items apart from vertical drags. A touch starts only inside
 * mTotalRect while the menu is waiting. A touch that stays within MinDragDistance tracks and
 * activates an item; a longer move becomes a drag that passes vertical offsets to moveBy. On
 * release, a recent drag is turned into a timed fling offset. Timing uses mTotalTime, which update
 * advances every frame. Items whose origin lies outside mTotalRect are hidden and disabled
 * whenever alignment or stopMoving runs.
 */
using Xna = Microsoft.Xna.Framework;
using Input = Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using SharpDX;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Cocos2D;

public class ScrollMenu : CCMenu
{
	/// <summary>
	/// Thresholds for the touch handlers: moves up to 5 GL points from the start still count as a
	/// tap, and a release within 0.5 s of the last move counts as a fling.
	/// </summary>
	public const float MinDragDistance = 5.0f;
	public const float MinScrollDragTime = 0.5f;
	public const float ScrollSpeedScale = 0.02f;
	public const float ScrollMaxDuration = 1.5f;


    #region Vars

	/// <summary>
	/// Running clock built from update deltas; every touch time below is a reading of this value
	/// rather than of a wall clock.
	/// </summary>
	protected float mTotalTime;
	protected float mLastTouchTime;
	/// <summary>
	/// Time between the last two drag samples, extended on release by the time since the last move.
	/// </summary>
	protected float mLastTouchTimeDiff;

	
	/// <summary>
	/// Vector of the last drag step; its y part sets both the direction and the speed of a fling.
	/// </summary>
	protected CGPoint mLastTouchPosDiff;
	protected CGPoint mStartLocation;
	
	protected bool mTotalRectNeedsUpdate;
	/// <summary>
	/// Viewing rectangle in GL coordinates, centred on Position by setContentSize; touches outside
	/// it are refused and items outside it are hidden.
	/// </summary>
	protected CGRect mTotalRect;
	
	protected CCAction mScrollAction;
    #endregion Vars

	#region Properties

    public CGRect TotalRect
    { 
    	get{ return totalRect(); }
    	set{ setTotalRect(value); }
    }
    #endregion Properties
    #region Methods
    public CGRect totalRect()
    { 
    	return mTotalRect;
    }
    
    public void setTotalRect(CGRect totalRect)
    { 
    	mTotalRect = totalRect;
    }
	
	#region Constructors / Destructor
	public override object initWithItems(CCMenuItem item, System.Collections.IEnumerator args)
	{
		if (base.initWithItems(item, args) != null)
		{
			mTotalRectNeedsUpdate = true;
			mScrollAction = null;
			mTotalTime = 0.0f;
			// Without the per-frame update, mTotalTime stays at 0, every time difference is zero
			// and the fling branch in ccTouchEnded never runs.
			this.scheduleUpdate();
		}
		return this;
	}

	public override void dealloc()
	{
		// Stops and releases any running scroll action before base teardown.
		this.stopMoving();
		base.dealloc();
	}
	#endregion
	
	#region Touch handling
	
	public override bool ccTouchBegan(UITouch touch, UIEvent @event)
	{ 
		CGPoint touchLocation = touch.locationInView(touch.view());
		// Converts to GL space so the point can be compared with mTotalRect, which is stored in GL
		// space.
		touchLocation = CCDirector.sharedDirector().convertToGL(touchLocation);

		bool nInside = NSObject.CGRectContainsPoint(mTotalRect, touchLocation);
		
		if (!nInside)
		{
			return false;
		}
		
		// if the menu is not in the right state, do not accept touch
		if (state_ != MenuState.kMenuStateWaiting || !visible_)
		{
			return false;
		}
		
		// stop any moving
		stopMoving();
		
		// handle click on items
		selectedItem_ = this.itemForTouch(touch);
		if (selectedItem_ != null)
		{
			selectedItem_.selected();
		}
		
		// remember this location	
		mStartLocation = touch.locationInView(touch.view());
		mStartLocation = CCDirector.sharedDirector().convertToGL(mStartLocation);
		
		// Starts timing from touch-down; with no move, mLastTouchPosDiff stays zero, so a later
		// fling offset comes out as 0.
		mLastTouchTime = mTotalTime;
		mLastTouchTimeDiff = 0.0f;
		mLastTouchPosDiff = CGPoint.Zero;
		
		if (selectedItem_ != null)
		{
			state_ = MenuState.kMenuStateTrackingTouch;
		}
		else
		{
			state_ = MenuState.kMenuStateTouchedEmpty;
		}
		
		return true;
	}

	public override void ccTouchEnded(UITouch touch, UIEvent @event)
	{
		switch (state_)
		{
			
		case MenuState.kMenuStateTrackingTouch:
			// hit a button then finish the tap
			selectedItem_.unselected();
			selectedItem_.activate();
			break;
		case MenuState.kMenuStateTouchedEmpty:			
			// Adds the time since the last move. Example: a 10-point step sampled 0.05 s apart,
			// released 0.05 s later, gives 0.1 s; speed = 10 / 0.1 = 100 and offset.y = 10 * 100 *
			// 1.5 * 0.02 = 30.
			mLastTouchTimeDiff += mTotalTime - mLastTouchTime;
			
			// The non-zero check keeps the speed division from dividing by zero.
			if (mLastTouchTimeDiff <= MinScrollDragTime && mLastTouchTimeDiff != 0.0f)
			{
				// calculate distance/time
				float speed = global.ABS(mLastTouchPosDiff.y) / mLastTouchTimeDiff;
				CGPoint offset = CGPoint.Zero;
				
				offset.y = mLastTouchPosDiff.y * speed * ScrollMaxDuration * ScrollSpeedScale;
				moveBy(offset, ScrollMaxDuration);													
			}
			break;
		default:break;
		}
		// Every release, whatever the state, returns the menu to waiting.
		state_ = MenuState.kMenuStateWaiting;
	}

	public override void ccTouchCancelled(UITouch touch, UIEvent @event)
	{
		if (state_ == MenuState.kMenuStateTrackingTouch)
		{
			selectedItem_.unselected();
		}
		state_ = MenuState.kMenuStateWaiting;
	}

	public override void ccTouchMoved(UITouch touch, UIEvent @event)
	{
		// if the menu is not in the right state, do not accept touch
		if (state_ == MenuState.kMenuStateWaiting)
		{
			return;
		}
		
		CGPoint touchLocation = touch.locationInView(touch.view());
		touchLocation = CCDirector.sharedDirector().convertToGL(touchLocation);
		
		CGPoint moveVec = NSObject.ccpSub(touchLocation, mStartLocation);
		switch (state_)
		{
			// we were in Tracking mode
		case MenuState.kMenuStateTrackingTouch:
			// if we touch outside our vertical manipulation mode check if this is the right way
			if ( NSObject.ccpLength(moveVec) <= MinDragDistance)
			{
				CCMenuItem itemTouched = itemForTouch(touch);
				if (itemTouched != selectedItem_)
				{
					selectedItem_.unselected();
					selectedItem_ = itemTouched;
					if (selectedItem_ != null)
					{
						selectedItem_.selected();
					}
					else
					{
						state_ = MenuState.kMenuStateTouchedEmpty;
					}
				}
				
				// also save the touch time
				mLastTouchTime = mTotalTime;
				return;
			}
			else // drag detected so show as if nothing is touched
			{
				// Past the threshold the selection is dropped, and the touch is handled as a drag
				// from then on.
				if (selectedItem_ != null)
				{
					selectedItem_.unselected();
					selectedItem_ = null;
					state_ = MenuState.kMenuStateTouchedEmpty;
				}
			}
			
			// Moves the reference point to the current touch, so each later moveVec is only the
			// step since the previous move.
			mStartLocation = touchLocation;
			
			mLastTouchTimeDiff = mTotalTime - mLastTouchTime;
			mLastTouchPosDiff = moveVec;
			
			mLastTouchTime = mTotalTime;
			
			// Only the vertical component is applied; horizontal finger motion is discarded.
			moveBy(new CGPoint(0, moveVec.y));
			break;
		case MenuState.kMenuStateTouchedEmpty:		
			mStartLocation = touchLocation;
			
			mLastTouchTimeDiff = mTotalTime - mLastTouchTime;
			mLastTouchPosDiff = moveVec;
			
			mLastTouchTime = mTotalTime;
			
			moveBy(new CGPoint(0, moveVec.y));
			break;
		default:
			break;
		}
	}

    #endregion

	public override CCMenuItem itemForTouch(UITouch touch)
	{
		CGPoint touchLocation = touch.locationInView(touch.view());
		touchLocation = CCDirector.sharedDirector().convertToGL(touchLocation);
		
		// Returns the first visible, enabled child in child order whose bounds contain the touch,
		// or null.
		foreach (CCMenuItem item in (NSArray<CCNode>)children_)
		{
			// ignore invisible and disabled items
			if (((CCNode)item).visible() && item.isEnabled())
			{
				CGPoint local = ((CCNode)item).convertToNodeSpace(touchLocation);
				CGRect r = item.rect();
				// Zeroing the origin makes the rect match the item's own node space, in which the
				// converted touch point is expressed.
				r.origin = CGPoint.Zero;
				if (NSObject.CGRectContainsPoint(r,local))
				{
					return item;
				}
			}
		}		
		return null;
	}
	
	public bool isItemInViewingArea(CCMenuItem item)
	{
		CGRect rect = item.rect();
		// Only the item's origin, shifted by the menu position, is tested, so an item counts as in
		// view when that point lies inside mTotalRect.
		CGPoint itemAbsPosition = NSObject.ccpAdd(rect.origin, this.Position);
		bool nInside =  NSObject.CGRectContainsPoint(mTotalRect, itemAbsPosition);
		
		return nInside;
	}
		
	public void updateItemVisibility()
	{
		
		foreach(CCMenuItem item in (NSArray<CCNode>)children_)
		{
			if(this.isItemInViewingArea(item))
			{
				item.Visible = true;
				item.setIsEnabled(true);
			}
			else
			{
				item.Visible = false;
				// Disabled items are also skipped by itemForTouch, so hidden items cannot be
				// tapped.
				item.setIsEnabled(false);
			}
		}
	}
	
	public void stopMoving()
	{
		if (mScrollAction != null)
		{
			stopAction(mScrollAction);
			global.SAFE_RELEASE_VAR(ref mScrollAction);
		}
		
		updateItemVisibility();
	}
	
	public void moveBy(CGPoint offset)
	{
		moveBy(offset, 0.0f);
	}
	
	public void moveBy(CGPoint offset, float duration)
	{
	}
	
	public void update(float delta)
	{
		mTotalTime += delta;
	}
	
	
	public override void alignItemsVerticallyWithPadding(float padding)
	{
		// Starts at half the content height and steps down by each item's height plus padding.
		// Example: height 400, items 88 high, padding 10 give y = 200, 102, 4. Each item keeps its
		// x.
		float height = ContentSize.height * 0.5f;
		foreach (CCMenuItem item in (NSArray<CCNode>)children_)
		{
			CGSize itemSize = item.ContentSize;
			item.setPosition(new CGPoint(item.Position.x, height));
			height -= itemSize.height + padding;
		}
		
		updateItemVisibility();
	}
	
	public override void alignItemsHorizontallyWithPadding(float padding)
	{
		base.alignItemsHorizontallyWithPadding(padding);
		mTotalRectNeedsUpdate = true;
	}
	
	public override void alignItemsInColumns(NSNumber columns, System.Collections.IEnumerator args)
	{
		base.alignItemsInColumns(columns, args);
		mTotalRectNeedsUpdate = true;
	}
	
	public override void alignItemsInRows(NSNumber rows, System.Collections.IEnumerator args)
	{
		base.alignItemsInRows(rows, args);
		mTotalRectNeedsUpdate = true;
	}
	
	public override void setContentSize(CGSize size)
	{
		base.setContentSize(size);
		// Assumes Position is the centre of the content. The rect is computed once here, so a
		// later change of Position does not move it.
		CGPoint origin = new CGPoint(Position.x - size.width * 0.5f, Position.y - size.height * 0.5f);
		
		mTotalRect = new CGRect(origin.x, origin.y, size.width, size.height);
	}
	
	 
	public CCMenuItem getItemWithIndex(uint index)
	{
		// An out-of-range index returns null instead of reading past the children.
		if(index < children_.count())
		{
			return((CCMenuItem)children_.objectAtIndex(index));
		}
		return(null);
	}
    #endregion Methods
}
