public class AnimationTrackPickingObjectEntity: PickingObjectEntity
{
	#region Override
	
	/// <summary>
	/// The type read from "gameObjectType" is resolved and defaulted but then left unused; the
	/// track comes from the global Difficulty value.
	/// </summary>
	public override void processParameters(NSDictionary parameters, ChildLayer layer)
	{
		// Get animationTrack parameters or defaults
		System.Type objType = NSObject.NSClassFromString((string)parameters.objectForKey("gameObjectType")); // Retrieve type of animationTrack
		if (objType == null)
			objType = typeof(AnimationTrack); // Set default to AnimationTrack
		
		AnimationTrack obj = GlobalVariables.sharedGlobalVariables().Difficulty;
		AnimationTrackPickingObject pickingObject = (AnimationTrackPickingObject)AnimationTrackPickingObject.animationTrackPickingObjectWithAnimationTrack(obj, Manager.sharedManager().GameLayer.MainPickingGroup, layer);
		_createdObject = pickingObject;
		
		// Call super's processParameters where we can use _createdObject
		base.processParameters(parameters, layer);
		
		// Set values
		setValuesToPickingObject(pickingObject);
		
		if (parameters.objectForKey(@"trackName") != null)
		{
			pickingObject.TrackName = (string)parameters.objectForKey(@"trackName");
		}
		
		pickingObject.registerForNotifications();
		
		// Add to layer
		layer.addChild(pickingObject, 1);
	}
	
	#endregion

	#region Save
	
	/// <summary>
	/// Same dictionary layout as savePhysicsBodyPickingObject, but written inline. trackName is
	/// saved only when it is set, matching the optional read on load.
	/// </summary>
	public static void saveTrack(AnimationTrackPickingObject track, NSDictionary layersDictionary)
	{
		// Write animationTrackpickingObject specific data:
		// Save created entity in save to layer
		NSMutableArray targetArray = (NSMutableArray)layersDictionary.objectForKey(track.Layer.Name);
		NSMutableDictionary entityDictionary = NSMutableDictionary.dictionaryWithCapacity(2);
		targetArray.addObject(entityDictionary);
		
		// Write entity specific data:
		NSMutableDictionary paramsDic = PickingObjectEntity.writePickingObjectCommonData(entityDictionary, typeof(AnimationTrackPickingObjectEntity).description(), track.Position, track.PoName, track.Uid);

		paramsDic.setObject(ObjectRTTID.@class(track).description(), "gameObjectType");
		string name = track.TrackName;
		if (name != null)
		{
			paramsDic.setObject(name, "trackName");
		}
	}
	
	#endregion	
	
}
