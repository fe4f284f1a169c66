/*
 * Loads consumables.plist into a dictionary of Consumable objects keyed by name, creating each one
 * through the class named "Consumable" followed by its key. getAllConsumables returns five named
 * entries in a fixed order, getActiveConsumables returns those whose Active flag is set, and
 * clearActiveConsumables resets every entry.
 */
using System;

public class ConsumablesManager : NSObject
{
	protected NSDictionary _consumables;
	
	//object initialization
	public override System.Object init()
	{
		if (base.init() != null)
		{
			string path = Utils.sharedResourcePath("consumables.plist");
			loadConsumablesFrom(path);
		}
		return this;
	}
	
	public override void dealloc()
	{
		_consumables.release();
		base.dealloc();
	}
	
	public void loadConsumablesFrom(string path)
	{
		var dict = NSMutableDictionary.dictionary();
		var root = NSDictionary.dictionaryWithContentsOfFile(path);
		
		// Each top-level key of the plist becomes one consumable.
		var keys = root.allKeys();
		if (keys != null)
		{
			foreach (string key in keys)
			{
				// Example: key "Magnet" resolves the class ConsumableMagnet, so each key needs a
				// class with that name.
				var classType = NSClassFromString(NSString.stringWithFormat("Consumable%@", key));
				// Each object gets its key and its own sub-dictionary from the plist.
				var cons = (Consumable)((Consumable)classType.alloc()).initWithName(key, (NSDictionary)NSDictionary_Extentions.objectForKey(root,key));
				dict.setObject(cons, key);
			}
		}
		// The entries are copied into an immutable dictionary that is held until dealloc.
		_consumables = new NSDictionary().initWithDictionary(dict);
	}
	
	//MARK: ACTIVE
	public NSMutableArray getAllConsumables()
	{
		var objs = NSArray.arrayWithObjects(NSDictionary_Extentions.objectForKey(_consumables, "Amplifier"),
			NSDictionary_Extentions.objectForKey(_consumables, "Boost"),
			NSDictionary_Extentions.objectForKey(_consumables, "JewelBox"),
			NSDictionary_Extentions.objectForKey(_consumables, "Magnet"),
			NSDictionary_Extentions.objectForKey(_consumables, "Revive"),
			null
                );
		var arr = NSMutableArray.arrayWithArray(objs);
		return arr;
	}

	//MARK: ACTIVE
	public NSMutableArray getActiveConsumables()
	{
		// The order of the result follows allKeys, not the fixed order used by getAllConsumables.
		NSMutableArray active = NSMutableArray.array();
		
		var keys = _consumables.allKeys();
		if (keys != null)
		{
			foreach (string key in keys)
			{
				var cons = (Consumable)NSDictionary_Extentions.objectForKey(_consumables, key);
				if (cons.Active)
				{
					active.addObject(cons);
				}
			}
		}
		
		return active;
	}
	
	public Consumable getConsumableWithName(string key)
	{
		return (Consumable)NSDictionary_Extentions.objectForKey(_consumables, key);
	}
	
	public void clearActiveConsumables()
	{
		var keys = _consumables.allKeys();
		if (keys != null)
		{
			foreach (string key in keys)
			{
				var cons = (Consumable)NSDictionary_Extentions.objectForKey(_consumables, key);
				// reset is called on every consumable, not only the active ones.
				cons.reset();
			}
		}
	}
}
