/*
 * Builds and runs the scene where the player picks consumables and a suit before starting a game.
 * init sets up a sprite batch, an active-consumables strip, a scrolling list with one button per
 * consumable, the frame, a coin counter, a pod animation and a suit mini menu, then subscribes to
 * notifications. Coin changes arrive as notifications and show a floating +/- label, while the
 * counter label counts up or down to the bank amount. The scene turns touches on only in
 * transitionEnded and turns them off again for back, start and unlock animations. The selection
 * observer is added or dropped as the active strip fills to three or frees a slot.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.Phone.Tasks;
using System.Net.NetworkInformation;

namespace SolteLix
{
    /// <summary>
    /// Acts as purchase delegate and animation delegate; renretixAnimationEnded serves both the
    /// menu guy and the pod animation.
    /// </summary>
    public class ConsumablesMenu : MenuScene, PurchaseDelegate, RENRETIXAnimationProtocol
    {
        #region Members
        /// <summary>
        /// Holds sprites cut from the "ConsumablesMenu" frame texture; in cocos2d every child of a
        /// batch node must use the batch node's texture, so only frames from that sheet can be
        /// added to it.
        /// </summary>
        protected CCSpriteBatchNode _batchNode;
        protected ActiveConsumablesMenu _activeConsumablesMenu;
        protected ScrollListMenu _consumablesList;
        protected CCMenu _menu;
        protected CCLabelTTF _moneyLabel;
        protected CCSprite _coin;

        protected CCSprite _cellBottom;
        protected CCSprite _cellSideR;
        protected CCSprite _cellSideL;
        protected CCSprite _cellTop;
        protected CCSprite _topCell;
    
        protected CCSprite _scrollBar;
        protected CCSprite _scroller;

        protected int _coinsUsed;
        /// <summary>
        /// Cached coin amount behind CurrentMoney, refreshed from the savegame in setupCoinCounter
        /// and transitionEnded and from the bank on coinAmountChanged; the counter label reads the
        /// bank directly through getCurrentMoney instead.
        /// </summary>
        protected int _currentMoney;
        /// <summary>
        /// Guard flag so registerForConsumableNotification adds the consumableSelected observer at
        /// most once until unregisterForConsumableNotification clears it.
        /// </summary>
        protected bool _registeredForConsumableNotification;
        protected RENRETIXAnimationNode _podAnim;
        /// <summary>
        /// Sound id of the scan loop returned by playEffect; zero means no loop has been started,
        /// which dealloc and onExit test before calling stopLoop.
        /// </summary>
        protected int _loopSoundId;

        /// <summary>
        /// Number of pod animation runs still pending: addedRemovedConsumable raises it and
        /// renretixAnimationEnded lowers it, stopping the pod only when it reaches zero.
        /// </summary>
        protected int _animCount;
        protected UnlockRewardPopup _popup;

        protected BuySuitMenu _suitMiniMenu;
        #endregion

        // Properties

        public CCSpriteBatchNode BatchNode
        {
            get
            {
                return batchNode();
            }
            set
            {
                setBatchNode(value);
            }
        }
        public CCSpriteBatchNode batchNode() { return _batchNode; }
        public void setBatchNode(CCSpriteBatchNode batchNode)
        {
            _batchNode = batchNode;
        }
        /// <summary>
        /// Returns the cached _currentMoney field, which can differ from the live bank amount shown
        /// on the label.
        /// </summary>
        public int CurrentMoney
        {
            get
            {
                return currentMoney();
            }
        }
        public int currentMoney() { return _currentMoney; }

        public override object init()
        {
            // The order below matters: the list must exist before
            // registerForConsumableNotification, which sets the list's callback target, and
            // setupCoinCounter must run before any money notification, because the popup label
            // copies _moneyLabel's position.
            if (base.init() != null)
            {
                // batch node
                FrameResource vr = (FrameResource)ResourceManager.sharedResourceManager().getResource("ConsumablesMenu");
                BatchNode = CCSpriteBatchNode.batchNodeWithTexture(vr.Texture);
                addChild(_batchNode, 7);

                // active consumables
                createActiveConsumableMenu();

                // consumables
                Manager.sharedManager().initConsumablesManager();
                // The consumables manager is initialised just before its list is read, so the
                // buttons reflect its current set of consumables.
                NSMutableArray consumables = Manager.sharedManager().ConsumablesManager.getAllConsumables();
                NSMutableArray consumablesList = NSMutableArray.array();
                foreach(Consumable current_c in consumables)
                {
                    // One button per consumable, each 530 by 284 units scaled by IPTL, with this
                    // scene as delegate so the buttons can reach canSelectConsumables,
                    // askForUnlock and the other public helpers.
                    ConsumableListButton button =
                        (ConsumableListButton)(new ConsumableListButton().initWithConsumable(current_c, new CGSize(530 * global.IPTL(), 284 * global.IPTL())));
                    button.Delegate = this;
                    consumablesList.addObject(button);
                }

                var size = Utils.winSize();

                var listSize = new CGSize(530 * global.IPTL(), 426 * global.IPTL());
                // With IPTL at 1 and a 1280 by 720 window, x is 1280 - 590 + 265 = 955 and y is
                // 360 + 211 = 571, the same height at which setupConsumablesList places the top
                // frame piece.
                var listPos = new CGPoint(size.width - 590 * global.IPTL() + listSize.width * 0.5f, size.height * 0.5f + 211f * global.IPTL());
                _consumablesList = (ScrollListMenu)(new ScrollListMenu().initWithPosition(listPos, new CGPoint(0f, 1f),
                    listSize, consumablesList, this));
                // The list stays untouchable until transitionEnded enables it, so nothing can be
                // picked while the scene slides in.
                _consumablesList.IsTouchEnabled = false;
                addChild(_consumablesList, 6);
                // Each change in the list's view calls listScrolledWithDrag, which moves the
                // scroller sprite along the scroll bar.
                _consumablesList.ViewChangedCallback.Selector = new SEL("listScrolledWithDrag");
                _consumablesList.ViewChangedCallback.Target = this;

                // menu
                setupMenu();
                setupTopLabelAsPlayerLevel();
                setupActiveList();
                setupConsumablesList();

                // coins
                setupCoinCounter();

                createPodAnimation();

                registerOnNotifications();

                createMiniSuitMenu();

                _loopSoundId = 0;
                // The flag is cleared right before the call so registration really happens during
                // init.
                _registeredForConsumableNotification = false;
                registerForConsumableNotification();

                // Every observer added here and in registerOnNotifications is removed only by the
                // removeObserver call in dealloc.
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("cloneAdded"), "BUY_CLONE", null);
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("triggerRewardPopup"), "finishedUnlockAnim", null);
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("disableTouches"), "startUnlockAnim", null);
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("receivedPack"), "receivedPack", null);
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("coinsRefunded"), "coinsRefunded", null);
            }
            return this;
        }

        public override void dealloc()
        {
            // Only a loop that was started has a nonzero id worth fading.
            if (_loopSoundId != 0)
            {
                stopLoop();
            }
            if (_podAnim != null)
            {
                // The pod's delegate is cleared before the pod is stopped and removed, so the node
                // no longer refers back to this scene.
                _podAnim.Delegate = null;
                _podAnim.stop();
                _podAnim.stopAllActions();

                _podAnim.removeFromParentAndCleanup(true);
                _podAnim = null;
            }

            this.removeFromParentAndCleanup(true);

            NSNotificationCenter.defaultCenter().removeObserver(this);

            global.SAFE_RELEASE_VAR<ActiveConsumablesMenu>(ref _activeConsumablesMenu, true);
            // Both child menus are released through their fields, which also sets those fields to
            // null for any later access.
            global.SAFE_RELEASE_VAR<ScrollListMenu>(ref _consumablesList, true);
            base.dealloc();
        }
        
        /// <summary>
        /// Covers go on z 7, the same layer as the frame sprites and the coin counter.
        /// </summary>
        public override void addTopCover(CCSprite coverTop)
        {
            addChild(coverTop, 7);
        }
        
        public override void addBottomCover(CCSprite coverBottom)
        {
            addChild(coverBottom, 7);
        }

        /// <summary>
        /// These three observers stay active for the scene's lifetime, unlike the
        /// consumableSelected observer, which is toggled as slots fill.
        /// </summary>
        public void registerOnNotifications()
        {
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("consumableReturned"), "consumableReturned", null);
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("updateMoneyFromBank"), "coinAmountChanged", null);
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("consumableRemovedFromList"), "consumableRemoveFromList", null);
        }

        public void createPodAnimation()
        {
          
            _podAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(
                Utils.sharedResourcePath("scanMachine.renretix"));
            _podAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("Pod")).Texture;
            _podAnim.Delegate = this;
            // _podOffsetX shifts the pod horizontally; setupActiveList applies the same offset to
            // keep the strip aligned with the pod.
            _podAnim.Position = new CGPoint(215 * global.IPTL() + _podOffsetX, 238 * global.IPTL());
            // The pod starts stopped and plays only when addedRemovedConsumable reports the first
            // pending animation.
            _podAnim.stop();
            addChild(_podAnim, 5);

            _animCount = 0;
        }

        public void setupActiveList()
        {
            var winSize = Utils.winSize();
            // the cell is 320 after scale!
            float xOffset = (float)_podOffsetX;
            // A nonzero pod offset adds another 8 units; with IPTL 1 and an offset of 10, the
            // background starts at 48 + 18 = 66 instead of 48.
            if (_podOffsetX != 0)
            {
                xOffset += 8 * global.IPTL();
            }

            CCSprite bgDarker = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesDarkerBackground.png");
            // The darker background is stretched to exactly 320 units wide whatever its frame
            // width, so it spans x 48 to 368 before the offset.
            bgDarker.ScaleX = 320 * global.IPTL() / bgDarker.ContentSize.width;
            bgDarker.Position = new CGPoint(48 * global.IPTL() + xOffset, winSize.height - 69 * global.IPTL());
            bgDarker.AnchorPoint = new CGPoint(0, 1);
            _batchNode.addChild(bgDarker);

            float lockArmY = winSize.height - 88 * global.IPTL();

            // left arm
            CCSprite leftArm = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesArm.png");
            // Anchored at its top-right corner, so the left arm ends at x 70 and the right arm,
            // anchored at its top-left corner, starts at x 346, mirroring each other inside the
            // 320-unit background.
            leftArm.AnchorPoint = new CGPoint(1, 1);
            leftArm.Position = new CGPoint(70 * global.IPTL() + xOffset, lockArmY);
            leftArm.FlipX = true;
            _batchNode.addChild(leftArm, 5);
            
            // right arm
            CCSprite rightArm = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesArm.png");
            rightArm.AnchorPoint = new CGPoint(0, 1);
            rightArm.Position = new CGPoint(346 * global.IPTL() + xOffset, lockArmY);
            // Unlike the left arm, this arm is added to the scene itself rather than to the batch
            // node, at z 5.
            addChild(rightArm, 5);
        }

        public void setupConsumablesList()
        {
            var winSize = Utils.winSize();
            // Reference corner of the frame: 622 units from the right edge and 250 units below the
            // window centre; the left side and both horizontal pieces start from this x.
            CGPoint pos = new CGPoint(winSize.width - 622 * global.IPTL(), winSize.height * 0.5f - 250 * global.IPTL());

            // side right
            _cellSideR = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
            _cellSideR.Position = new CGPoint(winSize.width, pos.y);
            _cellSideR.AnchorPoint = new CGPoint(1, 0);
            _cellSideR.FlipX = true;
            _batchNode.addChild(_cellSideR, 7);

            // side left
            _cellSideL = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
            _cellSideL.Position = pos;
            _cellSideL.AnchorPoint = CGPoint.Zero;
            _batchNode.addChild(_cellSideL, 7);

            //bottom
            _cellBottom = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameBottom.png");
            // Width is widened by 17% and truncated to an integer before becoming the scale, so a
            // 500-wide frame becomes 585 (scale 1.17), while a 501-wide frame becomes 586 (scale
            // about 1.1697).
            int w = (int)((float)_cellBottom.ContentSize.width * 1.17f);
            _cellBottom.setScaleX((float)w / _cellBottom.ContentSize.width);
            _cellBottom.AnchorPoint = new CGPoint(0, 1);
            _cellBottom.Position = new CGPoint(pos.x, winSize.height * 0.5f - 215 * global.IPTL());
            _batchNode.addChild(_cellBottom, 7);

            // top
            _cellTop = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameTop.png");
            w = (int)((float)_cellTop.ContentSize.width * 1.17f);
            _cellTop.setScaleX((float)w / _cellTop.ContentSize.width);
            _cellTop.AnchorPoint = CGPoint.Zero;
            // The top piece sits at centre + 211, the same height as the list's top, so the list
            // begins right under the frame.
            _cellTop.Position = new CGPoint(pos.x, winSize.height * 0.5f + global.IPTL() * 211);
            _batchNode.addChild(_cellTop, 7);

            _topCell = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuTopFrame.png");
            _topCell.Position = new CGPoint(winSize.width - 317 * global.IPTL(), winSize.height * 0.5f + global.IPTL() * 262);
            addChild(_topCell, 7);

            // The title is raised 4 units above the top frame's centre, or 6 units when the
            // current culture is "zh-cn".
            float add = global.IPTL() * 4;
            if (NSObject.CurrentCultureName == "zh-cn")
            {
                add = global.IPTL() * 6;
            }
            
            var top = CCLabelTTF.labelWithString(global.GET_TEXT("consumablesMenu_title"),
                            "prometheanbe.ttf", 27 * global.IPTL());
            top.Position = new CGPoint(winSize.width - 312 * global.IPTL(), winSize.height * 0.5f + global.IPTL() * 262 + add);
            addChild(top, 7);

            // scroll
            _scrollBar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScroll.png");
            _scrollBar.AnchorPoint = new CGPoint(1, 0.5f);
            // Right-anchored at the inner edge of the right side piece and vertically centred on
            // it, so the bar hugs the frame's inside edge.
            _scrollBar.Position = new CGPoint(_cellSideR.Position.x - _cellSideR.ContentSize.width,
                _cellSideR.Position.y + _cellSideR.ContentSize.height * 0.5f);
            _batchNode.addChild(_scrollBar, 7);

            _scroller = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScrollPointer.png");
            // The scroller starts at the bar's top edge; with anchor (1,1) its top touches the bar
            // top, matching progress 0 in listScrolledWithDrag.
            _scroller.Position = NSObject.ccpAdd(_scrollBar.Position, new CGPoint(global.SCROLLER_OFFSET.x,
                _scrollBar.ContentSize.height * 0.5f));
            _scroller.AnchorPoint = new CGPoint(1, 1);
            _batchNode.addChild(_scroller, 7);
        }

        /// <summary>
        /// Live bank amount; the money label always animates toward this value rather than the
        /// cached field.
        /// </summary>
        public int getCurrentMoney()
        {
            return Manager.sharedManager().Bank.currentAmount();
        }

        public void coinsRefunded(NSNotification notification)
        {
            // Expects a "coins" number in userInfo and shows it as received coins.
            updateCurrentMoneyWithSound(true, true, ((NSDictionary)notification.userInfo()).objectForKey<object>("coins").intValue());
        }
        public void receivedPack(NSNotification notification)
        {
            // A received pack's "cost" is shown as a gain, not a spend.
            updateCurrentMoneyWithSound(true, true, 
                ((NSDictionary)notification.userInfo()).objectForKey<object>("cost").intValue());
        }
        public void updateCurrentMoneyWithSound(bool playSound, bool received, int cost)
        {
            // The floating label is placed from _moneyLabel before the label is rebuilt, so it
            // starts where the old counter stood.
            popupMoneyWithValue(cost, received);

            updateCurrentMoneyWithSound(playSound);
        }

        /// <summary>
        /// Shared by the counter and the floating popup labels so both render at the same size.
        /// </summary>
        static float MONEY_FONT_SIZE
        {
            get
            {
                return 22 * global.IPTL();
            }
        }

        /// <summary>
        /// Spawns a temporary label over the counter that drifts up for gains or down for spends
        /// and fades at the same time.
        /// </summary>
        public void popupMoneyWithValue(int value, bool received)
        {
            string s;
            int sign;
            if (received)
            {
                s = NSString.stringWithFormat("+%@",
                   Utils.sharedUtils().formattedNumberStringFromInt(value));
                sign = 1;
            }
            else
            {
                s = NSString.stringWithFormat("-%@",
                   Utils.sharedUtils().formattedNumberStringFromInt(value));
                sign = -1;
            }
            CCLabelTTF label = CCLabelTTF.labelWithString(s,
                "prometheanbe.ttf", MONEY_FONT_SIZE);
            label.setPosition(_moneyLabel.Position);
            label.setAnchorPoint(_moneyLabel.AnchorPoint);
            addChild(label, 12);

            // Moves 40 units in 0.4 s with an ease-out rate of 3, while the fade runs 0.9 s in
            // parallel, so the label stops moving well before it is fully transparent.
            CCFiniteTimeAction a = CCEaseOut.actionWithAction(
                CCMoveBy.actionWithDuration(0.4f, new CGPoint(0, 40 * global.IPTL() * sign)),
                3);

            label.runAction(CCSpawn.actions(a, CCFadeOut.actionWithDuration(0.9f), null));
        }

        /// <summary>
        /// Vertical centre shared by the counter bar, the coin and the money label.
        /// </summary>
        static float COUNTER_HEIGHT
        {
            get
            {
                return 58 * global.IPTL();
            }
        }

        public void updateCurrentMoneyWithSound(bool playSound)
        {
            // The bank amount is only the start text when no label exists yet; otherwise the old
            // label's displayed text is used.
            string s = NSString.stringWithFormat("%d", getCurrentMoney());

            if (_moneyLabel != null)
            {
                // Reading the old label's current text, even mid-count, lets the new count
                // continue from what the player sees: if it shows 1,200 and the bank now holds
                // 1,000, the new label counts 1,200 down to 1,000 over one second.
                s = _moneyLabel.@string().retain().autorelease();
                _moneyLabel.removeFromParentAndCleanup(true);
                _moneyLabel = null;
            }

            _moneyLabel = CCLabelTTF.labelWithString(
                Utils.sharedUtils().formattedNumberStringFromString(s),
                new CGSize(162 * global.IPTL(), 26 * global.IPTL()),
                UITextAlignment.Right, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf",
                MONEY_FONT_SIZE);

            // The formatted start text is parsed back to an integer for the interpolation, so
            // formattedNumberStringFromString and intFromFormattedString must agree on the format.
            InterpolateNumberLabelAction action = (InterpolateNumberLabelAction)InterpolateNumberLabelAction.actionWithDuration(
                1,
                Utils.sharedUtils().intFromFormattedString(s),
                getCurrentMoney(),
                playSound);

            _moneyLabel.runAction(action);

            // Right-anchored at the coin's x, so the number ends where the coin begins, lowered by
            // the shared font offset.
            _moneyLabel.Position = new CGPoint(_coin.Position.x, COUNTER_HEIGHT
                - global.MISSION_FONT_OFFSET_Y);
            _moneyLabel.AnchorPoint = new CGPoint(1, 0.5f);

            addChild(_moneyLabel, 7);
        }

        public void setupCoinCounter()
        {
            var winSize = Utils.winSize();
            // coin
            CCSprite bar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCointCounter.png");
            bar.AnchorPoint = new CGPoint(0, 0.5f);
            // Left-anchored 635 units from the right edge; the coin is then placed three quarters
            // of the way along the bar.
            bar.Position = new CGPoint(winSize.width - 635 * global.IPTL(), COUNTER_HEIGHT);
            this.addChild(bar, 7);

            _coin = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
            _coin.AnchorPoint = new CGPoint(0, 0.5f);
            _coin.Position = new CGPoint(bar.Position.x + bar.ContentSize.width * 0.75f,
                COUNTER_HEIGHT);
            this.addChild(_coin, 7);

            // Called with no label present (during init, or after onEnter drops it), so the first
            // count starts from the bank amount and shows no visible change.
            _currentMoney = Savegame.sharedSavegame().CoinCount;
            updateCurrentMoneyWithSound(false);
        }

        public void createActiveConsumableMenu()
        {
            // Created with touches off; transitionEnded enables it together with the list and the
            // menu.
            _activeConsumablesMenu = (ActiveConsumablesMenu)((NSObject)new ActiveConsumablesMenu()).init();
            _activeConsumablesMenu.IsTouchEnabled = false;
            addChild(_activeConsumablesMenu, 7);
        }

        public void setupMenu()
        {
            var winSize = Utils.winSize();
            // The base scene's pod setup runs before the menu is built.
            setupMenuWithPod(true, false, false);

            // The menu starts empty and untouchable; each button's setupPosition adds its item to
            // it.
            _menu = CCMenu.menuWithItems(null);
            _menu.Position = CGPoint.Zero;
            _menu.AnchorPoint = CGPoint.Zero;
            _menu.IsTouchEnabled = false;

            // play button
            CGPoint pos = new CGPoint(
                    winSize.width - 309 * global.IPTL(),
                    winSize.height * 0.5f - 316 * global.IPTL());
            CGPoint anchor = CGPoint.Zero;
            // Start button area is 402 by 88 units, with its lower-left corner at 309 units from
            // the right edge and 316 units below centre.
            CGSize size = new CGSize(402 * global.IPTL(), 88 * global.IPTL());

            MonstersGenericButton button =
                (MonstersGenericButton)(MonstersGenericButton.genericButtonWithText(
                    global.GET_TEXT("consumablesMenu_start"),
                    (int)(50 * global.IPTL())));
            button.setupPosition(new CGPoint(pos.x, pos.y), anchor, this, _menu, size);
            // button text fix
            Utils.FitTextToWidth(button.TopContent, size.width - 160 * global.IPTL());
            // After fitting the label to the button width minus 160 units, the text is moved 20
            // units left.
            button.TopContent.Position = new CGPoint(button.TopContent.Position.x - 20 * global.IPTL(),
                button.TopContent.Position.y);

            button.MenuItem.DrawArea = global.DRAW_AREAS;
            button.ClickInvocation = Utils.createInvocationforSelector(new SEL("startPressed"), this);

            
            // The back button gets a narrower 280 by 88 area at the bottom-left corner.
            size = new CGSize(280 * global.IPTL(), 88 * global.IPTL());

            // back button
            pos = new CGPoint(
                    8 * global.IPTL(),
                    17 * global.IPTL());

            button = (MonstersGenericButton)(MonstersGenericButton.genericButtonWithIconFrameName("GenericBack.png"));
            button.setupPosition(new CGPoint(pos.x, pos.y), anchor, this, _menu, size);
            button.MenuItem.DrawArea = global.DRAW_AREAS;
            button.ClickInvocation = Utils.createInvocationforSelector(new SEL("backPressed:"), this);

            addChild(_menu);
        }

        /// <summary>
        /// Idempotent, and each real registration also restores the list's callback target, which
        /// onExit clears; this is how returning to the scene reconnects the scroller.
        /// </summary>
        public void registerForConsumableNotification()
        {
            if (_registeredForConsumableNotification)
                return;

            _registeredForConsumableNotification = true;
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("coinsTaken"), "consumableSelected", null);
            _consumablesList.ViewChangedCallback.Target = this;
        }

        public void unregisterForConsumableNotification()
        {
            _registeredForConsumableNotification = false;
            // Removes only the consumableSelected observer; all other notifications keep arriving.
            NSNotificationCenter.defaultCenter().removeObserver(this, "consumableSelected", null);
        }

        public void changeMenuStateTo(MenuGuyState state)
        {
            // The stored state is read by renretixAnimationEnded, which hides the guy after
            // disintegrating and moves him from landing to idle.
            _state = state;
            switch (_state)
            {
                case MenuGuyState.kConsumablesMenuGuyDesintegrate:
                    {
                        _menuGuy.playNewAnimationData(
                            RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(
                            Utils.sharedResourcePath("desintegrate.renretix")));

                        SoundUtils.sharedSoundUtils().playEffect("warpOut");
                        break;
                    }
                case MenuGuyState.kConsumablesMenuGuyLand:
                    {
                        _menuGuy.playNewAnimationData(
                            RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(
                            Utils.sharedResourcePath("menuLand.renretix")));

                        SoundUtils.sharedSoundUtils().playEffect("cloneLand");
                        break;
                    }
                // Idle loops the consumables idle animation with no sound effect, unlike the other
                // two states.
                case MenuGuyState.kConsumablesMenuGuyIdle:
                    {
                        _menuGuy.playNewAnimationData(
                            RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(
                            Utils.sharedResourcePath("idleConsumables.renretix")));
                        break;
                    }
                default: break;
            }
        }

        public override void onEnter()
        {
            base.onEnter();

            // The guy stays hidden until playAnimations shows him.
            if (_menuGuy != null)
            {
                _menuGuy.Visible = false;
            }

            // Resetting the pod and the pending count discards any animations still pending from a
            // previous visit, so a leftover count cannot hold the pod running.
            _podAnim.stop();
            _podAnim.reset();
            _animCount = 0;

            // Dropping the label before setupCoinCounter makes the new counter start from the bank
            // amount instead of continuing from stale text.
            _moneyLabel.removeFromParentAndCleanup(true);
            _moneyLabel = null;
            setupCoinCounter();

            registerForConsumableNotification();

            // The system back key is handled only while the menu is touchable, so it is ignored
            // during transitions and unlock animations.
            BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), () => { return _menu.IsTouchEnabled; });
        }

        public override void playAnimations()
        {
            // bring Player to front
            if (_menuGuy == null)
            {
                createPlayer();
            }
            // Always visible here and moved to z 1, in front; onExit moves him back to z 0.
            _menuGuy.Visible = true;
            reorderChild(_menuGuy, 1);
        }

        public override void transitionEnded()
        {
            // consumables removed again...
            Manager.sharedManager().ConsumablesManager.clearActiveConsumables();
            _consumablesList.updateButtonState();
            SoundUtils.sharedSoundUtils().playEffect("flickerIn");
            // Opacity is captured before the flicker so the last step restores it: four 0.05 s
            // fades, then a 0.05 s fade back, for 0.25 s in all.
            int currentOpacity = _consumablesList.Opacity;
            _consumablesList.runAction(CCSequence.actions(
                CCFadeIn.actionWithDuration(0.05f),
                CCFadeOut.actionWithDuration(0.05f),
                CCFadeIn.actionWithDuration(0.05f),
                CCFadeOut.actionWithDuration(0.05f),
                CCFadeTo.actionWithDuration(0.05f, (byte)currentOpacity),
                null));
            
            setupTopLabelAsPlayerLevel();

            _currentMoney = Savegame.sharedSavegame().CoinCount;

            // Starts the landing animation; when it ends, renretixAnimationEnded switches to idle
            // and checks for unlockable slots.
            changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyLand);

            _suitMiniMenu.notifyEnterTransitionEnded();

            // Touches come on only at the end of the transition, the one place after init where
            // all three are enabled together.
            _menu.IsTouchEnabled = true;
            _consumablesList.IsTouchEnabled = true;
            _activeConsumablesMenu.IsTouchEnabled = true;
        }

        public override void onExit()
        {
            if (_loopSoundId != 0)
            {
                stopLoop();
            }

            // bring Player back to back
            reorderChild(_menuGuy, 0);

            // The selection observer is dropped and the list's scroll callback detached, so the
            // list can no longer call back into this scene.
            unregisterForConsumableNotification();
            // The list's callback target is detached here; registerForConsumableNotification
            // restores it when the scene is entered again.
            _consumablesList.ViewChangedCallback.Target = null;

            base.onExit();
        }

        public void updateMoneyFromBank(NSNotification notification)
        {
            // Updates only the cached value; the visible label changes through the other money
            // handlers.
            _currentMoney = Manager.sharedManager().Bank.currentAmount();
        }

        public void consumableRemovedFromList(NSNotification notification)
        {
            ConsumableListButton button =
                (ConsumableListButton)((NSDictionary)notification.UserInfo).objectForKey<object>("consumableListButton");
            _activeConsumablesMenu.removeConsumable(button.Consumable);
        }

        public void consumableReturned(NSNotification notification)
        {
            // A "coins" entry means coins are given back: they are added to the bank and shown as
            // a gain; without it, only the list buttons are refreshed.
            object number = ((NSDictionary)notification.UserInfo).objectForKey<object>("coins");
            if (number != null)
            {
                int n = number.intValue();
                Manager.sharedManager().Bank.addIncome(n);
                updateCurrentMoneyWithSound(true, true, n);
            }
            else
            {
                _consumablesList.updateButtonState();
            }

            // a slot is free again, so selections are accepted again
            if (_activeConsumablesMenu.numberOfActiveConsumables() < 3)
            {
                registerForConsumableNotification();
            }
        }

        public void coinsTaken(NSNotification notification)
        {
            // More than three active consumables means no selection is handled.
            if (_activeConsumablesMenu.numberOfActiveConsumables() > 3) { return; }

            ConsumableListButton button =
                (ConsumableListButton)((NSDictionary)notification.UserInfo).objectForKey<object>("consumable");

            // Only when the stock was not decreased is the cost shown as a spend and the stock
            // increased; the bank itself is not charged here, since the shown payment is
            // spendCoins charging getFullCost.
            if (!button.Consumable.stockDecreased())
            {
                updateCurrentMoneyWithSound(true, false, button.Consumable.Cost);
                button.Consumable.increaseStock();
            }
            else
            {
                _consumablesList.updateButtonState();
            }
            button.selected();
            button.updateState();

            // is a list full, we don't get coins back for now
            if (_activeConsumablesMenu.numberOfActiveConsumables() == 3)
            {
                // At exactly three active, selections stop being received until consumableReturned
                // sees fewer than three; for example, returning one of three brings the count to
                // two and registers again.
                unregisterForConsumableNotification();
            }
        }

        // Button Callbacks

        public override void backPressed(object sender)
        {
            // Input is shut off before anything else so no taps land during the exit transition.
            _menu.IsTouchEnabled = false;
            _consumablesList.IsTouchEnabled = false;
            _activeConsumablesMenu.IsTouchEnabled = false;

            SoundUtils.sharedSoundUtils().playEffect("clickOut");

            _coinsUsed = 0;
            _activeConsumablesMenu.clear();

            // The disintegrate animation plays while the menu slides top to bottom over 0.5 s; its
            // end hides the guy.
            changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyDesintegrate);
            Manager.sharedManager().MenuMaster.switchToMainMenuWithOrientation(
                MenuMovementOrientation.kMenuMovementTopToBottom,
                0.5f);
        }

        public void startPressed(object sender)
        {
            SoundUtils.sharedSoundUtils().playEffect("clickIn");
            // In the lite build, once LevelPlayTime is above 900, a promotional screen is shown
            // instead and nothing else happens.
            if (Utils.isLite() && Savegame.sharedSavegame().LevelPlayTime > 900)
            {
                var promotPop = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("ConsumablesMenuEndOfTrial", true);

                Manager.sharedManager().MenuManager.CurrentMenu.addChild(promotPop, 99999);
                return;
            }

            // A purchased suit starts the game right away; otherwise the player is asked to buy
            // it.
            bool suitIsValid = isValidCharacter();
            if (suitIsValid)
            {
                startGame();
                return;
            }
            else
            {
                int suitId = Savegame.sharedSavegame().suitId();
                NSDictionary d = Savegame.sharedSavegame().getSuitConfigForId(suitId);
                // The message box tag dictionary maps key 2 to the current suit's formatted cost;
                // this scene is passed as the box's delegate.
                NSDictionary<NSNumber, object> dictionary = NSDictionary<NSNumber, object>.dictionaryWithObject(
                    Utils.sharedUtils().formattedNumberStringFromInt(((NSDictionary)d).objectForKey<object>("cost").intValue()), NSNumber.numberWithInt(2));
                var provider = (MessageBoxLocalizationContentProvider)
                    MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(dictionary);

                MessageBox messageBox =
                    MessageBoxDescriptionCache.messageBoxWithDescriptionName(
                    "wannaBuyCharacter", this, provider);
                Manager.sharedManager().MenuManager.CurrentMenu.addChild(messageBox, 99999);
            }
        }

        public bool isValidCharacter()
        {
            // Checks purchase state for the savegame's currently selected suit.
            return Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);
        }

        public void buyCharacter()
        {
            // In trial mode, nothing is sold: a shop promotion is shown and the suit falls back to
            // the base one.
            if (Utils.IsTrialMode)
            {
                // no Selling
                var promotPop = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
                addChild(promotPop, 9999);

                changeToBaseCharacter();
                return;
            }

            int suitId = Savegame.sharedSavegame().suitId();
            NSDictionary suitDictionary = Savegame.sharedSavegame().getSuitConfigForId(suitId);
            if (suitDictionary != null)
            {
                // Starts a purchase with an empty product id and the suit's configured cost, using
                // this scene as purchase delegate; nothing happens when the suit has no config.
                PurchaseHelper.sharedPurchaseHelper().purchaseProduct("",
                    ((NSDictionary)suitDictionary).objectForKey<object>("cost").intValue(),
                    this,
                    false);
            }
        }

        public void changeToBaseCharacter()
        {
            // Suit id 0 and SuitId.kGuy together select the base suit, and the mini menu is
            // refreshed to show it.
            Savegame.sharedSavegame().SuitId = 0;
            Utils.notifySuitSelection(SuitId.kGuy);
            _suitMiniMenu.refreshMenu();
        }

        public void getContent()
        {
            int suitId = Savegame.sharedSavegame().suitId();
            // Announces the suit through its suit-specific notification before marking it
            // purchased and saving.
            NSNotificationCenter.defaultCenter().postNotificationName(
                Utils.suitNotificationFromSuitId((SuitId)suitId), null);

            // character is also unlocked
            Savegame.sharedSavegame().getInfoForSuitWithId(suitId).Purchased = true;
            Savegame.sharedSavegame().writeSavegameInfo();
            
            _suitMiniMenu.refreshSuitMenu();

            // After a successful unlock, the game starts directly, just as startPressed does for
            // an already owned suit.
            startGame();
        }

        // Button Callbacks End

        public void startGame()
        {
            string path = "standard.plist";
            // Selected consumables are activated before the savegame is written, so the save
            // includes them.
            _activeConsumablesMenu.activateSelectedConsumables();

            Savegame.sharedSavegame().writeSavegameInfo();
            Manager.sharedManager().MenuManager.switchToPlayMenuFromURL(path);

            // Touches are turned off after the switch is requested, so no further input reaches
            // this menu.
            _menu.IsTouchEnabled = false;
            _consumablesList.IsTouchEnabled = false;
            _activeConsumablesMenu.IsTouchEnabled = false;
        }

        public void spendCoins()
        {
            int cost = _activeConsumablesMenu.getFullCost();
            // The game starts only if the bank accepts payment of the full cost of the selected
            // consumables; a failed payment does nothing.
            if (Manager.sharedManager().Bank.makePaymentWithCoinValue(cost))
            {
                startGame();
            }
        }

        public void animateConsumableButton(ConsumableListButton cButton, CGPoint startPos, CGPoint endPos)
        {
            Consumable cons = cButton.Consumable;
            // A temporary icon sprite at z 9 flies from the list to the active strip.
            CCSprite cSprite = CCSprite.spriteWithSpriteFrameName(cons.IconName);
            addChild(cSprite, 9);
            cSprite.Position = startPos;

            float d = 0.35f;

            CCAction a;
            // A 0.35 s elastic move with period 1, followed by iconMovementDone, which posts
            // consumableAnimEnded once the icon lands.
            CCFiniteTimeAction ac = CCEaseElastic.actionWithAction(
                CCMoveTo.actionWithDuration(d, endPos), 1);
            a = CCSequence.actions(ac,
                CCCallFunc.actionWithTarget(this, new SEL("iconMovementDone")),
                null);
            cSprite.runAction(a);

            // The sprite is handed to the button, which keeps the flown icon.
            cButton.storeAnimatedIcon(cSprite);
        }

        public void iconMovementDone()
        {
            NSNotificationCenter.defaultCenter().postNotificationName("consumableAnimEnded", null);
        }

        public override void renretixAnimationEnded(RENRETIXAnimationNode node)
        {
            // The menu guy and the pod both report here, so the node is checked before using
            // _state or _animCount.
            if (node == _menuGuy)
            {
                switch (_state)
                {
                    case MenuGuyState.kConsumablesMenuGuyDesintegrate:
                        {
                            _menuGuy.Visible = false;
                            break;
                        }
                    case MenuGuyState.kConsumablesMenuGuyLand:
                        {
                            changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyIdle);
                            // After landing, the guy goes idle and the active strip updates its
                            // locked slots.
                            checkForUpgrade();
                            break;
                        }
                    default: break;
                }
            }

            if (node == _podAnim)
            {
                // With two consumables added quickly, the count is 2: the first end drops it to 1
                // and returns, and the second drops it to 0, stopping the pod and the loop.
                _animCount--;
                if (_animCount > 0)
                {
                    return;
                }

                _podAnim.stop();
                stopLoop();
            }
        }

        public void addedRemovedConsumable()
        {
            // The pod animation and loop start only for the first pending animation; later ones
            // just raise the count that renretixAnimationEnded counts down.
            if (_animCount == 0)
            {
                _podAnim.play();
                playLoop();
            }
            _animCount++;
        }

        public void checkForUpgrade()
        {
            _activeConsumablesMenu.updateLockedSlots();
        }

        public void disableTouches()
        {
            // Used for startUnlockAnim; touches come back either directly in triggerRewardPopup or
            // in dismissPopup.
            _menu.IsTouchEnabled = false;
            _consumablesList.IsTouchEnabled = false;
            _activeConsumablesMenu.IsTouchEnabled = false;
        }
        public void enableTouches()
        {
            _menu.IsTouchEnabled = true;
            _consumablesList.IsTouchEnabled = true;
            _activeConsumablesMenu.IsTouchEnabled = true;
        }

        public void triggerRewardPopup(NSNotification notification)
        {
            // Reads the "shouldPopup" flag from the finishedUnlockAnim notification.
            object result = ((NSDictionary)notification.userInfo()).objectForKey<object>("shouldPopup");
            if (result.boolValue())
            {

                // Builds an invocation of dismissPopup on this scene, which the popup receives so
                // it can call back when closed.
                NSMethodSignature methodSignature = null;
                methodSignature = base.methodSignatureForSelector(new SEL("dismissPopup"));

                NSInvocation f = null;
                f = NSInvocation.invocationWithMethodSignature(methodSignature);
                f.setTarget((NSObject)this);
                f.setSelector(new SEL("dismissPopup"));

                // The popup goes at a z order high enough to sit above every other child here, and
                // touches stay off until dismissPopup.
                _popup = (UnlockRewardPopup)UnlockRewardPopup.layerWithColor(new ccColor4B(0, 0, 0, 255), new ccColor4B(0, 0, 0, 0), new CGPoint(-1, 0), f);
                addChild(_popup, 1000001);

            }
            else
            {
                enableTouches();
            }
        }
        
        public void dismissPopup()
        {
            _popup.exitAnimation();
            enableTouches();
        }

        public void listScrolledWithDrag()
        {
            // scroller
            float progress = _consumablesList.CurrentScrollProgress;
            // Negative progress is ignored and leaves the scroller where it is.
            if (progress < 0)
            {
                return;
            }

            progress = StdC.clampf(progress, 0, 1);
            // Travel is the scaled bar height minus the scroller height, so at progress 1 the
            // scroller's bottom meets the bar's bottom.
            var dim = _scrollBar.ContentSize.height * _scrollBar.ScaleY - _scroller.ContentSize.height;

            float y = dim * progress;
            // With a bar 400 high at scale 1, a scroller 40 high and progress 0.5, travel is 360,
            // so the scroller's top sits at the bar centre + 200 - 180 = centre + 20.
            _scroller.Position = new CGPoint(_scroller.Position.x, _scrollBar.Position.y + _scrollBar.ContentSize.height * _scrollBar.ScaleY * 0.5f - y);
        }

        public void stopLoop()
        {
            if (_loopSoundId != 0)
            {
                // Fades the loop to silence over 0.2 s; the stored id is left unchanged.
                SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0, _loopSoundId, 0.2f);
            }
        }
        public void playLoop()
        {
            // Starts the scan loop at full volume with looping on, keeping its id for stopLoop.
            _loopSoundId = SoundUtils.sharedSoundUtils().playEffect("scanLoop", 1, true);
        }

        public void createMiniSuitMenu()
        {
            // The mini suit menu sits 45 units up and reports itself disabled below 55% of the
            // window height; it is notified when the entry transition ends.
            _suitMiniMenu = (BuySuitMenu)((NSObject)new BuySuitMenu()).init().autorelease();
            _suitMiniMenu.AnchorPoint = CGPoint.Zero;
            _suitMiniMenu.Position = new CGPoint(0, 45 * global.IPTL());
            _suitMiniMenu.setDisabledHeight(Utils.winSize().height * 0.55f);
            addChild(_suitMiniMenu, 7);
        }

        public void cloneAdded(NSNotification notification)
        {
            // Buying a clone shows its "cost" as a spend on the counter.
            updateCurrentMoneyWithSound(true, false, 
                ((NSDictionary)notification.userInfo()).objectForKey<object>("cost").intValue());
        }

        public bool canSelectConsumables()
        {
            // This and the next two helpers forward to the active strip, which owns slot and
            // unlock state.
            return _activeConsumablesMenu.canAddConsumable();
        }

        public bool existsSlotToUnlock()
        {
            return _activeConsumablesMenu.existsSlotToUnlock();
        }

        public void askForUnlock()
        {
            _activeConsumablesMenu.askForUnlock();
        }

        public static ConsumablesMenu node()
        {
            // Factory returning a newly created scene, with init already run.
            return (ConsumablesMenu)((NSObject)new ConsumablesMenu()).init();
        }
    }
}
