/// <summary>
/// Base for level entities loaded from a saved dictionary. factoryAlloc picks the class named under
/// type, and initWithDictionary reads the name, the position and the inner params dictionary.
/// createInLayer later hands params to the processParameters hook, which subclasses override to
/// build objects in a layer. writeEntityCommonData writes the same keys back out when saving.
/// </summary>
public class Entity: NSObject
{
	protected string _name;
	protected NSDictionary _parameters;
	
	protected CGPoint _position;
	
	#region ObjC Accessors
	
	public string Name
	{
		get { return name(); }
	}
	public string name()
	{
		return _name;
	}
	
	public CGPoint Position
	{
		get { return position(); }
	}
	public CGPoint position()
	{
		return _position;
	}
	
	#endregion	
	
	
	#region Parameters
	
	public static object factoryAlloc(NSDictionary dic)
	{		
		System.Type t = NSObject.NSClassFromString((string)dic.objectForKey("type"));
		
		// Returns null when the type name matches no class.
		return t != null ? ((Entity)ObjectRTTID.alloc(t)).initWithDictionary(dic) : null;
	}

	#region Saving
	
	public static NSMutableDictionary writeEntityCommonData(NSMutableDictionary entityDictionary, string entityType, CGPoint position, string name)
	{
		// Write entity specific data:
		entityDictionary.setObject((object)entityType, "type");
		entityDictionary.setObject((object)name, "name");
		entityDictionary.setObject(Utils.cgPointMakeDictionaryRepresentation(position), "pos");
		
		// Create the inner dictionary to write to:
		NSMutableDictionary paramsDic = NSMutableDictionary.dictionary();
		// The fresh params dictionary is returned so callers can add their own fields, matching
		// what initWithDictionary later reads as _parameters.
		entityDictionary.setObject((object)paramsDic, "params");
		
		return paramsDic; // Return the dictionary so subclasses can write additional data to here if they have any
	}
	
	#endregion	
	
	#region Loading
	
	public virtual object initWithDictionary(NSDictionary parameters)
	{
		if (init() != null)
		{
			_parameters = (NSDictionary)((NSDictionary)parameters.objectForKey("params")).retain();
			_name = (string)parameters.objectForKey("name").retain();
			_position = Utils.cgPointFromDictionaryRepresentation((NSDictionary)parameters.objectForKey("pos"));
			// The stored position is converted through GAME_IPTL_POS, so it differs from the raw
			// pos entry.
			_position = @global.GAME_IPTL_POS(_position);
			if (_name == null) _name = "";
		}
		
		return this;
	}
	
	#endregion
	
	public override void dealloc()
	{
		_name.release();
		
		base.dealloc();
	}
	
	#endregion
	
	#region Override methods 
	
	public virtual void processParameters(NSDictionary parameters, ChildLayer layer)
	{
		// Empty implementation
	}
	
	#endregion
	
	#region Other methods
	
	public void createInLayer(ChildLayer layer)
	{
		processParameters(_parameters, layer);
		
		// params is released and cleared after processParameters, so a second call would pass
		// null.
		_parameters.release();
		_parameters = null;
	}
	
	public void setValuesToPickingObject(PickingObject obj)
	{
		obj.Position = this._position;
		obj.PoName = this._name;
	}
	
	public bool step(float dt)
	{
		return false;
	}
	
	#endregion
	
	public virtual void entityCreationComplete(NSNotification notification)
	{
	}
}
