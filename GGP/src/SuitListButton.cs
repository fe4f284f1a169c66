/*
 * A suit-menu list row for one suit. initWithId stores the suit id and config dictionary and reads
 * the cost before calling initWithSize. setupButton lays out the title, icon, name, coin price and
 * select button. updateState replaces the price with an "equipped" or "owned" label using savegame
 * data. Pressing the button runs an action sequence on the SuitMenu delegate. getContent marks the
 * suit purchased, refreshes the money display, the label and the menu text, then saves.
 */
using System;

public class SuitListButton : ListButton, PurchaseDelegate
{
	/// <summary>
	/// setDelegate assigns this field without retaining it, unlike _content.
	/// </summary>
	protected SuitMenu _delegate;
	protected SuitId _suitId;
	protected CCLabelTTF _price;
	protected CCSprite _coin;
	protected CCLabelTTF _stateLabel;
	protected int _cost;
	protected NSDictionary _content;
	/// <summary>
	/// Copied from the savegame on each updateState.
	/// </summary>
	protected bool _purchased;

	public SuitMenu Delegate{ get{ return @delegate(); } set{ setDelegate( value ); } }
	public SuitMenu @delegate()
	{
		return _delegate;
	}
	public void setDelegate( SuitMenu @delegate )
	{
		_delegate = @delegate;
	}
	
	public SuitId SuitId{ get{ return suitId(); } }
	public SuitId suitId()
	{
		return _suitId;
	}
	
	public int Cost{ get{ return cost(); } }
	public int cost()
	{
		return _cost;
	}
	
	public bool Purchased{ get{ return purchased(); } }
	public bool purchased()
	{
		return _purchased;
	}
	
	public virtual System.Object initWithId( int i, CGSize size, NSDictionary d )
	{
		// setupButton later overwrites this from the config's "index" entry.
		_suitId = (SuitId)i;
		_content = d.retain() as NSDictionary;
		
		// The cost is read from the config before initWithSize runs and is later shown by the
		// price label.
		_cost = NSDictionary_Extentions.objectForKey(_content, "cost").intValue();
		
		if( initWithSize(size) != null )
		{
			
			// Shifts the right side bar 5 scaled points to the right.
			updateSideBarR(ccpAdd(_sideBarR.Position, new CGPoint(5.0f*IPTL(), 0.0f)));
		}

		return this;
	}
	
	public override void dealloc()
	{
		// Releases the config retained in initWithId.
		SAFE_RELEASE_VAR(ref _content);

		base.dealloc();
	}

	public override void onEnter ()
	{
		base.onEnter ();
		// State is refreshed on each enter, so the label reflects purchases or equips made while
		// the row was off screen.
		updateState();
	}
		
	public string suitIdToIconName()
	{
		// Any suit not listed falls back to the generic shop suits icon.
		switch (_suitId)
		{
		case SuitId.SuitCode_Base:
			return "CharacterSelectGravityGuyIcon.png";
		case SuitId.SuitCode_Girl:
			return "CharacterSelectGirlIcon.png";
		case SuitId.SuitCode_Neon:
			return "CharacterSelectNeonIcon.png";
		case SuitId.SuitCode_Prototype0:
			return "CharacterSelectPrototype0Icon.png";
		case SuitId.SuitCode_Beast:
			return "CharacterSelectBeastIcon.png";
		case SuitId.SuitCode_Cat:
			return "CharacterSelectCatIcon.png";
		case SuitId.SuitCode_Chubby:
			return "CharacterSelectChubbyIcon.png";
		case SuitId.SuitCode_ChasingGuy:
			return "CharacterSelectChasingGuyIcon.png";

		default:
			return "ShopMenuCategoriesSuitsIcon.png";
		}
	}
	
	public void setupStateLabelWithString(string str)
	{
		// The old label is removed first, so repeated calls do not stack labels.
		if(_stateLabel != null)
		{
			_stateLabel.removeFromParentAndCleanup(true);
		}
		
		_stateLabel = CCLabelTTF.labelWithString(str, "BlairITC-Bold.ttf", 24.0f* IPTL());
		// With anchor (1, 0.5), the label's right edge sits at the coin's right edge. Its vertical
		// centre matches the coin's centre, because the coin is anchored at its top-left.
		_stateLabel.Position = new CGPoint(_coin.Position.x + _coin.ContentSize.width, _coin.Position.y - _coin.ContentSize.height * 0.5f);
		_stateLabel.AnchorPoint = new CGPoint(1.0f, 0.5f);
		Utils.FitTextToWidth(_stateLabel, 200.0f*IPTL());
		
		addChild(_stateLabel);
		
		// The state label takes the place of the price and coin.
		_price.Visible = false;
		_coin.Visible = false;
	}
	
	public override void updateState ()
	{
		SavegameSuitInfo info = Savegame.sharedSavegame().getInfoForSuitWithId( (int)_suitId );
		// When the suit is not purchased nothing changes, so the price and coin stay as they were.
		_purchased = info.Purchased;
		
		if ( _purchased )
		{
			_coin.Visible = false;
			_price.Visible = false;
			
			// Equipped when the savegame's current suit is this one, otherwise owned. If Purchased
			// is true but isSuitIdPurchased is false, no label is set.
			if((int)_suitId == Savegame.sharedSavegame().SuitId && Savegame.sharedSavegame().isSuitIdPurchased((int)_suitId))
			{
				setupStateLabelWithString(GET_TEXT("suitMenu_equipped"));
			}
			else if(Savegame.sharedSavegame().isSuitIdPurchased((int)_suitId))
			{
				setupStateLabelWithString(GET_TEXT("suitMenu_owned"));
			}
		}
	}
	
	/// <summary>
	/// Recomputed on each access from the IPTL scale.
	/// </summary>
	private static float TOP_PADDING { get{ return 25.0f*IPTL(); } }
	public override void setupButton()
	{
		float verticalOffset = 0.5f;
		float nameHeight = 10*IPTL();
		
		var titleId = _content.objectForKey("title");
		// The suit id is overwritten from the config's "index", so the icon follows the config.
		_suitId = (SuitId)_content.objectForKey("index").intValue();
		string titleText = null;
		
		if(titleId != null)
		{
			titleText = NextStepExtensions.description(titleId);
		}

		//create title
		var title = CCLabelTTF.labelWithString(NSString.stringWithFormat(GET_TEXT(titleText), _content.objectForKey("value")), new CGSize(450.0f*IPTL(), 26.0f*IPTL()), UITextAlignment.Left, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf", 24.0f*IPTL());
		
		// Example at scale 1, with height 200 and a 26-tall title: y = 200 - (13 + 25) = 162 for
		// the title's bottom-left corner.
		title.AnchorPoint = new CGPoint(0,0);
		title.Color = TEXT_YELLOW_COLOR;
		title.Position = new CGPoint(137.0f*IPTL(), ContentSize.height - ( title.ContentSize.height * verticalOffset + TOP_PADDING ));

		addChild(title);
		
		string iconName = suitIdToIconName();

		var suitImage = CCSprite.spriteWithSpriteFrameName(iconName);
		
		suitImage.AnchorPoint = new CGPoint(0.0f, 1.0f);
		// The icon's top edge lines up with the title's bottom edge.
		suitImage.Position = new CGPoint(30.0f*IPTL(), title.Position.y);
		suitImage.Scale = 0.8f;
		
		addChild(suitImage);
		
		//create name label
		var nameLabel = CCLabelTTF.labelWithString(GET_TEXT((string)_content.objectForKey("name")), new CGSize(ContentSize.width*0.68f, 92.0f*IPTL()), UITextAlignment.Left, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf", 21.0f*IPTL());
		// The name label's top sits 10 scaled points above the title's bottom.
		nameLabel.Position = new CGPoint(title.Position.x, title.Position.y+nameHeight);
		nameLabel.AnchorPoint = new CGPoint(0.0f, 1.0f);
		
		addChild(nameLabel);
		
		//create price
		_coin = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
		_coin.AnchorPoint = new CGPoint(0, 1);
		// At scale 1 the coin's top-left corner is 60 from the right edge and 20 below the top.
		_coin.Position = new CGPoint(ContentSize.width-60.0f*IPTL(), ContentSize.height - (TOP_PADDING - 5.0f*IPTL()));
		
		addChild(_coin);
		
		_price = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(_cost), "BlairITC-Bold.ttf", 24.0f*IPTL());
	
		// The price's right edge is 3 scaled points left of the coin, centred on the coin and
		// lowered by MISSION_FONT_OFFSET_Y.
		_price.Position = new CGPoint(_coin.Position.x-3.0f*IPTL(), _coin.Position.y-_coin.ContentSize.height*0.5f-MISSION_FONT_OFFSET_Y);
		_price.AnchorPoint = new CGPoint(1.0f, 0.5f);
		
		addChild(_price);
		
		//create button
	    CGSize buttonSize = new CGSize(220.0f*IPTL(), 70.0f*IPTL());
		
	    // The menu sits at the origin, so the button position is in this row's coordinates.
	    CCMenu menu = CCMenu.menuWithItems(null);
	    menu.Position = CGPoint.Zero;
        menu.AnchorPoint = CGPoint.Zero;
	    addChild(menu);
		
		var buyButton = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText( GET_TEXT("suitMenu_select"), (int)(30.0f*IPTL()));
		// The button is anchored top-right. At scale 1 it sits at (width - 25, 95) and uses this
		// row as its target.
		buyButton.setupPosition(new CGPoint(ContentSize.width-TOP_PADDING, buttonSize.height+TOP_PADDING), new CGPoint(1.0f, 1.0f), this, menu, buttonSize, 6);
		buyButton.MenuItem.DrawArea = DRAW_AREAS;
		
		Utils.FitTextWidth(buyButton, 15.0f*IPTL());
		// Runs last so the state label is positioned against the _coin created above.
		updateState();
	}
	
	//MARK: TOUCHES
	public override void buttonPressed(object sender)
	{
		SoundUtils.sharedSoundUtils().playEffect("click");
		
		// Stops any earlier sequence on the delegate before starting a new one.
		_delegate.stopAllActions();
		
		// Order: switch the menu guy to the disintegrate state, pass this row to
		// suitButtonPressed, wait 0.6 seconds, then change the menu guy texture.
		_delegate.runAction((CCAction)CCSequence.actions(
			(CCFiniteTimeAction)CCCallFuncO.actionWithTarget(_delegate, new SEL("changeMenuStateTo:data:"), MenuGuyState.kConsumablesMenuGuyDesintegrate),
			
			CCCallFuncO.actionWithTarget(_delegate, new SEL("suitButtonPressed:"), this),
			
			CCDelayTime.actionWithDuration(0.6f),
			CCCallFunc.actionWithTarget(_delegate, new SEL("changeMenuGuyTexture")),
			null
		));
	}
	
	public void select()
	{
		selected();
	}
	
	public void unselect()
	{
		unselected();
	}
	
	//MARK: ENDSELECT
	public void getContent()
	{
		NSNotificationCenter.defaultCenter().postNotificationName(Utils.suitNotificationFromSuitId(_suitId), null);
		// Marked purchased before updateState reads the flag.
		Savegame.sharedSavegame().getInfoForSuitWithId((int)_suitId).Purchased = true;
		
		((SuitMenu)Manager.sharedManager().MenuMaster.ActiveMenu).updateCurrentMoneyWithSound(true, false, NSDictionary_Extentions.objectForKey(Savegame.sharedSavegame().getSuitConfigForId((int)_suitId), "cost").intValue());
		
		updateState();

		_delegate.updateButtonText();
		// The savegame is written after all state updates.
		Savegame.sharedSavegame().writeSavegameInfo();
	}
}
