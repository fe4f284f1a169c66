/// <summary>
/// Magnet consumable: activation posts USE_MAGNET carrying the magnet name, then calls the game
/// layer's magnet handler.
/// </summary>
public class ConsumableMagnet: Consumable
{    
	public override string notificationName()
	{
		return "magnet";
	}
	
	public override void doActivation()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_MAGNET",null,userInfo);
		
		Manager.sharedManager().GameLayer.notifyMagnetActivation(this);
	}
}
