// Stand-in for the Xbox Live Extensions for Windows Phone 8 (Microsoft.Xbox): sign-in, achievements,
// leaderboards, marketplace and the library's strings. Plain and offline: sign-in completes at once
// with one local user; unlocks and results are accepted and kept nowhere, so there are no achievements
// and the leaderboards are empty; the marketplace is unpaid: no offers, no receipts, no asset balances,
// and a purchase page closes without buying. Every call completes at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Microsoft.Xbox.Foundation;
using Windows.Foundation;

namespace Microsoft.Xbox.Foundation
{
	public class UserIdentity
	{
		internal UserIdentity()
		{
		}
	}
}

namespace Microsoft.Xbox
{
	public enum LaunchAction { GameItemDetails }

	public enum StringId { NotConnectedToLiveRelogin, SignInToUnlockNeed, ExceededSessionQuota, MissingAccountInformationFix, TitleUpdateRequired, GenericError }

	public static class XboxLIVEService
	{
		/// <summary>Null until SignInAsync.</summary>
		public static UserIdentity SignedInUserIdentity { get; private set; }

		public static IAsyncOperation<UserIdentity> SignInAsync()
		{
			if (SignedInUserIdentity == null)
				SignedInUserIdentity = new UserIdentity();
			return AsyncInfo.FromResult(SignedInUserIdentity);
		}

		public static IAsyncAction ShowGamesApplicationAsync(LaunchAction action)
		{
			Console.WriteLine("Xbox games application: " + action);
			return AsyncInfo.FromTask(Task.CompletedTask);
		}
	}

	public static class ResourceLoader
	{
		/// <summary>The library's localized texts are not here: the id's name stands for its text.</summary>
		public static string GetStringById(StringId id)
		{
			return id.ToString();
		}
	}

	public class User
	{
		public UserIdentity Identity
		{
			get { return XboxLIVEService.SignedInUserIdentity; }
		}

		/// <summary>None: the title's achievements are not known here.</summary>
		public IAsyncOperation<AchievementCollection> GetAchievementsAsync(uint startIndex, uint maxItems, bool unlockedOnly, object filter)
		{
			return AsyncInfo.FromResult(new AchievementCollection(new List<Achievement>()));
		}

		public IAsyncAction UnlockAchievementAsync(uint id)
		{
			return AsyncInfo.FromTask(Task.CompletedTask);
		}
	}

	public class Achievement
	{
		Achievement()
		{
		}

		public uint Id { get; private set; }
		public bool IsEarned { get { return true; } }
		public bool IsSecret { get { return false; } }
		public int Gamerscore { get { return 0; } }
		public string Name { get { return ""; } }
		public string Description { get { return ""; } }
		public string LockedDescription { get { return ""; } }
		public string PictureUrl { get { return null; } }
	}

	public class AchievementCollection
	{
		internal AchievementCollection(IList<Achievement> items)
		{
			Items = items;
		}

		public IList<Achievement> Items { get; private set; }
	}
}

namespace Microsoft.Xbox.Leaderboards
{
	public enum LeaderboardAggregation { Minimum }

	public class LeaderboardService
	{
		public IAsyncAction PostResultAsync(uint leaderboardId, LeaderboardAggregation aggregation, long value)
		{
			return AsyncInfo.FromTask(Task.CompletedTask);
		}

		/// <summary>Empty: no results are kept here.</summary>
		public IAsyncOperation<Leaderboard> GetLeaderboardAsync(uint skipItems, uint maxItems, uint leaderboardId, bool includeUser, uint[] columnIds, object filter)
		{
			return AsyncInfo.FromResult(new Leaderboard { UserList = new List<LeaderboardRow>() });
		}
	}

	public class Leaderboard
	{
		public uint TotalRecords { get; internal set; }
		/// <summary>No column descriptions are kept.</summary>
		public object Metadata { get { return null; } }
		public IList<LeaderboardRow> UserList { get; internal set; }
		/// <summary>The local user's row, or null.</summary>
		public LeaderboardRow UserRow { get; internal set; }
	}

	public class LeaderboardRow
	{
		LeaderboardRow()
		{
		}

		public string Gamertag { get; private set; }
		public string Rating { get; private set; }
	}
}

namespace Microsoft.Xbox.Marketplace
{
	[Flags]
	public enum ItemType { Durable = 1, Asset = 2 }

	public enum OrderingOption { OfferCreationDate }

	public class Offer
	{
		Offer()
		{
		}

		public Guid OfferId { get; private set; }
		public string DisplayPrice { get; private set; }
	}

	public class Receipt
	{
		Receipt()
		{
		}

		public Guid OfferId { get; private set; }
	}

	public class AssetBalance
	{
		public AssetBalance(uint id, uint quantity)
		{
			Id = id;
			Quantity = quantity;
		}

		public uint Id { get; private set; }
		public uint Quantity { get; private set; }
	}

	public class OfferCollection
	{
		public IList<Offer> Items { get; } = new Offer[0];
	}

	public class ReceiptCollection
	{
		public IList<Receipt> Items { get; } = new Receipt[0];
	}

	public class AssetBalanceCollection
	{
		public IList<AssetBalance> Items { get; } = new AssetBalance[0];
	}

	public static class MarketplaceService
	{
		public static IAsyncOperation<OfferCollection> EnumerateOffersAsync(uint titleId, uint skipItems, uint maxItems, ItemType itemTypes, uint category, OrderingOption ordering, bool includeDetails)
		{
			return AsyncInfo.FromResult(new OfferCollection());
		}

		/// <summary>Writes what it would open; the page closes without a purchase.</summary>
		public static IAsyncAction ShowPurchaseAsync(Guid offerId)
		{
			Console.WriteLine("Xbox marketplace purchase page: offer " + offerId);
			return AsyncInfo.FromTask(Task.CompletedTask);
		}

		public static IAsyncOperation<ReceiptCollection> GetReceiptsAsync(uint titleId, uint skipItems, uint maxItems, object filter)
		{
			return AsyncInfo.FromResult(new ReceiptCollection());
		}

		public static IAsyncOperation<AssetBalanceCollection> GetAssetsAsync(uint titleId, uint skipItems, uint maxItems, object filter)
		{
			return AsyncInfo.FromResult(new AssetBalanceCollection());
		}

		/// <summary>Every balance is zero, so consuming any quantity fails.</summary>
		public static IAsyncAction ConsumeAssetsAsync(uint titleId, List<AssetBalance> assets)
		{
			if (assets.Any(a => a.Quantity > 0))
				return AsyncInfo.FromTask(Task.FromException(new InvalidOperationException("Asset balance is zero")));
			return AsyncInfo.FromTask(Task.CompletedTask);
		}
	}
}
