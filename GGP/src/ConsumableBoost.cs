/// <summary>
/// Boost consumable: activation posts USE_BOOST with the boost name, then notifies the game layer's
/// boost handler.
/// </summary>
public class ConsumableBoost: Consumable
{
	public override string notificationName()
	{
		return "boost";
	}
	
	public override void doActivation()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_BOOST",null,userInfo);
		
		Manager.sharedManager().GameLayer.notifyBoostActivation(this);
	}
}
