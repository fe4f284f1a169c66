/*
 * A reward popup announcing an unlock. initWithColor centres the base popup on the screen point
 * scaled by PERCENTAGE_X and PERCENTAGE_Y. It then calls createContent, which stacks a star, a
 * title, three messages and an unlock image downward, all hidden, and updateFrameSize.
 * createMenuAtPosition adds a hidden accept button wired to acceptPressed. acceptPressed disables
 * touch and runs the finish invocation.
 */
using System;

public class UnlockRewardPopup : RewardPopup
{
	protected CCLabelTTF _titleLabel;
	protected CCLabelTTF _firstMessageLabel;
	protected CCLabelTTF _secondMessageLabel;
	protected CCLabelTTF _finalMessageLabel;
	protected CCSprite _rewardImage;
	protected CCSprite _starImage;

	public static new System.Object layerWithColor(ccColor4B color, NSInvocation invocation)
	{
		// Uses the same start and end colour with direction (0, -1).
		return new UnlockRewardPopup().initWithColor(color, color, new CGPoint(0, -1), invocation).autorelease();
	}
	public static System.Object layerWithColor(ccColor4B color, ccColor4B end, CGPoint v, NSInvocation invocation)
	{
		return new UnlockRewardPopup().initWithColor(color, end, v, invocation).autorelease();
	}
	public override void createContent(CGSize winSize)
	{
		// Both sizes are reset, so calling this again does not add to old values.
		_contentMaxWidth = 0;
		_contentMaxHeight = 0;
		
		//create image
		_starImage = CCSprite.spriteWithSpriteFrameName("popUpStar.png");
		// The star is placed 150 scaled points above the popup's centre.
		_starImage.Position = new CGPoint(winSize.width*PERCENTAGE_X, winSize.height*PERCENTAGE_Y + 150.0f*IPTL());
		addChild(_starImage, 1);
		// Each element is created hidden.
		_starImage.setVisible(false);
		
		//create title label under the image
		string title = GET_TEXT("consumablesMenu_unlockTitle");
		
		_titleLabel = CCLabelTTF.labelWithString(title, "prometheanbe.ttf", 50.0f*IPTL());
		_titleLabel.Position = new CGPoint(winSize.width*PERCENTAGE_X, _starImage.Position.y - 70.0f*IPTL());
		addChild(_titleLabel, 1);
		_titleLabel.setVisible(false);
		
		CGSize text = _titleLabel.ContentSize;
		// The width tracks the widest label seen so far; the height adds up the vertical gaps
		// between elements.
		_contentMaxWidth = (int)text.width;
		// Example at scale 1: the gaps are 70, 50, 40, 40 and 100, giving a total height of 300.
		_contentMaxHeight += (int)(_starImage.Position.y - _titleLabel.Position.y);
		
		
		//create first message
		title = GET_TEXT("consumablesMenu_unlockMsg");

		_firstMessageLabel = CCLabelTTF.labelWithString(title, "prometheanbe.ttf", 30.0f*IPTL());
		_firstMessageLabel.Position = new CGPoint(winSize.width*PERCENTAGE_X, _titleLabel.Position.y - 50.0f*IPTL());
		addChild(_firstMessageLabel, 1);
		_firstMessageLabel.setVisible(false);
		
		text = _firstMessageLabel.ContentSize;
		
		if( text.width > _contentMaxWidth )
			_contentMaxWidth = (int)text.width;
		
		_contentMaxHeight += (int)(_titleLabel.Position.y-_firstMessageLabel.Position.y);
		
		//create second msg label
		title = GET_TEXT("consumablesMenu_unlockSecondMsg");

		_secondMessageLabel = CCLabelTTF.labelWithString(title, "prometheanbe.ttf", 30.0f*IPTL());
		_secondMessageLabel.Position = new CGPoint(winSize.width*PERCENTAGE_X, _firstMessageLabel.Position.y - 40.0f*IPTL());
		addChild(_secondMessageLabel, 1);
		_secondMessageLabel.setVisible(false);
		
		text = _secondMessageLabel.ContentSize;
		
		if( text.width > _contentMaxWidth )
			_contentMaxWidth = (int)text.width;
		
		_contentMaxHeight += (int)(_firstMessageLabel.Position.y-_secondMessageLabel.Position.y);
		
		//end msg
		title = GET_TEXT("consumablesMenu_unlockFinalMsg");

		_finalMessageLabel = CCLabelTTF.labelWithString(title, "prometheanbe.ttf", 30.0f*IPTL());
		_finalMessageLabel.Position = new CGPoint(winSize.width*PERCENTAGE_X, _secondMessageLabel.Position.y - 40.0f*IPTL());
		addChild(_finalMessageLabel, 1);
		_finalMessageLabel.setVisible(false);
		
		text = _finalMessageLabel.ContentSize;
		
		if( text.width > _contentMaxWidth )
			_contentMaxWidth = (int)text.width;
		
		_contentMaxHeight += (int)(_secondMessageLabel.Position.y-_finalMessageLabel.Position.y);
		
		//create reward image
		_rewardImage = CCSprite.spriteWithSpriteFrameName("popUpUnlock.png");
		_rewardImage.Position = new CGPoint(winSize.width*PERCENTAGE_X, _finalMessageLabel.Position.y - 100.0f*IPTL());
		addChild(_rewardImage, 1);
		_rewardImage.setVisible(false);
		
		_contentMaxHeight += (int)(_finalMessageLabel.Position.y - _rewardImage.Position.y);

		// The width is reduced by 200 for every language except "zh".
		_contentMaxWidth -= CurrentLanguage=="zh" ? 0 : 200;
	}
	
	public virtual object initWithColor(ccColor4B color, ccColor4B end, CGPoint v, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		// The base popup is centred on the screen point scaled by PERCENTAGE_X and PERCENTAGE_Y.
		base.initWithColor(color, end, v, new CGPoint((winSize.width * PERCENTAGE_X), (winSize.height * PERCENTAGE_Y)), invocation);
		
		if (this != null)
		{
			createContent(winSize);
			// The frame is sized from the _contentMax values computed in createContent.
			updateFrameSize();
		}

		return this;
	}
	
	public override void onExit()
	{
		base.onExit();
	}
	
	public override void dealloc()
	{
		base.dealloc();
	}
	
	public override void createMenuAtPosition(CGPoint pos)
	{
		NSMethodSignature sig = null;
		sig = base.methodSignatureForSelector(new SEL("acceptPressed"));
		NSInvocation invocation = null;
		// The invocation is built from acceptPressed's signature and then pointed at this object's
		// acceptPressed.
		invocation = NSInvocation.invocationWithMethodSignature(sig);
		invocation.setTarget(this);
		invocation.setSelector(new SEL("acceptPressed"));
		
		CGSize winSize = Utils.winSize();
		_menu = CCMenu.menuWithItems(null);
		_menu.Position = CGPoint.Zero;
		
		// The button is 35% of the screen width and 90 scaled points tall. It is placed at 17% of
		// the screen height, using pos only for x.
		CGSize size = new CGSize ((float)(winSize.width * 0.35f), 90.0f*IPTL());
		_acceptButton = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText( GET_TEXT("consumablesMenu_unlockButton"));
		_acceptButton.setupPosition( new CGPoint(pos.x, (float)(winSize.height*0.17f)), new CGPoint(0.5f, 0.5f), this, _menu, size, 1);
		_acceptButton.MenuItem.DrawArea = DRAW_AREAS;
		_acceptButton.ClickInvocation = invocation;
		// The button and its menu both start hidden.
		_acceptButton.Visible = false;
		
		addChild(_menu, 1);
		_menu.setVisible(false);
	}
	
	public override void acceptPressed()
	{
		// Touch is disabled first, so further taps are ignored while the finish invocation runs.
		_menu.setIsTouchEnabled(false);
		SoundUtils.sharedSoundUtils().playEffect("clickIn");
		_finishInvocation.invoke();
	}
}
