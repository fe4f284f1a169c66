/*
 * Wraps an Xbox marketplace offer to expose only its id and display price, and holds an asset id
 * with a quantity.
 */
using System;

namespace Microsoft.Phone.Marketplace
{
	public class Offer
	{
		Microsoft.Xbox.Marketplace.Offer offer;

		internal Offer(Microsoft.Xbox.Marketplace.Offer offer)
		{
			this.offer = offer;
		}
		
		public System.Guid OfferId {
			get { return offer.OfferId; }
		}
		
		public string DisplayPrice
		{
			get { return offer.DisplayPrice; }
		}		
    }

	public class Asset
	{
		/// <summary>
		/// Both values are fixed here; QueueAssetConsume subtracts Quantity from the cached balance
		/// for AssetId.
		/// </summary>
		public Asset(int assetId, int quantity) {
			AssetId = assetId;
			Quantity = quantity;
		}

		public int AssetId { get; private set; }
		public int Quantity { get; private set; }
	}


}
