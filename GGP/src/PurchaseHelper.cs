/*
 * Shared coin-purchase coordinator. Callers ask it to buy something for a coin cost, and it either
 * pays from the Bank and calls the delegate's getContent, or shows an insufficient-coins message
 * box that offers coin packs. Buying a pack goes through the Bank. The shopTransactionComplete
 * notification then finishes the stored purchase, while shopTransactionFailed drops it. The
 * delegate, cost, delayed flag and chosen pack index are kept in fields between these calls, so
 * each new request overwrites the one before.
 */
using System;
using System.Threading;

/// <summary>
/// Single shared instance: allocation goes through allocWithZone, and the reference-counting
/// methods are overridden so release calls do not free it.
/// </summary>
public class PurchaseHelper : NSObject
	{
		/// <summary>
		/// Holds a PurchaseDelegate or a DelayedPurchaseDelegate; completePurchaseWithDelay checks
		/// which at runtime.
		/// </summary>
		protected object _delegate;

		protected int _costToMakePurchase;

		/// <summary>
		/// Set while waiting on a coin-pack transaction; purchaseDone does nothing unless it is
		/// set.
		/// </summary>
		protected bool _pendingPurchase;

		protected int _coinPackIndex;

		/// <summary>
		/// True for delayedPurchaseProduct, where the delegate decides whether it can pay and the
		/// Bank is not charged here.
		/// </summary>
		protected bool _delayed;

		private static PurchaseHelper sharedPurchaseHelper_;

		public override object init()
		{
			bool flag = base.init() != null;
			if (flag)
			{
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("purchaseDone"), "shopTransactionComplete", null);
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("purchaseCanceled"), "shopTransactionFailed", null);
			}
			return this;
		}

		public override void dealloc()
		{
			NSNotificationCenter.defaultCenter().removeObserver(this);
			base.dealloc();
		}

		/// <summary>
		/// With delay false, the Bank is charged the stored cost before the delegate gets its
		/// content; with delay true, only getContent runs. The pending flag is cleared in both
		/// cases.
		/// </summary>
		public void completePurchaseWithDelay(bool delay)
		{
			bool flag = !delay;
			if (flag)
			{
				Manager.sharedManager().Bank.makePaymentWithCoinValue(this._costToMakePurchase);
			}
			bool flag2 = this._delegate is PurchaseDelegate;
			if (flag2)
			{
				((PurchaseDelegate)this._delegate).getContent();
			}
			bool flag3 = this._delegate is DelayedPurchaseDelegate;
			if (flag3)
			{
				((DelayedPurchaseDelegate)this._delegate).getContent();
			}
			this._pendingPurchase = false;
		}

		public void completePurchase()
		{
			this.completePurchaseWithDelay(false);
		}

		public void unableToMakePurchase()
		{
			// Marked pending before the message box is shown, so a later shopTransactionComplete
			// finishes this purchase.
			this._pendingPurchase = true;
			Bank bank = Manager.sharedManager().Bank;
			int num = 0;
			// Finds the first pack whose coin value covers the shortfall. For a cost of 500 with
			// 120 coins the shortfall is 380; if pack 0 held 100 coins and pack 1 held 500, the
			// index would be 1.
			for (;;)
			{
				bool flag = bank.indexToCoinValue(num) >= this._costToMakePurchase - bank.currentAmount();
				if (flag)
				{
					break;
				}
				num++;
			}
			this._coinPackIndex = num;
			// Substitution values for the message text, given as value then tag-number key pairs
			// and ended by null, as dictionaryWithObjectsAndKeys expects.
			NSDictionary<NSNumber, object> variablesDict = NSDictionary<NSNumber, object>.dictionaryWithObjectsAndKeys(new object[]
			{
				Utils.sharedUtils().formattedNumberStringFromInt(bank.indexToCoinValue(this._coinPackIndex)),
				NSNumber.numberWithInt(42),
				Utils.sharedUtils().formattedNumberStringFromInt(bank.indexToCoinValue(4)),
				NSNumber.numberWithInt(43),
				null
			});
			MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(variablesDict);
			MessageBox messageBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("unsufficientCoins", this, contentProvider);
			string priceStringForProduct = TransactionManager.getPriceStringForProduct(Bank.indexToCoinPackId(this._coinPackIndex));
			string priceStringForProduct2 = TransactionManager.getPriceStringForProduct(Bank.indexToCoinPackId(4));
			// Prices are added to the buttons only when both product prices are known; otherwise
			// the box is shown with its default buttons.
			bool flag2 = priceStringForProduct != null && priceStringForProduct2 != null;
			if (flag2)
			{
				NSArray nSArray = messageBox.allButtons();
				bool flag3 = nSArray != null;
				if (flag3)
				{
					foreach (MessageBoxButton current in (NSArray<object>)nSArray)
					{
						MonstersGenericButton button = current.Button;
						CGSize contentSize = button.ContentSize;
						CCLabelTTF cCLabelTTF = null;
						CCSprite cCSprite = null;
						// Both pack buttons get the same layout. Their top content is anchored at
						// its left edge and moved left by half the button width less 30 times
						// IPTL(), and a coin sprite is placed just after that content.
						bool flag4 = NSString.isEqualToString(current.Description.Name, "buyCoinPack1");
						if (flag4)
						{
							button.TopContent.AnchorPoint = new CGPoint(0f, 0.5f);
							button.TopContent.Position = NSObject.ccpSub(button.TopContent.Position, new CGPoint(button.ContentSize.width * 0.5f - 30f * @global.IPTL(), 0f));
							cCLabelTTF = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", new object[]
							{
								priceStringForProduct
							}), "SegoeUI.ttf", 30f * @global.IPTL());
							cCSprite = CCSprite.spriteWithSpriteFrameName("MessageBoxCoin.png");
							((CCNode)cCSprite).AnchorPoint = new CGPoint(0f, 0.5f);
							((CCNode)cCSprite).Position = new CGPoint(button.TopContent.ContentSize.width + 20f * @global.IPTL(), button.TopContent.Position.y + 2f * @global.IPTL());
						}
						else
						{
							bool flag5 = NSString.isEqualToString(current.Description.Name, "buyCoinPack2");
							if (flag5)
							{
								button.TopContent.AnchorPoint = new CGPoint(0f, 0.5f);
								button.TopContent.Position = NSObject.ccpSub(button.TopContent.Position, new CGPoint(button.ContentSize.width * 0.5f - 30f * @global.IPTL(), 0f));
								cCLabelTTF = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", new object[]
								{
									priceStringForProduct2
								}), "SegoeUI.ttf", 30f * @global.IPTL());
								cCSprite = CCSprite.spriteWithSpriteFrameName("MessageBoxCoin.png");
								((CCNode)cCSprite).AnchorPoint = new CGPoint(0f, 0.5f);
								((CCNode)cCSprite).Position = new CGPoint(button.TopContent.ContentSize.width + 20f * @global.IPTL(), button.TopContent.Position.y + 2f * @global.IPTL());
							}
						}
						// Only the two pack buttons get a label. The price label is added to the
						// button's parent and anchored by its right edge near the button's right
						// side, while the coin sprite goes on the button itself.
						bool flag6 = cCLabelTTF != null;
						if (flag6)
						{
							button.Parent.addChild(cCLabelTTF, 10);
							button.addChild(cCSprite, 11);
							cCLabelTTF.AnchorPoint = new CGPoint(1f, 0.5f);
							cCLabelTTF.Position = NSObject.ccpAdd(button.Position, new CGPoint(contentSize.width * 0.5f - 30f * @global.IPTL(), 0f));
							// A stretch frame 20 by 10 times IPTL() larger than the label is
							// attached to the label and centred on it.
							HorizontalStrechFrame horizontalStrechFrame = (HorizontalStrechFrame)HorizontalStrechFrame.horizontalStrechFrameWithPrefix("GenericScoreFrame");
							CGSize size = new CGSize(cCLabelTTF.ContentSize.width + 20f * @global.IPTL(), cCLabelTTF.ContentSize.height + 10f * @global.IPTL());
							horizontalStrechFrame.setupPosition(CGPoint.Zero, new CGPoint(0.5f, 0.5f), cCLabelTTF, size, -1);
							((CCNode)horizontalStrechFrame).Position = new CGPoint(cCLabelTTF.ContentSize.width * 0.5f, cCLabelTTF.ContentSize.height * 0.5f);
						}
					}
				}
			}
			((CCNode)Manager.sharedManager().MenuManager.CurrentMenu).addChild(messageBox, 99999);
		}

		public void spendCoins()
		{
			this.completePurchase();
		}

		/// <summary>
		/// With confirmation and enough coins, a spendCoinsWarning box showing the cost is
		/// displayed instead of paying. Without confirmation, or without enough coins, the call
		/// falls through to the three-argument overload.
		/// </summary>
		public void purchaseProduct(string productId, int cost, PurchaseDelegate @delegate, bool confirmation)
		{
			this._delegate = @delegate;
			this._costToMakePurchase = cost;
			this._delayed = false;
			bool flag = confirmation && Manager.sharedManager().Bank.canMakePaymentWithCoinValue(cost);
			if (flag)
			{
				NSDictionary<NSNumber, object> variablesDict = NSDictionary<NSNumber, object>.dictionaryWithObject(Utils.sharedUtils().formattedNumberStringFromInt(this._costToMakePurchase), NSNumber.numberWithInt(2));
				MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(variablesDict);
				MessageBox messageBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("spendCoinsWarning", this, contentProvider);
				((CCNode)Manager.sharedManager().MenuManager.CurrentMenu).addChild(messageBox, 99999);
			}
			else
			{
				this.purchaseProduct(productId, cost, @delegate);
			}
		}

		/// <summary>
		/// Pays straight away when the Bank can cover the cost; otherwise it starts the coin-pack
		/// flow.
		/// </summary>
		public void purchaseProduct(string productId, int cost, PurchaseDelegate @delegate)
		{
			this._delegate = @delegate;
			this._costToMakePurchase = cost;
			this._delayed = false;
			bool flag = Manager.sharedManager().Bank.canMakePaymentWithCoinValue(cost);
			if (flag)
			{
				this.completePurchase();
			}
			else
			{
				this.unableToMakePurchase();
			}
		}

		public void delayedPurchaseProduct(string productId, int cost, DelayedPurchaseDelegate @delegate)
		{
			this._delegate = @delegate;
			this._costToMakePurchase = cost;
			this._delayed = true;
			// The delegate, not the Bank, decides whether the payment can be made.
			bool flag = @delegate.canMakePayment();
			if (flag)
			{
				this.completePurchaseWithDelay(true);
			}
			else
			{
				this.unableToMakePurchase();
			}
		}

		public void purchaseDone(NSNotification notification)
		{
			bool flag = !this._pendingPurchase;
			if (!flag)
			{
				// The stored delayed flag decides whether the Bank is charged now that the coins
				// have arrived.
				this.completePurchaseWithDelay(this._delayed);
			}
		}

		/// <summary>
		/// Buys the pack chosen by unableToMakePurchase; purchaseDone finishes the stored purchase
		/// when shopTransactionComplete is posted.
		/// </summary>
		public void buyCoinPack1AndThenMakePurchase()
		{
			Bank bank = Manager.sharedManager().Bank;
			bank.purchaseCoinPackWithIndex(this._coinPackIndex);
		}

		/// <summary>
		/// Buys the Bank's last coin pack rather than the index computed in unableToMakePurchase.
		/// </summary>
		public void buyCoinPack2AndThenMakePurchase()
		{
			Bank bank = Manager.sharedManager().Bank;
			bank.purchaseCoinPackWithIndex(bank.getLastCoinPackIndex());
		}

		public void purchaseCanceled(NSNotification notification)
		{
			this._pendingPurchase = false;
		}

		/// <summary>
		/// Double-checked locking on the type object: the lock is taken only while no instance
		/// exists, and the second null check stops two threads from both creating one.
		/// </summary>
		public static PurchaseHelper sharedPurchaseHelper()
		{
			Type @class = typeof(PurchaseHelper);
			bool flag = false;
			bool flag2 = PurchaseHelper.sharedPurchaseHelper_ == null;
			if (flag2)
			{
				flag = false;
				try
				{
					Monitor.Enter(@class, ref flag);
					bool flag3 = PurchaseHelper.sharedPurchaseHelper_ == null;
					if (flag3)
					{
						PurchaseHelper.sharedPurchaseHelper_ = (PurchaseHelper)new PurchaseHelper().init();
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(@class);
					}
				}
			}
			return PurchaseHelper.sharedPurchaseHelper_;
		}

		/// <summary>
		/// Allocates only while no shared instance exists and stores the result as that instance;
		/// any later allocation returns null.
		/// </summary>
		public static object allocWithZone(NSZone zone)
		{
			Type @class = typeof(PurchaseHelper);
			bool flag = false;
			object result;
			try
			{
				Monitor.Enter(@class, ref flag);
				bool flag2 = PurchaseHelper.sharedPurchaseHelper_ == null;
				if (flag2)
				{
					PurchaseHelper.sharedPurchaseHelper_ = NSObject.allocWithZone<PurchaseHelper>(zone);
					result = PurchaseHelper.sharedPurchaseHelper_;
					return result;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(@class);
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// copyWithZone, retain and autorelease all return the same shared instance, and release
		/// does nothing.
		/// </summary>
		public override object copyWithZone(NSZone zone)
		{
			return this;
		}

		public object retain()
		{
			return this;
		}

		/// <summary>
		/// Reports the largest int as the retain count.
		/// </summary>
		public override int retainCount()
		{
			return 2147483647;
		}

		public void release()
		{
		}

		public object autorelease()
		{
			return this;
		}
	}
