/*
 * A scene node tied to a Box2D body that also holds physical parameters, explosion settings and a
 * queue of pending contacts. The restitution, density and friction setters store the value and,
 * when a body exists, push it to every fixture. Each update first moves the node to the body's
 * position and angle, then hands every queued contact to the overridable contact hook. Mounted
 * nodes are recorded as offsets from this object's pose, so that setMounts can put them back on
 * its next call.
 */
using Microsoft.Xna.Framework;
using cocos2d;

public class PhysicsObject : GameObject, NSCopying
{
	private std.vector<CCNode> _mountedNodes = new std.vector<CCNode>();
	private std.vector<CGPoint> _mountedPositionOffsets = new std.vector<CGPoint>();
	private std.vector<float> _mountedRotationOffsets = new std.vector<float>();
    /// <summary>
    /// The world that owns body_; cleanup and prepareDeletion call DestroyBody on it.
    /// </summary>
    protected b2World world;

	protected b2Body body_;

	protected object _userData;

	protected object @delegate;

	protected float _restitution;

	protected float _density;

	protected float _friction;

	protected float _minExplosionPower;

	protected float _maxExplosionPower;

	protected float _explosionRadius;

	/// <summary>
	/// Created lazily by addContact with capacity 2, and null until the first contact arrives.
	/// </summary>
	protected NSMutableArray _objectContacts;

	/// <summary>
	/// Pose snapshot taken by setMounts when nodes are mounted, and used on the next call to put
	/// those nodes back.
	/// </summary>
	protected CGPoint _originalPosition;

	protected float _originalRotation;

	/// <summary>
	/// Only when this is set does cleanup destroy the body; otherwise cleanup just runs the base
	/// cleanup.
	/// </summary>
	protected bool doingDealloc;
    /// <summary>
    /// Gets or sets the UserData property.
    /// </summary>
    public object UserData
    {
        get { return userData(); }
        set { setUserData(value); }
    }
    /// <summary>
    /// Gets UserData
    /// </summary>
    public object userData()
    {
        return _userData;
    }
    /// <summary>
    /// Sets UserData
    /// </summary>
    public void setUserData(object userData)
    {
        _userData = userData;
    }
    /// <summary>
    /// Gets the Body property.
    /// </summary>
    public b2Body Body
    {
        get { return body(); }
    }
    /// <summary>
    /// Gets Body
    /// </summary>
    public b2Body body()
    {
        return body_;
    }
    /// <summary>
    /// Gets or sets the Restitution property.
    /// </summary>
    public float Restitution
    {
        get { return restitution(); }
        set { setRestitution(value); }
    }
    /// <summary>
    /// Gets Restitution
    /// </summary>
    public float restitution()
    {
        return _restitution;
    }
    /// <summary>
    /// Gets or sets the Density property.
    /// </summary>
    public float Density
    {
        get { return density(); }
        set { setDensity(value); }
    }
    /// <summary>
    /// Gets Density
    /// </summary>
    public float density()
    {
        return _density;
    }
    /// <summary>
    /// Gets or sets the Friction property.
    /// </summary>
    public float Friction
    {
        get { return friction(); }
        set { setFriction(value); }
    }
    public float friction()
    {
        return _friction;
    }
    /// <summary>
    /// Gets or sets the MinExplosionPower property.
    /// </summary>
    public float MinExplosionPower
    {
        get { return minExplosionPower(); }
        set { setMinExplosionPower(value); }
    }
    /// <summary>
    /// Gets MinExplosionPower
    /// </summary>
    public float minExplosionPower()
    {
        return _minExplosionPower;
    }
    /// <summary>
    /// Sets MinExplosionPower
    /// </summary>
    public void setMinExplosionPower(float minExplosionPower)
    {
        _minExplosionPower = minExplosionPower;
    }
    /// <summary>
    /// Gets or sets the MaxExplosionPower property.
    /// </summary>
    public float MaxExplosionPower
    {
        get { return maxExplosionPower(); }
        set { setMaxExplosionPower(value); }
    }
    /// <summary>
    /// Gets MaxExplosionPower
    /// </summary>
    public float maxExplosionPower()
    {
        return _maxExplosionPower;
    }
    /// <summary>
    /// Sets MaxExplosionPower
    /// </summary>
    public void setMaxExplosionPower(float maxExplosionPower)
    {
        _maxExplosionPower = maxExplosionPower;
    }
    /// <summary>
    /// Gets or sets the ExplosionRadius property.
    /// </summary>
    public float ExplosionRadius
    {
        get { return explosionRadius(); }
        set { setExplosionRadius(value); }
    }
    /// <summary>
    /// Gets ExplosionRadius
    /// </summary>
    public float explosionRadius()
    {
        return _explosionRadius;
    }
    /// <summary>
    /// Sets ExplosionRadius
    /// </summary>
    public void setExplosionRadius(float explosionRadius)
    {
        _explosionRadius = explosionRadius;
    }
    public void setRestitution(float restitution)
    {
        _restitution = restitution;
        if (body_ != null)
        {
            for (b2Fixture b2Fixture = body_.GetFixtureList(); b2Fixture != null; b2Fixture = b2Fixture.GetNext())
            {
                b2Fixture.SetRestitution(restitution);
            }
        }
    }
    public void setDensity(float density)
    {
        _density = density;
        if (body_ != null)
        {
            for (b2Fixture b2Fixture = body_.GetFixtureList(); b2Fixture != null; b2Fixture = b2Fixture.GetNext())
            {
                b2Fixture.SetDensity(density);
            }
            // Box2D does not recompute mass when a fixture's density changes, so the mass data is
            // reset after the loop.
            body_.ResetMassData();
        }
    }
    public void setFriction(float friction)
    {
        _friction = friction;
        if (body_ != null)
        {
            for (b2Fixture b2Fixture = body_.GetFixtureList(); b2Fixture != null; b2Fixture = b2Fixture.GetNext())
            {
                b2Fixture.SetFriction(friction);
            }
        }
    }
    /// <summary>
    /// Copies through the properties, so the restitution, density and friction setters also update
    /// any body this object already has.
    /// </summary>
    public virtual void copyParametersFrom(PhysicsObject obj)
    {
        UserData = obj.UserData;
        Restitution = obj.Restitution;
        Density = obj.Density;
        Friction = obj.Friction;
        MaxExplosionPower = obj.MaxExplosionPower;
        MinExplosionPower = obj.MinExplosionPower;
        ExplosionRadius = obj.ExplosionRadius;
    }
	public override object init()
	{
		if (base.init() != null)
		{
			_userData = null;
            _minExplosionPower = 0f;
            _maxExplosionPower = 1f;
            // The defaults are a power range of 0 to 1 and the radius from the global explosion
            // configuration.
            _explosionRadius = Configuration.global().Explosion.Radius;
		}
		return this;
	}

	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _objectContacts, false);
		NSNotificationCenter.defaultCenter().removeObserver(this);
		base.dealloc();
	}

    public override void cleanup()
    {
        if(!doingDealloc)
        {
            base.cleanup();
            return;
        }
        if (body_ != null && world != null)
        {
            world.DestroyBody(body_);
            body_ = null;
        }
        base.cleanup();
    }
    public void processContacts()
    {
        // Runs on each update; the base contact hook is empty, so subclasses override contact to
        // act on the queue.
        if (_objectContacts != null && _objectContacts != null)
        {
            foreach (RealB2Contact item in _objectContacts)
            {
                contact(item);
            }
        }
    }

	public virtual void update()
	{
		updateSpriteTransformation();
		processContacts();
	}

	public virtual void updateSpriteTransformation()
	{
		if (body_ != null)
        {
            // The body's coordinates are in meters and are converted to local units. Box2D angles
            // are counter-clockwise radians while node rotation is clockwise degrees, hence the
            // negation.
            Position = new CGPoint(@global.METER_TO_LOCAL(body_.GetPosition().X), @global.METER_TO_LOCAL(body_.GetPosition().Y));
            Rotation = -1f * @global.CC_RADIANS_TO_DEGREES(body_.GetAngle());
		}
	}

	public virtual void setEditorPosition(CGPoint position, float rotation)
	{
        Position = position;
        Rotation = rotation;
		if (body_ == null)
		{
			return;
		}
        // Reverses updateSpriteTransformation's conversion. Waking the body and zeroing both
        // velocities keeps it from carrying earlier motion into the new pose.
        body_.SetTransform(new Vector2(@global.LOCAL_TO_METER(position.x), @global.LOCAL_TO_METER(position.y)), -@global.CC_DEGREES_TO_RADIANS(rotation));
        body_.SetAwake(true);
        body_.SetLinearVelocity(new Vector2(0f, 0f));
        body_.SetAngularVelocity(0f);
	}

	public override void setVisible(bool visible)
	{
        base.setVisible(visible);
        if (body_ != null)
        {
            // An inactive Box2D body takes no part in collisions or simulation, so hiding the node
            // also takes it out of the physics.
            body_.SetActive(visible);
        }
	}

	public virtual object copyWithZone(NSZone zone, b2World toWorld)
	{
		// Allocates the runtime type so that a subclass copies as itself; only the parameters are
		// copied, and no body is created.
		PhysicsObject physicsObject = (PhysicsObject)((NSObject)ObjectRTTID.alloc(base.GetType())).init();
		physicsObject.copyParametersFrom(this);
		return physicsObject;
	}

	public override object copyWithZone(NSZone zone)
	{
        return copyWithZone(zone, Manager.sharedManager().GameLayer.World);
	}

	public virtual void prepareDeletion()
	{
		if (body_ != null)
		{
			// The user data is cleared before the body is destroyed, and body_ is nulled so that
			// later calls skip it.
			body_.SetUserData(0);
			world.DestroyBody(body_);
			body_ = null;
		}
	}

	public bool explosionPropelsObject()
	{
		return true;
	}

	public virtual bool isListenningToContacts()
	{
		return false;
	}

	public virtual void contact(RealB2Contact contact)
	{
	}

	/// <summary>
	/// Contacts queued here are handled in processContacts during update; removeContact drops one
	/// and does nothing while the queue was never created.
	/// </summary>
	public virtual void addContact(RealB2Contact contact)
	{
		if (_objectContacts == null)
		{
			_objectContacts = new NSMutableArray().initWithCapacity(2);
		}
		_objectContacts.addObject(contact);
	}

	public virtual void removeContact(RealB2Contact contact)
	{
		if (_objectContacts != null)
		{
			_objectContacts.removeObject(contact);
		}
	}

	public void setMounts(NSMutableArray mounts)
	{
		// Puts previously mounted nodes back. The offset is the pose minus the node's position at
		// mount time, so the original pose minus the offset gives that recorded spot: an object at
		// (100,50) with a node at (120,60) stores (-20,-10) and restores the node to (120,60).
		for (int i = 0; i < _mountedNodes.size(); i++)
		{
			CCNode mountedNode = _mountedNodes[i];
			mountedNode.Position = NSObject.ccpSub(_originalPosition, this._mountedPositionOffsets[i]);
			mountedNode.Rotation = this._originalRotation - this._mountedRotationOffsets[i];
		}
		_mountedPositionOffsets.clear();
		_mountedRotationOffsets.clear();
		_mountedNodes.clear();
		// After the restore, a null or empty list leaves no mounts recorded.
		if (mounts == null || mounts.Count == 0)
		{
			return;
		}
		_originalPosition = Position;
		_originalRotation = Rotation;
        if (mounts != null)
        {
            foreach (PickingObject item in mounts)
            {
                CCNode cCNode2 = item.getMountNode();
                _mountedNodes.push_back(cCNode2);
                _mountedPositionOffsets.push_back(NSObject.ccpSub(Position, cCNode2.Position));
                _mountedRotationOffsets.push_back(Rotation - cCNode2.Rotation);
            }
        }
	}

    public bool isActive()
    {
        // True only for a dynamic body that is awake; static, kinematic, sleeping or missing
        // bodies count as inactive.
        return body_ != null && body_.GetType() == b2BodyType.b2_dynamicBody && body_.IsAwake();
    }

    public bool canChangeFate()
    {
        return false;
    }

    public void setCategory(int category, int mask)
    {
        if (body_ == null)
        {
            return;
        }
        b2Filter fixtureData = new b2Filter();
        // Category and mask are cast to 16 bits, so any higher bits are dropped; a group index of
        // 0 leaves filtering to the category and mask test.
        fixtureData.categoryBits = (ushort) category;
        fixtureData.maskBits = (ushort) mask;
        fixtureData.groupIndex = 0;
        for (b2Fixture b2Fixture = body_.GetFixtureList(); b2Fixture != null; b2Fixture = b2Fixture.GetNext())
        {
            b2Fixture.SetFilterData(fixtureData);
        }
    }

    public virtual float getLeftBound()
    {
        // With anchor 0.5, width 40 and x 100, the left and right bounds come out as 80 and 120;
        // the up and down bounds use height and anchor y in the same way.
        return position_.x - contentSize_.width*anchorPoint_.x;
    }

    public virtual float getRightBound()
    {
        return position_.x + contentSize_.width*anchorPoint_.x;
    }

    public virtual float getUpBound()
    {
        return position_.y + contentSize_.height*anchorPoint_.y;
    }
    public virtual float getDownBound()
    {
        return position_.y - contentSize_.height*anchorPoint_.y;
    }
}
