/// <summary>
/// Editor picking object for a tower. It keeps a typed Tower reference beside the base class's live
/// physics object and hidden template, sizes both from one CGSize, and rebuilds the tower at its
/// current position and size on request. When play mode changes, the base handling runs first and
/// restores the live object if play mode ended. The tower's platform is then registered on entering
/// play mode or unregistered on leaving it.
/// </summary>
public class TowerPickingObject : PhysicsPickingObject
	{
		protected Tower _tower;

		/// <summary>
		/// Last size passed to setDimensions.
		/// </summary>
		protected CGSize _backupSize;

		public Tower Tower
		{
			get
			{
				return tower();
			}
			set
			{
				setTower(value);
			}
		}

		public Tower tower()
		{
			return this._tower;
		}

		public void setTower(Tower tower)
		{
			this._tower = tower;
		}

		public static object towerPickingObjectWithTower(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			return ObjectExtensions.autorelease<object>(new TowerPickingObject().initWithTower(obj, group, layer));
		}

		/// <summary>
		/// Resizes the rect, the live tower and the template together so the size survives the
		/// restore from the template; the template's visuals are then cleaned up since it is kept
		/// invisible.
		/// </summary>
		public void setDimensions(CGSize size)
		{
			this.calcRectFromSize(size);
			this._backupSize = size;
			((Tower)this._gameObject).setDimensions(size);
			((Tower)this._gameObjectCopy).setDimensions(size);
			((Tower)this._gameObjectCopy).cleanupVisuals();
		}

		public virtual object initWithTower(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			if (base.initWithGameObject(obj, group, layer) != null)
			{
				// Tower must be set before setDimensions, which reads the tower's own content
				// size.
				this.Tower = (Tower)obj;
				this.setDimensions(this._tower.ContentSize);
			}
			return this;
		}

		/// <summary>
		/// The typed tower reference and the live object are each released and cleared before the
		/// base dealloc runs.
		/// </summary>
		public override void dealloc()
		{
			Tower tower = this.Tower;
			this.Tower = null;
			@global.SAFE_RELEASE_VAR<Tower>(ref tower, true);
			if (this._gameObject != null)
			{
				ObjectExtensions.release<PhysicsObject>(this._gameObject);
				this._gameObject = null;
			}
			NSNotificationCenter.defaultCenter().removeObserver(this);
			base.dealloc();
		}

		/// <summary>
		/// The rect always starts at the origin with the given size: 200 by 50 gives a rect at (0,
		/// 0) of 200 by 50.
		/// </summary>
		public override void calcRectFromSize(CGSize size)
		{
			CGSize currentSize = size;
			this._rect.size = currentSize;
			this._rect.origin = CGPoint.Zero;
		}

		public override void overrideGameObject(PhysicsObject obj)
		{
			base.overrideGameObject(obj);
			// Keeps Tower pointing at the new live object and builds its visuals.
			this.Tower = (Tower)obj;
			this.Tower.createVisuals();
		}

		public void saveToLayersDictionary(NSDictionary layersDictionary)
		{
			TowerPickingObjectEntity.saveTower(this, layersDictionary);
		}

		public override int internalLayerIndex()
		{
			return 0;
		}

		public override PhysicsObject reCreateGameObject()
		{
			// The old tower's size carries over to the new one; with no current tower the new one
			// is 0 by 0.
			CGSize a = new CGSize(0f, 0f);
			if (this.Tower != null)
			{
				a = this._tower.ContentSize;
				this.Tower.prepareDeletion();
				CCNode_Extensions.removeFromParentAndCleanup((CCNode)this.Tower, true);
				Tower tower = this.Tower;
				@global.SAFE_RELEASE_VAR<Tower>(ref tower, true);
			}
			this.Tower = ObjectExtensions.autorelease<Tower>((Tower)new Tower().initWithWorld(base.gameLayer().World, this.Position, a.width, a.height, base.gameLayer()));
			return this.Tower;
		}

		public override void playModeChanged(NSNotification notification)
		{
			base.playModeChanged(notification);
			bool isPlayMode = Manager.sharedManager().IsPlayMode;
			if (isPlayMode)
			{
				((Tower)this._gameObject).registerPlatform();
			}
			else
			{
				((Tower)this._gameObject).unregisterPlatform();
			}
		}
	}
