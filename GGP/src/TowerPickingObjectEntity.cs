/// <summary>
/// Builds a tower from saved params. The class named by gameObjectType, or Tower by default, is
/// created in the game layer's physics world with scaled width and height. It is then wrapped in a
/// picking object, given this entity's uid, position and name, added to the layer and registered
/// for physics. saveTower writes the matching fields.
/// </summary>
public class TowerPickingObjectEntity: PhysicsBodyPickingObjectEntity
{	
	#region Override
	
	public override void processParameters(NSDictionary parameters, ChildLayer layer)
	{
		// Get tower parameters or defaults
		System.Type towerType = NSObject.NSClassFromString((string)parameters.objectForKey("gameObjectType")); // Retrieve type of tower
		if (towerType == null)
			towerType = typeof(Tower); // Set default to Tower
		
		// Saved sizes are multiplied by IPTL on load, while saveTower writes the node's
		// ContentSize unscaled.
		float width = ((NSObject)parameters.objectForKey("width")).floatValue() * @global.IPTL();
		float height = ((NSObject)parameters.objectForKey("height")).floatValue() * @global.IPTL();
		
		Tower towerObj = (Tower)((Tower)ObjectRTTID.alloc(towerType)).initWithWorld(Manager.sharedManager().GameLayer.World, this.Position, width, height, Manager.sharedManager().GameLayer);
		TowerPickingObject pickingObject = (TowerPickingObject)TowerPickingObject.towerPickingObjectWithTower(towerObj, Manager.sharedManager().GameLayer.MainPickingGroup, layer);
		// The reference from alloc/init is released after the tower is wrapped in the picking
		// object.
		towerObj.release();

		// Must be set before base.processParameters, which overrides the uid on _createdObject.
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
	
	public static void saveTower(TowerPickingObject tower, NSDictionary layersDictionary)
	{
		NSMutableDictionary paramsDic = PhysicsBodyPickingObjectEntity.savePhysicsBodyPickingObject(tower, layersDictionary, typeof(TowerPickingObjectEntity).description());
		
		paramsDic.setObject(ObjectRTTID.@class(tower.GameObject).description(), "gameObjectType");
		paramsDic.setObject((object)NSNumber.numberWithFloat(tower.GameObject.ContentSize.width), "width");
		paramsDic.setObject((object)NSNumber.numberWithFloat(tower.GameObject.ContentSize.height), "height");
	}
	
	#endregion
}
