/// <summary>
/// Saves whether one suit has been bought, reading and writing that single flag under the
/// "purchased" key of a dictionary.
/// </summary>
public class SavegameSuitInfo : NSObject
{
	protected bool _purchased;

	public bool Purchased
	{
		get { return purchased(); }
		set { setPurchased(value); }
	}

	public bool purchased()
	{
		return _purchased;
	}

	public void setPurchased(bool purchased)
	{
		_purchased = purchased;
	}

	public virtual object initWithDictionary(NSDictionary dic)
	{
		if (base.init() != null)
		{
			_purchased = ObjectExtensions.boolValue(dic.objectForKey("purchased"));
		}
		return this;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			// A suit made with init() starts unbought.
			_purchased = false;
		}
		return this;
	}

	public void writeToDictionary(NSDictionary dic)
	{
		dic.setValue(NSNumber.numberWithBool(_purchased), "purchased");
	}
}
