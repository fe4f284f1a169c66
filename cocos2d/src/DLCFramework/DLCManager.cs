using System;
using System.Collections.Generic;
using Microsoft.Xbox.Marketplace;
using Microsoft.Xna.Framework;
using Windows.Foundation;
using Windows.Storage;
using System.IO.IsolatedStorage;

namespace DLCFramework
{
	/// <summary>
	/// DLCManager provides access to purchases and balences and launching purchases.
	/// </summary>
	public class DLCManager : GameComponent
	{
		/// <summary>
		/// Settings keys under which LoadState and SaveState keep balances and receipts. Changing
		/// either leaves state saved under the old key unread.
		/// </summary>
		const string ASSETS_KEY = "72EAFB43-1DAF-4A8D-95AA-8542C749E211";
		const string DURABLES_KEY = "A6EB0C6F-E8EB-4218-97B8-7F1CC4F37F55";

		public static DLCManager Instance { get; private set; }
		
		/// <summary>
		/// Only asset and durable offers are requested. MaxItems caps each offer, receipt and asset
		/// query at 16 entries, so entries past that are not seen.
		/// </summary>
		private ItemType DesiredItemTypes = ItemType.Asset | ItemType.Durable;
		private uint MaxItems = 16;
        
		/// <summary>
		/// Your Xbox title id goes here.
		/// </summary>
		public static int TitleId = 0;

		/// <summary>
		/// This list allows you to set a match amount of assets (Consumables) for testing.
		/// </summary>
		public static Dictionary<Guid, int> ConsumableAmountsForTesting = new Dictionary<Guid, int>();

		/// <summary>
		/// The most recent list of offers.
		/// Starts out empty after startup and will never become null.
		/// Use the OffersChanged event to get notification of when this changes.
		/// </summary>
		public List<Microsoft.Phone.Marketplace.Offer> Offers = new List<Microsoft.Phone.Marketplace.Offer>();
		/// <summary>
		/// Set when EnumerateOffersAsync returns valid results.
		/// The OffersChanged event is triggered right after it is set to true.
		/// </summary>
		public bool HaveValidOfferData { get; private set; }

		/// <summary>
		/// Set to true when the DLC page is active.
		/// </summary>
		public bool DLCUIIsActive { get; private set; }

		HashSet<Guid> cachedReceipts = new HashSet<Guid>();
		Dictionary<int, int> cachedBalences = new Dictionary<int, int>();
		
		/// <summary>
		/// The most recent error.
		/// Use the LastErrorChanged event to get notification of when this changes.
		/// </summary>
		public Object LastError { get; private set; }

		/// <summary>
		/// This is the constructor. Normally this is called in your Game() constructor.
		/// Because there is no service provider, game parameter is required.
		/// </summary>
		/// <param name='game'>
		/// The game that this game component should be attached to.
		/// </param>
		public DLCManager(Microsoft.Xna.Framework.Game game) : base (game)
		{
			// Instance is set before LoadState and DoSetup run, and each later construction
			// replaces it.
			Instance = this;

			// Saved state loads first, so balances and receipts are available before the service
			// queries reply.
			LoadState();
			DoSetup();
		}
		
		/// <summary>
		/// Queries offers, balances and receipts once a user is signed in. Until then it requeues
		/// itself on the main thread each pass, so nothing is requested while signed out.
		/// </summary>
		void DoSetup()
		{
			// wait for signin to proceed with database initialization
			if (Microsoft.Xbox.XboxLIVEService.SignedInUserIdentity == null)
			{
				XnaTaskQueue.RunOnMainThread(() => { DoSetup(); });
				return;
			}

			var asyncOp = MarketplaceService.EnumerateOffersAsync(
				(uint)TitleId,
				0,
				MaxItems,
				DesiredItemTypes,
				0, 
				OrderingOption.OfferCreationDate,
				true);
			
			asyncOp.Completed = new AsyncOperationCompletedHandler<OfferCollection>(
				delegate(IAsyncOperation<OfferCollection> pAsyncOp, AsyncStatus status)
				{
					// On error, Offers and HaveValidOfferData keep their earlier values and only
					// LastError changes.
					if(pAsyncOp.ErrorCode != null)
					{
						LastError = pAsyncOp.ErrorCode;

						if (LastErrorChanged != null)
							LastErrorChanged();
						
						return;
					}

					OfferCollection offers = pAsyncOp.GetResults();

					IEnumerable<Microsoft.Xbox.Marketplace.Offer> list = offers.Items;
					List<Microsoft.Phone.Marketplace.Offer> results = new List<Microsoft.Phone.Marketplace.Offer>();

					foreach (Microsoft.Xbox.Marketplace.Offer o in list)
					{
						// Each service offer is wrapped, so callers see only its id and display
						// price.
						results.Add(new Microsoft.Phone.Marketplace.Offer(o));
					}

					// This completion runs off the main thread. The swap of Offers and the event
					// are queued so handlers run on the game thread. Offers is replaced as a whole
					// list and never edited in place.
					DLCMarketplace.Instance.QueueAction(delegate {
						Offers = results;
						HaveValidOfferData = true;

						if (OffersChanged != null)
							OffersChanged();
					});
				}
			);

			// Balances and receipts are requested without waiting for offers, so the three replies
			// can arrive in any order.
			UpdateBalances();

			UpdatePurchases();
		}

		/// <summary>
		/// This event is triggered when DLCManager has new offers for sale.
		/// The mobile DLC may be displayed and we have new information about 
		/// the dlc that is available or its cost.
		/// </summary>
		public event Action OffersChanged;
		
		/// <summary>
		/// This event is triggered after a purchase has changed.
		/// This happens when the set of purchase receipts changes.
		/// </summary>
		public event Action PurchaseHistoryChanged;
		
		/// <summary>
		/// This event is triggered after the balences have changed.
		/// This happens after an in app purchase or after spending an asset at app runtime.
		/// </summary>
		public event Action AssetBalancesChanged;
		
		/// <summary>
		/// This event is triggered when a purchase is cancelled by the user.
		/// </summary>
		public event Action PurchaseCancelled;
		
		/// <summary>
		/// This event is triggered when the LastError object changes.
		/// </summary>
		public event Action LastErrorChanged;

		/// <summary>
		/// Linear search of the latest Offers. Returns null when the id is absent, including before
		/// offers have loaded.
		/// </summary>
		public Microsoft.Phone.Marketplace.Offer FindOfferForOfferId(Guid offerId)
		{
			foreach (Microsoft.Phone.Marketplace.Offer offer in Offers)
			{
				if (offer.OfferId == offerId)
				{
					return offer;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Determines if an offer has already been purchased.
		/// </summary>
		/// <returns>
		/// Returns true if the offer has been purchased. False otherwise.
		/// </returns>
		public bool HasPurchasedOffer(Microsoft.Phone.Marketplace.Offer offer)
		{
			// Answers from the cached receipts only, which may still be the saved state until
			// UpdatePurchases replies. offer must not be null.
			return cachedReceipts.Contains(offer.OfferId);
		}
		
		/// <summary>
		/// Launches the purchase asynchronous.
		/// </summary>
		/// <param name='offer'>
		/// The offer to purchase.
		/// </param>
		public bool LaunchPurchaseAsync(Microsoft.Phone.Marketplace.Offer offer)
		{
			return LaunchPurchaseAsync(offer.OfferId);
		}
		
		/// <summary>
		/// Launches the purchase asynchronous.
		/// </summary>
		/// <returns>
		/// Always returns true.
		/// </returns>
		/// <param name='offerId'>
		/// The offer id to purchase.
		/// </param>
		public bool LaunchPurchaseAsync(Guid offerId)
		{
			// The purchase result comes back later. The return value only says the request was
			// started.
			var pAsyncAction = MarketplaceService.ShowPurchaseAsync(offerId);
			pAsyncAction.Completed = new AsyncActionCompletedHandler(
				delegate(IAsyncAction o, AsyncStatus e)
				{
					DLCMarketplace.Instance.QueueAction(delegate {
						if(o.ErrorCode != null)
						{
							LastError = o.ErrorCode;

							// This error code shows a dialog asking whether the purchase finished.
							// The dialog button or the app becoming active again triggers a
							// refresh through DLCHelper. LastErrorChanged is not raised here.
							if (o.ErrorCode.HResult == unchecked((int)0x82BC0011))
							{
								XnaTaskQueue.RunOnMainThread (delegate {
									string message = NSObject.NSLocalizedString("Finished", "");
									message = message.Replace("Finished_purchase_button_text", "Finished");
									UIAlertView alert = new UIAlertView().initWithTitle(NSObject.NSLocalizedString("Finished purchase?",""),NSObject.NSLocalizedString("Finished purchase?",""),DLCHelper.Instance,message,new string[]{});
									alert.show();
									NSNotificationCenter.defaultCenter().addObserver(DLCHelper.Instance, new SEL("applicationDidBecomeActive:"), "UIApplicationDidBecomeActiveNotification", null);
								});
							}
							else if(o.ErrorCode.HResult == unchecked((int)0x800704C7))
							{ // 800704C7 == ERROR_CANCELLED
								// Cancellation raises PurchaseCancelled instead of
								// LastErrorChanged, but LastError is still set.
								if (PurchaseCancelled != null)
									PurchaseCancelled();
							}
							else
							{
								if (LastErrorChanged != null) 
									LastErrorChanged();
							}
							
							return;
						}
						
						// On success both balances and receipts are fetched again, since a
						// purchase can change either.
						UpdateBalances();
						UpdatePurchases();
					});
				});

			return true;
		}
        
		/// <summary>
		/// Replaces cachedReceipts with the service's list. PurchaseHistoryChanged is raised only
		/// when the sets differ. Example: old {A,B} and new {B,C} raise it; old {A} and new {A} do
		/// not.
		/// </summary>
		internal void UpdatePurchases()
		{
			IAsyncOperation<ReceiptCollection> pAsyncOp = MarketplaceService.GetReceiptsAsync((uint)TitleId, 0, MaxItems, null);
			pAsyncOp.Completed = new AsyncOperationCompletedHandler<ReceiptCollection>(
				delegate(IAsyncOperation<ReceiptCollection> o, AsyncStatus e)
				{
					DLCMarketplace.Instance.QueueAction(delegate {
						if(o.ErrorCode != null)
						{
							LastError = o.ErrorCode;

							if (LastErrorChanged != null)
								LastErrorChanged();
							
							return;
						}
						
						o.GetResults();
						
						HashSet<Guid> newReceipts = new HashSet<Guid>();
						
						foreach(var r in o.GetResults().Items)
						{
							newReceipts.Add(r.OfferId);
						}
						
						var oldReceipts = cachedReceipts;
						cachedReceipts = newReceipts;
						
						bool changed = false;
						
						// Both directions are checked because sets of equal size can still hold
						// different ids.
						foreach(var oldReceipt in oldReceipts)
						{
							if(!cachedReceipts.Contains(oldReceipt))
							{
								changed = true;
							}
						}
						
						foreach(var receipt in cachedReceipts)
						{
							if(!oldReceipts.Contains(receipt))
							{
								changed = true;
							}
						}
						
						if(changed && PurchaseHistoryChanged != null)
						{
							PurchaseHistoryChanged();
						}
					});
				});
			
		}
		
		/// <summary>
		/// Replaces all balances with the service's values and always raises AssetBalancesChanged,
		/// even when nothing differs. Ids missing from the reply are dropped.
		/// </summary>
		internal void UpdateBalances()
		{
			IAsyncOperation<AssetBalanceCollection> pAsyncOp = MarketplaceService.GetAssetsAsync((uint)TitleId, 0, MaxItems, null);
			pAsyncOp.Completed = new AsyncOperationCompletedHandler<AssetBalanceCollection>(
				delegate(IAsyncOperation<AssetBalanceCollection> o, AsyncStatus e)
				{
					DLCMarketplace.Instance.QueueAction(delegate {
						if(o.ErrorCode != null)
						{
							LastError = o.ErrorCode;

							if (LastErrorChanged != null)
								LastErrorChanged();
							
							return;
						}
						
						o.GetResults();
						
						Dictionary<int, int> newBalances = new Dictionary<int, int>();
						
						foreach(var b in o.GetResults().Items)
						{
							// Ids and quantities are cast from unsigned values to int.
							newBalances[(int)b.Id] = (int)b.Quantity;
						}
						
						lock (cachedBalences)
						{
							cachedBalences = newBalances;
						}
						
						if (AssetBalancesChanged != null)
						{
							AssetBalancesChanged();
						}
					});
				});
		}
		
		/// <summary>
		/// Removes an amount of an asset (consumes it).
		/// </summary>
		/// <param name='asset'>
		/// The amount of the asset to remove.
		/// </param>
		public void QueueAssetConsume(Microsoft.Phone.Marketplace.Asset asset)
		{
			// The cached balance drops at once, so the game sees the spend before the service
			// confirms it. Ids not yet cached are left alone. Example: a balance of 5 less a
			// consume of 2 reads 3 locally.
			lock (cachedBalences)
			{
				if (cachedBalences.ContainsKey(asset.AssetId))
				{
					cachedBalences [asset.AssetId] = cachedBalences [asset.AssetId] - asset.Quantity;
				}
			}

			List<AssetBalance> assets = new List<AssetBalance>();
			assets.Add(new AssetBalance((uint)asset.AssetId, (uint)asset.Quantity));
			
			var pAsyncAction = MarketplaceService.ConsumeAssetsAsync((uint)TitleId, assets);
			pAsyncAction.Completed = new AsyncActionCompletedHandler(
				delegate(IAsyncAction o, AsyncStatus e)
				{
					DLCMarketplace.Instance.QueueAction(delegate {
						if(o.ErrorCode != null)
						{
							LastError = o.ErrorCode;

							if (LastErrorChanged != null)
								LastErrorChanged();

							return;
						}

						// On success balances are fetched again, so the service value replaces the
						// local estimate. On error the local decrease stays until the next
						// refresh.
						UpdateBalances();
					});
				});
		}
		
		/// <summary>
		/// Any failure while reading settings is ignored, leaving whatever was already cached.
		/// Balance keys are stored as strings, and entries that don't parse as integers are
		/// skipped.
		/// </summary>
		void LoadState ()
		{
			try
			{
				IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
			
				if(settings.Contains(ASSETS_KEY))
				{
					var dictIn = (Dictionary<string, int>)settings[ASSETS_KEY];
					var dictOut = new Dictionary<int, int>();

					foreach(var kvp in dictIn)
					{
						int key;

						if (Int32.TryParse(kvp.Key, out key))
						{
							int value = kvp.Value;

							dictOut[key] = value;
						}
					}

					lock (cachedBalences)
					{
						cachedBalences = dictOut;
					}
				}
				
				if(settings.Contains(DURABLES_KEY))
				{
					// Receipts are stored as a dictionary keyed by the GUID text, and only the
					// values are read back.
					var dictIn = (Dictionary<string, Guid>)settings[DURABLES_KEY];
					var setOut = new HashSet<Guid>();

					foreach(var kvp in dictIn)
					{
						Guid key = kvp.Value;
						
						setOut.Add(key);
					}

					cachedReceipts = setOut;
				}
				
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Writes both caches into application settings. Any exception is ignored.
		/// </summary>
		internal void SaveState ()
		{
			try
			{
				IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
				
				var dictOut = new Dictionary<string, int>(); 
				
				lock (cachedBalences)
				{
					foreach(var kvp in cachedBalences)
					{
						// Keys become decimal strings, so id 7 is stored under "7" to match the
						// TryParse in LoadState.
						dictOut[kvp.Key.ToString ()] = kvp.Value;
					}
				}
				 
				settings[ASSETS_KEY] = dictOut;
				
				var setOut = new Dictionary<string, Guid>();
				
				lock (cachedReceipts)
				{
					foreach(var durable_item in cachedReceipts)
					{
						setOut[durable_item.ToString ()] = durable_item;
					}
				}

				settings[DURABLES_KEY] = setOut;
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Gets a copy of the asset balences.
		/// These values can be changed by spending assets or with and InApp Asset Purchase.
		/// </summary>
		/// <returns>
		/// The asset balences.
		/// </returns>
		public Dictionary<int, int> GetAssetBalences()
		{
			// Returns a new dictionary, so callers can change it without touching the cache.
			Dictionary<int, int> balences = new Dictionary<int, int>();

			lock (cachedBalences)
			{
				foreach(var kvp in cachedBalences)
				{
					balences.Add(kvp.Key, kvp.Value);
				}
			}

			return balences;
		}

		/// <summary>
		/// The default package file name is the offer id text. Subclasses may override it.
		/// </summary>
		public virtual string GetPackageFileNameForOfferId(Guid offer_id)
		{
			return offer_id.ToString ();
		}
		
		public virtual string GetPackageDirectoryForOfferId(Guid offer_id)
		{
			return "";
		}
	}

	public static class DLCStatesManager
	{
		static public void Initialize(bool rehydrated_from_MOW)
		{

		}		
	}
}
