/*
 * A texture child layer whose drawing is handed to the game layer's collision drawing; hiding or
 * showing it also hides or shows the game-object batch node.
 */
using System;

public class ChildLayerForColliders : ChildLayerForTextures
{
	public static System.Object childLayerForCollidersWithName(string name)
	{
		return new ChildLayerForColliders().initWithName(name).autorelease();
	}
    
    public override void dealloc()
    {
        base.dealloc();
    }

	public override void draw ()
	{
		Manager.sharedManager().GameLayer.drawCollisionLayer();
	}

	public override void setVisible (bool visible)
	{
		base.setVisible (visible);
		Manager.sharedManager().GameLayer.GameObjectBatchNode.Visible = visible;
	}
}
