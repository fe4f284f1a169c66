/// <summary>
/// Editor picking object for a coin. It keeps a typed Coin reference next to the physics object
/// held by the base class, and keeps the two in step when that object is replaced or rebuilt.
/// Saving goes through CoinPickingObjectEntity, and reCreateGameObject builds a fresh coin at the
/// picking object's current position.
/// </summary>
public class CoinPickingObject : PhysicsPickingObject
	{
		protected Coin _coin;

		public Coin Coin
		{
			get
			{
				return coin();
			}
		}

		public Coin coin()
		{
			return this._coin;
		}

		public static object coinPickingObjectWithCoin(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			return ObjectExtensions.autorelease<object>(new CoinPickingObject().initWithCoin(obj, group, layer));
		}

		public virtual object initWithCoin(PhysicsObject obj, PickingGroup group, ChildLayer layer)
		{
			if (base.initWithGameObject(obj, group, layer) != null)
			{
				this._coin = (Coin)obj;
				base.ContentSize = this._coin.ContentSize;
			}
			return this;
		}

		public override void overrideGameObject(PhysicsObject obj)
		{
			base.overrideGameObject(obj);
			// The base class now holds this object as _gameObject; this keeps the typed reference
			// pointing at the same object.
			this._coin = (Coin)obj;
		}

		public void saveToLayersDictionary(NSDictionary layersDictionary)
		{
			CoinPickingObjectEntity.saveCoin(this, layersDictionary);
		}

		public override int internalLayerIndex()
		{
			return 0;
		}

		public override PhysicsObject reCreateGameObject()
		{
			if (this._coin != null)
			{
				// The old coin is prepared for deletion and detached from its parent before it is
				// released, so no stale node stays in the scene.
				this._coin.prepareDeletion();
				CCNode_Extensions.removeFromParentAndCleanup((CCNode)this._coin, true);
				@global.SAFE_RELEASE_VAR<Coin>(ref this._coin, true);
			}
			this._coin = (Coin)ObjectExtensions.autorelease<object>(new Coin().initWithWorld(base.gameLayer().World, this.Position, base.gameLayer()));
			return this._coin;
		}

		public override void playModeChanged(NSNotification notification)
		{
			base.playModeChanged(notification);
		}

		public void registerInNewPickingGroup(PickingGroup group)
		{
			// Moves the object only when it is already in a group; with no current group nothing
			// is registered, and the new group is recorded only after the switch.
			if (this._pickingGroup != null)
			{
				this._pickingGroup.unregisterPickingObject(this);
				group.registerPickingObject(this);
				this._pickingGroup = group;
			}
		}
	}
