public class CoinPickingObjectEntity: PhysicsBodyPickingObjectEntity
{
	#region Override
	
	public override void processParameters(NSDictionary parameters, ChildLayer layer)
	{
		// Get obj parameters or defaults
		System.Type objType = NSObject.NSClassFromString((string)parameters.objectForKey("gameObjectType")); // Retrieve type of coin
		if (objType == null)
			objType = typeof(Coin); // Set default to Coin
		
		// The coin is autoreleased here, so only the picking object keeps it alive.
		Coin obj = (Coin)((Coin)ObjectRTTID.alloc(objType)).initWithWorld(Manager.sharedManager().GameLayer.World, this.Position, Manager.sharedManager().GameLayer).autorelease();
		CoinPickingObject pickingObject = (CoinPickingObject)CoinPickingObject.coinPickingObjectWithCoin(obj, Manager.sharedManager().GameLayer.MainPickingGroup, layer);
		
		_createdObject = pickingObject;

		// Call super's processParameters where we can use _createdObject
		base.processParameters(parameters, layer);

		// Set values
		setValuesToPickingObject(pickingObject);
		pickingObject.registerForNotifications();
				
		// Add to layer
		layer.addChild(pickingObject, 1);
		
		// Add to physics world
		Manager.sharedManager().GameLayer.registerPhysicsObject(pickingObject.GameObject);
	}
	
	#endregion
	
	#region Save
	
	/// <summary>
	/// Saves the coin's concrete class so processParameters can rebuild the same type. Unknown
	/// names fall back to Coin.
	/// </summary>
	public static void saveCoin(CoinPickingObject coin, NSDictionary layersDictionary)
	{
		NSMutableDictionary paramsDic = PhysicsBodyPickingObjectEntity.savePhysicsBodyPickingObject(coin, layersDictionary, typeof(CoinPickingObjectEntity).description());
		paramsDic.setObject(ObjectRTTID.@class(coin.GameObject).description(), "gameObjectType");
	}
	
	#endregion	
	
}
