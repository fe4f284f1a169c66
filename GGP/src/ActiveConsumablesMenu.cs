/*
 * Lays out three ActiveConsumableButton slots in a row and moves consumables into and out of them.
 * A consumableSelected notification carries the chosen ConsumableListButton. If that button's
 * consumable is not already in a slot and a slot is free, addConsumable fills the first free slot,
 * subscribes that slot to consumableAnimEnded and asks the parent ConsumablesMenu to animate the
 * icon across. The other methods act on all three slots together: counting, checking for free
 * slots, activation, purchase notifications and the cost of consumables with no stock.
 */
using System;

public class ActiveConsumablesMenu:CCMenu
{
    protected CCSpriteBatchNode _batchNode;
    
    protected ActiveConsumableButton _consumable1Btn;
    protected ActiveConsumableButton _consumable2Btn;
    protected ActiveConsumableButton _consumable3Btn;

    public override object init()
    {
        if ((this.initWithItems(null, null)) != null)
        {
            CGSize winSize = Utils.winSize();
            
            // The configuration globals are read before the unlock costs are taken from them
            // below.
            GlobalVariables.sharedGlobalVariables().readConfigurationGlobals();

            // Gap between slots, truncated to whole points.
            int gap = (int)(10f * @global.IPTL());

            _consumable1Btn = (ActiveConsumableButton)new ActiveConsumableButton().initWithPosition(new CGPoint(-7f * @global.IPTL(), -5f * @global.IPTL()));
            _consumable1Btn.Index = 0;
            // Slot 0 starts unlocked and gets no unlock cost.
            _consumable1Btn.LevelLocked = false;
            
            // Each slot starts one button width plus the gap to the right of the previous slot,
            // and all three share slot 0's y.
            _consumable2Btn = (ActiveConsumableButton)new ActiveConsumableButton().initWithPosition(new CGPoint(_consumable1Btn.Position.x + _consumable1Btn.ContentSize.width + gap, _consumable1Btn.Position.y));
            _consumable2Btn.Index = 1;
            _consumable2Btn.LevelLocked = Utils.doesPlayerLevelLockSlotWithNumber(_consumable2Btn.Index);
            _consumable2Btn.UnlockCost = GlobalVariables.sharedGlobalVariables().UnlockSlot1Cost;
            
            _consumable3Btn = (ActiveConsumableButton)new ActiveConsumableButton().initWithPosition(new CGPoint(_consumable2Btn.Position.x + _consumable1Btn.ContentSize.width + gap, _consumable1Btn.Position.y));
            _consumable3Btn.Index = 2;
            _consumable3Btn.LevelLocked = Utils.doesPlayerLevelLockSlotWithNumber(_consumable3Btn.Index);
            _consumable3Btn.UnlockCost = GlobalVariables.sharedGlobalVariables().UnlockSlot2Cost;
            
            addChild(_consumable1Btn);
            addChild(_consumable2Btn);
            addChild(_consumable3Btn);
            
            // On screens wider than 1.5:1 the bar moves right by 5% of the width plus 8 scaled
            // points; a 1920-wide screen with @global.IPTL() returning 1 gives 96 + 8 = 104.
            float sideBarsThickness = Utils.winDimensionRatio() > 1.5f
                ? Utils.winSize().width * 0.05f + 8f * @global.IPTL()
                : 0f;

            AnchorPoint = new CGPoint(0, 1);
            Position = new CGPoint(106f * @global.IPTL() + sideBarsThickness, winSize.height - 103f * @global.IPTL() - _consumable1Btn.ContentSize.height * 0.39f);
            
            // dealloc removes this observer.
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("consumableSelected"), "consumableSelected", null);
            // Makes update(dt) run every frame.
            scheduleUpdate();
            updateLockedSlots();
        }
        return this;
    }
    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR<ActiveConsumableButton>(ref _consumable1Btn, true);
        @global.SAFE_RELEASE_VAR<ActiveConsumableButton>(ref _consumable2Btn, true);
        @global.SAFE_RELEASE_VAR<ActiveConsumableButton>(ref _consumable3Btn, true);
        
        CCNode_Extensions.removeFromParentAndCleanup(this, true);
        NSNotificationCenter.defaultCenter().removeObserver(this);
        base.dealloc();
    }

    /// <summary>
    /// Empties every slot at once, without animation.
    /// </summary>
    public void clear()
    {
        _consumable1Btn.removeConsumableWithAnimation(false);
        _consumable2Btn.removeConsumableWithAnimation(false);
        _consumable3Btn.removeConsumableWithAnimation(false);
    }

    /// <summary>
    /// The user info holds the list button, not the consumable, under the key consumable. Its state
    /// is refreshed even when nothing gets added.
    /// </summary>
    public void consumableSelected(NSNotification notification)
    {
        ConsumableListButton c = (ConsumableListButton)((NSDictionary<Object>)notification.UserInfo).objectForKey<Object>("consumable");
        c.updateState();
        
        if (_consumable1Btn.Consumable == c.Consumable || _consumable2Btn.Consumable == c.Consumable || _consumable3Btn.Consumable == c.Consumable)
        {
            return;
        }
        if (!canAddConsumable())
        {
            return;
        }
        addConsumable(c);
    }
    /// <summary>
    /// Slots are tried in order 0, 1, 2. A slot qualifies if it is empty and not mid fly-in, and
    /// slots 1 and 2 must also not be level-locked; consumableSelected checks canAddConsumable
    /// first.
    /// </summary>
    public void addConsumable(ConsumableListButton c)
    {
        ActiveConsumableButton activeB = null;
        
        if (_consumable1Btn.Consumable == null && !_consumable1Btn.Locked)
        {
            activeB = _consumable1Btn;
            _consumable1Btn.addConsumable(c);
        }
        else if (_consumable2Btn.Consumable == null && !_consumable2Btn.Locked && !_consumable2Btn.LevelLocked)
        {
            activeB = _consumable2Btn;
            _consumable2Btn.addConsumable(c);
        }
        else if (_consumable3Btn.Consumable == null && !_consumable3Btn.Locked && !_consumable3Btn.LevelLocked)
        {
            activeB = _consumable3Btn;
            _consumable3Btn.addConsumable(c);
        }
        
        
        // The chosen slot listens for the end of the fly-in animation, and its
        // consumableAnimationEnded unsubscribes it again.
        NSNotificationCenter.defaultCenter().addObserver(activeB, new SEL("consumableAnimationEnded"), "consumableAnimEnded", null);
        
        ((ConsumablesMenu)(base.Parent)).animateConsumableButton(c, c.iconWorldPosition(), activeB.iconWorldPosition());
    }
    /// <summary>
    /// A slot still mid fly-in is emptied without animation, because its icon is only built when
    /// the fly-in ends.
    /// </summary>
    public void removeConsumable(Consumable c)
    {
        if (_consumable1Btn.Consumable == c)
        {
            _consumable1Btn.removeConsumableWithAnimation(!_consumable1Btn.Locked);
        }
        else if (_consumable2Btn.Consumable == c)
        {
            _consumable2Btn.removeConsumableWithAnimation(!_consumable2Btn.Locked);
        }
        else if (_consumable3Btn.Consumable == c)
        {
            _consumable3Btn.removeConsumableWithAnimation(!_consumable3Btn.Locked);
        }
    }
    public int numberOfActiveConsumables()
    {
        int count = 0;
        
        if (_consumable1Btn.Consumable != null)
            count++;
        
        if (_consumable2Btn.Consumable != null)
            count++;
        
        if (_consumable3Btn.Consumable != null)
            count++;
        return count;
    }
    /// <summary>
    /// Applies the same slot rules as addConsumable without changing anything.
    /// </summary>
    public bool canAddConsumable()
    {
        if ((_consumable1Btn.Consumable == null && !_consumable1Btn.Locked) || (_consumable2Btn.Consumable == null && !_consumable2Btn.Locked && !_consumable2Btn.LevelLocked)
            || (_consumable3Btn.Consumable == null && !_consumable3Btn.Locked && !_consumable3Btn.LevelLocked))
            return true;
        return false;
    }

    public bool existsSlotToUnlock()
    {
        return _consumable1Btn.LevelLocked || _consumable2Btn.LevelLocked || _consumable3Btn.LevelLocked;
    }

    /// <summary>
    /// Offers to unlock only the first level-locked slot.
    /// </summary>
    public void askForUnlock()
    {
        if (_consumable1Btn.LevelLocked)
        {
            _consumable1Btn.askForUnlock();
        }
        else if (_consumable2Btn.LevelLocked)
        {
            _consumable2Btn.askForUnlock();
        }
        else if (_consumable3Btn.LevelLocked)
        {
            _consumable3Btn.askForUnlock();
        }
    }

    public void activateSelectedConsumables()
    {
        _consumable1Btn.activateConsumable();
        _consumable2Btn.activateConsumable();
        _consumable3Btn.activateConsumable();
    }

    public void firePurchaseNotifications()
    {
        _consumable1Btn.firePurchaseNotification();
        _consumable2Btn.firePurchaseNotification();
        _consumable3Btn.firePurchaseNotification();
    }

    public void update(float dt)
    {
        _consumable1Btn.update();
        _consumable2Btn.update();
        _consumable3Btn.update();
    }

    /// <summary>
    /// Only slots 1 and 2 are recomputed here; a change from locked to unlocked starts that slot's
    /// unlock sequence.
    /// </summary>
    public void updateLockedSlots()
    {
        _consumable2Btn.LevelLocked = Utils.doesPlayerLevelLockSlotWithNumber(_consumable2Btn.Index);
        _consumable3Btn.LevelLocked = Utils.doesPlayerLevelLockSlotWithNumber(_consumable3Btn.Index);
    }
    /// <summary>
    /// Adds Cost only for consumables whose Stock is 0. For example, costs 100, 50 and 30 with
    /// stocks 0, 2 and 0 give 130.
    /// </summary>
    public int getFullCost()
    {
        int amount = 0;
        
        if (_consumable1Btn.Consumable != null && _consumable1Btn.Consumable.Stock == 0)
        {
            amount += _consumable1Btn.Consumable.Cost;
        }
        if (_consumable2Btn.Consumable != null &&_consumable2Btn.Consumable.Stock == 0)
        {
            amount += _consumable2Btn.Consumable.Cost;
        }
        if (_consumable3Btn.Consumable != null &&_consumable3Btn.Consumable.Stock == 0)
        {
            amount += _consumable3Btn.Consumable.Cost;
        }
        return amount;
    }
}
