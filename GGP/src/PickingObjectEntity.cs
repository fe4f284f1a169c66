public class PickingObjectEntity: Entity
{
	protected string _uid;
	protected PickingObject _createdObject;

	#region Saving
	
	/// <summary>
	/// Adds "id" at the top level beside the common entity data and returns the same "params"
	/// dictionary.
	/// </summary>
	public static NSMutableDictionary writePickingObjectCommonData(NSMutableDictionary entityDictionary, string entityType, CGPoint position, string name, string id)
	{
		entityDictionary.setObject((object)id, "id");
		
		return Entity.writeEntityCommonData(entityDictionary, entityType, position, name);
	}
	
	#endregion	
	
	#region Loading

	public override object initWithDictionary(NSDictionary parameters)
	{
		if (base.initWithDictionary(parameters) != null)
		{
			_uid = (string)parameters.objectForKey("id").retain();
			// Load the uid string from the parameters
			// this will be used to override the pickingObject's uid via overrideId
			
			_createdObject = null; // When the pickingObject is created in processParameters the uid will be used to override its uid
		}
		
		return this;
	}
	
	public override void dealloc()
	{
		_uid.release();
		
		base.dealloc();
	}
	
	#endregion
	
	public string uid()
	{
		return _uid;
	}
	
	#region Override
	
	/// <summary>
	/// Subclasses must set _createdObject before calling this, because it is dereferenced whenever
	/// a uid was loaded.
	/// </summary>
	public override void processParameters(NSDictionary parameters, ChildLayer layer)
	{		
		// Override uid if an uid was loaded in initWithDictionary
		if (_uid != null)
			_createdObject.overrideId(_uid);
	}
	
	public PickingObject createdObject()
	{
		return _createdObject;
	}
	
	#endregion
}
