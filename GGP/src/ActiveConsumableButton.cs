/*
 * Runs one slot of the active consumables bar. The slot holds the consumable picked from a
 * ConsumableListButton, shows its icon, and handles unlocking a slot that the player's level keeps
 * closed. A consumable arrives through addConsumable, which sets _locked until the fly-in
 * animation ends; consumableAnimationEnded then builds the icon and clears _locked. Removal runs
 * the reverse path through removeConsumableWithAnimation and iconDisappeared. Unlocking goes from
 * setLevelLocked(false) or getContent into unlockSlot, which saves the slot, swaps the
 * question-mark icon for two unlock animations and passes UnlockCost to the money update;
 * renretixAnimationEnded removes the animations and posts finishedUnlockAnim.
 */
using System;

public class ActiveConsumableButton : CCMenuItemSprite,PurchaseDelegate,RENRETIXAnimationProtocol
{
    /// <summary>
    /// List button the current consumable came from; update reselects it each frame, and removal
    /// unselects it.
    /// </summary>
    protected ConsumableListButton _cButton;
    protected Consumable _consumable;
    protected CCSprite _icon;
    /// <summary>
    /// True while a consumable is flying into the slot. During that time addConsumable refuses
    /// another one and buttonPressed will not empty the slot; consumableAnimationEnded clears it.
    /// </summary>
    protected bool _locked;
    protected bool _levelLocked;
    protected int _unlockCost;
    protected int _index;
    protected RENRETIXAnimationNode _unlockAnim;
    protected RENRETIXAnimationNode _unlockSlotAnim;
    /// <summary>
    /// Sent as shouldPopup in finishedUnlockAnim. It is set true by initWithPosition and cleared
    /// only by getContent.
    /// </summary>
    protected bool _shouldPopup;
    public Consumable Consumable
    {
        get
        {
            return consumable();
        }
        set
        {
            setConsumable(value);
        }
    }
    public Consumable consumable()
    {
        return _consumable;
    }
    public void setConsumable(Consumable consumable)
    {
        _consumable = consumable;
    }
    public bool Locked
    {
        get
        {
            return locked();
        }
    }
    public bool locked()
    {
        return _locked;
    }
    public bool LevelLocked
    {
        get
        {
            return levelLocked();
        }
        set
        {
            setLevelLocked(value);
        }
    }
    public bool levelLocked()
    {
        return _levelLocked;
    }
    public int UnlockCost
    {
        get
        {
            return unlockCost();
        }
        set
        {
            setUnlockCost(value);
        }
    }
    public int unlockCost()
    {
        return _unlockCost;
    }
    public void setUnlockCost(int unlockCost)
    {
        _unlockCost = unlockCost;
    }
    public int Index
    {
        get
        {
            return index();
        }
        set
        {
            setIndex(value);
        }
    }
    public int index()
    {
        return _index;
    }
    public void setIndex(int index)
    {
        _index = index;
    }
    /// <summary>
    /// Both frames use the same slot image, with the selected one tinted orange; a tap calls
    /// buttonPressed on this object.
    /// </summary>
    public virtual object initWithPosition(CGPoint pos)
    {
        CCSprite normalSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesSlot.png");
        CCSprite selectedSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesSlot.png");
        selectedSprite.Color = ccColor3B.ccORANGE;
        if (base.initFromNormalSprite(normalSprite, selectedSprite, null, this, new SEL("buttonPressed")) != null)
        {
            base.Position = pos;
            _shouldPopup = true;
        }
        return this;
    }
    /// <summary>
    /// Converts the button's position from its parent's space to world space; ActiveConsumablesMenu
    /// uses it as the end point of the fly-in animation.
    /// </summary>
    public CGPoint iconWorldPosition()
    {
        return base.Parent.convertToWorldSpace(base.Position);
    }
    /// <summary>
    /// The level lock is recomputed each time the slot enters the scene; a change from true to
    /// false makes setLevelLocked start the unlock sequence.
    /// </summary>
    public override void  onEnter()
    {
        base.onEnter();
        LevelLocked = Utils.doesPlayerLevelLockSlotWithNumber(Index);
    }
    
    /// <summary>
    /// Stops any unlock animations still running; deleteUnlockSlotAnim also makes the slot image
    /// visible again.
    /// </summary>
    public override void  onExit()
    {
        deleteUnlockAnim();
        deleteUnlockSlotAnim();
        base.onExit();
    }

    /// <summary>
    /// Starts a purchase for _unlockCost with this button as the delegate.
    /// </summary>
    public void msgBoxUnlockSlot()
    {
        PurchaseHelper.sharedPurchaseHelper().purchaseProduct("", _unlockCost, this);
    }
    /// <summary>
    /// The formatted cost is bound to tag 2 of the message box text. The box is added to the
    /// current menu at z-order 99999 so it sits above the menu's other children.
    /// </summary>
    public void askForUnlock()
    {
        NSDictionary<NSNumber, Object> dictionary;
        MessageBox msgBox;
        MessageBoxLocalizationContentProvider contentProv;
        dictionary = NSDictionary<NSNumber, Object>.dictionaryWithObject(Utils.sharedUtils().formattedNumberStringFromInt(_unlockCost), NSNumber.numberWithInt(2));
        contentProv = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(dictionary);
        msgBox = (MessageBox) MessageBoxDescriptionCache.messageBoxWithDescriptionName("askForUnlockConsumableSlot", this, (ContentProviderProtocol)contentProv);
        ((CCNode)Manager.sharedManager().MenuManager.CurrentMenu).addChild(msgBox, 99999);
    }

    /// <summary>
    /// Slot index 1 saves UnlockedSlot1 and index 2 saves UnlockedSlot2; any other index saves no
    /// flag but still plays the animation.
    /// </summary>
    public void unlockSlot()
    {
        _levelLocked = false;
        switch (_index)
        {
            case 1:
                Savegame.sharedSavegame().UnlockedSlot1 = true;
                break;
            case 2:
                Savegame.sharedSavegame().UnlockedSlot2 = true;
                break;
        }
        
        Savegame.sharedSavegame().writeSavegameInfo();
        
        NSNotificationCenter.defaultCenter().postNotificationName("startUnlockAnim", (NSObject)null);
        // The animations are placed at the icon's position, so this call must come before the icon
        // is removed and set to null.
        createUnlockAnim(_icon);
        CCNode_Extensions.removeFromParentAndCleanup(_icon, true);
        _icon = null;

        // The money update is queued to the main thread with UnlockCost as its amount.
        XnaTaskQueue.RunOnMainThread(delegate() {
            ((ConsumablesMenu)(Manager.sharedManager().MenuMaster.ActiveMenu)).updateCurrentMoneyWithSound(true, false, UnlockCost);
        });
    }
    /// <summary>
    /// Hides the slot's normal image and adds the unlock and circle animations as children at
    /// z-order 10; both report back through renretixAnimationEnded.
    /// </summary>
    public void createUnlockAnim(CCSprite icon)
    {
        ((CCNode)normalImage_).Visible = false;

        SoundUtils.sharedSoundUtils().playEffect("unlock");
        
        _unlockAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("slotUnlock.renretix"));
        _unlockAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("slotUnlock")).Texture;
        _unlockAnim.Delegate = this;
        _unlockAnim.Position = ((CCNode)icon).Position;
        base.addChild((CCNode)_unlockAnim, 10);
        
        _unlockSlotAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("slotUnlockCircle.renretix"));
        _unlockSlotAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("slotUnlockCircle")).Texture;
        _unlockSlotAnim.Delegate = this;
        _unlockSlotAnim.Position = ((CCNode)icon).Position;
        base.addChild((CCNode)_unlockSlotAnim, 10);
    }
    /// <summary>
    /// Delegate is cleared first so stopping the node cannot call renretixAnimationEnded again.
    /// </summary>
    public void deleteUnlockAnim()
    {
        if (_unlockAnim != null)
        {
            _unlockAnim.Delegate = null;
            _unlockAnim.stop();
            _unlockAnim.stopAllActions();
            CCNode_Extensions.removeFromParentAndCleanup(_unlockAnim, true);
            _unlockAnim = null;
        }
    }
    public void deleteUnlockSlotAnim()
    {
        if (_unlockSlotAnim != null)
        {
            _unlockSlotAnim.Delegate = null;
            _unlockSlotAnim.stop();
            _unlockSlotAnim.stopAllActions();
            CCNode_Extensions.removeFromParentAndCleanup(_unlockSlotAnim, true);
            _unlockSlotAnim = null;
        }
        
        ((CCNode)normalImage_).Visible = true;
    }
    /// <summary>
    /// The two animations end independently. Only the end of the main unlock animation posts
    /// finishedUnlockAnim, and the end of the circle animation restores the slot image.
    /// </summary>
    public void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
        if (node == _unlockAnim)
        {
            deleteUnlockAnim();
            NSNotificationCenter.defaultCenter().postNotificationName("finishedUnlockAnim", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithBool(_shouldPopup), "shouldPopup"));
        }
        if (node == _unlockSlotAnim)
        {
            deleteUnlockSlotAnim();
        }
    }
    /// <summary>
    /// Setting true replaces any icon with a question mark. Setting false runs the full unlock, but
    /// only if the slot was locked and an icon exists, so an already open slot is left alone.
    /// </summary>
    public void setLevelLocked(bool val)
    {
        // The previous value decides whether clearing the lock counts as an unlock.
        bool wasLevelLocked = _levelLocked;
        _levelLocked = val;
        if (val)
        {
            if (_icon != null)
            {
                CCNode_Extensions.removeFromParentAndCleanup(_icon, true);
            }
            _icon = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesQuestionMark.png");
            // Centred in the button, so a 60 by 60 content size puts it at (30, 30).
            _icon.Position = new CGPoint(base.ContentSize.width * 0.5f, base.ContentSize.height * 0.5f);
            base.addChild(_icon);
        }
        else
        {
            if (wasLevelLocked && _icon != null)
            {
                unlockSlot();
            }
        }
    }

    /// <summary>
    /// Runs the same unlock as setLevelLocked(false), but clears _shouldPopup first so
    /// finishedUnlockAnim carries false; the flag stays false afterwards.
    /// </summary>
    public void getContent()
    {
        _shouldPopup = false;        
        unlockSlot();
    }
    
    /// <summary>
    /// Checks in priority order. A level-locked slot shows the promotion screen in trial mode and
    /// the unlock message box otherwise. An empty slot does nothing, and a filled slot is emptied
    /// unless its fly-in is still running.
    /// </summary>
    public void buttonPressed()
    {
        SoundUtils.sharedSoundUtils().playEffect("click");
        if (_levelLocked)
        {
            if (Utils.IsTrialMode)
            {
                LitePromotinalScreen prom = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
                base.Parent.Parent.addChild(prom, 9999);
            }
            else
            {
                NSDictionary<NSNumber, Object> dictionary = NSDictionary<NSNumber, Object>.dictionaryWithObject(Utils.sharedUtils().formattedNumberStringFromInt(_unlockCost), NSNumber.numberWithInt(2));
                MessageBoxLocalizationContentProvider contentProv = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(dictionary);
                MessageBox msgBox = (MessageBox)MessageBoxDescriptionCache.messageBoxWithDescriptionName("unlockConsumableSlot", this, (ContentProviderProtocol)contentProv);
                ((CCNode)Manager.sharedManager().MenuManager.CurrentMenu).addChild(msgBox, 99999);
            }
            return;
        } 
        if (Consumable == null)
        {
            return;
        } 
        if (!_locked)
        {
            removeConsumable();
        }
    }
    /// <summary>
    /// Ignored while a fly-in holds the slot. No icon is made here; consumableAnimationEnded builds
    /// it once the animation notifies.
    /// </summary>
    public void addConsumable(ConsumableListButton c)
    {
        if (_locked)
            return;
        
        _cButton = c;
        _consumable = c.Consumable;
        _locked = true;
    }
    public void iconDisappeared()
    {
        CCNode_Extensions.removeFromParentAndCleanup(_icon, true);
        _icon = null;
        _locked = false;
    }
    public void iconAnimationEnded()
    {
        iconDisappeared();
        ((ConsumablesMenu)(Manager.sharedManager().MenuMaster.ActiveMenu)).addedRemovedConsumable();
    }
    /// <summary>
    /// Clears the slot's state before any animation, so the list button is unselected and told of
    /// the removal, and itemWasRemoved runs at once. With animate, the icon slides down 20 scaled
    /// points while fading over 0.3 s, then iconAnimationEnded removes it and tells the menu.
    /// Without animate, the icon is dropped at once, and only if a consumable was held.
    /// </summary>
    public void removeConsumableWithAnimation(bool animate)
    {
        _locked = false;
        Consumable conTemp = _consumable;
        _consumable = null;
        if(_cButton!=null)
            ((CCMenuItem)_cButton).unselected();
        if(_cButton!=null)
            _cButton.removedConsumable();
        _cButton = null;
        if (conTemp != null)
        {
            conTemp.itemWasRemoved();
        }
        
        float timeAnim = 0.3f;
        
        if (animate)
        {
            CCFiniteTimeAction moveAction = CCMoveTo.actionWithDuration(timeAnim, new CGPoint(_icon.Position.x, _icon.Position.y - 20f * @global.IPTL()));
            CCFiniteTimeAction fadeOutAction =  CCFadeOut.actionWithDuration(timeAnim);

            _icon.runAction(CCSequence.actions(CCSpawn.actions(moveAction, fadeOutAction, null), CCCallFunc.actionWithTarget(this, new SEL("iconAnimationEnded")), null));            
        }
        else
        {
            if (conTemp != null)
                iconDisappeared();
        }
    }
    public void removeConsumable()
    {
        removeConsumableWithAnimation(true);
    }
    public void activateConsumable()
    {        
        if (_consumable != null)
        {
            _consumable.setActive();
        }
    }
    /// <summary>
    /// Reached through the consumableAnimEnded notification that the menu subscribed this slot to.
    /// Removing every observation for this button means later fly-ins into other slots do not call
    /// it; it then centres the consumable's icon and tells the menu.
    /// </summary>
    public void consumableAnimationEnded(NSNotification notification)
    {
        _locked = false;
        NSNotificationCenter.defaultCenter().removeObserver(this);
        if (_consumable != null)
        {
            _icon = CCSprite.spriteWithSpriteFrameName(_consumable.IconName);
            _icon.Position = new CGPoint(base.ContentSize.width * 0.5f, base.ContentSize.height * 0.5f);
            base.addChild(_icon);
        }        
        ((ConsumablesMenu)(Manager.sharedManager().MenuMaster.ActiveMenu)).addedRemovedConsumable();
    }
    /// <summary>
    /// Posts BUY_CONSUMABLE with the consumable's Name under the key consumable; an empty slot
    /// posts nothing.
    /// </summary>
    public void firePurchaseNotification()
    {
        if (_consumable != null)
        {
            NSDictionary dict = NSDictionary.dictionaryWithObject(_consumable.Name, "consumable");
            NSNotificationCenter.defaultCenter().postNotificationName("BUY_CONSUMABLE", null, dict);
        }
    }
    /// <summary>
    /// ActiveConsumablesMenu calls this every frame, which keeps the source list button in its
    /// selected look while its consumable sits here.
    /// </summary>
    public void update()
    {
        if (_cButton != null)
        {
            _cButton.selected();
        }
    }
}
