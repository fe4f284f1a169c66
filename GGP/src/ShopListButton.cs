/*
 * Builds one shop list row from a dictionary handed to initWithSize, which stores the shop type
 * and retains the dictionary; dealloc releases it. setupButton reads the dictionary to lay out the
 * title, icon, buy button, name and price, and sets _realMoney from it. buttonPressed later reads
 * _realMoney to choose the purchase route: a coin pack bought through the bank, or a coin price
 * paid through PurchaseHelper with this row as delegate. In trial mode a promotional screen is
 * shown instead of any purchase, and getContent is an empty hook that subclasses override.
 */
using System;
public class ShopListButton : ListButton, PurchaseDelegate
	{
		protected NSDictionary _content;
		protected ShopMenuState _shopType;
		protected bool _realMoney;
		public virtual object initWithSize(CGSize size, ShopMenuState  type, NSDictionary dic)
		{
			_shopType = type;
			// The dictionary is retained here and released in dealloc, so the row keeps it alive
			// for as long as it exists.
			_content = dic.retain();
			base.initWithSize(size);
			return this;
		}

		public override void dealloc()
		{
			// Releases the dictionary retained in initWithSize before the base teardown runs.
			@global.SAFE_RELEASE_VAR(ref _content);
			base.dealloc();
		}
		
		/// <summary>
		/// Coin rows take their icon frame from the item's own "iconName" entry; suit rows use one
		/// fixed frame; any other type yields an empty string, which setupButton still passes to
		/// spriteWithSpriteFrameName.
		/// </summary>
		public String shopTypeToIconName()
		{
			switch (_shopType)
			{
			case ShopMenuState.ShopMenuCoins :
				return (String)_content.objectForKey("iconName");
			case ShopMenuState.ShopMenuSuits :
	            return "ShopMenuCategoriesSuitsIcon.png";
	        default:
	            return "";
			}
		}

		public override void setupButton()
		{
			// Fallback text key used when the dictionary has no "title"; either key is localised
			// and then used as a format string filled with the formatted "value" entry.
			String s_title = "coinMenu_coin";
			object valueTitle =_content.objectForKey("title");
			if (valueTitle!=null)
				s_title = valueTitle.description();

			CCLabelTTF label = CCLabelTTF.labelWithString(NSString.stringWithFormat(@global.GET_TEXT((String)s_title), Utils.sharedUtils().formattedNumberStringFromString((String)_content.objectForKey("value"))),
				                                              new CGSize(450 * @global.IPTL(), 26 * @global.IPTL()),UITextAlignment.Left,UILineBreakMode.WordWrap,
				                                              "BlairITC-Bold.ttf", 24 * @global.IPTL());
			label.AnchorPoint = CGPoint.Zero;
            label.Color = @global.TEXT_YELLOW_COLOR;
			// With a zero anchor the label's bottom edge sits at this y, so its top edge lands
			// TOP_PADDING below the top of the row.
			label.Position = new CGPoint(144 * @global.IPTL(), ContentSize.height - (label.ContentSize.height + @global.TOP_PADDING));
			addChild(label);

            // Bg
            CCSprite quitBgItem = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesBackground.png");
            addChild(quitBgItem);

            // Icon
            String icon = shopTypeToIconName();
            CCSprite quitIconItem = CCSprite.spriteWithSpriteFrameName(icon);
            addChild(quitIconItem);
            // The icon's centre is one icon width from the left edge and half an icon height below
            // the title's bottom edge; the background is centred on the same point.
            quitIconItem.Position = new CGPoint(quitIconItem.ContentSize.width, label.Position.y - quitIconItem.ContentSize.height * 0.5f);
            quitBgItem.Position = quitIconItem.Position;
			
			CGSize btn_size = new CGSize(170 * @global.IPTL(), 70 * @global.IPTL());
			
			// An empty menu placed at the origin; it is passed to setupPosition along with this
			// row to host the buy button.
			CCMenu btn_menu = CCMenu.menuWithItems(null);
			btn_menu.Position = CGPoint.Zero;
			btn_menu.AnchorPoint = CGPoint.Zero;
			addChild(btn_menu);
			
			HexagonGenericButton btn_buy = (HexagonGenericButton) HexagonGenericButton.genericButtonWithText(
                @global.GET_TEXT("suitMenu_buy"),(int) (30 * @global.IPTL()));
			btn_buy.setupPosition(new CGPoint(ContentSize.width - @global.TOP_PADDING,btn_size.height + @global.TOP_PADDING * 0.5f),
			                      new CGPoint(1, 1), this, btn_menu, btn_size, 6);
			btn_buy.MenuItem.DrawArea = @global.DRAW_AREAS;
			Utils.FitTextWidth(btn_buy, 15 * @global.IPTL());

			CCLabelTTF lblName = CCLabelTTF.labelWithString(@global.GET_TEXT((String)_content.objectForKey("name")),
				                                                new CGSize(ContentSize.width * 0.68f,66 * @global.IPTL()),
				                                                UITextAlignment.Left,
				                                                UILineBreakMode.WordWrap,
				                                                "BlairITC-Bold.ttf",
				                                                21 * @global.IPTL());
			lblName.Position = new CGPoint(label.Position.x, label.Position.y - @global.TOP_PADDING * 0.5f);
			lblName.AnchorPoint = new CGPoint(0, 1);
			addChild(lblName);

            // Only the presence of a "realMoney" key is checked, so any value, even false, marks
            // the item as a real-money pack.
            _realMoney = (_content.objectForKey("realMoney") != null);

            // Coins icon
            CCSprite coinSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
            coinSprite.AnchorPoint = new CGPoint(0, 1);
            coinSprite.Position = new CGPoint(ContentSize.width - 72 * @global.IPTL(), ContentSize.height - (@global.TOP_PADDING - 5 * @global.IPTL()));
            // The coin icon is shown only for items priced in coins.
            if (!_realMoney)
                addChild(coinSprite);

            // Price
            if (_realMoney)
            {
                String price = TransactionManager.getPriceStringForProduct(Bank.indexToCoinPackId(((NSNumber)_content.objectForKey("index")).intValue()));
                // When the store returns no price or an empty one, no price label is added and the
                // row shows no price.
                if (price != null && !NSString.isEqualToString(price, ""))
                {
                    CCLabelTTF coinsLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", price), "SegoeUI.ttf", 30 * @global.IPTL());
                    coinsLabel.Position = new CGPoint(coinSprite.Position.x - 6 * @global.IPTL(), coinSprite.Position.y - coinSprite.ContentSize.height * 0.5f - 5 * @global.IPTL());
                    coinsLabel.AnchorPoint = new CGPoint(1, 0.5f);
                    addChild(coinsLabel);
                }
            }
            else
            {
                CCLabelTTF coinsLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(((NSNumber)_content.objectForKey("cost")).intValue()), "BlairITC-Bold.ttf", 24 * @global.IPTL());
                coinsLabel.Position = new CGPoint(coinSprite.Position.x - 6 * @global.IPTL(), coinSprite.Position.y - coinSprite.ContentSize.height * 0.5f);
                coinsLabel.AnchorPoint = new CGPoint(1, 0.5f);
                addChild(coinsLabel);
            }
		}

		public virtual void getContent()
		{

		}

        public override void buttonPressed(Object sender)
        {

            // In trial mode the promotional screen is added to the grandparent at z-order 9999 so
            // it draws above the shop, and nothing is bought.
            if (Utils.IsTrialMode)
            {
				SoundUtils.sharedSoundUtils().playEffect("clickIn");
                LitePromotinalScreen p = (LitePromotinalScreen) LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
                Parent.Parent.addChild(p, 9999);
            }
            else
            {
				SoundUtils.sharedSoundUtils().playEffect("click");
                if (_realMoney)
                {
                    // Real-money packs are bought through the bank by their "index"; other items
                    // spend the "cost" amount through PurchaseHelper with an empty product name.
                    Manager.sharedManager().Bank.purchaseCoinPackWithIndex(((NSNumber)_content.objectForKey("index")).intValue());
                }
                else
                {
                    PurchaseHelper.sharedPurchaseHelper().purchaseProduct("", 
                                                                          ((NSNumber)_content.objectForKey("cost")).intValue(), 
                                                                          this, true);
                }
            }
        }
	}
