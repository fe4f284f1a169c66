/*
 * Keeps the player's coin balance in the shared Savegame and turns coin-pack purchases into store
 * transactions. init registers this object as the TransactionManager delegate and loads each
 * pack's coin value from coinsList.plist in list order. A pack index ties that list to the pack
 * ids and transaction ids mapped by the static helpers. Every balance change goes through
 * setCurrentAmount, which posts "coinAmountChanged". A purchase starts in
 * purchaseCoinPackWithIndex and ends in the transactionComplete or transactionFailed callback.
 */
using System;

public class Bank : NSObject, TransactionDelegate
{
	/// <summary>
	/// Holds one coin value per pack, in plist order, so a position here is the same pack index
	/// used by indexToCoinPackId and transactionIdToCoinIndex.
	/// </summary>
	protected NSMutableArray _coinValues; //array of avaiable money packs
	/// <summary>
	/// Set by purchaseCoinPackWithIndex to the coin value of the pack being bought.
	/// </summary>
	protected int _valueToGet;
	
	public override object init()
	{
		if (base.init() != null)
		{
			// Registered first, so transaction callbacks reach this Bank even if the plist fails
			// to load.
			TransactionManager.sharedTransactionManager().Delegate = this;

			NSArray myArray = NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("coinsList.plist"));
			// When the file is missing, the capacity is 0 and _coinValues is still an empty array,
			// so getLastCoinPackIndex returns -1.
			_coinValues = new NSMutableArray().initWithCapacity(myArray != null ? myArray.count() : 0);
			
			if (myArray != null)
			{
				foreach (NSDictionary i in myArray)
				{
					// Only the "value" entry of each pack dictionary is kept.
					_coinValues.addObject(NSDictionary_Extentions.objectForKey(i, "value"));
				}
			}
		}

		return this;
	}
	
	public override void dealloc()
	{
		SAFE_RELEASE_VAR(ref _coinValues);
		base.dealloc();
	}
	
	public int currentAmount()
	{
		// The balance is not cached here; every read goes to the savegame.
		return Savegame.sharedSavegame().CoinCount;
	}
	
	public void setCurrentAmount(int value)
	{
		Savegame.sharedSavegame().CoinCount = value;
		// The notification is posted on every set, even when the value does not change.
		NSNotificationCenter.defaultCenter().postNotificationName("coinAmountChanged", null);
	}
	
	public bool canMakePaymentWithCoinValue(float value)
	{
		// Example: with a balance of 100, a value of 30 leaves 70 and returns true, and a value of
		// 150 leaves -50 and returns false. A payment equal to the balance is allowed.
		float remainingValue = currentAmount() - value;
		return (remainingValue >= 0.0f);
	}
	
	public bool makePaymentWithCoinValue(int value)
	{
		if (canMakePaymentWithCoinValue(value))
		{
			// The balance is deducted only after the check passes; on false it is left untouched.
			setCurrentAmount(currentAmount()-value);
			return true;
		}
		return false;
	}
	
	public void buyCoinPackWithId(string itemId)
	{
		// When a title update is needed, no transaction is created.
		if(XBoxLIVE.IsUpdateNeeded)
		{
			//Show Update Required Message
			XBoxLIVE.DisplayTitleUpdateMessage();
			return;
		}
		
		// The transaction id is built from the pack id; transactionIdToCoinIndex matches it by
		// building the same ids again.
		string transactionId = Utils.createTransactionId(itemId);
		TransactionManager.sharedTransactionManager().addTransactionPayment(transactionId);
	}
	
	public int indexToCoinValue(int index)
	{
		return ((NSArray)_coinValues).objectAtIndex((uint)index).intValue();
	}
	
	public static string indexToCoinPackId(int index)
	{
		string transactionId = "";
		
		// Any index outside 0 to 4 returns the empty string.
		switch(index)
		{
			case 0: transactionId="coinpack0001"; break;
			case 1: transactionId="coinpack002"; break;
			case 2: transactionId="coinpack003"; break;
			case 3: transactionId="coinpack004"; break;
			case 4: transactionId="coinpack005"; break;
		}

		return transactionId;
	}
	
	public static int packIdToCoinIndex(string index)
	{
		// Reverse of indexToCoinPackId; any other string returns -1.
		if (NSString.isEqualToString(index, "coinpack0001")) { return 0; }
		if (NSString.isEqualToString(index, "coinpack002")) { return 1; }
		if (NSString.isEqualToString(index, "coinpack003")) { return 2; }
		if (NSString.isEqualToString(index, "coinpack004")) { return 3; }
		if (NSString.isEqualToString(index, "coinpack005")) { return 4; }
		return -1;
	}
	
	public static int transactionIdToCoinIndex(string index)
	{
		// Matches only when createTransactionId returns the same string for the same pack id on
		// each call.
		if (NSString.isEqualToString(index, Utils.createTransactionId("coinpack0001"))) { return 0; }
		if (NSString.isEqualToString(index, Utils.createTransactionId("coinpack002"))) { return 1; }
		if (NSString.isEqualToString(index, Utils.createTransactionId("coinpack003"))) { return 2; }
		if (NSString.isEqualToString(index, Utils.createTransactionId("coinpack004"))) { return 3; }
		if (NSString.isEqualToString(index, Utils.createTransactionId("coinpack005"))) { return 4; }

		return -1;
	}

	public void provideRefundContent(string productKey, int amount)
	{
		// Only this product key credits coins; other keys are ignored.
		if (NSString.isEqualToString(productKey, "com.norronor.zaldavo.coins"))
		{
			addIncome(amount);
		}
	}
	
	public void purchaseCoinPackWithIndex(int index)
	{
		var packId = indexToCoinPackId(index);
		_valueToGet = indexToCoinValue(index);
		
		buyCoinPackWithId(packId);
	}
	
	
	public void addIncome(int value)
	{
		setCurrentAmount(currentAmount()+value);
	}
	

	//MARK: TRANSACTION DELEGATE
	public void transactionComplete(string transaction)
	{
		// The event is logged and the sound is played before the index check, so an unrecognised
		// transaction is still logged.
		FlurryAPI.logEvent("Store Transaction Done", NSDictionary.dictionaryWithObject(transaction, "type"));

		// play purchased coins sound here
		SoundUtils.sharedSoundUtils().playEffect("storePurchaseComplete");

		int index = transactionIdToCoinIndex(transaction);
		
		// An unrecognised transaction stops here, so nothing is posted and nothing is saved.
		if (index < 0) return;
		
		// The balance is not changed in this method; the pack value only travels in the
		// COLLECT_COIN and receivedPack notifications.
		int money = indexToCoinValue(index);
		
		NSNotificationCenter.defaultCenter().postNotificationName("coinAmountChanged", null);
		NSDictionary dict = NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(money), "value");
		NSNotificationCenter.defaultCenter().postNotificationName("COLLECT_COIN", null, dict);
		NSNotificationCenter.defaultCenter().postNotificationName("shopTransactionComplete", null, null);
		NSNotificationCenter.defaultCenter().postNotificationName("receivedPack", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(money), "cost"));

		Savegame.sharedSavegame().writeSavegameInfo();
	}
	
	public void transactionFailed(string transaction, string description, bool expected)
	{
		// An expected failure is logged as a cancellation; any other failure is logged with its
		// description.
		if(expected)
			FlurryAPI.logEvent("Store Transaction Canceled", NSDictionary.dictionaryWithObject(transaction, "type"));
		else
		{
			var logData = NSMutableDictionary.dictionary();
			logData.setObject(transaction, "type");
			logData.setObject(description, "error");
			FlurryAPI.logEvent("Store Transaction Error", logData);
		}

		// This general failure event is logged in both cases.
		FlurryAPI.logEvent("Store Transaction Failed", NSDictionary.dictionaryWithObjectsAndKeys(transaction, "type", description, "desc", null ));

		NSNotificationCenter.defaultCenter().postNotificationName("shopTransactionFailed", null, null);
		
		// The purchase-failed message box is shown only for unexpected failures.
		if ( !expected )
		{
			// Tags 42 and 43 receive the formatted coin values of packs 0 and 4.
			var content = NSDictionary<NSNumber, object>.dictionaryWithObjectsAndKeys(Utils.sharedUtils().formattedNumberStringFromInt(indexToCoinValue(0)), NSNumber.numberWithInt(42),
			                                                                          Utils.sharedUtils().formattedNumberStringFromInt(indexToCoinValue(4)), NSNumber.numberWithInt(43), null );
			
			var provider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(content);
			
			var box = MessageBoxDescriptionCache.messageBoxWithDescriptionName("purchaseFailed", this, provider);
			// The large z-order draws the box above the other children of the current menu.
			Manager.sharedManager().MenuManager.CurrentMenu.addChild((CCNode)box, 99999);
		}
	}
	
	public int getLastCoinPackIndex()
	{
		// Returns -1 when no pack values were loaded.
		return _coinValues.count()-1;
	}
}
