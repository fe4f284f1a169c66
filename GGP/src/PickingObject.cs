/*
 * A node that can be picked and edited in the game layer. It has a unique id, a local rectangle,
 * an angle and a name. It registers with an optional picking group and, whenever it is given a
 * parent, with the enclosing GameLayer. World position and scale are found by walking up the
 * parent chain to a WorldNode. Subclasses customise it by overriding the virtual hooks: rect
 * calculation, layer index, mount node and notification registration.
 */
using cocos2d;
using System.Runtime.CompilerServices;

public class PickingObject : CCNode
{
	protected string _name;
	
	/// <summary>
	/// Local rectangle; calcRectFromSize centers it on the node's origin.
	/// </summary>
	protected CGRect _rect;
	
	protected CGPoint _startDragClickPos;
	
	protected CGPoint _posAtDragStart;
	
	protected bool _selected;
	
	protected PickingGroup _pickingGroup;
	
	protected float _rectAngle;
	
	protected string _uid;

	protected ChildLayer _layer;

	protected CGPoint _scale;

	public string PoName
	{
		get 
		{ 
			return poName(); 
		}
		set 
		{ 
			setPoName(value); 
		}
	}

	public string poName()
	{
		return _name;
	}

	public bool Selected
	{
		get 
		{ 
			return selected();
		}
	}

	public bool selected()
	{
		return _selected;
	}

	public string Uid
	{
		get 
		{ 
			return uid(); 
		}
	}

	public string uid()
	{
		return _uid;
	}

	public ChildLayer Layer
	{
		get 
		{ 
			return layer(); 
		}
	}

	public ChildLayer layer()
	{
		return _layer;
	}

	public float RectAngle
	{
		get 
		{ 
			return rectAngle(); 
		}
		set 
		{ 
			setRectAngle(value); 
		}
	}

	public float rectAngle()
	{
		return _rectAngle;
	}

	public virtual void setRectAngle(float rectAngle)
	{
		_rectAngle = rectAngle;
	}

	public CGPoint TranformationScale
	{
		get 
		{ 
			return tranformationScale();
		}
		set 
		{ 
			setTranformationScale(value); 
		}
	}

	public CGPoint tranformationScale()
	{
		return _scale;
	}

	public void setTranformationScale(CGPoint tranformationScale)
	{
		_scale = tranformationScale;
	}
	
	/// <summary>
	/// Releases the old name before retaining the new one, so passing the current name again
	/// depends on it still being alive.
	/// </summary>
	public void setPoName(string name)
	{
		_name.release();
		_name = name.retain();
	}
	
	public NSNumber rectAngleNSNumber()
	{
		return NSNumber.numberWithFloat(_rectAngle);
	}
	
	public void setRectAngleNSNumber(NSNumber number)
	{
		userSetRectAngle(number.floatValue());
	}
	
	/// <summary>
	/// Wraps the position as a pair of numbers; setPositionPair reads it back through userSetPos.
	/// </summary>
	public Pair positionPair()
	{
		return (Pair)Pair.pairWithFirst(NSNumber.numberWithFloat(Position.x), NSNumber.numberWithFloat(Position.y));
	}
	
	public void setPositionPair(Pair pair)
	{
		userSetPos(new CGPoint(pair.First.floatValue(), pair.Second.floatValue()));
	}
	
	/// <summary>
	/// Example: a layer with ZOrder 3 and internal index 2 gives 3002, so layer order outranks the
	/// internal order until the internal index reaches 1000. This needs _layer to be set.
	/// </summary>
	public virtual int layerIndex()
	{
		return _layer.ZOrder * 1000 + internalLayerIndex();
	}
	
	public virtual int internalLayerIndex()
	{
		return 0;
	}
	
	public override  object init()
	{
		if (null != base.init())
		{
			_rectAngle = 0f;
			_scale = new CGPoint(1f, 1f);
			_uid = Utils.uniqueID().retain();
			_name = "";
		}
		return this;
	}

	/// <summary>
	/// Calls the overridable init first, so a fresh uid exists before the object registers with the
	/// group.
	/// </summary>
	public virtual  object initWithPickingGroup(PickingGroup group, ChildLayer layer)
	{
		if (null != init())
		{
			_pickingGroup = group;
			if (_pickingGroup != null)
			{
				_pickingGroup.registerPickingObject(this);
			}
			_layer = layer;
		}
		return this;
	}
	
	public override void dealloc()
	{
		_uid.release();
		@global.SAFE_RELEASE_VAR<string>(ref _name, false);
		base.dealloc();
	}
	
	/// <summary>
	/// The old game layer is looked up before reparenting, so the object can be unregistered from
	/// it when the parent is cleared.
	/// </summary>
	public override void setParent(CCNode parent)
	{
		var oldWorld = gameLayer();
		base.setParent(parent);
		if (null != parent)
		{
			gameLayer().registerPickingObject(this);
		}
		else
		{
			if (null != oldWorld)
			{
				oldWorld.unregisterPickingObject(this);
			}
		}
	}

	public void setPickingGroup(PickingGroup group)
	{
		if (group == _pickingGroup)
		{
			return;
		}
		if (_pickingGroup != null)
		{
			_pickingGroup.unregisterPickingObject(this);
		}
		_pickingGroup = group;
		if (_pickingGroup != null)
		{
			_pickingGroup.registerPickingObject(this);
		}
	}

	/// <summary>
	/// Leaves _pickingGroup set, so a later setPickingGroup call with the same group returns early
	/// and does not register again.
	/// </summary>
	public void unregister()
	{
		if (_pickingGroup != null)
		{
			_pickingGroup.unregisterPickingObject(this);
		}
	}

	public CGRect rect()
	{
		return _rect;
	}

	// the position in world space
	public CGPoint worldPos()
	{
		// Sums the node's own position and each ancestor's, stopping below the first WorldNode;
		// scale and rotation are not applied. Example: (10,0) under a parent at (5,5) whose parent
		// is a WorldNode gives (15,5).
		CGPoint p = CGPoint.Zero;
		CCNode n = this;
		do 
		{
			p = NSObject.ccpAdd(p, n.Position);
			if ((null != n.Parent) && !ObjectRTTID.isKindOfClass(n.Parent, typeof(WorldNode)))
			{
				n = n.Parent;
			}
			else 
			{
				n = null;
			}
		}
		while(null != n);
		return p;
	}

	// the center of mass of the object in world space, by default it's the world position
	public CGPoint worldCenterOfMass()
	{
		return worldPos();
	}
	
	// the scale in world space
	public float worldScale()
	{
		// Unlike worldPos, this tests the node itself for WorldNode. It returns the scale of the
		// first WorldNode met, or of the root, and ignores the scales in between.
		float scale = 1f;
		CCNode n = this;
		do 
		{
			if ((null != n.Parent) && !ObjectRTTID.isKindOfClass(n, typeof(WorldNode)))
			{
				n = n.Parent;
			}
			else 
			{
				scale = n.Scale;
				n = null;
			}
		}
		while(null != n);
		return scale;
	}

	public void dump()
	{
		worldPos();
	}

	public void rotateAroundPoint(CGPoint pos, float rotationDelta)
	{
		// The center of mass is rotated about pos and the offsets are restored in parent space.
		// Example: Position (10,0), parent at (5,0) under a WorldNode, pivot (5,0) and delta 90.
		// The center (15,0) rotates by -90 degrees to (5,-10), and subtracting the parent offset
		// (5,0) gives (0,-10).
		CGPoint cmass = worldCenterOfMass();
		CGPoint worldPosition = worldPos();
		CGPoint posToCmassDiff = NSObject.ccpSub(worldPosition, Position);
		CGPoint cmassDiff = NSObject.ccpSub(worldPosition, cmass);
		CGPoint rotCmass = NSObject.ccpRotateByAngle(cmass, pos, @global.CC_DEGREES_TO_RADIANS(-rotationDelta));
		CGPoint newPos = NSObject.ccpAdd(rotCmass, cmassDiff);
		newPos = NSObject.ccpSub(newPos, posToCmassDiff);
		userSetPos(newPos);
	}
	
	public GameLayer gameLayer()
	{
		// Returns the nearest GameLayer ancestor, or null once the chain runs out.
		CCNode n = this;
		do 
		{
			if (ObjectRTTID.isKindOfClass(n.Parent, typeof(GameLayer)))
			{
				GameLayer w = (GameLayer)n.Parent;
				return w;
			}
			else 
			{
				n = n.Parent;
			}
		}
		while(null != n);
		return null;
	}

	/// <summary>
	/// The object is re-registered only if the world currently finds it under its old uid, so the
	/// world's lookup moves to the new id.
	/// </summary>
	public void overrideId(string id)
	{
		var world = gameLayer();
		var changeRegistration = false;
		if (null != _uid && null != world && null != world.getPickingObjectWithId(_uid))
		{
			world.unregisterPickingObject(this);
			changeRegistration = true;
		}
		_uid.release();
		_uid = id.retain();
		if (changeRegistration)
		{
			world.registerPickingObject(this);
		}
	}

	public virtual void registerForNotifications()
	{
	}
	
	public virtual void unregisterForNotifications()
	{
	}
	
	public virtual bool createsBox2dShapes()
	{
		return false;
	}
	
	/// <summary>
	/// All user edits pass through setPosition and the virtual setRectAngle, so subclass overrides
	/// of those see every edit.
	/// </summary>
	public void userSetPos(CGPoint pos)
	{
		setPosition(pos);
	}
	
	public void userSetRectAngle(float angle)
	{
		RectAngle = angle;
	}
	
	public virtual CCNode getMountNode()
	{
		return null;
	}

	/// <summary>
	/// Example: a size of 40x20 gives origin (-20,-10), so the rectangle is centered on the node.
	/// </summary>
	public virtual void calcRectFromSize(CGSize size)
	{
		var s = size;
		_rect.size = s;
		_rect.origin = new CGPoint(-s.width * 0.5f, -s.height * 0.5f);
	}
}
