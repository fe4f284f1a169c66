/*
 * A child layer that adds a sprite batch node built from the "coins" resource's png at z-order 5
 * when it is initialised. If that png path is null, no batch node is made and FrontBatchNode
 * returns null.
 */
using System;

public class ChildLayerForTextures : ChildLayer
{
	protected CCSpriteBatchNode _frontBatchNode;
	protected NSMutableArray _textureCreations;
	
	public CCSpriteBatchNode FrontBatchNode{get{ return frontBatchNode(); } }
	public CCSpriteBatchNode frontBatchNode()
	{
		return _frontBatchNode;
	}
	
	
	public static System.Object childLayerForTexturesWithName(string name)
	{
		return new ChildLayerForTextures().initWithName(name).autorelease();
	}

	public override System.Object initWithName(string name)
	{
		if (base.initWithName(name) != null)
		{

			FrameResource res = (FrameResource)ResourceManager.sharedResourceManager().getResource("coins");
			string png = res.PathToPng;

			if ( png != null )
			{
				// Capacity 200 is the initial number of sprites the batch reserves.
				_frontBatchNode = CCSpriteBatchNode.batchNodeWithFile(png, 200);
				addChild(_frontBatchNode, 5);
			}
		}
		
		return this;
	}
	
	public override void dealloc()
	{
		// This object is removed as a notification observer before its fields are released.
		NSNotificationCenter.defaultCenter().removeObserver(this);
		SAFE_RELEASE_VAR(ref _textureCreations);

		base.dealloc();
	}
}
