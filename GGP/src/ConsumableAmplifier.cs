/// <summary>
/// Amplifier consumable: activation posts USE_AMPLIFIER and notifies the game layer.
/// </summary>
public class ConsumableAmplifier: Consumable
{
	public override string notificationName()
	{
		return "amplifier";
	}
	
	public override void doActivation()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_AMPLIFIER",null,userInfo);
		
		Manager.sharedManager().GameLayer.notifyAmplifierActivation(this);
	}
	/// <summary>
	/// Shows values as truncated whole percentages, so 0.257 becomes 25.
	/// </summary>
	public override float readableValue(float realValue)
	{
		return (int)(realValue * 100.0f);
	}
}
