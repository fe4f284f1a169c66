/*
 * Specialises RewardPopup for a level-up. It lays out a star, the level title, reward text, a coin
 * amount, a coin image and a looping shine animation at 70% across the screen, then grows the base
 * frame to fit. On accepting every fourth level it may first show a system message box asking for
 * a rating. That bookkeeping lives in the savegame's RequestForReviewData plus a static
 * once-per-session flag. The answer is recorded, and only then does the base acceptPressed run, on
 * the main thread.
 */
using System;
using System.Runtime.CompilerServices;
using Cocos2D;
using Microsoft.Xna.Framework.GamerServices;

public class LevelUpRewardPopup : RewardPopup, RENRETIXAnimationProtocol
{
	protected CCLabelTTF _titleLabel;
	protected CCLabelTTF _rewardLabel;
	protected CCLabelTTF _priceLabel;
	protected CCSprite _rewardImage;
	protected CCSprite _starImage;
	protected RENRETIXAnimationNode _starsAnim;
	/// <summary>
	/// Static, so it lasts for the whole process: once any instance shows the rating prompt, no
	/// later instance shows it again.
	/// </summary>
	private static bool _shownInSession;
	public static float PERCENTAGE_X
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return 0.7f;
		}
	}
	public static float PERCENTAGE_Y
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return 0.6f;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, NSInvocation invocation)
	{
		// Same color at both ends with vector (0, -1), which makes the gradient flat.
		return new LevelUpRewardPopup().initWithColor(color, color, new CGPoint(0f, -1f), invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, ccColor4B end, CGPoint v, NSInvocation invocation)
	{
		return new LevelUpRewardPopup().initWithColor(color, end, v, invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual object initWithColor(ccColor4B color, ccColor4B end, CGPoint v, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		// Calls the base five-argument initialiser with the position at (0.7, 0.6) of the screen,
		// which builds the frame, menu and rays. Content is added afterwards, and updateFrameSize
		// must follow createContent because it pads and applies the accumulated sizes.
		this.initWithColor(color, end, v, new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, winSize.height * LevelUpRewardPopup.PERCENTAGE_Y), invocation);
		if (this != null)
		{
			this.createContent(winSize);
			this.updateFrameSize();
		}
		return this;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onExit()
	{
		// The shine animation is stopped and its delegate cleared before removal, so no end
		// callback reaches this popup after it has left the scene.
		if (this._starsAnim != null)
		{
			this._starsAnim.stop();
			this._starsAnim.Delegate = null;
			this._starsAnim.removeFromParentAndCleanup(true);
			this._starsAnim = null;
		}
		base.onExit();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void dealloc()
	{
		base.dealloc();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void createContent(CGSize winSize)
	{
		// Clears the margins that the base createFrame already added, so updateFrameSize pads the
		// content size only once.
		this._contentMaxWidth = 0;
		this._contentMaxHeight = 0;
		this._starImage = CCSprite.spriteWithSpriteFrameName("popUpStar.png");
		this._starImage.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, winSize.height * LevelUpRewardPopup.PERCENTAGE_Y + 130f * global::@global.IPTL());
		base.addChild(this._starImage, 1);
		this._starImage.setVisible(false);
		string text = NSString.stringWithFormat(global::@global.GET_TEXT("consumablesMenu_levelFormat"), new object[]
		{
			Utils.sharedUtils().formattedNumberStringFromInt(Savegame.sharedSavegame().PlayerLevel + 1)
		});
		this._titleLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 49f * global::@global.IPTL());
		this._titleLabel.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, this._starImage.Position.y - 70f * global::@global.IPTL());
		base.addChild(this._titleLabel, 1);
		this._titleLabel.setVisible(false);
		CGSize contentSize = this._titleLabel.ContentSize;
		this._contentMaxWidth = (int)contentSize.width;
		// Height accumulates the vertical gaps between consecutive elements: star to title 70,
		// title to reward 60, reward to amount 40 and amount to coins 100, each × IPTL(). With
		// IPTL() of 1 the total is 270 before margins, and each gap is truncated to int
		// separately.
		this._contentMaxHeight += (int)(this._starImage.Position.y - this._titleLabel.Position.y);
		text = global::@global.GET_TEXT("levelUpMenu_reward");
		this._rewardLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 42f * global::@global.IPTL());
		this._rewardLabel.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, this._titleLabel.Position.y - 60f * global::@global.IPTL());
		base.addChild(this._rewardLabel, 1);
		this._rewardLabel.setVisible(false);
		contentSize = this._rewardLabel.ContentSize;
		// Width keeps the widest label, truncated to int before comparing.
		if ((int)contentSize.width > this._contentMaxWidth)
		{
			this._contentMaxWidth = (int)contentSize.width;
		}
		this._contentMaxHeight += (int)(this._titleLabel.Position.y - this._rewardLabel.Position.y);
		text = NSString.stringWithFormat("+ %@", new object[]
		{
			Utils.sharedUtils().formattedNumberStringFromInt(1000)
		});
		this._priceLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 42f * global::@global.IPTL());
		this._priceLabel.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, this._rewardLabel.Position.y - 40f * global::@global.IPTL());
		base.addChild(this._priceLabel, 1);
		this._priceLabel.setVisible(false);
		contentSize = this._priceLabel.ContentSize;
		if ((int)contentSize.width > this._contentMaxWidth)
		{
			this._contentMaxWidth = (int)contentSize.width;
		}
		this._contentMaxHeight += (int)(this._rewardLabel.Position.y - this._priceLabel.Position.y);
		this._rewardImage = CCSprite.spriteWithSpriteFrameName("popUpCoins.png");
		this._rewardImage.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, this._priceLabel.Position.y - 100f * global::@global.IPTL());
		base.addChild(this._rewardImage, 1);
		this._rewardImage.setVisible(false);
		this._contentMaxHeight += (int)(this._priceLabel.Position.y - this._rewardImage.Position.y);
		// The shine animation sits exactly over the coin image at z 2, above the z 1 content.
		// Unlike the other elements, it is not hidden at creation.
		this._starsAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("levelUpCoinShine.renretix"));
		this._starsAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("levelUpCoinShine")).Texture;
		this._starsAnim.Delegate = this;
		this._starsAnim.Position = new CGPoint(winSize.width * LevelUpRewardPopup.PERCENTAGE_X, this._priceLabel.Position.y - 100f * global::@global.IPTL());
		base.addChild(this._starsAnim, 2);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void acceptPressed()
	{
		// The prompt is tied to the level just reached. With PlayerLevel 7, nextLevel is 8 and
		// qualifies; 6 or 9 do not. showReviewPopup is evaluated last because it records the key
		// and the session flag when it returns true.
		int nextLevel = Savegame.sharedSavegame().PlayerLevel + 1;
		string reviewKey = "LevelUpReward" + nextLevel;
		if (nextLevel >= 4 && nextLevel % 4 == 0 && this.showReviewPopup(reviewKey))
		{
			// Button 0 is the rate choice in every language, and UpdateDialogGetMBResult relies on
			// that index. The en, de and fr overrides replace the localized yes/no labels.
			string[] buttons = new string[]
			{
				NSObject.NSLocalizedString("Yes", "Message box button"),
				NSObject.NSLocalizedString("No", "Message box button")
			};
			if (NSObject.CurrentLanguage == "en")
			{
				buttons = new string[]
				{
					"Rate",
					"Not now"
				};
			}
			if (NSObject.CurrentLanguage == "de")
			{
				buttons = new string[]
				{
					"Bewerte",
					"Später"
				};
			}
			if (NSObject.CurrentLanguage == "fr")
			{
				buttons = new string[]
				{
					"Évaluation",
					"Plus tard"
				};
			}
			// The box title is a fixed string, replaced for the zh-cn culture.
			string message = "Gravity Guy 2";
			if (NSObject.CurrentCultureName == "zh-cn")
			{
				message = "重力小子2";
			}
			Guide.BeginShowMessageBox(message, NSObject.NSLocalizedString("Love Gravity Guy 2? Please rate it at the Marketplace.", ""), buttons, 0, MessageBoxIcon.None, new AsyncCallback(this.UpdateDialogGetMBResult), null);
			// Returns without calling the base acceptPressed. The message box is asynchronous, and
			// its callback finishes the accept later.
			return;
		}
		base.acceptPressed();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void UpdateDialogGetMBResult(IAsyncResult userResult)
	{
		// A null result, meaning the box was closed without choosing a button, is counted as a
		// refusal, the same as the second button.
		int? button = Guide.EndShowMessageBox(userResult);
		if (button.HasValue && button.Value == 0)
		{
			this.userPressedRate();
		}
		else
		{
			this.userPressedLater();
		}
		// The base accept step is queued onto the main thread because this method runs as the
		// message box's asynchronous completion callback.
		XnaTaskQueue.RunOnMainThread(delegate
		{
			this.callBaseAcceptPressed();
		});
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string urlString()
	{
		// Fixed identifier passed to Utils.openURL when the player chooses to rate.
		return "ShowMarketplaceReview";
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool showReviewPopup(string key)
	{
		this.urlString();
		// Blocked for the rest of the process once shown, and blocked for good for any key already
		// recorded as "k" + key.
		if (LevelUpRewardPopup._shownInSession)
		{
			return false;
		}
		if (key != null && Savegame.sharedSavegame().RequestForReviewData.objectForKey(NSString.stringByAppendingString("k", key)) != null)
		{
			return false;
		}
		// A recorded review suppresses the prompt permanently. Otherwise the prompt shows while
		// refusalCount is below the "ReviewPopup.refusalsPerVersion" system value. With a limit of
		// 3, two earlier refusals give 2 < 3 and the prompt shows; a third refusal stops it.
		if (!Savegame.sharedSavegame().RequestForReviewData.objectForKey("hasReviewed").boolValue())
		{
			int refusalCount = Savegame.sharedSavegame().RequestForReviewData.objectForKey("refusalCount").intValue();
			// A null key ignores past refusals and also skips the session flag and the key record,
			// so such a query changes nothing.
			if (key == null)
			{
				refusalCount = 0;
			}
			if (refusalCount < GlobalVariables.sharedGlobalVariables().getSystemValue("ReviewPopup.refusalsPerVersion"))
			{
				if (key != null)
				{
					LevelUpRewardPopup._shownInSession = true;
					Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithBool(true), NSString.stringByAppendingString("k", key));
				}
				return true;
			}
		}
		return false;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void userPressedLater()
	{
		// Each refusal raises the stored count by one, which showReviewPopup compares against the
		// limit. It also logs a "ReviewPopup" event with outcome "Later".
		int refusalCount = Savegame.sharedSavegame().RequestForReviewData.objectForKey("refusalCount").intValue();
		Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithInt(refusalCount + 1), "refusalCount");
		FlurryAPI.logEvent("ReviewPopup", NSDictionary.dictionaryWithObjectsAndKeys(new object[]
		{
			"Later",
			"outcome",
			null
		}));
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void userPressedRate()
	{
		// Setting hasReviewed makes every later showReviewPopup call return false.
		Savegame.sharedSavegame().RequestForReviewData.setObject(NSNumber.numberWithBool(true), "hasReviewed");
		string url = this.urlString();
		FlurryAPI.logEvent("ReviewPopup", NSDictionary.dictionaryWithObjectsAndKeys(new object[]
		{
			"Rate",
			"outcome",
			null
		}));
		if (url != null)
		{
			Utils.openURL(url);
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void renretixAnimationEnded(RENRETIXAnimationNode node)
	{
	}
	/// <summary>
	/// Lets the queued delegate run RewardPopup's acceptPressed directly, skipping this class's
	/// rating check.
	/// </summary>
	private void callBaseAcceptPressed()
	{
		base.acceptPressed();
	}
}
