/*
 * A named CCNode whose layer index is its z-order. compareChildLayer orders layers by that index
 * so they can be sorted. initWithName retains the name, and dealloc releases it.
 */
using System;

public class ChildLayer : CCNode
{
	protected string _name;

	public string Name{ get{ return name(); } }
	public string name()
	{
		return _name;
	}
	
	public int layerIndex()
	{
		return ZOrder;
	}
	
	//creation
	public static System.Object childLayerWithName(string name)
	{
		return new ChildLayer().initWithName(name).autorelease();
	}
	
	public virtual System.Object initWithName(string name)
	{
		if (base.init() != null)
		{
			_name = name.retain();
		}

		return this;
	}
	
	//destroy
	public  override void dealloc()
	{
		_name.release();
		base.dealloc();
	}
	
	public NSComparisonResult compareChildLayer(ChildLayer layer)
	{
		return NSNumber.numberWithInt(LayerIndex).compare(NSNumber.numberWithInt(layer.LayerIndex));
	}

	public int LayerIndex{get{ return layerIndex(); }}
}
