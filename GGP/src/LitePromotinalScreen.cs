/*
 * Shows a modal upsell panel with a countdown, rotating screenshots with captions, and buy-now and
 * buy-later buttons. A factory method builds the node through initFinal, which lays out the panel,
 * pauses the game layer, registers a back-button callback and starts two repeating timers. The
 * one-second timer counts down and then enables buy-later; the two-second timer cycles the
 * screenshot and caption. Closing plays an out animation whose callback either just removes the
 * panel or ends the game and returns to the main menu. The node that hosts the panel can also
 * remove it through removeFromScene.
 */
using System;
using Cocos2D;

public class LitePromotinalScreen : CCNode
{
        /**********************************/
        /****  Instance Variables  ********/
	    protected NSTimer _countdownTimer;
	    protected NSTimer _switchImageTimer;
        protected CCLabelTTF _countdownLabel;
        protected CCLabelTTF _promoLabel;
        /// <summary>
        /// Countdown step counter: each timerFired call adds one, the label shows 11 - _tick, and
        /// reaching 12 ends the countdown.
        /// </summary>
        protected int _tick;
        /// <summary>
        /// When true, closing ends the current game and switches to the main menu instead of only
        /// removing the panel.
        /// </summary>
        protected Boolean _final;
        protected CCMenu _menu;
        protected FramedSprite _bg;
        protected MonstersGenericButton _buyLater;
        /// <summary>
        /// _frame is the large black area behind the screenshots; _smallFrame is the strip that
        /// holds the caption and sets the caption's width limit.
        /// </summary>
        protected FramedSprite _frame;
        protected FramedSprite _smallFrame;
        protected CCColorLayer _blackLayer;
    
        /**********************************/
	private static CGPoint lccp2(float x, float y) { return new CGPoint(x * 2.13f  * global.IPTL(),  y * 2.13f  * global.IPTL()); }

        // The node that this is added to should handle the timer and removing of the promotional screen
        public static Boolean removeFromScene(CCNode node)
        {
                // The panel tags itself with kPromotionalScreenTag in initFinal, so a lookup by
                // that tag finds it among the node's children; returns false when no panel is
                // present.
                CCNode curPromo = node.getChildByTag(kPromotionalScreenTag);
                if (curPromo != null)
                {
                        // Uses the same pause key that initFinal passed to pause(), which releases
                        // that pause before the node is torn down.
                        Manager.sharedManager().GameLayer.PauseSystem.unpause("LitePromotinalScreenPause");
                        curPromo.removeFromParentAndCleanup(true);
                        return true;
                }
                else
                {
                        return false;
                }
        }

        public static Object promotionalScreen()
        {
                // Not final, with the default 10-second countdown, so buy-later stays disabled
                // until the countdown finishes.
                return new LitePromotinalScreen().initFinal(false).autorelease();
        }

        public static Object promotionalScreenFinal()
        {
                // Final variant: closing goes to the main menu, and the taller end-of-trial layout
                // with the "Trial mode limit reached" line is used.
                return new LitePromotinalScreen().initFinal(true, 10, "", true).autorelease();
        }

        public static Object promotionalScreenNoCountDown(string launchSource, Boolean isEndOfTrial = false)
        {
            // A countdown of 0 makes initFinal set _tick to 11, so the first timerFired call
            // reaches 12 and enables buy-later at once.
            return new LitePromotinalScreen().initFinal(false, 0, launchSource, isEndOfTrial).autorelease();
        }

		public string urlString()
		{
			string url = null;

                return url;
        }

        private string launchSource = "";
        
        /// <summary>
        /// Static, so the screenshot position carries over between panel instances; initFinal
        /// decrements it and the first switchImageAndText call increments it, so a new panel starts
        /// on the last image shown.
        /// </summary>
        private static int _imgIdx = 1;
        const int kPromotionalScreenTag = 94432364;
       
        public void close()
        {
                SoundUtils.sharedSoundUtils().playEffect("clickOut");
                CCFiniteTimeAction callback = null;
                // The chosen selector is run as the callback of the out animation, so the panel is
                // only removed or replaced by the menu after the animation.
                if (_final)
                {
                        callback = (CCFiniteTimeAction)CCCallFunc.actionWithTarget(this, new SEL("goToMenu"));
                }
                else
                {
                        callback = (CCFiniteTimeAction)CCCallFunc.actionWithTarget(this, new SEL("remove"));
                }
                
                Utils.addMessageBoxOutAnimation(_bg, callback);
                // Fades the dimming layer back from alpha 220 to 0 over the same 0.24 seconds it
                // took to fade in.
                _blackLayer.runAction(CCFadeTo.actionWithDuration(0.24f, 0));
        }

        public void remove()
        {
                // Timers are invalidated and nulled before removal; the dealloc() call below
                // checks both for null, so they are not invalidated twice.
                if (_countdownTimer != null)
                {
                        _countdownTimer.invalidate();
                }

                if (_switchImageTimer != null)
                {
                        _switchImageTimer.invalidate();
                }

                _countdownTimer = null;
                _switchImageTimer = null;

                this.removeFromParentAndCleanup(true);
                BackCallbackManager.sharedManager().removeCallback(this, null);
                // dealloc also releases the game-layer pause and removes the back callback again.
                dealloc();
        }

        public void goToMenu()
        {
                if (Manager.sharedManager().GameLayer != null)
                {
                        // A game layer may not exist, so endGame is only called when one is
                        // present.
                        Manager.sharedManager().GameLayer.endGame();
                }
                Manager.sharedManager().MenuManager.switchToMainMenu();
                // If the tutorial has not been shown yet, it is reset before the panel goes away.
                if (!Savegame.sharedSavegame().ShowedTutorial)
                {
                        TutorialManager.sharedTutorialManager().reset();
                }
                remove();
        }

        public void buyNow()
        {
                Utils.doPurchaseFullGame();
                // close() picks goToMenu or remove from _final, so buying from the final panel
                // also leaves the game.
                close();

                // The event source is "UpsellDialog" on its own when launchSource is empty,
                // otherwise "UpsellDialog-" followed by the source, e.g. "UpsellDialog-Pause".
                FlurryAPI.logEvent(
                    "BUY_FULL",
                    NSDictionary.dictionaryWithObjectsAndKeys(
                        String.IsNullOrEmpty(launchSource) ? "UpsellDialog" : "UpsellDialog-" + launchSource, "source", null));
        }

        public void buyLater()
        {
                close();
        }

        public void switchImageAndText(Object info)
        {
                string[] msgs = {
                    NSObject.NSLocalizedString("endless fun", ""),
                    NSObject.NSLocalizedString("many characters", ""),
                    NSObject.NSLocalizedString("friend leaderboards", ""),
                    NSObject.NSLocalizedString("dozens of achievements", ""),
                    NSObject.NSLocalizedString("amazing graphics", "")
                };
                _imgIdx++;
                // Tag 4200 marks the current screenshot; the old one fades out for 0.2 s, waits
                // 0.1 s and removes itself while the new one is already fading in.
                if (_bg.getChildByTag(4200) != null)
                {
                        _bg.getChildByTag(4200).runAction(CCSequence.actions(CCFadeOut.actionWithDuration(0.2f),
                                CCDelayTime.actionWithDuration(0.1f),
                                RemoveFromParentAction.action(), null));
                }

                // Screenshots are numbered 1 to 5: _imgIdx % 5 + 1 maps _imgIdx 1 to file 2 and
                // _imgIdx 4 to file 5, and _imgIdx 5 wraps around to file 1.
                string imgName = Utils.sharedResourcePath(NSString.stringWithFormat("Upsell_Screenshot%d.png", _imgIdx % 5 + 1));
                CCSprite img = CCSprite.spriteWithFile(imgName);
                img.Scale = 0.5f;
                img.Position = _frame.Position;
                img.runAction(CCFadeIn.actionWithDuration(0.2f));
                _bg.addChild(img, 1, 4200);
                // Caption and image share _imgIdx, so caption msgs[k % 5] always appears with
                // screenshot k % 5 + 1.
                _promoLabel.setString(msgs[_imgIdx % msgs.Length]);

                float targetSize = _smallFrame.ContentSize.width - 25;
                // Captions wider than the strip minus 25 units are scaled down proportionally,
                // e.g. a 550-wide label in a 475 target gets scale 475/550 ≈ 0.86; narrower ones
                // are reset to 1 so an earlier shrink does not carry over.
                if (_promoLabel.ContentSize.width > targetSize)
                {
                        _promoLabel.Scale = (targetSize /
                                             _promoLabel.ContentSize.width);
                }
                else
                {
                        _promoLabel.Scale = 1;
                }
        }

        /// <summary>
        /// Vertical offset for the button labels, moved further down for the zh-cn culture and
        /// scaled by global.IPTL().
        /// </summary>
        static float LABEL_Y_OFFSET { get {  return (NSObject.CurrentCultureName=="zh-cn" ? -32f : -12f) * global.IPTL(); } }

        public void timerFired(Object info)
        {
                _tick = _tick + 1;
                // At tick 12 the numeric countdown label is replaced with a new label holding the
                // buy-later text, sized to the button, and the button is enabled.
                if (_tick == 12)
                {
                        _bg.removeChild(_countdownLabel, true);
                        _countdownLabel = null;
                        _countdownLabel = CCLabelTTF.labelWithString(global.BUY_LATER_TEXT, _buyLater.ContentSize, UITextAlignment.UITextAlignmentCenter, "prometheanbe.ttf",			                                          50 * global.IPTL());
					if (NSObject.CurrentCultureName != "zh-cn")
					{
						// Width fitting is skipped for zh-cn, as it is for the buy-now label.
						Utils.FitTextToWidth(_countdownLabel, 200);
					}
                        _countdownLabel.Position = NSObject.ccpAdd(_buyLater.Position, new CGPoint(0, LABEL_Y_OFFSET));
                        _countdownLabel.Color = new ccColor3B(103, 27, 27);
                        _countdownLabel.Opacity = 0;
                        _countdownLabel.runAction(CCFadeIn.actionWithDuration(0.4f));
                        _bg.addChild(_countdownLabel, 3);
                        _buyLater.IsEnabled = true;
                        // The first timerFired call comes from initFinal, which schedules
                        // _countdownTimer first, so the timer exists here even when the countdown
                        // ends on that first call.
                        _countdownTimer.invalidate();
                        _countdownTimer = null;
                }
                else if (_countdownLabel != null)

                {
                        // Runs on ticks 1 to 11, so with a 10-second countdown the label shows 10,
                        // 9 … 0, one value per second.
                        _countdownLabel.setString(NSString.stringWithFormat("%d", 11 - _tick));
                }
        }

    public virtual Object initFinal(Boolean f, int countdownSeconds = 10, string launchSource = "", Boolean isEndOfTrial = false)
        {
                // All setup runs only when init() succeeds; otherwise the uninitialized object is
                // returned.
                if (init() != null)
                {
                        this.launchSource = launchSource;
                        LitePromotinalScreen._imgIdx--;
                        // The tick starts so that 12 is reached countdownSeconds + 2 calls later;
                        // e.g. 10 seconds gives 0, and the first call shows "10". A countdown of 0
                        // gives 10, which is moved to 11 so the first call skips the "0" display
                        // and goes straight to the buy-later state.
                        _tick = 10 - countdownSeconds;

                        if (_tick == 10)
                        {
                                _tick = 11;
                        }

                        _menu = CCMenu.menuWithItems(null);
                        _menu.Position = CGPoint.Zero;
                        _menu.AnchorPoint = CGPoint.Zero;
                        addChild(_menu, 10);

                        // An AbsorbMenuItem with DrawArea false is added to the menu at z-order
                        // 1000, above the two buttons.
                        CallbackButtonMenuItem item = (CallbackButtonMenuItem)new AbsorbMenuItem().init();
                        _menu.addChild(item, 1000);
                        item.DrawArea = false;

                        _bg = FramedSpriteCache.sFramedSpriteWithName("FramedSprite1Desc");

                        addChild(_bg, -5);
                        _bg.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        _bg.Position = CGPoint.Zero;
                        CGSize winSize = Utils.winSize();
                        // The end-of-trial layout is 100 units taller, scaled by IPTL, to make
                        // room for the extra trial line placed 50 units above the headline.
                        _bg.requestSize(new CGSize(winSize.width * 0.75f,
                                                   (isEndOfTrial ? 670 : 570) * global.IPTL()), 2);

                        _final = f;
                        _frame = FramedSpriteCache.sFramedSpriteWithName("FramedSpriteSmallDesc");
                        _smallFrame = FramedSpriteCache.sFramedSpriteWithName("FramedSpriteSmallDesc");

                        _frame.Position = new CGPoint(0, 80 * global.IPTL());
                        _smallFrame.Position = new CGPoint(0, -90 * global.IPTL());
                        _frame.AnchorPoint = _smallFrame.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        _frame.Color = _smallFrame.Color = new ccColor3B(0, 0, 0);
                        _frame.requestSize(new CGSize(361 * global.IPTL(), 240 * global.IPTL()), 2);

			float smallSize = 500;
			if (NSObject.CurrentLanguage != "en")
			{
				// The caption strip is wider for any language other than English.
				smallSize = 590; // for longer translated upsell words.
			}
			_smallFrame.requestSize(new CGSize(smallSize * global.IPTL(), 51 * global.IPTL()), 1);

                        _bg.addChild(_frame);
                        _bg.addChild(_smallFrame, 2);

                        MonstersGenericButton buyNow = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(" ");
                        buyNow.setupPosition(new CGPoint(165 * global.IPTL(), -185 * global.IPTL()), new CGPoint(0.5f, 0.5f), _bg, _menu, new CGSize(350 * global.IPTL(), 120 * global.IPTL()), 1);
                        buyNow.MenuItem.DrawArea = false;
                        buyNow.setFrameColor(new ccColor3B(50, 220, 50));
                        buyNow.ClickInvocation = Utils.createInvocationforSelector(new SEL("buyNow"), this);
                        CCLabelTTF buyNowLabel = CCLabelTTF.labelWithString(global.BUY_NOW_TEXT, buyNow.ContentSize, UITextAlignment.UITextAlignmentCenter, "prometheanbe.ttf", 50 * global.IPTL());
						if (NSObject.CurrentCultureName != "zh-cn")
						{
							Utils.FitTextToWidth(buyNowLabel, 200);
						}
                        buyNowLabel.Position = NSObject.ccpAdd(buyNow.Position, new CGPoint(0, LABEL_Y_OFFSET));
                        _bg.addChild(buyNowLabel, 4);

                        // The buy-later button mirrors buy-now across the vertical centre line and
                        // shares its size, and is retained because it is kept in a field.
                        _buyLater = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(" ").retain();
                        _buyLater.MenuItem.DrawArea = false;
                        _buyLater.setupPosition(new CGPoint(-buyNow.Position.x, buyNow.Position.y), new CGPoint(0.5f, 0.5f), _bg, _menu, buyNow.ContentSize);
                        // Disabled until timerFired reaches tick 12; backButtonPressed checks this
                        // same flag.
                        _buyLater.IsEnabled = false;
                        _buyLater.ClickInvocation = Utils.createInvocationforSelector(new SEL("buyLater"), this);
                        // Placeholder countdown label on the buy-later button; timerFired fills in
                        // the digits and later replaces it.
                        _countdownLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat(" "), "prometheanbe.ttf", 60 * global.IPTL());
                        _countdownLabel.Position = _buyLater.Position;

                        _promoLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat(" "),
                                                                 "prometheanbe.ttf", 30 * global.IPTL());
                        _promoLabel.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        _promoLabel.Position = _smallFrame.Position;

                        _bg.addChild(_countdownLabel, 3);
                        _bg.addChild(_promoLabel, 3);

			CCLabelTTF upgradeLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat(NSObject.NSLocalizedString("Get Full Version Now!", ""))
			                                                     , "prometheanbe.ttf",
									(NSObject.CurrentCultureName == "zh-cn" ? 60 : 40) * global.IPTL());
                        upgradeLabel.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        upgradeLabel.Position = new CGPoint(0 * global.IPTL(), 235 * global.IPTL());
			 Utils.FitTextWidth (upgradeLabel, _bg, 75);
                        _bg.addChild(upgradeLabel, 3);

                        if (isEndOfTrial) {
                            CCLabelTTF trialLabel = CCLabelTTF.labelWithString(
					NSString.stringWithFormat(NSObject.NSLocalizedString("Trial mode limit reached", "")),
						"prometheanbe.ttf",
                                (NSObject.CurrentCultureName == "zh-cn" ? 60 : 40) * global.IPTL());
							trialLabel.AnchorPoint = new CGPoint(0.5f, 0.5f);
							trialLabel.Position = NSObject.ccpAdd(upgradeLabel.Position, new CGPoint(0 * global.IPTL(), 50 * global.IPTL()));
							Utils.FitTextWidth(trialLabel, _bg, 75);
							trialLabel.setColor(new ccColor3B(50, 220, 50));

                                    _bg.addChild(trialLabel, 3);
                        }

                        // Both timers must exist before the direct timerFired call below, because
                        // that call can invalidate _countdownTimer right away.
                        _countdownTimer = NSTimer.scheduledTimerWithTimeInterval(1, this, new SEL("timerFired"), null, true);
                        _switchImageTimer = NSTimer.scheduledTimerWithTimeInterval(2, this, new SEL("switchImageAndText"), null, true);
                        // The direct calls fill the countdown and the first screenshot and caption
                        // immediately instead of after the first 1 s and 2 s intervals.
                        timerFired(null);
                        switchImageAndText(null);

                        Position = new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f);
                        Utils.addMessageBoxInAnimation(_bg, null);
                        // The panel starts at scale 0, and the dimming layer fades from alpha 0 to
                        // 220 over 0.24 s.
                        _bg.Scale = 0;
                        _blackLayer = CCColorLayer.layerWithColor(new ccColor4B(0, 0, 0, 0), winSize.width, winSize.height);
                        _blackLayer.IsRelativeAnchorPoint = true;
                        addChild(_blackLayer, -6);
                        _blackLayer.setOpacity(0);
                        _blackLayer.runAction(CCFadeTo.actionWithDuration(0.24f, 220));

                        if (Manager.sharedManager().GameLayer != null)
                        {
                                // Pauses the game under the key "LitePromotinalScreenPause";
                                // removeFromScene and dealloc unpause with the same key.
                                Manager.sharedManager().GameLayer.PauseSystem.pause("LitePromotinalScreenPause", true, true, false);
                        }
                        // The tag lets removeFromScene find this panel among its parent's
                        // children.
                        Tag = kPromotionalScreenTag;

                        BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), null);


                }
                        return this;
        }

        public override void dealloc()
        {
                // Repeats the cleanup in remove() so that timers and the pause are also released
                // when dealloc runs by another path.
                if (_countdownTimer != null)
                {
                        _countdownTimer.invalidate();
                }

                if (_switchImageTimer != null)
                {
                        _switchImageTimer.invalidate();
                }
                if (Manager.sharedManager().GameLayer != null)
                {
                        Manager.sharedManager().GameLayer.PauseSystem.unpause("LitePromotinalScreenPause");
                }

                BackCallbackManager.sharedManager().removeCallback(this, null);
                base.dealloc();
        }

        public void backButtonPressed()
        {
                // The back button is ignored until buy-later is enabled, so the countdown cannot
                // be skipped with it.
                if (_buyLater.IsEnabled)
                {
                        close();
                }
        }

}
