public class PhysicsBodyPickingObjectEntity: PickingObjectEntity
{
	protected NSDictionary _savedParameters;
	protected PhysicsBodyPickingObject _createdBodyPO;
	
	/// <summary>
	/// Each entity listens for ENTITY_CREATION_COMPLETE so it can drop the parameters and body it
	/// kept for mounts.
	/// </summary>
	public override object initWithDictionary(NSDictionary dic)
	{
		if (base.initWithDictionary(dic) != null)
		{			
			// Register for notification that this type of entity is done creating themselves 
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("entityCreationComplete"), @global.ENTITY_CREATION_COMPLETE, null);
		}
		
		return this;
	}
	
	/// <summary>
	/// Runs once all entities exist. It releases the kept data and removes every observer this
	/// object registered.
	/// </summary>
	public override void entityCreationComplete(NSNotification notification)
	{
		@global.SAFE_RELEASE_VAR(ref _savedParameters, false);
		@global.SAFE_RELEASE_VAR(ref _createdBodyPO, false);
		
		// Unregister that notification as all mounted entities are done creating themselves
		NSNotificationCenter.defaultCenter().removeObserver(this);
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _savedParameters, false);
		@global.SAFE_RELEASE_VAR(ref _createdBodyPO, false);
		
		base.dealloc();
	}

	#region Save
	
	/// <summary>
	/// Appends a new entity dictionary to the array stored under the body's layer name; that array
	/// must already exist in layersDictionary.
	/// </summary>
	public static NSMutableDictionary savePhysicsBodyPickingObject(PhysicsBodyPickingObject bodyObj, NSDictionary layersDictionary, string entityType)
	{
		NSMutableArray targetArray = (NSMutableArray)layersDictionary.objectForKey(bodyObj.Layer.Name);
		NSMutableDictionary entityDictionary = NSMutableDictionary.dictionaryWithCapacity(2);
		targetArray.addObject(entityDictionary);
		
		NSMutableDictionary paramsDic = PickingObjectEntity.writePickingObjectCommonData(entityDictionary, entityType, bodyObj.Position, bodyObj.PoName, bodyObj.Uid);
				
		return paramsDic;
		
	}
	
	#endregion
	
	#region LoadOverride
	
	/// <summary>
	/// The base call runs before the cast, so subclasses must assign _createdObject before calling
	/// it. Data is kept only when "mounts" is present.
	/// </summary>
	public override void processParameters(NSDictionary parameters, ChildLayer layer)
	{
		base.processParameters(parameters, layer);
		
		PhysicsBodyPickingObject createdBodyPO = (PhysicsBodyPickingObject)_createdObject; // Cast created pickingObject to its PB type
		
		if (parameters.objectForKey("mounts") != null)
		{
			// Keep parameters and created body until all entities are done creating themselves
			_savedParameters = parameters.retain();
			_createdBodyPO = createdBodyPO.retain();
		}
	}

	#endregion
	
}
