/// <summary>
/// Jewel box consumable: activation posts USE_JEWELBOX and notifies the game layer.
/// </summary>
public class ConsumableJewelBox: Consumable
{
	public override string notificationName()
	{
		return "jewelbox";
	}
	
	public override void doActivation()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_JEWELBOX",null,userInfo);
		
		Manager.sharedManager().GameLayer.notifyJewelBoxActivation(this);
	}
	
	/// <summary>
	/// Shows values as truncated whole percentages, so 0.257 becomes 25.
	/// </summary>
	public override float readableValue(float realValue)
	{
		return (int)(realValue * 100.0f);
	}
}
