/// <summary>
/// Revive consumable: activation posts USE_REVIVE carrying the revive name, then calls the game
/// layer's revive handler.
/// </summary>
public class ConsumableRevive: Consumable
{
	public override string notificationName()
	{
		return "revive";
	}

	public override void doActivation()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_REVIVE",null,userInfo);
		
		Manager.sharedManager().GameLayer.notifyReviveActivation(this);
	}
}
