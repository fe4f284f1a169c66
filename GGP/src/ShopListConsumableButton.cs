/*
 * Builds a shop row for a pack of one consumable. initWithSize looks up the consumable named by
 * "consumableName" before the base init, and setupButton caches the pack "amount" and lays out the
 * title, icon, details, stock, level and price. The stock value label is the one child rebuilt
 * later: updateState calls setupStockValueLabel, which swaps it for a new label built from the
 * consumable's current stock. getContent adds the pack to stock, asks the parent to refresh and
 * posts notifications. buttonPressed always pays in coins through PurchaseHelper.
 */
using System;
public class ShopListConsumableButton : ShopListButton
	{
		protected Consumable _consumable;
		protected CCLabelTTF _title;
		protected CCLabelTTF _stockLabel;
		protected Int32 _amount;
		
		public override object initWithSize(CGSize size, ShopMenuState  type, NSDictionary d)
		{
			// The consumable is looked up before the base init and kept in _consumable, where
			// setupButton, getContent and the stock label all read it.
			_consumable = Manager.sharedManager().ConsumablesManager.getConsumableWithName((String)d.objectForKey("consumableName"));
			base.initWithSize(size, type, d);
			return this;
		}

		
		public override void setupButton()
		{
			// Cached for getContent, which adds one unit of stock per count of this value.
			_amount = ((NSNumber)_content.objectForKey("amount")).intValue();
			
			setupButtonForConsumable(_consumable);
			
		}
		
		/// <summary>
		/// Horizontal gap between a caption label and the value label beside it, scaled by IPTL.
		/// </summary>
		private static Single SPACE_BETWEEN_LABELS
        {
			get {
				return (5 * @global.IPTL());
			}
		}
		
		public void setupButtonForConsumable(Consumable c)
		{
            // The 0.75 factor scales both the label height and the padding, so with content height
            // h and padding p the title's bottom edge sits at ContentSize.height - 0.75 * (h + p).
            // The details label is placed 10 * IPTL above that edge.
            float quitTitleOffsetY = 0.75f;
            float quitDetailsOffsetY = 10;

            CCLabelTTF lblTitle = CCLabelTTF.labelWithString(@global.GET_TEXT((String)_content.objectForKey("title")),
				                                              new CGSize(390 * @global.IPTL(), 52 * @global.IPTL()),UITextAlignment.Left,UILineBreakMode.WordWrap,
				                                              "BlairITC-Bold.ttf", 24 * @global.IPTL());
			lblTitle.AnchorPoint = CGPoint.Zero;
            lblTitle.Color = @global.TEXT_YELLOW_COLOR;
			lblTitle.Position = new CGPoint(144 * @global.IPTL(), ContentSize.height - (lblTitle.ContentSize.height * quitTitleOffsetY + @global.TOP_PADDING * quitTitleOffsetY));
			addChild(lblTitle);

            // Bg
            CCSprite quitBgItem = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesBackground.png");
            addChild(quitBgItem);

            // Icon
            CCSprite quitIconItem = CCSprite.spriteWithSpriteFrameName(c.IconName);
            addChild(quitIconItem);
            quitIconItem.AnchorPoint = new CGPoint(0.5f, 1);
            // The icon hangs from its top centre at the title's bottom edge, its centre 20 * IPTL
            // plus half its width from the left edge; the background uses the same anchor and
            // position.
            quitIconItem.Position = new CGPoint(20 * @global.IPTL() + quitIconItem.ContentSize.width * 0.5f, lblTitle.Position.y);
            quitBgItem.AnchorPoint = new CGPoint(0.5f, 1);
            quitBgItem.Position = quitIconItem.Position;

			
			CGSize btn_size = new CGSize(170 * @global.IPTL(), 70 * @global.IPTL());
			
			CCMenu btn_menu = CCMenu.menuWithItems(null);
			btn_menu.Position = CGPoint.Zero;
			btn_menu.AnchorPoint = CGPoint.Zero;
			addChild(btn_menu);
			
			HexagonGenericButton btn_buy = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText(
                @global.GET_TEXT("suitMenu_buy"),(int) (30 * @global.IPTL()));
			btn_buy.setupPosition(new CGPoint(ContentSize.width - @global.TOP_PADDING,btn_size.height + @global.TOP_PADDING * 0.5f),
			                      new CGPoint(1, 1), this, btn_menu, btn_size, 6);
			btn_buy.MenuItem.DrawArea = @global.DRAW_AREAS;
			Utils.FitTextWidth(btn_buy, 15 * @global.IPTL());
			
			// The details font is 21 for English and 18 for every other language, both scaled by
			// IPTL.
			CCLabelTTF lblDetails = CCLabelTTF.labelWithString(@global.GET_TEXT((String)_content.objectForKey("name")),
				                                                new CGSize(ContentSize.width * 0.68f,92 * @global.IPTL()),
				                                                UITextAlignment.Left,
				                                                UILineBreakMode.WordWrap,
				                                                "BlairITC-Bold.ttf",
                                                                ((NSObject.CurrentLanguage == "en")?21:18) * @global.IPTL());
			// Anchored at its top-left corner, 10 * IPTL above the title's bottom edge.
			lblDetails.Position = new CGPoint(lblTitle.Position.x, lblTitle.Position.y + quitDetailsOffsetY * @global.IPTL());
			lblDetails.AnchorPoint = new CGPoint(0, 1);
			addChild(lblDetails);
			
			// Stock LABELS
			
			_title = CCLabelTTF.labelWithString(@global.GET_TEXT("powersMenu_stock"),
				                                                "BlairITC-Bold.ttf", 
				                                                21 * @global.IPTL());
			// The stock caption's top is 0.1 of the buy button's height below the button's y, and
			// the level caption's bottom is 0.95 of that height below it.
			_title.Position = new CGPoint(37 * @global.IPTL(), btn_buy.Position.y - btn_buy.ContentSize.height *0.1f);
            _title.Color = @global.TEXT_YELLOW_COLOR;
			_title.AnchorPoint = new CGPoint(0, 1);
			addChild(_title);
			
			setupStockValueLabel();
			
			CCLabelTTF lblLevel = CCLabelTTF.labelWithString(@global.GET_TEXT("consumablesMenu_level"),
				                                     		"BlairITC-Bold.ttf", 
				                                     		21 * @global.IPTL());
			lblLevel.Position = new CGPoint(_title.Position.x, btn_buy.Position.y - btn_buy.ContentSize.height *0.95f);
            lblLevel.Color = @global.TEXT_YELLOW_COLOR;
			lblLevel.AnchorPoint = new CGPoint(0, 0);
			addChild(lblLevel);
			
			CCLabelTTF lblLevelValue = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", Consumable.textForConsumableLevel(_consumable)),
				                                              "BlairITC-Bold.ttf", 
				                                              21 * @global.IPTL());
			// Each value label sits right of its caption, separated by SPACE_BETWEEN_LABELS.
			lblLevelValue.Position = new CGPoint(lblLevel.Position.x + lblLevel.ContentSize.width + SPACE_BETWEEN_LABELS, lblLevel.Position.y);
			lblLevelValue.AnchorPoint = new CGPoint(0, 0);
			addChild(lblLevelValue);

            // Coins icon
            CCSprite coinSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
            coinSprite.AnchorPoint = new CGPoint(0, 1);
            // The coin icon is added for every row here, regardless of the price branch below.
            coinSprite.Position = new CGPoint(ContentSize.width - 80 * @global.IPTL(), ContentSize.height - (@global.TOP_PADDING - 5 * @global.IPTL()));
            addChild(coinSprite);

            // Price
            CCLabelTTF coinsLabel;
            if (_realMoney)
            {
                String price = TransactionManager.getPriceStringForProduct(Bank.indexToCoinPackId(((NSNumber)_content.objectForKey("index")).intValue()));

                coinsLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", price), "SegoeUI.ttf", 30 * @global.IPTL());
            }
            else
            {
                coinsLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(((NSNumber)_content.objectForKey("cost")).intValue()), "BlairITC-Bold.ttf", 24 * @global.IPTL());
            }

            // Both price branches share one placement: right-aligned 3 * IPTL left of the coin
            // icon, vertically centred on it and then shifted down by MISSION_FONT_OFFSET_Y.
            coinsLabel.Position = new CGPoint(coinSprite.Position.x - 3 * @global.IPTL(), coinSprite.Position.y - coinSprite.ContentSize.height * 0.5f - @global.MISSION_FONT_OFFSET_Y);
            coinsLabel.AnchorPoint = new CGPoint(1, 0.5f);
            addChild(coinsLabel);
		}
		
		public void setupStockValueLabel()
		{
			// The old value label is removed with cleanup first, so repeated refreshes leave
			// exactly one stock value label on the row.
			if (_stockLabel!=null)
			{
				removeChild(_stockLabel,true);
				_stockLabel = null;
			}
			
			// The text comes from the consumable's current Stock, so calling this again after a
			// stock change shows the new count.
			_stockLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(_consumable.Stock),
		                                              "BlairITC-Bold.ttf", 
		                                              21 * @global.IPTL());
			_stockLabel.Position = new CGPoint(_title.Position.x + _title.ContentSize.width + SPACE_BETWEEN_LABELS, _title.Position.y);
			_stockLabel.AnchorPoint = new CGPoint(0, 1);
			addChild(_stockLabel);
		}
		
		public override void updateState()
		{
			// A state refresh rebuilds only the stock value; every other label stays as
			// setupButton built it.
			setupStockValueLabel();
		}
		
		public override void getContent()
        {
            int i;
			// Adds one unit per pass, so a pack of 5 calls increaseStock five times; an amount of
			// zero or less adds nothing.
			for (i = 0; i < _amount; i ++)
			{
				_consumable.increaseStock();
			}

			// The parent is asked to refresh only if it responds to updateButtonState, and
			// otherwise no refresh is requested.
			if (Parent.respondsToSelector(new SEL("updateButtonState")))
				Parent.performSelector(new SEL("updateButtonState"));

			// BUY_CONSUMABLE carries the consumable's name under the key "consumable"; a pack
			// notification is posted only when the amount is exactly 5 or 50.
			NSDictionary talkingData = NSDictionary.dictionaryWithObject(_consumable.Name,"consumable");
			NSNotificationCenter.defaultCenter().postNotificationName("BUY_CONSUMABLE", null, talkingData);
			
			if (_amount == 5)
				NSNotificationCenter.defaultCenter().postNotificationName("BUY_PACK_5", null);
			else if (_amount == 50)
				NSNotificationCenter.defaultCenter().postNotificationName("BUY_PACK_50", null);
		}


        /// <summary>
        /// Unlike the base row, the non-trial path here always spends the "cost" amount through
        /// PurchaseHelper with this row as delegate and never goes through the bank.
        /// </summary>
        public override void buttonPressed(Object sender)
        {
            if (Utils.IsTrialMode)
            {
				SoundUtils.sharedSoundUtils().playEffect("clickIn");
                LitePromotinalScreen p = (LitePromotinalScreen) LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
                Parent.Parent.addChild(p, 9999);
            }
            else
            {
				SoundUtils.sharedSoundUtils().playEffect("click");
                PurchaseHelper.sharedPurchaseHelper().purchaseProduct("", 
                                                                      ((NSNumber)_content.objectForKey("cost")).intValue(), 
                                                                      this, true);
            }
        }
	}
