	/// <summary>
	/// Editor picking object for an animation track. It gives the track a fixed 500 by 100 frame
	/// and registers it with the game layer. Whenever the default global variables change, it swaps
	/// in a new track. The new track is looked up by name in the shared global variables, so the
	/// name set through TrackName decides which track valuesChanged loads. initWithAnimationTrack
	/// must run first, since it sets that name, the size and the notification observer.
	/// </summary>
	public class AnimationTrackPickingObject : PickingObject
	{
		protected AnimationTrack _track;

		protected CGSize _backupSize;

		protected string _trackName;

		public string TrackName
		{
			get
			{
				return trackName();
			}
			set
			{
				setTrackName(value);
			}
		}

		public string trackName()
		{
			return this._trackName;
		}

		public void setTrackName(string trackName)
		{
			this._trackName = trackName;
		}

		public virtual object initWithAnimationTrack(GameObject obj, PickingGroup group, ChildLayer layer)
		{
			if (base.initWithPickingGroup(group, layer) != null)
			{
				this._track = (AnimationTrack)obj;
				this._trackName = ObjectExtensions.retain<string>("difficulty");
				// The same size is kept in _backupSize and pushed to the track, so the track, the
				// picking rect and the backup all start at 500 by 100.
				base.ContentSize = new CGSize(500f, 100f);
				this._backupSize = base.ContentSize;
				if (this._track != null)
				{
					this._track.setDimensions(base.ContentSize);
				}
				this.calcRectFromSize(base.ContentSize);
				if (obj != null)
				{
					Manager.sharedManager().GameLayer.registerGameObject(obj);
				}
				// Only the selector is registered here; this observer is removed again in
				// dealloc.
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("valuesChanged"), "DefaultVariablesChanged", null);
			}
			return this;
		}

		public static object animationTrackPickingObjectWithAnimationTrack(GameObject obj, PickingGroup group, ChildLayer layer)
		{
			return ObjectExtensions.autorelease<object>(new AnimationTrackPickingObject().initWithAnimationTrack(obj, group, layer));
		}

		public override void dealloc()
		{
			NSNotificationCenter.defaultCenter().removeObserver(this);
			ObjectExtensions.release<string>(this._trackName);
			base.dealloc();
		}

		public void valuesChanged(NSNotification notification)
		{
			// The old track is unregistered before the new one is looked up, so the game layer
			// does not hold both tracks at once.
			Manager.sharedManager().GameLayer.unregisterGameObject(this._track);
			// The stored value is cast to AnimationTrack, so a value of another type makes the
			// cast throw. The new track takes over the picking object's size and position.
			this._track = (AnimationTrack)GlobalVariables.sharedGlobalVariables().valueForKey(this._trackName);
			this._track.setDimensions(base.ContentSize);
			this._track.Position = base.Position;
			Manager.sharedManager().GameLayer.registerGameObject(this._track);
		}
	}
