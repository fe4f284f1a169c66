/*
 * Lays out menu items as a scrolling strip of equally spaced cells along one step vector, showing
 * only the cells inside a window and moving them as the view offset changes. applyViewOffset is
 * the hub that touch drags, jumps and each frame of an animation all feed. It clamps the offset,
 * places and shows or hides cells, loads or unloads cell data, records whether a spring-back is
 * due, and publishes scroll progress. On release the touch handlers try a fling, then a
 * spring-back, then a snap, and update plays the chosen movement over time. Disabled cells are
 * treated as absent from the layout, and visit clips drawing to a scissor box.
 */
using System.Runtime.CompilerServices;
using System;
using Cocos2D;

public class CCTable : CCMenu
{
    #region Constants

    /// <summary>
    /// Strength of the overshoot in the default snap and spring curves; larger values push the
    /// curve further past 1 before it settles.
    /// </summary>
    private const float OVERSHOOT = (1.70158f);
    private const float OVERSHOOT_PLUS_ONE = (OVERSHOOT + 1.0f);
    /// <summary>
    /// Seconds for the release multiplier to decay from 1 to 0 in update, so holding the finger
    /// still this long before lifting leaves no fling.
    /// </summary>
    private const float FALL_OFF_MULTIPLIER_TIME = (0.35f);

    #endregion

    #region Variables

    /// <summary>
    /// Cells in layout order: a cell's index here decides its slot order, and both dictionaries map
    /// to these same TableEntry objects.
    /// </summary>
    protected NSMutableArray/*<TableEntry*>*/ mTableEntryList;
    /// <summary>
    /// Filled only when addCellItem receives a non-null tag.
    /// </summary>
    protected NSMutableDictionary<Object, TableEntry> mTagDictionary;
    /// <summary>
    /// itemForTouchLocation uses membership in this map to tell cells apart from other menu items
    /// added as children.
    /// </summary>
    protected NSMutableDictionary<CCMenuItem, TableEntry> mTableEntryDictionary;

    protected bool mEnabled = false;

    /// <summary>
    /// Step from one cell slot to the next, such as (width, 0) horizontally or (0, -height)
    /// vertically; its length mCellOffsetDistance converts between cell counts and distances
    /// throughout.
    /// </summary>
    protected CGPoint mCellOffset = new CGPoint(0, 0);
    protected float mCellOffsetDistance = 0;

    /// <summary>
    /// Scroll position kept in two forms: a point along mCellOffset, used to place cells, and a
    /// scalar distance, used for bounds, snapping and progress. applyViewOffset changes both by the
    /// same cell fraction so they stay in step; larger values move cells against mCellOffset.
    /// </summary>
    protected CGPoint mCurrentViewOffset = new CGPoint(0, 0);
    protected float mCurrentViewOffsetDistance = 0;

    /// <summary>
    /// Grid start in node-local space, because init subtracts Position from the caller's point. The
    /// pivot is the middle of the first slot, and mEndPoint is the far end of the visible window,
    /// which ccTouchBegan uses to test whether a touch lies on the grid.
    /// </summary>
    protected CGPoint mStartPoint = new CGPoint(0, 0);
    protected CGPoint mStartPivotPoint = new CGPoint(0, 0);
    protected CGPoint mEndPoint = new CGPoint(0, 0);

    /// <summary>
    /// Visible window measured in cells, possibly fractional; the capped distance counts only whole
    /// cells.
    /// </summary>
    protected float mVisibleGridLength = 0;
    protected float mVisibleGridDistance = 0;
    protected float mVisibleGridCappedDistance = 0;

    /// <summary>
    /// mBaseGridOffset shifts the first cell along the axis by that many cells, and
    /// mSpringGridOffset is how many cells the view may be dragged past either end before clamping.
    /// </summary>
    protected float mBaseGridOffset = 0;
    protected float mBaseGridOffsetDistance = 0;

    protected float mSpringGridOffset = 0;
    protected float mSpringGridOffsetDistance = 0;

    /// <summary>
    /// Spring-back request: applyViewOffset writes it when the view is past an end, and springStart
    /// reads it. The movement runs from the recorded start distance to the end distance rounded to
    /// a cell.
    /// </summary>
    protected float mSpringTime = 0;
    protected float mSpringStartDistance = 0;
    protected float mSpringEndDistance = 0;
    protected bool mSpringNeeded = false;

    /// <summary>
    /// Snap targets are multiples of mSnapGranularity cells; it is also used as a divisor, so it
    /// must stay at least 1.
    /// </summary>
    protected float mSnapTime = 0;
    protected uint mSnapGranularity = 0;
    protected bool mSnapEnabled = false;

    /// <summary>
    /// Fling tuning read by dragFallOffStart. mMaxGridFallOff caps a fling in cells,
    /// mFallOffMultiplier scales it, mFallOffTimeFactor is its speed in cells per second, and
    /// mDragFallOff turns the release delta into a distance. mDragFallOffMultiplier scales the
    /// release delta; touches set it to 1 and update decays it.
    /// </summary>
    protected float mMaxGridFallOff = 0;
    protected float mFallOffMultiplier = 0;
    protected float mFallOffTimeFactor = 0;
    protected float mDragFallOff = 0;
    protected float mDragFallOffMultiplier = 0;

    /// <summary>
    /// The single movement update plays at a time. Start and end are view distances, and the curve
    /// for the type maps elapsed/total time to a lerp factor.
    /// </summary>
    protected CellsMovementType mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_NONE;
    protected float mMovementTotalTime = 0;
    protected float mMovementCurrentTime = 0;
    protected float mMovementStartDistance = 0;
    protected float mMovementEndDistance = 0;

    /// <summary>
    /// Executed at the end of every applyViewOffset call, so listeners see each scroll, clamp and
    /// refresh.
    /// </summary>
    protected Callback mViewOffsetCallback;

    /// <summary>
    /// Touch area in node-local space; a zero-size rectangle means only the grid's extent along its
    /// axis is checked.
    /// </summary>
    protected CGRect mPickRect = new CGRect();

    /// <summary>
    /// List indices of the first and last cells handled as in view by the last layout, after
    /// disabled cells were skipped.
    /// </summary>
    protected int mStartVisibleIndex = 0;
    protected int mEndVisibleIndex = 0;

    /// <summary>
    /// Executed when a tap activates an item, with that item as Parameter, and only if its Target
    /// is set.
    /// </summary>
    protected Callback mCellActivatedCallback;

    /// <summary>
    /// When set, cells outside the window are hidden but keep their data loaded.
    /// </summary>
    protected bool mKeepAllCellsLoaded = false;

    protected bool mClip = false;
    protected CGRect mClipRect = new CGRect();

    /// <summary>
    /// Outputs of applyViewOffset for scroll bars and paging buttons; progress runs from 0 to 1
    /// across the scrollable range.
    /// </summary>
    protected float mCurrentScrollProgress = 0;
    protected float mCurrentScrollHandleRecommendedSize = 0;
    protected bool mShouldShowNextButton = false;
    protected bool mShouldShowPreviousButton = false;
    protected bool mShouldShowScrollBar = false;

    /// <summary>
    /// Easing functions: given the elapsed fraction 0..1 of a movement, each returns the fraction
    /// of the distance covered, and a result above 1 overshoots.
    /// </summary>
    protected Func<float, float> mSnapProgressCallback;
    protected Func<float, float> mSpringProgressCallback;
    protected Func<float, float> mDragFallOffProgressCallback;

    /// <summary>
    /// Touches currently down on the table; their average point drives dragging.
    /// </summary>
    protected NSMutableArray/*UITouch*/ mCurrentTouches;
    protected uint mNumCurrentTouches = 0;

    /// <summary>
    /// The last two averaged touch points; at release their difference is the flick delta passed to
    /// dragFallOffStart.
    /// </summary>
    protected CGPoint mPreviousTouchPoint = new CGPoint(0, 0);
    protected CGPoint mPrevious2TouchPoint = new CGPoint(0, 0);
    /// <summary>
    /// Sum of the absolute x and y movement since the touch began; once it passes
    /// TAP_MOVEMENT_TOLERANCE, a pending tap is cancelled.
    /// </summary>
    protected float mTouchMovementAccum = 0;

    /// <summary>
    /// mValidTap means the touch may still activate the selected cell; mInputOnTable means the
    /// touch began on the grid and therefore scrolls the view.
    /// </summary>
    protected bool mValidTap = false;
    protected bool mInputOnTable = false;

    /// <summary>
    /// Controls whether cells receive selected/unselected highlight calls; other menu items always
    /// receive them.
    /// </summary>
    protected bool mShowStateChangeOnSelectedCell = false;

    protected TableEntry mSelectedTableEntry = null;

    #endregion

    #region Accessors

    /// <summary>
    /// Only getters are exposed: the callback objects are created in init, and the activation
    /// callback is fired only when its Target is set.
    /// </summary>
    public Callback CellActivatedCallback { get { return cellActivatedCallback( ); } }
    public Callback cellActivatedCallback( ) { return mCellActivatedCallback; }

    public Callback ViewChangedCallback { get { return viewChangedCallback( ); } }
    public Callback viewChangedCallback( ) { return mViewOffsetCallback; }

    /// <summary>
    /// Hides CCMenu's enabled state. The touch handlers here read only mEnabled and ignore all
    /// input while it is false.
    /// </summary>
    new public bool Enabled { get { return enabled( ); } set { setEnabled(value); } }
    new public bool enabled( ) { return mEnabled; }
    new public void setEnabled(bool enabled) { mEnabled = enabled; }

    /// <summary>
    /// The setter converts to node-local space through setPickRect, so reading the value back gives
    /// the converted rectangle, not the one passed in.
    /// </summary>
    public CGRect PickRect { get { return pickRect(); } set { setPickRect(value); } }
    public CGRect pickRect() { return mPickRect; }

    public bool SnapEnabled { get { return snapEnabled(); } set { setSnapEnabled(value); } }
    public bool snapEnabled() { return mSnapEnabled; }
    public void setSnapEnabled(bool snapEnabled) { mSnapEnabled = snapEnabled; }

    public float SnapTime { get { return snapTime(); } set { setSnapTime(value); } }
    public float snapTime() { return mSnapTime; }

    public uint SnapGranularity { get { return snapGranularity(); } set { setSnapGranularity(value); } }
    public uint snapGranularity() { return mSnapGranularity; }

    public float SpringTime { get { return springTime(); } set { setSpringTime(value); } }
    public float springTime() { return mSpringTime; }

    public float DragFallOff { get { return dragFallOff(); } set { setDragFallOff(value); } }
    public float dragFallOff() { return mDragFallOff; }

    public float MaxGridFallOff { get { return maxGridFallOff(); } set { setMaxGridFallOff(value); } }
    public float maxGridFallOff() { return mMaxGridFallOff; }

    public float FallOffMultiplier { get { return fallOffMultiplier(); } set { setFallOffMultiplier(value); } }
    public float fallOffMultiplier() { return mFallOffMultiplier; }

    public float FallOffTimeFactor { get { return fallOffTimeFactor(); } set { setFallOffTimeFactor(value); } }
    public float fallOffTimeFactor() { return mFallOffTimeFactor; }

    public bool KeepAllCellsLoaded { get { return keepAllCellsLoaded( ); } set { setKeepAllCellsLoaded(value); } }
    public bool keepAllCellsLoaded( ) { return mKeepAllCellsLoaded; }

    public bool ShowStateChangeOnSelectedCell { get { return showStateChangeOnSelectedCell(); } set { setShowStateChangeOnSelectedCell(value); } }
    public bool showStateChangeOnSelectedCell() { return mShowStateChangeOnSelectedCell; }
    public void setShowStateChangeOnSelectedCell(bool showStateChangeOnSelectedCell) { mShowStateChangeOnSelectedCell = showStateChangeOnSelectedCell; }

    /// <summary>
    /// Read-only values refreshed by every applyViewOffset call.
    /// </summary>
    public float CurrentScrollProgress { get { return currentScrollProgress(); } }
    public float currentScrollProgress() { return mCurrentScrollProgress; }

    public float CurrentScrollHandleRecommendedSize { get { return currentScrollHandleRecommendedSize(); } }
    public float currentScrollHandleRecommendedSize() { return mCurrentScrollHandleRecommendedSize; }

    public bool ShouldShowNextButton { get { return shouldShowNextButton(); } }
    public bool shouldShowNextButton() { return mShouldShowNextButton; }

    public bool ShouldShowPreviousButton { get { return shouldShowPreviousButton(); } }
    public bool shouldShowPreviousButton() { return mShouldShowPreviousButton; }

    public bool ShouldShowScrollBar { get { return shouldShowScrollBar(); } }
    public bool shouldShowScrollBar() { return mShouldShowScrollBar; }

    #endregion

    #region Initialization

    /// <summary>
    /// Plain initialisation is refused: the object releases itself and yields null, so one of the
    /// geometry overloads must be used.
    /// </summary>
    public override Object init()
    {
        this.release();
        return null;
    }

    /// <summary>
    /// Refused in the same way; cells are added afterwards with addCellItem.
    /// </summary>
    public override Object initWithItems(CCMenuItem item, System.Collections.IEnumerator args)
    {
        this.release();
        return null;
    }

    /// <summary>
    /// Horizontal table with no leading offset.
    /// </summary>
    public virtual Object init(CGPoint position, float numVisibleItems, CGSize cellSize) // orientation == HORIZONTAL
    {
        return init(position, numVisibleItems, cellSize, TableDirection.TABLE_DIRECTION_HORIZONTAL, 0);
    }

    /// <summary>
    /// Builds the geometry from a centre point so that the visible run of cells is centred on
    /// position. For example, horizontal at (240,160) with 3 items of 100x50 gives start x = 240 -
    /// 150 = 90, cell centres at x 140, 240 and 340, and pick and clip rectangles at origin
    /// (90,135) with size (300,50). Vertical tables run downward with step (0, -height).
    /// </summary>
    public virtual Object init(CGPoint position, float numVisibleItems, CGSize cellSize, TableDirection direction, float itemOffset)
    {
        var cellOffset = CGPoint.Zero;
        var startPoint = position;
        var pickRect = CGRect.Zero;

        switch(direction)
        {
            case TableDirection.TABLE_DIRECTION_HORIZONTAL:
            {
                cellOffset.x = cellSize.width;
                startPoint.x -= numVisibleItems * 0.5f * cellSize.width;
                pickRect.origin = new CGPoint(startPoint.x, position.y - cellSize.height * 0.5f);
                pickRect.size = Utils.ccsz(numVisibleItems * cellSize.width, cellSize.height);
                break;
            }
            case TableDirection.TABLE_DIRECTION_VERTICAL:
            {
                cellOffset.y = -cellSize.height;
                startPoint.y += numVisibleItems * 0.5f * cellSize.height;
                pickRect.origin = new CGPoint(position.x - cellSize.width * 0.5f, position.y - numVisibleItems * 0.5f * cellSize.height);
                pickRect.size = Utils.ccsz(cellSize.width, numVisibleItems * cellSize.height);
                break;
            }
        }

        // This must run before the pick and clip rectangles are set, because it moves Position to
        // the window centre and both setters subtract Position.
        Object ret = this.init(numVisibleItems, startPoint, cellOffset, itemOffset, 1.0f);

        PickRect = pickRect;
        setClipRect(pickRect);

        // Only this overload turns snapping on by default.
        SnapEnabled = true;

        return ret;
    }

    /// <summary>
    /// Core initialiser. visibleGridLength is in cells, startPoint is in the parent's space,
    /// gridCellOffset is the per-cell step, and both offsets are in cells. The node takes the
    /// window's size and sits at its centre.
    /// </summary>
    public virtual Object init(float visibleGridLength, CGPoint startPoint, CGPoint gridCellOffset, float baseGridOffset, float springGridOffset)
    {
        if(base.initWithItems(null, null) != null)
        {
            this.IsTouchEnabled = true;
            CGSize winSize = Utils.winSize();
            this.IsRelativeAnchorPoint = false;
            anchorPoint_ = new CGPoint(0.5f, 0.5f);
            setContentSize(winSize);
            this.Position = new CGPoint(winSize.width/2, winSize.height/2);
            
            startPoint = CC.ccpSub(startPoint, this.Position);
            
            mTableEntryList = (NSMutableArray)NSMutableArray.arrayWithCapacity(1).retain();
            mTagDictionary = (NSMutableDictionary<Object, TableEntry>)NSMutableDictionary<Object, TableEntry>.dictionaryWithCapacity(1).retain();
            mTableEntryDictionary = (NSMutableDictionary<CCMenuItem, TableEntry>)NSMutableDictionary<CCMenuItem, TableEntry>.dictionaryWithCapacity(1).retain();

            mCurrentTouches = (NSMutableArray)NSMutableArray.arrayWithCapacity(5).retain();

            mViewOffsetCallback = (Callback)Callback.getCallback().retain();
            mCellActivatedCallback = (Callback)Callback.getCallback().retain();

            mEnabled = true;

            mVisibleGridLength = visibleGridLength;

            mBaseGridOffset = baseGridOffset;
            mSpringGridOffset = springGridOffset;

            mStartPoint = startPoint;
            mCellOffset = gridCellOffset;
            // Euclidean length of the step. Every conversion between cells and distances
            // multiplies or divides by it, so a zero step cannot be used.
            mCellOffsetDistance = (float)Math.Sqrt(mCellOffset.x*mCellOffset.x + mCellOffset.y*mCellOffset.y);

            mStartPivotPoint = new CGPoint(mStartPoint.x + mCellOffset.x * 0.5f, mStartPoint.y + mCellOffset.y * 0.5f);
            mEndPoint = new CGPoint(mStartPoint.x + mCellOffset.x * mVisibleGridLength, mStartPoint.y + mCellOffset.y * mVisibleGridLength);
            mVisibleGridDistance = mVisibleGridLength * mCellOffsetDistance;
            // Whole cells only: with 3.5 visible cells of 100 points, the visible distance is 350
            // and this is 300.
            mVisibleGridCappedDistance = (float)(StdC.floor(mVisibleGridLength) * mCellOffsetDistance);

            mBaseGridOffsetDistance = mBaseGridOffset * mCellOffsetDistance;
            mSpringGridOffsetDistance = mSpringGridOffset * mCellOffsetDistance;

            // Defaults are a half-second spring, a 0.3 s snap by single cells, and flings of at
            // most 5 cells at 4 cells per second. The pick rectangle starts empty, which adds no
            // touch restriction.
            mSpringTime = 0.5f;

            mSnapTime = 0.3f;
            mSnapGranularity = 1;

            mMaxGridFallOff = 5;
            mFallOffMultiplier = 1f;
            mFallOffTimeFactor = 4f;
            mPickRect = CGRect.Zero;
            mDragFallOff = 0.15f;

            setDefaultSnapProgressCallback();
            setDefaultSpringProgressCallback();
            setDefaultDragFallOffProgressCallback();

            // Makes update run every frame so that it can play movements and decay the release
            // multiplier.
            this.scheduleUpdate();
        }

        return this;
    }

    /// <summary>
    /// Releases the containers and callbacks retained in init.
    /// </summary>
    public override void dealloc()
    {
        base.dealloc();
        CC.SAFE_RELEASE(ref mTableEntryList);
        CC.SAFE_RELEASE(ref mTagDictionary);
        CC.SAFE_RELEASE(ref mTableEntryDictionary);

        CC.SAFE_RELEASE(ref mCurrentTouches);

        CC.SAFE_RELEASE(ref mViewOffsetCallback);
        CC.SAFE_RELEASE(ref mCellActivatedCallback);
    }

    /// <summary>
    /// Stored relative to the current Position, so it should be set once Position is final; moving
    /// the table later does not convert it again.
    /// </summary>
    public void setPickRect(CGRect pickRect)
    {
        pickRect.origin = CC.ccpSub(pickRect.origin, this.Position);
        mPickRect = pickRect;
    }

    /// <summary>
    /// A zero rectangle makes ccTouchBegan fall back to the grid-axis test alone.
    /// </summary>
    public void removePickRect()
    {
        mPickRect = CGRect.Zero;
    }

    public void setSnapTime(float time)
    {
        mSnapTime = time;
    }

    public void setSnapGranularity(uint snapGranularity)
    {
        mSnapGranularity = snapGranularity;
    }

    public void setSpringTime(float springTime)
    {
        mSpringTime = springTime;
    }

    public void setDragFallOff(float dragFallOff)
    {
        mDragFallOff = dragFallOff;
    }

    public void setMaxGridFallOff(float maxGridFallOff)
    {
        mMaxGridFallOff = maxGridFallOff;
    }

    public void setFallOffMultiplier(float fallOffMultiplier)
    {
        mFallOffMultiplier = fallOffMultiplier;
    }

    public void setFallOffTimeFactor(float fallOffTimeFactor)
    {
        mFallOffTimeFactor = fallOffTimeFactor;
    }

    #endregion

    #region Data Set/Get

    /// <summary>
    /// Appends a cell to the end of the layout order and makes it a child. Pass refresh as false
    /// while adding many cells and call refresh once at the end, since each refresh lays out every
    /// cell again.
    /// </summary>
    public void addCellItem(CCMenuItem cell, Object tag, bool refresh)
    {
        TableEntry tableEntry = TableEntry.getTableEntry(cell, tag);
        this.mTableEntryList.addObject(tableEntry);
        if (tag != null)
        {
            this.mTagDictionary.setObject(tableEntry, tag);
        }
        this.mTableEntryDictionary.setObject(tableEntry, cell);
        
        this.addChild(cell);

        if (refresh)
        {
            this.refresh();
        }
    }
    
    public void addCellItem(CCMenuItem cell)
    {
        this.addCellItem(cell, null, true);
    }

    public void addCellItem(CCMenuItem cell, Object tag)
    {
        this.addCellItem(cell, tag, true);
    }

    /// <summary>
    /// Removes the cells as children and clears the list and the tag map without a refresh; call
    /// refresh afterwards to update progress and fire the view callback.
    /// </summary>
    public void removeAllCellItems()
    {
        if (mTableEntryList != null)
        {
            foreach (TableEntry tableEntry in mTableEntryList)
            {
                this.removeChild(tableEntry.Cell, true);
            }
        }
        mTableEntryList.removeAllObjects();
        mTagDictionary.removeAllObjects();
    }

    public uint getNumElements()
    {
        return (uint)mTableEntryList.count();
    }

    /// <summary>
    /// Counts enabled cells. Layout, snapping and progress treat a disabled cell as absent, whereas
    /// Visible is rewritten by every layout pass and decides nothing here.
    /// </summary>
    public uint getNumElementsExcludingHidden()
    {
        uint numVisibleElements = 0;
        
        if (mTableEntryList != null)
        {
            foreach (TableEntry tableEntry in mTableEntryList)
            {
                var cell = tableEntry.Cell;
                if (tableEntry.Cell.isEnabled())
                {
                    numVisibleElements++;
                }
            }
        }
        
        return numVisibleElements;
    }

    #endregion

    #region View Movement Control

    /// <summary>
    /// View position in cells; for example, 250 with 100-point cells gives 2.5.
    /// </summary>
    public float getCurrentGridOffset()
    {
        return mCurrentViewOffsetDistance / mCellOffsetDistance;
    }

    /// <summary>
    /// Jumps without animation so the view distance becomes distance, subject to clamping. The
    /// offset is built so that the projection in applyViewOffset subtracts exactly (current -
    /// distance). Returns whether clamping happened.
    /// </summary>
    public bool setViewPositionByDistance(float distance)
    {
        float newTotalGridOffset = -((distance - mCurrentViewOffsetDistance) / mCellOffsetDistance);
        var offset = new CGPoint(newTotalGridOffset * mCellOffset.x, newTotalGridOffset * mCellOffset.y);
        return applyViewOffset(offset);
    }

    /// <summary>
    /// Brings the given cell to the start of the view by counting the enabled cells before it; a
    /// disabled target is enabled first so that it takes a slot. If the cell is not in the table,
    /// the count covers every enabled cell and the view clamps at the far end.
    /// </summary>
    public void snapToCellItem(CCMenuItem cell)
    {
        uint visibleCellIndex = 0;
        
        if (mTableEntryList != null)
        {
            foreach (TableEntry tableEntry in mTableEntryList)
            {
                CCMenuItem loopCell = tableEntry.Cell;
                if(cell == loopCell)
                {
                    if(cell.isEnabled())
                    {
                        break;
                    }

                    cell.setIsEnabled(true);
                    break;
                }
                
                if(loopCell.isEnabled())
                {
                    visibleCellIndex++;
                }
            }
        }
        
        setViewPositionByDistance(visibleCellIndex * mCellOffsetDistance);
    }

    #endregion

    #region Content Management

    /// <summary>
    /// Lays everything out again without moving; a zero offset skips the projection step.
    /// </summary>
    public void refresh()
    {
        applyViewOffset(CGPoint.Zero);
    }

    /// <summary>
    /// Moves the view by a touch-space offset and lays out every cell again. The steps are: project
    /// onto the grid axis, clamp the window start and end, record any spring-back, work out which
    /// cells fall in the window, place and show those and hide the rest, then publish progress and
    /// fire the view callback. Returns true if either clamp changed the position.
    /// </summary>
    public bool applyViewOffset(CGPoint offset)
    {
        //// cut-off the grid's view offset portion along the grid orientation axis

        if (offset.x != 0 || offset.y != 0)
        {
            // Projection of the offset onto mCellOffset, in cells: a plain ratio for axis-aligned
            // grids, otherwise a dot product over the squared length. For example, a 30-point drag
            // to the right on a 100-wide horizontal grid gives 0.3 and lowers the view distance by
            // 30.
            float gridOrientationOffset;
            
            if (mCellOffset.x == 0)
            {
                gridOrientationOffset = offset.y / mCellOffset.y;
            }
            else
            {
                if (mCellOffset.y == 0)
                {
                    gridOrientationOffset = offset.x / mCellOffset.x;
                }
                else
                {
                    gridOrientationOffset = (offset.x*mCellOffset.x + offset.y*mCellOffset.y) / (mCellOffset.x*mCellOffset.x + mCellOffset.y*mCellOffset.y);
                }
            }
            
            mCurrentViewOffset.x -= gridOrientationOffset * mCellOffset.x;
            mCurrentViewOffset.y -= gridOrientationOffset * mCellOffset.y;
            mCurrentViewOffsetDistance -= gridOrientationOffset * mCellOffsetDistance;
        }
        
        //// apply offset
        
        uint visibleCellsCount = getNumElementsExcludingHidden();
        uint totalCellsCount = (uint)mTableEntryList.count();

        // A list shorter than the window still counts as filling the window's whole cells.
        float visibleCellsSumDistance = Utils.MAX(visibleCellsCount*mCellOffsetDistance, mVisibleGridCappedDistance);
        bool clamped = false;
        
        // Outside a spring movement the spring request is rebuilt on every pass; during one it is
        // left alone so the running spring is not requested again.
        if(mMovementType != CellsMovementType.CELLS_MOVEMENT_TYPE_SPRING)
        {
            mSpringStartDistance = 0;
            mSpringEndDistance = 0;
        }
        
        // Extra room at the end, so that when the list is longer than the window the last page can
        // align to the granularity. With 10 cells, granularity 3 and a 3-cell window, the
        // remainder is 1 and 2 cells of distance are added.
        uint snapEven = visibleCellsCount % mSnapGranularity;
        float snapOffsetDistance = mVisibleGridLength < visibleCellsCount ? snapEven != 0 ? (mSnapGranularity-snapEven)*mCellOffsetDistance : 0 : 0;

        // Allowed range for the window start. With 10 cells of 100, a 3-cell window, base 0,
        // spring 1 and granularity 1, the range runs from -100 to 1000 + 100 - 300 = 800. The
        // normal range 0..700 may therefore be overshot by one cell at either end.
        float checkOffsetMax = visibleCellsSumDistance + mBaseGridOffsetDistance + mSpringGridOffsetDistance - mVisibleGridCappedDistance + snapOffsetDistance;
        float checkOffsetMin = -mBaseGridOffsetDistance - mSpringGridOffsetDistance;

        float viewGridStart = mCurrentViewOffsetDistance - mBaseGridOffsetDistance;

        float viewGridAdvancedDistance;

        // Clamping moves the scalar and point forms by the same cell fraction so that they stay
        // consistent.
        if (viewGridStart < checkOffsetMin)
        {
            viewGridAdvancedDistance = checkOffsetMin - viewGridStart;
            mCurrentViewOffsetDistance += viewGridAdvancedDistance;
            viewGridAdvancedDistance /= mCellOffsetDistance;
            mCurrentViewOffset.x += viewGridAdvancedDistance * mCellOffset.x;
            mCurrentViewOffset.y += viewGridAdvancedDistance * mCellOffset.y;
            viewGridStart = checkOffsetMin;
            clamped = true;
        }
        else if (viewGridStart > checkOffsetMax)
        {
            viewGridAdvancedDistance = viewGridStart - checkOffsetMax;
            mCurrentViewOffsetDistance -= viewGridAdvancedDistance;
            viewGridAdvancedDistance /= mCellOffsetDistance;
            mCurrentViewOffset.x -= viewGridAdvancedDistance * mCellOffset.x;
            mCurrentViewOffset.y -= viewGridAdvancedDistance * mCellOffset.y;
            viewGridStart = checkOffsetMax;
            clamped = true;
        }
        
        mSpringNeeded = false;
        
        // Start overshoot: the window begins before the first cell, so a spring back to distance 0
        // is requested.
        if (mSpringGridOffsetDistance != 0 && viewGridStart < -mBaseGridOffsetDistance && mMovementType != CellsMovementType.CELLS_MOVEMENT_TYPE_SPRING)
        {
            mSpringStartDistance = mCurrentViewOffsetDistance;
            mSpringEndDistance = 0;
            mSpringNeeded = true;
        }

        // As with C's modff, both parts keep the input's sign and the whole part truncates toward
        // zero. For example, -0.4 gives 0, which keeps cell 0 shown while it is partly scrolled
        // in.
        float startOffset;
        var startFraction = StdC.modff(viewGridStart / mCellOffsetDistance, out startOffset);
        int startGridOffset = (int)startOffset;

        // The window end is checked against its own range; with the figures above it may run from
        // 200 to 1100.
        float viewGridEnd = mCurrentViewOffsetDistance + mVisibleGridCappedDistance - mBaseGridOffsetDistance;
        checkOffsetMax = visibleCellsSumDistance + mBaseGridOffsetDistance + mSpringGridOffsetDistance + snapOffsetDistance;
        checkOffsetMin = -mBaseGridOffsetDistance - mSpringGridOffsetDistance + mVisibleGridCappedDistance;

        if (viewGridEnd > checkOffsetMax)
        {
            viewGridAdvancedDistance = viewGridEnd - checkOffsetMax;
            mCurrentViewOffsetDistance -= viewGridAdvancedDistance;
            viewGridAdvancedDistance /= mCellOffsetDistance;
            mCurrentViewOffset.x -= viewGridAdvancedDistance * mCellOffset.x;
            mCurrentViewOffset.y -= viewGridAdvancedDistance * mCellOffset.y;
            viewGridEnd = checkOffsetMax;
            clamped = true;
        }
        else if (viewGridEnd < checkOffsetMin)
        {
            viewGridAdvancedDistance = checkOffsetMin - viewGridEnd;
            mCurrentViewOffsetDistance += viewGridAdvancedDistance;
            viewGridAdvancedDistance /= mCellOffsetDistance;
            mCurrentViewOffset.x += viewGridAdvancedDistance * mCellOffset.x;
            mCurrentViewOffset.y += viewGridAdvancedDistance * mCellOffset.y;
            viewGridEnd = checkOffsetMin;
            clamped = true;
        }
        
        // End overshoot: the target pulls back by the amount of overshoot. For example, view 760
        // puts the end at 1060, which is 60 past 1000, so the spring target is 700. If the start
        // check already recorded distances because both ends are past the list, those distances
        // are cleared instead.
        if (mSpringGridOffsetDistance != 0 && viewGridEnd > visibleCellsSumDistance + mBaseGridOffsetDistance + snapOffsetDistance && mMovementType != CellsMovementType.CELLS_MOVEMENT_TYPE_SPRING)
        {
            if (mSpringStartDistance != 0 || mSpringEndDistance != 0)
            {
                mSpringStartDistance = 0;
                mSpringEndDistance = 0;
            }
            else
            {
                mSpringStartDistance = mCurrentViewOffsetDistance;
                mSpringEndDistance = mCurrentViewOffsetDistance - (viewGridEnd - (visibleCellsSumDistance + mBaseGridOffsetDistance + snapOffsetDistance));
                mSpringNeeded = true;
            }
        }

        float endOffset;
        // Index of the last cell in view. The window's fractional part is added back, so a
        // 3.5-cell window at view 0 ends at 3.5, index 3, which shows the half cell.
        var endFraction = StdC.modff((viewGridEnd + (mVisibleGridDistance-mVisibleGridCappedDistance)) / mCellOffsetDistance, out endOffset);
        int endGridOffset = (int)endOffset;

        // An exactly aligned window ends on a boundary that belongs to the next cell, so the index
        // steps back: a 3-cell window at view 0 gives 3, then 2. An end just below 0 truncates to
        // 0 with a negative fraction and is moved to -1, so no cell shows.
        if(startFraction == 0 && endFraction == 0)
        {
            endGridOffset --;
        }
        else if(endOffset == 0 && endFraction < 0)
        {
            endGridOffset --;
        }

        // The window lies wholly outside the cells, so every cell is hidden and unloaded unless
        // all cells are kept loaded.
        if (startGridOffset >= visibleCellsCount || endGridOffset < 0)
        {
            if (mTableEntryList != null)
            {
                foreach (TableEntry tableEntry in mTableEntryList)
                {
                    var cell = tableEntry.Cell;
                    cell.Visible = (false);
                    
                    if (!mKeepAllCellsLoaded && tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                    {
                        var tableCell = (TableCellProtocol)(object)cell;
                        tableCell.unloadData();
                    }
                }
            }
        }
        else
        {
            // The start and end offsets count slots of enabled cells. The loops below turn them
            // into list indices by pushing both past each disabled cell, and invisibleCellsCount
            // turns a list index back into its slot.
            if (startGridOffset < 0)
            {
                startGridOffset = 0;
            }

            if (endGridOffset >= visibleCellsCount)
            {
                endGridOffset = (int)visibleCellsCount - 1;
            }

            // Inputs for the distance ratio: gridCenter is the distance of a centred cell from the
            // window start. With 3 visible cells of 100 at view 0 it is 100, so slots 0, 1 and 2
            // get ratios -0.5, 0 and 0.5: zero at the centre and negative toward the start.
            float perspectiveCellDistance = - mCurrentViewOffsetDistance + mBaseGridOffsetDistance;
            float gridCenter = mVisibleGridDistance*0.5f - mCellOffsetDistance*0.5f;
            
            // Middle of slot 0 after scrolling and the base offset are applied; slot k sits k
            // steps of mCellOffset further on.
            var cellPosition = new CGPoint(mStartPivotPoint.x - mCurrentViewOffset.x + mBaseGridOffset * mCellOffset.x, mStartPivotPoint.y - mCurrentViewOffset.y + mBaseGridOffset * mCellOffset.y);
            
            int invisibleCellsCount = 0;
            
            int i;
            // Cells before the window. A disabled cell here extends both bounds by one because it
            // takes no slot, and the list-size check keeps the growing bounds inside the list.
            for (i = 0; i < startGridOffset && i < totalCellsCount; ++i)
            {
                var tableEntry = (TableEntry)mTableEntryList.objectAtIndex(i);

                var cell = tableEntry.Cell;
                cell.Visible = (false);

                if(!cell.isEnabled())
                {
                    startGridOffset ++;
                    endGridOffset ++;
                    invisibleCellsCount ++;
                }
                
                if (tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                {
                    var tableCell = (TableCellProtocol)(object)cell;
                    if(!mKeepAllCellsLoaded)
                    {
                        tableCell.unloadData();
                    }
                }
            }

            // Cells in the window. Enabled ones are placed by slot, shown, loaded and given their
            // distance ratio; disabled ones are hidden and push the end bound one further.
            for (i = startGridOffset; i <= endGridOffset && i < totalCellsCount; ++i)
            {
                var tableEntry = (TableEntry)mTableEntryList.objectAtIndex(i);
                
                var cell = tableEntry.Cell;
                
                if(!cell.isEnabled())
                {
                    cell.Visible = (false);
                    
                    endGridOffset ++;
                    invisibleCellsCount ++;
                    
                    if (tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                    {
                        var tableCell = (TableCellProtocol)(object)cell;
                        if(!mKeepAllCellsLoaded)
                        {
                            tableCell.unloadData();
                        }
                    }
                }
                else
                {
                    cell.Visible = (true);
                
                    var cellPos = cell.Position;
                    cellPos.x = cellPosition.x + mCellOffset.x * (i-invisibleCellsCount);
                    cellPos.y = cellPosition.y + mCellOffset.y * (i-invisibleCellsCount);
                    cell.Position = cellPos;
                    
                    float fullCellDistance = perspectiveCellDistance + mCellOffsetDistance * (i-invisibleCellsCount);
                    float distanceRatio = (fullCellDistance - gridCenter) / (gridCenter + mCellOffsetDistance);
                    
                    if (tableEntry.IsTableCell)
                    {
                        var tableCell = (TableCellProtocol)(object)cell;
                        
                        if (tableEntry.RespondsToLoadMethods)
                        {
                            tableCell.loadData();
                        }
                        
                        if (tableEntry.RespondsToUpdateDistanceRatio)
                        {
                            tableCell.updateDistanceRatio(distanceRatio);
                        }
                    }
                }
            }
            
            // Cells after the window, which are hidden and unloaded unless all cells are kept
            // loaded.
            for (i = endGridOffset + 1; i < totalCellsCount; ++i)
            {
                var tableEntry = (TableEntry)mTableEntryList.objectAtIndex(i);
                
                var cell = tableEntry.Cell;
                cell.Visible = (false);
                
                if (tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                {
                    var tableCell = (TableCellProtocol)(object)cell;
                    if(!mKeepAllCellsLoaded)
                    {
                        tableCell.unloadData();
                    }
                }
            }
        }

        mStartVisibleIndex = startGridOffset;
        mEndVisibleIndex = endGridOffset;

        //// grid current viewing progress value to env could use it for visual gimmicks

        if (visibleCellsCount > mSnapGranularity)
        {
            // Progress across the scrollable range in cells. With 10 cells and a 3-cell window the
            // range is 7, so an offset of 3.5 gives progress 0.5 and a handle size of 3/10 = 0.3.
            float realEndOffsetDistance = visibleCellsCount - mVisibleGridLength;
            float currentViewOffsetDistance = Utils.CLAMP(this.getCurrentGridOffset(), 0f, realEndOffsetDistance);
            mCurrentScrollProgress = currentViewOffsetDistance / realEndOffsetDistance;
            mShouldShowPreviousButton = currentViewOffsetDistance > 0;
            mShouldShowNextButton = currentViewOffsetDistance < realEndOffsetDistance;
            mCurrentScrollHandleRecommendedSize = visibleCellsCount > mVisibleGridLength ? 1 / (visibleCellsCount / mVisibleGridLength) : 1;
            mShouldShowScrollBar = (visibleCellsCount >= mVisibleGridLength);
        }
        else
        {
            // With at most one granularity step of cells there is nothing to page through; the
            // scroll bar flag and handle size keep their previous values.
            mCurrentScrollProgress = 0.5f;
            mShouldShowNextButton = false;
            mShouldShowPreviousButton = false;
        }

        //////// callback

        mViewOffsetCallback.execute();

        // update uses this result to end a fling as soon as it reaches a bound.
        return clamped;
    }

    /// <summary>
    /// Turning this on loads every loadable cell before the new layout pass; turning it off lets
    /// that layout pass unload the cells outside the window.
    /// </summary>
    public void setKeepAllCellsLoaded(bool keepAllCellsLoaded)
    {
        mKeepAllCellsLoaded = keepAllCellsLoaded;

        if(mKeepAllCellsLoaded && mTableEntryList != null)
        {
            foreach(TableEntry tableEntry in mTableEntryList)
            {
                if(tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                {
                    var tableCell = (TableCellProtocol)(object)tableEntry.Cell;
                    tableCell.loadData();
                }
            }
        }

        refresh();
    }

    /// <summary>
    /// Unloads every loadable cell without hiding it and without checking mKeepAllCellsLoaded; the
    /// next layout pass loads the cells in the window again.
    /// </summary>
    public void unloadAllCells()
    {
        if(mTableEntryList != null)
        {
            foreach(TableEntry tableEntry in mTableEntryList)
            {
                if(tableEntry.IsTableCell && tableEntry.RespondsToLoadMethods)
                {
                    var tableCell = (TableCellProtocol)(object)tableEntry.Cell;
                    tableCell.unloadData();
                }
            }
        }
    }
    #endregion

    #region Clipping

    /// <summary>
    /// Stored relative to Position like the pick rectangle, and this turns clipping on.
    /// </summary>
    public void setClipRect(CGRect clipRect)
    {
        clipRect.origin = CC.ccpSub(clipRect.origin, this.Position);
        mClip = true;
        mClipRect = clipRect;
    }

    /// <summary>
    /// The rectangle is kept, but only setClipRect turns clipping back on.
    /// </summary>
    public void removeClipRect()
    {
        mClip = false;
    }

    #endregion

    #region CCNode Overrides

    /// <summary>
    /// Returns early when hidden, so neither the table nor its children draw.
    /// </summary>
    public override void visit()
    {
        if (!this.Visible)
        {
            return;
        }


        // Clips this node and its children to mClipRect. The corners go to world space, the box is
        // adjusted for the device orientation and scaled to pixels for glScissor. The scissor test
        // is GL-global state, so it is switched off again right after base.visit.
        if (mClip)
        {
            CC.glEnable((uint)IGLDynamicStateHelper.GLDynamicStates.GL_SCISSOR_TEST);

            var winSize = Utils.winSize();
            var bounds = convertToWorldSpaceAR(mClipRect.origin);
            var otherCorner = convertToWorldSpaceAR(CC.ccpAdd(mClipRect.origin, new CGPoint(mClipRect.size.width, mClipRect.size.height)));
            bounds = CC.ccpSub(bounds, this.Position);
            otherCorner = CC.ccpSub(otherCorner, this.Position);
            var box = new CGRect(bounds.x, bounds.y, otherCorner.x - bounds.x, otherCorner.y - bounds.y);
            var orientation = CCDirector.sharedDirector().deviceOrientation;
            switch (orientation)
            {
                // Landscape left mirrors the box along both axes, while landscape right and
                // upside-down exchange the axes and swap width with height.
                case ccDeviceOrientation.CCDeviceOrientationLandscapeLeft:
                {
                    box.origin.x = winSize.width - box.size.width - box.origin.x;
                    box.origin.y = winSize.height - box.size.height - box.origin.y;
                    break;
                }
                case ccDeviceOrientation.CCDeviceOrientationLandscapeRight:
                {
                    float tmp = box.origin.x;
                    box.origin.x = box.origin.y;
                    box.origin.y = winSize.width - box.size.width - tmp;
                    tmp = box.size.width;
                    box.size.width = box.size.height;
                    box.size.height = tmp;
                    break;
                }
                case ccDeviceOrientation.CCDeviceOrientationPortraitUpsideDown:
                {
                    float tmp = box.origin.y;
                    box.origin.y = box.origin.x;
                    box.origin.x = winSize.height - box.size.height - tmp;
                    tmp = box.size.width;
                    box.size.width = box.size.height;
                    box.size.height = tmp;
                    break;
                }
                case ccDeviceOrientation.CCDeviceOrientationPortrait:
                default:
                {
                    break;
                }
            }
            box = box.CC_RECT_POINTS_TO_PIXELS();
            CC.glScissor((int)box.origin.x, (int)box.origin.y, (int)box.size.width, (int)box.size.height);
        }

        base.visit();
        
        if(mClip)
        {
            CC.glDisable((uint)IGLDynamicStateHelper.GLDynamicStates.GL_SCISSOR_TEST);
        }
    }
    
    #endregion

    #region Snap/Spring/DragFallOff Progress Methods

    /// <summary>
    /// Overshooting ease-out: progress 0 gives 0 and 1 gives 1, but 0.5 gives about 1.088, so a
    /// snap passes its target by roughly 9% before settling.
    /// </summary>
    public float defaultSnapProgressCallback(float progress)
    {
        progress -= 1.0f;
        return (progress * progress * (OVERSHOOT_PLUS_ONE * progress + OVERSHOOT) + 1.0f);
    }
    
    /// <summary>
    /// Uses the same curve as snapping, so a spring passes its resting point before settling.
    /// </summary>
    public float defaultSpringProgressCallback(float progress)
    {
        progress -= 1.0f;
        return (progress * progress * (OVERSHOOT_PLUS_ONE * progress + OVERSHOOT) + 1.0f);
    }
    
    /// <summary>
    /// Exponential ease-out, 1 - 2^(-10p): progress 0.1 gives 0.5 and 0.5 gives about 0.97, so most
    /// of a fling happens early. The formula reaches only about 0.999 at 1, which is why 1 is
    /// returned exactly.
    /// </summary>
    public float defaultDragFallOffProgressCallback(float progress)
    {
        return (progress == 1.0f ? 1.0f : (-StdC.powf(2, -10 * progress) + 1.0f));
    }

    /// <summary>
    /// update reads the field on every frame, so replacing a curve also changes a running movement
    /// of that type.
    /// </summary>
    public void setSnapProgressCallback(Func<float, float> callback)
    {
        mSnapProgressCallback = callback;
    }
    
    public void setSpringProgressCallback(Func<float, float> callback)
    {
        mSpringProgressCallback = callback;
    }
    
    public void setDragFallOffProgressCallback(Func<float, float> callback)
    {
        mDragFallOffProgressCallback = callback;
    }
    
    public void setDefaultSnapProgressCallback()
    {
        setSnapProgressCallback(defaultSnapProgressCallback);
    }
    
    public void setDefaultSpringProgressCallback()
    {
        setSpringProgressCallback(defaultSpringProgressCallback);
    }

    public void setDefaultDragFallOffProgressCallback()
    {
        setDragFallOffProgressCallback(defaultDragFallOffProgressCallback);
    }
    #endregion

    #region Movement Handling

    /// <summary>
    /// Plays the current movement. The coefficient is elapsed over total time, capped at 1, and the
    /// view goes to the lerp of start and end by the curve's value. Elapsed time is compared with
    /// the total before dividing, so a zero duration finishes at once.
    /// </summary>
    public new void update(float dt)
    {
        if(mMovementType != CellsMovementType.CELLS_MOVEMENT_TYPE_NONE)
        {
            mMovementCurrentTime += dt;
            
            float coefficient;
            
            if(mMovementCurrentTime >= mMovementTotalTime)
            {
                mMovementCurrentTime = mMovementTotalTime;
                coefficient = 1;
            }
            else
            {
                coefficient = mMovementCurrentTime / mMovementTotalTime;
            }
            
            float newOffset = 0;
            
            switch(mMovementType)
            {
                case CellsMovementType.CELLS_MOVEMENT_TYPE_SNAP:
                {
                    newOffset = mSnapProgressCallback(coefficient);
                    break;
                }
                case CellsMovementType.CELLS_MOVEMENT_TYPE_SPRING:
                {
                    newOffset = mSpringProgressCallback(coefficient);
                    break;
                }
                case CellsMovementType.CELLS_MOVEMENT_TYPE_DRAG_FALLOFF:
                {
                    newOffset = mDragFallOffProgressCallback(coefficient);
                    break;
                }
            }
            
            bool clamped;
            
            // The last frame goes exactly to the end distance, dropping any overshoot left by the
            // curve.
            if(coefficient == 1)
            {
                clamped = setViewPositionByDistance(mMovementEndDistance);
            }
            else
            {
                clamped = setViewPositionByDistance(Utils.LERP(mMovementStartDistance, mMovementEndDistance, newOffset));
            }
            
            // A fling ends when its time runs out or as soon as it hits a bound. It then hands
            // over to a spring if applyViewOffset recorded an overshoot, and otherwise to a snap.
            if(mMovementType == CellsMovementType.CELLS_MOVEMENT_TYPE_DRAG_FALLOFF)
            {
                if(coefficient == 1 || clamped)
                {
                    mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_NONE;
                    if(!this.springStart() && !this.snapStart())
                    {
                        // hand logic over to external classes
                    }
                }
            }
            else if(coefficient == 1)
            {
                mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_NONE;
            }
        }
        
        // Decay of the release multiplier: at 60 frames per second it drops about 0.048 per frame
        // and reaches 0 after 0.35 s without a touch move.
        if(mDragFallOffMultiplier > 0)
        {
            mDragFallOffMultiplier -= Utils.CLAMP(dt / FALL_OFF_MULTIPLIER_TIME, 0f, 1f);
            
            if(mDragFallOffMultiplier < 0)
            {
                mDragFallOffMultiplier = 0;
            }
        }
    }
    /// <summary>
    /// Cancels any movement and zeroes the release multiplier so that a later release does not
    /// fling.
    /// </summary>
    public void stopMovement()
    {
        mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_NONE;
        
        mMovementTotalTime = 0;
        mMovementCurrentTime = 0;
        mMovementStartDistance = 0;
        mMovementEndDistance = 0;
        
        mDragFallOffMultiplier = 0;
    }

    /// <summary>
    /// Starts an animated snap to the nearest allowed cell and returns whether it did. Rounding
    /// sends exact halves to the lower cell, so 2.5 gives 2 and -1.5 gives -2. A whole offset
    /// already inside 0..maxOffset needs no snap.
    /// </summary>
    public bool snapStart()
    {
        if (!mSnapEnabled)
        {
            return false;
        }
        
        float wholeOffset;
        var offsetFract = StdC.modff(mCurrentViewOffsetDistance / mCellOffsetDistance, out wholeOffset);
        if (mCurrentViewOffsetDistance < 0 && offsetFract < 0)
        {
            offsetFract *= -1;
        }

        int viewOffset;
        int visibleCellsCount = (int)this.getNumElementsExcludingHidden();

        // Largest cell offset a snap may target. With granularity 3, 10 cells give 9 and 9 cells
        // give 6; with granularity 1 it is the cell count minus one; with no cells it is 0.
        int maxOffset;
        if(visibleCellsCount == 0)
        {
            maxOffset = 0;
        }
        else
        {
            int num;
            if((num = visibleCellsCount % (int)mSnapGranularity) > 0)
            {
                maxOffset = visibleCellsCount - (int)(visibleCellsCount % mSnapGranularity);
            }
            else
            {
                maxOffset = visibleCellsCount - (int)mSnapGranularity;
            }
        }

        bool shouldOffset;

        if (offsetFract != 0)
        {
            viewOffset = mCurrentViewOffsetDistance >= 0 ? (offsetFract <= 0.5f ? (int)wholeOffset : (int)wholeOffset+1) : (offsetFract >= 0.5f ? (int)wholeOffset-1 : (int)wholeOffset);
            shouldOffset = true;
        }
        else
        {
            viewOffset = (int)wholeOffset;
            
            if(viewOffset > maxOffset)
            {
                viewOffset = maxOffset;
                shouldOffset = true;
            }
            else if(viewOffset < 0)
            {
                viewOffset = 0;
                shouldOffset = true;
            }
            else
            {
                shouldOffset = false;
            }
        }

        // Rounds to the nearest multiple of the granularity, with ties going up: with granularity
        // 3, offset 4 becomes 3 and 5 becomes 6. The sign is then restored from the view distance.
        if(mSnapGranularity != 1)
        {
            int absViewOffset = Utils.ABS(viewOffset);
            int result;
            if((result = absViewOffset % (int)mSnapGranularity) != 0)
            {
                int offset1 = absViewOffset - result;
                int offset2 = offset1 + (int)mSnapGranularity;
                
                if (Utils.ABS(offset1-absViewOffset) < Utils.ABS(offset2-absViewOffset))
                {
                    absViewOffset = offset1;
                }
                else
                {
                    absViewOffset = offset2;
                }
                
                viewOffset = mCurrentViewOffsetDistance < 0 ? -absViewOffset : absViewOffset;

                shouldOffset = true;
            }
        }
        
        // The target is clamped to 0..maxOffset and animated over mSnapTime from the view's
        // current distance.
        if (shouldOffset)
        {
            viewOffset = Utils.CLAMP(viewOffset, 0, maxOffset);
            mMovementStartDistance = mCurrentViewOffsetDistance;
            mMovementEndDistance = viewOffset * mCellOffsetDistance;
            mMovementTotalTime = mSnapTime;
            mMovementCurrentTime = 0;
            
            mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_SNAP;
            
            return true;
        }
        
        return false;
    }
    /// <summary>
    /// Turns a recorded overshoot into a spring movement and clears the request. Unlike snapStart
    /// it starts whenever a request exists, and it starts from the distance recorded at the
    /// overshoot rather than the current one. The target is rounded the same way, then clamped to
    /// 0..maxOffset.
    /// </summary>
    public bool springStart()
    {
        if (mSpringNeeded)
        {
            float wholeOffset;
            var viewOffsetFract = StdC.modff(mSpringEndDistance / mCellOffsetDistance, out wholeOffset);
            if (mSpringEndDistance < 0 && viewOffsetFract < 0)
            {
                viewOffsetFract *= -1;
            }
            
            int maxOffset;
            int visibleCellsCount = (int)this.getNumElementsExcludingHidden();

            if(visibleCellsCount == 0)
            {
                maxOffset = 0;
            }
            else
            {
                int num;
                if((num = visibleCellsCount % (int)mSnapGranularity) > 0)
                {
                    maxOffset = visibleCellsCount - (int)(visibleCellsCount % mSnapGranularity);
                }
                else
                {
                    maxOffset = visibleCellsCount - (int)mSnapGranularity;
                }
            }

            int viewOffset;
            if (viewOffsetFract != 0)
            {
                viewOffset = mSpringEndDistance >= 0 ? (viewOffsetFract <= 0.5f ? (int)wholeOffset : (int)wholeOffset + 1) : (viewOffsetFract >= 0.5f ? (int)wholeOffset - 1 : (int)wholeOffset);
            }
            else
            {
                viewOffset = (int)wholeOffset;
            }
            
            if(mSnapGranularity != 1)
            {
                int absViewOffset = Utils.ABS(viewOffset);
                int result;
                if((result = absViewOffset % (int)mSnapGranularity) != 0)
                {
                    int offset1 = absViewOffset - result;
                    int offset2 = offset1 + (int)mSnapGranularity;
                    
                    if (Utils.ABS(offset1-absViewOffset) < Utils.ABS(offset2-absViewOffset))
                    {
                        absViewOffset = offset1;
                    }
                    else
                    {
                        absViewOffset = offset2;
                    }
                    
                    viewOffset = mSpringEndDistance < 0 ? -absViewOffset : absViewOffset;
                }
            }
            
            viewOffset = Utils.CLAMP(viewOffset, 0, maxOffset);

            mSpringNeeded = false;
            
            mMovementStartDistance = mSpringStartDistance;
            mMovementEndDistance = viewOffset * mCellOffsetDistance;
            mMovementTotalTime = mSpringTime;
            mMovementCurrentTime = 0;
            
            mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_SPRING;
            
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Starts a fling from the release delta and returns whether it did. No fling starts if the
    /// delta is within 1 point on both axes or has no component along the grid. For example, a
    /// 10-point delta on 100-point cells is 0.1 cells; with mDragFallOff at 0.15 the distance is
    /// -0.1 × 100 × 0.85 / 0.15 ≈ -57 points, capped at 5 cells.
    /// </summary>
    public bool dragFallOffStart(CGPoint offset)
    {
        if (Utils.ABS(offset.x) > 1 || Utils.ABS(offset.y) > 1)
        {
            float gridOrientationOffset = 0;
            if (offset.x != 0 || offset.y != 0)
            {
                if (mCellOffset.x == 0)
                {
                    gridOrientationOffset = offset.y / mCellOffset.y;
                }
                else
                {
                    if (mCellOffset.y == 0)
                    {
                        gridOrientationOffset = offset.x / mCellOffset.x;
                    }
                    else
                    {
                        gridOrientationOffset = (offset.x*mCellOffset.x + offset.y*mCellOffset.y) / (mCellOffset.x*mCellOffset.x + mCellOffset.y*mCellOffset.y);
                    }
                }
            }
            
            if(gridOrientationOffset == 0)
            {
                return false;
            }
            
            float distance = mCellOffsetDistance * -gridOrientationOffset * ((1 - mDragFallOff) / mDragFallOff);
            distance *= mFallOffMultiplier;

            distance = Utils.CLAMP(distance, -(mMaxGridFallOff*mCellOffsetDistance), mMaxGridFallOff*mCellOffsetDistance);

            mMovementStartDistance = mCurrentViewOffsetDistance;
            mMovementEndDistance = mMovementStartDistance + distance;
            
            // With snapping on, the landing point is rounded to a cell and to the granularity as
            // in snapStart, but it may lie up to the base and spring offsets beyond either end.
            // Landing past an end lets applyViewOffset request the spring that update starts once
            // the fling is over.
            if (mSnapEnabled)
            {
                float wholeOffset;
                float offsetFract = StdC.modff(mMovementEndDistance / mCellOffsetDistance, out wholeOffset);
                if (mMovementEndDistance < 0 && offsetFract < 0)
                {
                    offsetFract *= -1;
                }
                
                int maxOffset;
                int visibleCellsCount = (int)this.getNumElementsExcludingHidden();

                if(visibleCellsCount == 0)
                {
                    maxOffset = 0;
                }
                else
                {
                    int num;
                    if((num = visibleCellsCount % (int)mSnapGranularity) > 0)
                    {
                        maxOffset = visibleCellsCount - (int)(visibleCellsCount % mSnapGranularity);
                    }
                    else
                    {
                        maxOffset = visibleCellsCount - (int)mSnapGranularity;
                    }
                }
                
                int viewOffset;
                
                if (offsetFract != 0)
                {
                    viewOffset = mMovementEndDistance >= 0 ? (offsetFract <= 0.5f ? (int)wholeOffset : (int)wholeOffset+1) : (offsetFract >= 0.5f ? (int)wholeOffset-1 : (int)wholeOffset);
                }
                else
                {
                    viewOffset = (int)wholeOffset;
                }

                if(mSnapGranularity != 1)
                {
                    int absViewOffset = Utils.ABS(viewOffset);
                    int result;
                    if((result = absViewOffset % (int)mSnapGranularity) != 0)
                    {
                        int offset1 = absViewOffset - result;
                        int offset2 = offset1 + (int)mSnapGranularity;
                        
                        if (Utils.ABS(offset1-absViewOffset) < Utils.ABS(offset2-absViewOffset))
                        {
                            absViewOffset = offset1;
                        }
                        else
                        {
                            absViewOffset = offset2;
                        }
                        
                        viewOffset = mMovementEndDistance < 0 ? -absViewOffset : absViewOffset;
                    }
                }

                float clampedViewOffset = viewOffset;
                clampedViewOffset = Utils.CLAMP(clampedViewOffset, (-mBaseGridOffset-mSpringGridOffset), maxOffset + mBaseGridOffset + mSpringGridOffset);
                mMovementEndDistance = clampedViewOffset * mCellOffsetDistance;
            }

            // Duration grows with distance: 2 cells at 4 cells per second take 0.5 s. A zero
            // duration means the target equals the start, so no fling begins.
            mMovementTotalTime = Utils.ABS((mMovementEndDistance-mMovementStartDistance) / (mFallOffTimeFactor*mCellOffsetDistance));
            mMovementCurrentTime = 0;
            
            if (mMovementTotalTime == 0)
            {
                return false;
            }
            
            mMovementType = CellsMovementType.CELLS_MOVEMENT_TYPE_DRAG_FALLOFF;
            
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Touch begin and every move set the multiplier to 1; update then decays it, and release
    /// zeroes it after the fling has been computed.
    /// </summary>
    public void dragFallOffMultiplierReset()
    {
        mDragFallOffMultiplier = 1f;
    }
    public void dragFallOffMultiplierEnd()
    {
        mDragFallOffMultiplier = 0;
    }
    public void dragFallOffMultiplierStart()
    {
        this.dragFallOffMultiplierReset();
    }

    #endregion

    #region Additional Movements

    /// <summary>
    /// Jumps without animation by offset cells from the nearest cell. The result is clamped so the
    /// view starts no later than the last cell index rounded down to the granularity: 11 cells with
    /// granularity 3 give index 10, rounded to 9. Any running movement is stopped first so it
    /// cannot override the jump.
    /// </summary>
    public void offsetCells(int offset)
    {
        stopMovement();

        float wholeOffset;
        var offsetFract = StdC.modff(mCurrentViewOffsetDistance / mCellOffsetDistance, out wholeOffset);
        if (mCurrentViewOffsetDistance < 0 && offsetFract < 0)
        {
            offsetFract *= -1;
        }
        
        int viewOffset;
        if (offsetFract != 0)
        {
            viewOffset = mCurrentViewOffsetDistance >= 0 ? (offsetFract <= 0.5f ? (int)wholeOffset : (int)wholeOffset+1) : (offsetFract >= 0.5f ? (int)wholeOffset-1 : (int)wholeOffset);
        }
        else
        {
            viewOffset = (int)wholeOffset;
        }

        viewOffset += offset;
        int totalMaxOffset = (int)this.getNumElementsExcludingHidden()-1;
        int remainder = (int)((uint)totalMaxOffset % mSnapGranularity);

        int maxOffset = remainder != 0 ? totalMaxOffset - remainder : totalMaxOffset;

        viewOffset = Utils.CLAMP(viewOffset, 0, maxOffset);

        if(mSnapGranularity != 1)
        {
            int absViewOffset = Utils.ABS(viewOffset);
            int result;
            if((result = absViewOffset % (int)mSnapGranularity) != 0)
            {
                int offset1 = absViewOffset - result;
                int offset2 = offset1 + (int)mSnapGranularity;
                
                if (Utils.ABS(offset1-absViewOffset) < Utils.ABS(offset2-absViewOffset))
                {
                    absViewOffset = offset1;
                }
                else
                {
                    absViewOffset = offset2;
                }
                
                viewOffset = mCurrentViewOffsetDistance < 0 ? -absViewOffset : absViewOffset;
            }
        }
        
        this.setViewPositionByDistance(viewOffset * mCellOffsetDistance);
    }

    /// <summary>
    /// Pages forward by one granularity step.
    /// </summary>
    public void nextCells()
    {
        offsetCells((int)mSnapGranularity);
    }

    /// <summary>
    /// Pages back by one granularity step.
    /// </summary>
    public void previousCells()
    {
        offsetCells(-(int)mSnapGranularity);
    }

    #endregion

    #region Touch Handling

    /// <summary>
    /// Returns the first enabled, visible cell in list order whose own bounds contain the point.
    /// The point is converted to cell-local space, which is why the box starts at the origin.
    /// </summary>
    public TableEntry tableEntryForTouchLocation(CGPoint touchLocation)
    {
        if (mTableEntryList != null)
        {
            foreach (TableEntry tableEntry in mTableEntryList)
            {
                var cell = tableEntry.Cell;
                if (cell.visible() && cell.isEnabled())
                {
                    var pos = cell.convertToNodeSpace(touchLocation);
                    
                    var boundingBox = cell.rect();
                    boundingBox.origin = CGPoint.Zero;
                    
                    if (CC.CGRectContainsPoint(boundingBox, pos))
                    {
                        return tableEntry;
                    }
                }
            }
        }
        
        return null;
    }

    /// <summary>
    /// Hit test for menu items that are children of the table but not cells. The foreach casts
    /// every child, so all children of the table must be CCMenuItem.
    /// </summary>
    public CCMenuItem itemForTouchLocation(CGPoint touchLocation)
    {
        foreach (CCMenuItem item in children_)
        {
            if(mTableEntryDictionary.objectForKey(item) == null && item.visible() && item.isEnabled())
            {
                var pos = item.convertToNodeSpace(touchLocation);
                
                var boundingBox = item.rect();
                boundingBox.origin = CGPoint.Zero;
                
                if (CC.CGRectContainsPoint(boundingBox, pos))
                {
                    return item;
                }
            }
        }
        
        return null;
    }

    /// <summary>
    /// Resets selection and touch tracking after a gesture ends or is refused.
    /// </summary>
    public void cleanInputData()
    {
        base.selectedItem_ = null;
        mSelectedTableEntry = null;
        mNumCurrentTouches = 0;
        mValidTap = false;
        mInputOnTable = false;
        
        mCurrentTouches.removeAllObjects();
    }

    /// <summary>
    /// Claims a touch only when the menu is waiting and the table and every ancestor are visible,
    /// and the touch lands on the grid or on a non-cell item. The first touch on the grid stops any
    /// movement, so touching halts a fling.
    /// </summary>
    public override bool ccTouchBegan(UITouch touch2, UIEvent @event)
    {
        if(!mEnabled)
        {
            return false;
        }

        if (state_ != MenuState.MENU_STATE_WAITING || !visible_)
        {
            return false;
        }
        
        CCNode c;
        for (c = this.parent_; c != null; c = c.Parent)
        {
            if (c.Visible){}
            else return false;
        }
        bool first = (mNumCurrentTouches == 0);
        
        mCurrentTouches.addObject(touch2);
        mNumCurrentTouches = (uint)mCurrentTouches.count();
        
        mPreviousTouchPoint = CGPoint.Zero;


        // The touch point is the average of all current touches in GL coordinates.
        if (mCurrentTouches != null)
        {
            foreach (UITouch touch in mCurrentTouches)
            {
                var point = touch.locationInView(touch.view());
                point = CCDirector.sharedDirector().convertToGL(point);
                mPreviousTouchPoint = CC.ccpAdd(mPreviousTouchPoint, point);
            }
        }


        if (mNumCurrentTouches > 1)
        {
            mPreviousTouchPoint.x /= (float)mNumCurrentTouches;
            mPreviousTouchPoint.y /= (float)mNumCurrentTouches;
        }
        
        // Both history points start out equal, so releasing without a move produces no fling.
        mPrevious2TouchPoint = mPreviousTouchPoint;

        mInputOnTable = false;

        var pos = convertToNodeSpace(mPreviousTouchPoint);
        
        // Projection of the touch onto the start-to-end segment, 0 at the grid start and 1 at its
        // visible end. Only the position along the axis is tested here; the pick rectangle, when
        // set, limits the other axis.
        var gridCenter = new CGPoint((mEndPoint.x - mStartPoint.x), (mEndPoint.y - mStartPoint.y));
        float val = ((pos.x - mStartPoint.x) * gridCenter.x + (pos.y - mStartPoint.y) * gridCenter.y) / (gridCenter.x * gridCenter.x + gridCenter.y * gridCenter.y);
        bool belongsToGrid = val >= 0 && val <= 1;
        if (mPickRect.size.width > 0 && mPickRect.size.height > 0)
        {
            mInputOnTable = belongsToGrid && CC.CGRectContainsPoint(mPickRect, pos);
        }
        else
        {
            mInputOnTable = belongsToGrid;
        }

        if(first && mInputOnTable)
        {
            stopMovement();
            dragFallOffMultiplierStart();
        }

        base.selectedItem_ = null;
        mSelectedTableEntry = null;
        mValidTap = false;

        if(mInputOnTable)
        {
            mSelectedTableEntry = tableEntryForTouchLocation(mPreviousTouchPoint);
        }
        
        if (mSelectedTableEntry != null)
        {
            base.selectedItem_ = mSelectedTableEntry.Cell;
            // A tap is valid only for a single touch while no fling is running.
            mValidTap = (mMovementType != CellsMovementType.CELLS_MOVEMENT_TYPE_DRAG_FALLOFF && mNumCurrentTouches == 1);
            
            if(mSelectedTableEntry.RespondsToInput)
            {
                var tableCell = (TableCellProtocol)(object)mSelectedTableEntry.Cell;
                tableCell.ccTouchBegan(touch2, @event);
            }
        }
        else
        {
            base.selectedItem_ = itemForTouchLocation(mPreviousTouchPoint);
        }
        
        if (base.selectedItem_ != null)
        {
            // Non-cell items are always highlighted; cells are highlighted only when the
            // state-change flag is on and the tap is valid.
            if(mSelectedTableEntry == null || (mSelectedTableEntry != null && mShowStateChangeOnSelectedCell && mValidTap))
            {
                base.selectedItem_.selected();
            }
        }
        else
        {
            // The touch is neither on the grid nor on an item, so it is refused and left for other
            // handlers.
            if(!mInputOnTable)
            {
                cleanInputData();
                return false;
            }
        }

        mTouchMovementAccum = 0;
        state_ = MenuState.MENU_STATE_TRACKING_TOUCH;
        return true;
    }
    /// <summary>
    /// Tap movement limit: 20 times Utils.IPTL().
    /// </summary>
    private static float TAP_MOVEMENT_TOLERANCE { get { return Utils.IPTL() * 20f; } }
    /// <summary>
    /// Drags the view by the change in the averaged point, scaled by the node's scale, and keeps
    /// the release multiplier at 1 while moving.
    /// </summary>
    public override void ccTouchMoved(UITouch touch2, UIEvent @event)
    {
        if(!mEnabled)
        {
            return;
        }

        var point = CGPoint.Zero;
        if (mCurrentTouches != null)
        {
            foreach (UITouch touch in mCurrentTouches)
            {
                var touchPoint = touch.locationInView(touch.view());
                touchPoint = CCDirector.sharedDirector().convertToGL(touchPoint);
                point = CC.ccpAdd(point, touchPoint);
            }
        }
        
        if (mNumCurrentTouches > 1)
        {
            point.x /= (float)mNumCurrentTouches;
            point.y /= (float)mNumCurrentTouches;
        }

        if(mInputOnTable)
        {
            applyViewOffset(new CGPoint((point.x-mPreviousTouchPoint.x)*this.ScaleX, (point.y-mPreviousTouchPoint.y)*this.ScaleY));
            dragFallOffMultiplierReset();
        }

        if (base.selectedItem_ != null)
        {
            // check if has table entry -> call input respond method - mSelectedTableEntry, check if selectedItem were changed
            
            if(mSelectedTableEntry != null)
            {
                // Movement is summed as |dx| + |dy| per move. Passing the tolerance turns the
                // gesture into a pure scroll and removes the highlight.
                if(mValidTap)
                {
                    mTouchMovementAccum += Utils.ABS(point.x - mPreviousTouchPoint.x) + Utils.ABS(point.y - mPreviousTouchPoint.y);
                    if(mTouchMovementAccum > TAP_MOVEMENT_TOLERANCE)
                    {
                        mValidTap = false;
                        
                        if(mShowStateChangeOnSelectedCell)
                        {
                            base.selectedItem_.unselected();
                        }
                    }
                }
                
                if(mSelectedTableEntry.RespondsToInput)
                {
                    var tableCell = (TableCellProtocol)(object)mSelectedTableEntry.Cell;
                    tableCell.ccTouchMoved(touch2, @event);
                }
            }
            else
            {
                // Non-cell items behave like a plain menu: the highlight follows the finger, and
                // leaving the item clears the selection so that release does not activate it.
                var currentItem = itemForTouchLocation(point);
                if (currentItem != base.selectedItem_)
                {
                    if (base.selectedItem_ != null)
                    {
                        base.selectedItem_.unselected();
                    }
                    base.selectedItem_ = currentItem;
                    if (base.selectedItem_ != null)
                    {
                        base.selectedItem_.selected();
                    }
                }
            }
        }

        // Shifts the history so that the last two points give the release delta.
        mPrevious2TouchPoint = mPreviousTouchPoint;
        mPreviousTouchPoint = point;
    }
    
    /// <summary>
    /// Acts only when the last touch lifts. It activates a tapped cell or item, forwards the end to
    /// a cell that takes input, then starts the post-release movement.
    /// </summary>
    public override void ccTouchEnded(UITouch touch, UIEvent @event)
    {
        if(!mEnabled)
        {
            return;
        }

        mCurrentTouches.removeObject(touch);
        mNumCurrentTouches = (uint)mCurrentTouches.count();
        
        if(mNumCurrentTouches <= 0)
        {
            if (base.selectedItem_ != null)
            {
                // check if has table entry -> call input respond method - mSelectedTableEntry
                // if mValidTap == true ->  tableEntryForTouchLocation -> check if cells from two tableEntry were equivalent -> call callbackAction

                if(mSelectedTableEntry != null)
                {
                    if(mValidTap)
                    {
                        if(mShowStateChangeOnSelectedCell)
                        {
                            base.selectedItem_.unselected();
                        }
                        
                        // The tap must still be over the cell it began on, tested at the last
                        // moved point.
                        var tableEntry = tableEntryForTouchLocation(mPreviousTouchPoint);
                        
                        if(tableEntry != null && base.selectedItem_ == tableEntry.Cell)
                        {
                            base.selectedItem_.activate();
                            if(mCellActivatedCallback.Target != null)
                            {
                                mCellActivatedCallback.Parameter = (base.selectedItem_);
                                mCellActivatedCallback.execute();
                            }
                        }
                    }
                    
                    if(mSelectedTableEntry.RespondsToInput)
                    {
                        var tableCell = (TableCellProtocol)(object)mSelectedTableEntry.Cell;
                        tableCell.ccTouchEnded(touch, @event);
                    }
                }
                else
                {
                    base.selectedItem_.unselected();
                    base.selectedItem_.activate();
                    if(mCellActivatedCallback.Target != null)
                    {
                        mCellActivatedCallback.Parameter = (base.selectedItem_);
                        mCellActivatedCallback.execute();
                    }
                }
            }

            if(mInputOnTable)
            {
                // Release delta scaled by the multiplier, which is near zero if the finger rested
                // before lifting. A fling is tried first; if none starts, a pending spring runs,
                // and otherwise a snap.
                var offset = CC.ccpMult(CC.ccpSub(mPreviousTouchPoint, mPrevious2TouchPoint), mDragFallOffMultiplier);

                if(!dragFallOffStart(offset) && !springStart())
                {
                    snapStart();
                }
                dragFallOffMultiplierEnd();
            }

            cleanInputData();
            
            state_ = MenuState.MENU_STATE_WAITING;
        }
    }
    
    /// <summary>
    /// Works like release except that nothing is activated, and input is reset even if other
    /// touches are still down.
    /// </summary>
    public override void ccTouchCancelled(UITouch touch, UIEvent @event)
    {
        if(!mEnabled)
        {
            return;
        }

        if (base.selectedItem_ != null)
        {
            if(mSelectedTableEntry != null)
            {
                if(mValidTap && mShowStateChangeOnSelectedCell)
                {
                    base.selectedItem_.unselected();
                }

                if(mSelectedTableEntry.RespondsToInput)
                {
                    var tableCell = (TableCellProtocol)(object)mSelectedTableEntry.Cell;
                    tableCell.ccTouchCancelled(touch, @event);
                }
            }
            else
            {
                base.selectedItem_.unselected();
            }
        }

        if(mInputOnTable)
        {
            var offset = CC.ccpMult(CC.ccpSub(mPreviousTouchPoint, mPrevious2TouchPoint), mDragFallOffMultiplier);
            
            if(!dragFallOffStart(offset) && !springStart())
            {
                snapStart();
            }
            dragFallOffMultiplierEnd();
        }

        cleanInputData();

        state_ = MenuState.MENU_STATE_WAITING;
    }

    #endregion
}
