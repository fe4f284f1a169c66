/// <summary>
/// Base editor picking object for anything with a Box2D body. It holds restitution, density and
/// friction as retained NSNumbers and listens for the levelUnloadStarted notification. Its body,
/// gameObject, levelUnloadStarted and savePhysicTransformation members do nothing or return null
/// here. PhysicsPickingObject overrides the setters to copy the values into its physics objects.
/// </summary>
public class PhysicsBodyPickingObject : PickingObject
	{
		protected NSNumber _restitution;

		protected NSNumber _density;

		protected NSNumber _friction;

		public NSNumber RestitutionNSNumber
		{
			get
			{
				return restitutionNSNumber();
			}
			set
			{
				setRestitutionNSNumber(value);
			}
		}

		public NSNumber restitutionNSNumber()
		{
			return this._restitution;
		}

		public NSNumber DensityNSNumber
		{
			get
			{
				return densityNSNumber();
			}
			set
			{
				setDensityNSNumber(value);
			}
		}

		public NSNumber densityNSNumber()
		{
			return this._density;
		}

		public NSNumber FrictionNSNumber
		{
			get
			{
				return frictionNSNumber();
			}
			set
			{
				setFrictionNSNumber(value);
			}
		}

		public NSNumber frictionNSNumber()
		{
			return this._friction;
		}

		/// <summary>
		/// Each setter releases the previous number and retains the new one, so this object owns
		/// one reference to each stored value until dealloc releases it.
		/// </summary>
		public virtual void setRestitutionNSNumber(NSNumber rest)
		{
			ObjectExtensions.release<NSNumber>(this._restitution);
			this._restitution = ObjectExtensions.retain<NSNumber>(rest);
		}

		public virtual void setDensityNSNumber(NSNumber dens)
		{
			ObjectExtensions.release<NSNumber>(this._density);
			this._density = ObjectExtensions.retain<NSNumber>(dens);
		}

		public virtual void setFrictionNSNumber(NSNumber fric)
		{
			ObjectExtensions.release<NSNumber>(this._friction);
			this._friction = ObjectExtensions.retain<NSNumber>(fric);
		}

		/// <summary>
		/// PhysicsPickingObject calls this base version before adding its own play-mode observer.
		/// </summary>
		public override void registerForNotifications()
		{
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("levelUnloadStarted"), "levelUnloadStarted", null);
		}

		public static object physicsBodyPickingObjectWithPickingGroup(PickingGroup group, ChildLayer layer)
		{
			return ObjectExtensions.autorelease<object>(new PhysicsBodyPickingObject().initWithPickingGroup(group, layer));
		}

		public override object initWithPickingGroup(PickingGroup group, ChildLayer layer)
		{
			base.initWithPickingGroup(group, layer);
			return this;
		}

		public override void dealloc()
		{
			// Only the levelUnloadStarted observation is removed here; PhysicsPickingObject
			// removes its own observers in its dealloc.
			NSNotificationCenter.defaultCenter().removeObserver(this, "levelUnloadStarted", null);
			@global.SAFE_RELEASE_VAR<NSNumber>(ref this._restitution, false);
			@global.SAFE_RELEASE_VAR<NSNumber>(ref this._density, false);
			@global.SAFE_RELEASE_VAR<NSNumber>(ref this._friction, false);
			base.dealloc();
		}

		public void levelUnloadStarted(NSNotification notification)
		{
		}

		/// <summary>
		/// Returns null at this level, so callers holding this base type must handle a null body.
		/// </summary>
		public virtual b2Body body()
		{
			return null;
		}

		public override bool createsBox2dShapes()
		{
			return true;
		}

		public virtual PhysicsObject gameObject()
		{
			return null;
		}

		public virtual void savePhysicTransformation()
		{
		}
	}
