/// <summary>
/// Wraps a table cell with an optional tag and, once at construction, caches whether the cell is a
/// TableCellProtocol and which optional methods it responds to. Callers then read these flags
/// instead of querying the cell each time. An extension on CCTable walks the table's children in
/// order, either telling each child that responds to updateState to run it or returning the child
/// at a given position.
/// </summary>
public class TableEntry : NSObject
{
	protected object mTag;
	protected CCMenuItem mCell;
	protected bool mIsTableCell;
	protected bool mRespondsToLoadMethods;
	protected bool mRespondsToUpdateDistanceRatio;
	protected bool mRespondsToInput;

	public object Tag
	{
		get {return tag(); }
	}

	public object tag() { return mTag; }

	public CCMenuItem Cell
	{
		get { return cell(); }
	}

	public CCMenuItem cell() { return mCell; }

	public bool IsTableCell
	{
		get {return isTableCell(); }
	}

	public bool isTableCell() { return mIsTableCell; }

	public bool RespondsToLoadMethods
	{
		get { return respondsToLoadMethods(); }
	}

	public bool respondsToLoadMethods() { return mRespondsToLoadMethods; }

	public bool RespondsToUpdateDistanceRatio
	{
		get { return respondsToUpdateDistanceRatio(); }
	}

	public bool respondsToUpdateDistanceRatio() { return mRespondsToUpdateDistanceRatio; }

	public bool RespondsToInput
	{
		get { return respondsToInput(); }
	}

	public bool respondsToInput() { return mRespondsToInput; }

	public virtual object init(CCMenuItem cell, object tag)
	{
		if(base.init() != null)
		{
			if(tag != null)
			{
				mTag = ((tag)).retain();
			}
			mCell = ((CCMenuItem)(cell)).retain();
			mIsTableCell = cell is TableCellProtocol;
			// The capability flags stay false for a cell that is not a TableCellProtocol, even if
			// it has the methods.
			if (mIsTableCell)
			{
				bool hasLoadData = ((cell)).respondsToSelector(new SEL("loadData"));
				bool hasUnloadData = ((cell)).respondsToSelector(new SEL("unloadData"));
				// Load support is taken from loadData alone; input support below is likewise taken
				// from ccTouchBegan alone.
				mRespondsToLoadMethods = hasLoadData;
				mRespondsToUpdateDistanceRatio = ((cell)).respondsToSelector(new SEL("updateDistanceRatio"));
				bool hasCcTouchBegan = ((cell)).respondsToSelector(new SEL("ccTouchBegan"));
				bool hasCcTouchMoved = ((cell)).respondsToSelector(new SEL("ccTouchMoved"));
				bool hasCcTouchEnded = ((cell)).respondsToSelector(new SEL("ccTouchEnded"));
				bool hasCcTouchCancelled = ((cell)).respondsToSelector(new SEL("ccTouchCancelled"));
				mRespondsToInput = hasCcTouchBegan;
			}
		}
		return this;
	}

	public override void dealloc()
	{
		base.dealloc();
		@global.SAFE_RELEASE(ref mTag);
		@global.SAFE_RELEASE(ref mCell);
	}

	public static TableEntry getTableEntry(CCMenuItem cell, object tag)
	{
		TableEntry te = @global.AUTO_ALLOC<TableEntry>();
		return (TableEntry)te.init(cell, tag);
	}

	public static TableEntry getTableEntry(CCMenuItem cell)
	{
		return getTableEntry(cell, null);
	}
};

public static class CCTable_ButtonManagementExtension
{
	public static void updateButtonState(this CCTable @this)
	{
		foreach(CCMenuItem b in @this.Children)
		{
			if(b.respondsToSelector(new SEL("updateState")))
			{
				((b)).performSelector(new SEL("updateState"));
			}
		}
	}

	public static CCMenuItem getButtonAtIndex(this CCTable @this, int index)
	{
		int i = 0;

		// A linear walk over the children; a negative index, or one at or past the child count,
		// returns null.
		foreach(CCMenuItem b in @this.Children)
		{
			if(index == i)
			{
				return b;
			}
			++i;
		}

		return null;
	}
};
