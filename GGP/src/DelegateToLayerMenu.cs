
/*
 * A menu that hands a touch over to a separate layer once the finger moves off every item. The
 * base menu handles the touch until a move leaves no item selected. From then on the layer
 * receives a began event and every later move, end or cancel for that touch, and _delegating
 * resets after each end or cancel. Layer must be set before any touch moves off the items. A
 * hidden menu refuses new touches and ignores moves.
 */
using Cocos2D;

public class DelegateToLayerMenu : CCMenu
{
	protected CCLayer _layer;
	protected bool _delegating;
	
	public CCLayer Layer {
		get{return layer();}
		set{setLayer(value);}
	}
	public CCLayer layer()
	{
		return _layer;
	}
	public void setLayer(CCLayer layer)
	{
		_layer = layer;
	}
	
	public void updateMultiTouch()
	{
		CCDirector.sharedDirector().OpenGLView.MultipleTouchEnabled = true;
	}
	
	public override bool ccTouchBegan(UITouch touch, UIEvent @event)
	{
		if(!this.Visible)
		{
			return false;
		}
		return base.ccTouchBegan(touch, @event);
	}
	
	public override void ccTouchEnded (UITouch touch, UIEvent @event)
	{
		// A menu hidden during the touch cancels it, so no hidden item fires and the menu waits again.
		if(!this.Visible)
		{
			ccTouchCancelled(touch, @event);
			return;
		}
		if (_delegating)
		_layer.ccTouchesEnded(NSSet.setWithObject(touch), @event);
		
		base.ccTouchEnded(touch, @event);
		_delegating = false;
	}
	
	public override void ccTouchCancelled (UITouch touch, UIEvent @event)
	{
		// The layer hears a cancel only while the menu is visible, so the hidden-menu path in
		// ccTouchEnded does not forward one.
		if (_delegating && this.Visible)
			_layer.ccTouchesCancelled(NSSet.setWithObject(touch), @event);
		
		base.ccTouchCancelled(touch, @event);
		_delegating = false;
	}
	
	public override void ccTouchMoved (UITouch touch, UIEvent @event)
	{
		if(!this.Visible)
		{return;}
		
		if (_delegating)
		{
			_layer.ccTouchesMoved(NSSet.setWithObject(touch), @event);
		}
		else
		{
			base.ccTouchMoved(touch, @event);
			// After the base move updates the selection, a null item means the finger left all
			// items, so the layer takes over with a began event.
			if (selectedItem_ == null)
			{
				_delegating = true;
				_layer.ccTouchesBegan(NSSet.setWithObject(touch), @event);
			}
		}
	}
	
	public static new object menuWithItems(CCMenuItem item, params object[] __args)
	{
		return new DelegateToLayerMenu().initWithItems(item, __args.GetEnumerator());
	}
}
