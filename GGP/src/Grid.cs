/*
 * Draws a debug grid over the visible area when the shared Manager's grid flag is on. It uses the
 * parent's position and the game layer's zoom to work out which lines fall on screen.
 */
using cocos2d;
using System.Runtime.CompilerServices;

public class Grid : CCNode
{
	public override void draw()
	{
		if (Manager.sharedManager().GridEnabled)
		{
			CGSize visibleSize = Utils.winSize();
			CGPoint screenPos = Parent.Position;
			ccColor4B gridMarkColor = new ccColor4B(255, 255, 255, 255);
			ccColor4B gridNormalColor = new ccColor4B(125, 125, 125, 75);
			// Negating the parent offset gives the world x at the left screen edge. The int cast
			// truncates toward zero, so the first line snaps to a multiple of the grid unit.
			int firstVertLine = (int)(-screenPos.x / @global.GRID_UNIT);
			CGPoint startPos = new CGPoint((float)(firstVertLine * @global.GRID_UNIT), screenPos.y);
			GameLayer world = Manager.sharedManager().GameLayer;
			float zoomFactor = world.ZoomFactor;
			// At a zoom below 1, dividing enlarges the range, so the lines still cover the whole
			// screen in world units.
			visibleSize.width /= zoomFactor;
			visibleSize.height /= zoomFactor;
			int i = (int)startPos.x;
			// The two extra units past the right edge cover the part lost when the start was
			// truncated.
			while (i < startPos.x + visibleSize.width + @global.GRID_UNIT * 2)
			{
				// The test is on the coordinate value, not on the count of lines drawn so far.
				ccColor4B lineColor = (i % 5 == 0) ? gridMarkColor : gridNormalColor;
				Utils.drawArrowAt(new CGPoint((float)i, 0), new CGPoint((float)i, visibleSize.height), lineColor);
				i = i + @global.GRID_UNIT;
			}
			// Horizontal lines start from this node's own y, not the parent's, and span the same x
			// range as the vertical lines.
			int j = (int)Position.y;
			while (j < Position.y + visibleSize.height)
			{
				ccColor4B lineColor = (j % 5 == 0) ? gridMarkColor : gridNormalColor;
				Utils.drawArrowAt(new CGPoint(startPos.x, (float)j), new CGPoint(startPos.x + visibleSize.width + @global.GRID_UNIT * 2, (float)j), lineColor);
				j = j + @global.GRID_UNIT;
			}
		}
	}
	
	public static Grid node()
	{
		return (Grid)((NSObject)new Grid()).init();
	}
	
}
