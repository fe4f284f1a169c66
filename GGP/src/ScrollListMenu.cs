/*
 * Builds a vertical table of menu buttons sized from the first item, then adds every item as a
 * cell. The two shorter initWithPosition overloads pass through to the five-argument one with
 * opacity 120 or 200. dealloc releases each child after base teardown. updateButtonState refreshes
 * every child that responds to updateState.
 */
using Cocos2D;

public class ScrollListMenu : CCTable
{
	public virtual object initWithPosition(CGPoint pos, CGSize size, NSMutableArray items, object @delegate)
	{
		return initWithPosition(pos, size, items, @delegate, 120);	
	}

	public virtual object initWithPosition(CGPoint pos, CGSize size, NSMutableArray items, object @delegate, int op)
	{
		CCMenuItem button = (CCMenuItem)items.objectAtIndex(0);
		// Number of button rows that fit in the requested height, e.g. 440 / 88 = 5 rows.
		float startCoord = size.height / (float)button.ContentSize.height;
		
		// Moves the table origin down by half the rows' total height, e.g. 5 * 88 * 0.5 = 220
		// below pos.y.
		CGPoint location = new CGPoint(pos.x, pos.y - startCoord * button.ContentSize.height * 0.5f);
		
		if (init(location, startCoord, button.ContentSize, TableDirection.TABLE_DIRECTION_VERTICAL, 0) != null)
		{
			if (items != null)
			{
				foreach (CCMenuItem item in items)
				{
					addCellItem(item);
				}
			}
			// The value is cast to a byte, so it should stay within 0..255.
			Opacity = (byte)op;
		}
		return this;
	}

	public virtual object initWithPosition(CGPoint pos, CGPoint anchorPoint, CGSize size, NSMutableArray items, object @delegate)
	{
		return initWithPosition(pos, size, items, @delegate, 200);	
	}

	public override void dealloc()
	{
		base.dealloc();
		if(this.Children != null)
		{
			foreach(CCNode child in this.Children)
			{
				CCNode node = child;
				global.SAFE_RELEASE_VAR(ref node,true);
			}	
		}
	}
	
	public void updateButtonState()
	{
		foreach(CCMenuItem button in (NSArray<CCNode>)children_)
		{
			if(ObjectRTTID.respondsToSelector(button, new SEL("updateState")))
			{
				((ListButton)button).updateState();
			}
		}
	}
}
