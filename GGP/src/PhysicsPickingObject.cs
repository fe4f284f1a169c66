/// <summary>
/// Editor picking object that owns a live physics object and a hidden copy of it, made in the game
/// layer's copy world. Material values and the editor position and angle are written to both
/// objects, so the copy mirrors the edited state. When play mode ends, playModeChanged replaces the
/// live object, which the simulation may have moved, with a new copy of that template.
/// storePhysicsObject and overrideGameObject both swap the live object and point its UserData back
/// here, but only overrideGameObject registers the new one with the game layer.
/// </summary>
public class PhysicsPickingObject : PhysicsBodyPickingObject
	{
		protected PhysicsObject _gameObject;

		/// <summary>
		/// Template made once in initWithGameObject; it is kept invisible and is only copied from
		/// when play mode ends.
		/// </summary>
		protected PhysicsObject _gameObjectCopy;

		public PhysicsObject GameObject
		{
			get
			{
				return gameObject();
			}
		}

		public override PhysicsObject gameObject()
		{
			return this._gameObject;
		}

		/// <summary>
		/// Both the live object and the template take the new value, so it survives the restore
		/// when play mode ends; the template must exist before any of these setters runs.
		/// </summary>
		public override void setRestitutionNSNumber(NSNumber rest)
		{
			base.setRestitutionNSNumber(rest);
			this._gameObject.Restitution = ObjectExtensions.floatValue(rest);
			this._gameObjectCopy.Restitution = ObjectExtensions.floatValue(rest);
		}

		public override void setDensityNSNumber(NSNumber dens)
		{
			base.setDensityNSNumber(dens);
			this._gameObject.Density = ObjectExtensions.floatValue(dens);
			this._gameObjectCopy.Density = ObjectExtensions.floatValue(dens);
		}

		public override void setFrictionNSNumber(NSNumber fric)
		{
			base.setFrictionNSNumber(fric);
			this._gameObject.Friction = ObjectExtensions.floatValue(fric);
			this._gameObjectCopy.Friction = ObjectExtensions.floatValue(fric);
		}

		public void storePhysicsObject(PhysicsObject obj)
		{
			// Any previous object is unregistered from the game layer and prepared for deletion
			// before the new one is stored.
			if (this._gameObject != null)
			{
				Manager.sharedManager().GameLayer.unregisterPhysicsObject(this._gameObject);
				this._gameObject.prepareDeletion();
				ObjectExtensions.release<PhysicsObject>(this._gameObject);
				this._gameObject.dealloc();
				this._gameObject = null;
			}
			this._gameObject = ObjectExtensions.retain<PhysicsObject>(obj);
			// UserData links the physics object back to this picking object.
			this._gameObject.UserData = this;
		}

		public static object physicsPickingObjectWithGameObject(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			return ObjectExtensions.autorelease<object>(new PhysicsPickingObject().initWithGameObject(obj, group, layer));
		}

		public virtual object initWithGameObject(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			if (base.initWithPickingGroup(group, layer) != null)
			{
				this.storePhysicsObject(obj);
				// The copy is taken after storePhysicsObject because it is made from _gameObject.
				// It is taken before the setters below because they write to the copy.
				this._gameObjectCopy = (PhysicsObject)this._gameObject.copyWithZone(null, Manager.sharedManager().GameLayer.WorldCopy);
				this._gameObjectCopy.Visible = false;
				this.calcRectFromSize(obj.ContentSize);
				// Undo registration is switched off while the initial material values go through
				// the setters. It is switched back on only if it was on before, so an undo manager
				// that was already disabled stays disabled.
				bool undoWasEnabled = false;
				if (@global.UNDO_MGR.isUndoRegistrationEnabled())
				{
					undoWasEnabled = true;
					@global.UNDO_MGR.disableUndoRegistration();
				}
				this.RestitutionNSNumber = NSNumber.numberWithFloat(this._gameObject.Restitution);
				this.DensityNSNumber = NSNumber.numberWithFloat(this._gameObject.Density);
				this.FrictionNSNumber = NSNumber.numberWithFloat(this._gameObject.Friction);
				if (undoWasEnabled)
				{
					@global.UNDO_MGR.enableUndoRegistration();
				}
			}
			return this;
		}

		public override void dealloc()
		{
			@global.SAFE_RELEASE_VAR<PhysicsObject>(ref this._gameObjectCopy, true);
			@global.SAFE_RELEASE_VAR<PhysicsObject>(ref this._gameObject, true);
			NSNotificationCenter.defaultCenter().removeObserver(this);
			base.dealloc();
		}

		public override b2Body body()
		{
			return this._gameObject.Body;
		}

		public virtual void overrideGameObject(PhysicsObject obj)
		{
			if (this._gameObject != null)
			{
				Manager.sharedManager().GameLayer.unregisterPhysicsObject(this._gameObject);
				this._gameObject.prepareDeletion();
				ObjectExtensions.release<PhysicsObject>(this._gameObject);
				this._gameObject.dealloc();
				this._gameObject = null;
			}
			this._gameObject = obj;
			this._gameObject.UserData = this;
			ObjectExtensions.retain<PhysicsObject>(obj);
			this._gameObject.Visible = true;
			base.gameLayer().registerPhysicsObject(obj);
		}

		public void updateGameObjectTransform()
		{
			// The live object and the template get the same editor position and angle, so the
			// template matches what the user sees.
			this._gameObject.setEditorPosition(base.Position, this._rectAngle);
			this._gameObjectCopy.setEditorPosition(base.Position, this._rectAngle);
		}

		public override void setPosition(CGPoint position)
		{
			base.setPosition(position);
			// In play mode the editor position is not written into the physics objects.
			if (!Manager.sharedManager().IsPlayMode)
			{
				this.updateGameObjectTransform();
			}
		}

		public override void setRectAngle(float rotation)
		{
			base.setRectAngle(rotation);
			if (!Manager.sharedManager().IsPlayMode)
			{
				this.updateGameObjectTransform();
			}
		}

		public virtual void playModeChanged(NSNotification notification)
		{
			// Runs both when entering and when leaving play mode; only leaving it restores the
			// live object from the template and reapplies the editor transform.
			if (!Manager.sharedManager().IsPlayMode)
			{
				ObjectExtensions.retain<PhysicsObject>(this._gameObject);
				// The copy arrives with its own reference and overrideGameObject retains it again,
				// so that extra reference is released right after.
				object obj = ObjectExtensions.copy<PhysicsObject>(this._gameObjectCopy);
				this.overrideGameObject((PhysicsObject)obj);
				ObjectExtensions.release<object>(obj);
				this.updateGameObjectTransform();
			}
		}

		/// <summary>
		/// Releases and clears the live object without the unregister and prepareDeletion steps
		/// used when it is replaced.
		/// </summary>
		public virtual void objectDestroyed(PhysicsObject obj)
		{
			ObjectExtensions.release<PhysicsObject>(this._gameObject);
			this._gameObject = null;
		}

		/// <summary>
		/// Returns null at this level; the coin and tower subclasses build a fresh object here.
		/// </summary>
		public virtual PhysicsObject reCreateGameObject()
		{
			return null;
		}

		public override void registerForNotifications()
		{
			base.registerForNotifications();
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("playModeChanged:"), "playModeChanged", null);
		}
	}
