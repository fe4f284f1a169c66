/*
 * Builds one row of the level-up list for a single consumable, showing its name, description,
 * icon, stock, level and select button, and, unless its level is 4, the next-level increment text.
 * setupButtonForConsumable lays out the fixed titles and calls the setup methods for the value
 * labels. Each of those methods places its label relative to a title created earlier, so the
 * titles must exist before those methods run. Pressing the row posts "consumableLevelUp" with the
 * row itself in userInfo, and the menu uses that to select it.
 */
using System;

using Cocos2D;

using Microsoft.Xna.Framework;

public class LevelUpListButton : ConsumableListButton
{
    /// <summary>
    /// The titles are kept as fields because each value label is positioned from its title's
    /// position and size.
    /// </summary>
    protected CCLabelTTF _stockTitle, _lvlTitle, _nextTitle;
    protected CCLabelTTF _nextLabel;

    /// <summary>
    /// Any earlier label is removed first, so repeated calls replace the label instead of stacking
    /// copies. This reads _nextTitle, which only exists when the level is not 4.
    /// </summary>
    public void setupNextValueLabel()
    {
        if (_nextLabel != null)
        {
            this.removeChild(_nextLabel, true);
            _nextLabel = null;
        }

        _nextLabel = CCLabelTTF.labelWithString(_consumable.upgradeIncrementText(), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
        // The title and the label are both anchored top-left, so the label's top sits one title
        // height plus 5 * IPTL() below the title's top, in the same column.
        _nextLabel.Position = new CGPoint(_nextTitle.Position.x, _nextTitle.Position.y - _nextTitle.ContentSize.height - (float)(5 * IPTL()));
        _nextLabel.AnchorPoint = new CGPoint(0.0f, 1.0f);
        this.addChild(_nextLabel);
    }

    /// <summary>
    /// Rebuilds the stock number from _consumable.Stock each time it is called, removing the
    /// previous label first.
    /// </summary>
    public override void setupStockValueLabel()
    {
        if (_stockLabel != null)
        {
            this.removeChild(_stockLabel, true);
            _stockLabel = null;
        }

        _stockLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(_consumable.Stock), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
        // The label's top is level with the title's top, and it starts 6 * IPTL() past the title's
        // right edge.
        _stockLabel.Position = new CGPoint(_stockTitle.Position.x + _stockTitle.ContentSize.width + (float)(6 * IPTL()), _stockTitle.Position.y);
        _stockLabel.AnchorPoint = new CGPoint(0.0f, 1.0f);
        this.addChild(_stockLabel);
    }

    /// <summary>
    /// Rebuilds the level text from Consumable.textForConsumableLevel, removing the previous label
    /// first.
    /// </summary>
    public void setupLevelValueLabel()
    {
        if (_levelLabel != null)
        {
            this.removeChild(_levelLabel, true);
            _levelLabel = null;
        }

        _levelLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat("%@", Consumable.textForConsumableLevel(_consumable)), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
        // _lvlTitle is anchored on its right side, so its Position.x is its right edge. The value
        // therefore starts 6 * IPTL() to the right of the title text.
        _levelLabel.Position = new CGPoint(_lvlTitle.Position.x + (float)(6 * IPTL()), _lvlTitle.Position.y);
        _levelLabel.AnchorPoint = new CGPoint(0.0f, 1.0f);
        this.addChild(_levelLabel);
    }

    /// <summary>
    /// This is re-evaluated on every read, so it always follows the current IPTL() value.
    /// </summary>
    private static float TOP_PADDING { get { return 20 * IPTL(); } }
    /// <summary>
    /// Order matters here: upgradeName feeds the description, stock title and icon positions, and
    /// selectButton feeds the stock, level and next titles. Each value label is set up right after
    /// its title.
    /// </summary>
    public override void setupButtonForConsumable(Consumable c)
    {
        float padding = 20 * IPTL();
        CCLabelTTF upgradeName = CCLabelTTF.labelWithString(c.nameText(),
                                                            new CGSize(450 * IPTL(), 26 * IPTL()),
                                                            UITextAlignment.UITextAlignmentLeft,
                                                            UILineBreakMode.UILineBreakModeWordWrap,
                                                            "BlairITC-Bold.ttf",
                                                            22 * IPTL());
        upgradeName.AnchorPoint = CGPoint.Zero;
        upgradeName.Color = global.TEXT_YELLOW_COLOR;
        // Anchored at its bottom-left, the name's bottom edge sits its own height plus TOP_PADDING
        // below the top of the row.
        upgradeName.Position = new CGPoint(140 * IPTL(), ContentSize.height - (upgradeName.ContentSize.height + TOP_PADDING));
        this.addChild(upgradeName);

        CCLabelTTF upgradeDesc = CCLabelTTF.labelWithString(_consumable.valueDescritionText(),
                                                            new CGSize(ContentSize.width * 0.64f, 88 * IPTL()),
                                                            UITextAlignment.UITextAlignmentLeft,
                                                            UILineBreakMode.UILineBreakModeWordWrap,
                                                            "BlairITC-Bold.ttf",
                                                            18 * IPTL());
        // The description hangs from a point 20 * IPTL() above the name's bottom edge, and its box
        // is 64% of the row width.
        upgradeDesc.Position = new CGPoint(upgradeName.Position.x, upgradeName.Position.y + padding);
        upgradeDesc.AnchorPoint = new CGPoint(0.0f, 1.0f);
        this.addChild(upgradeDesc);

        CGSize buttonSize = new CGSize(220 * IPTL(), 70 * IPTL());
        
        CCMenu menu = CCMenu.menuWithItems(null);
        menu.Position = CGPoint.Zero;
        menu.AnchorPoint = CGPoint.Zero;
        this.addChild(menu);

        // SELECT/SELECTED
        HexagonGenericButton selectButton = (HexagonGenericButton)(HexagonGenericButton.genericButtonWithText(GET_TEXT("suitMenu_select"), (int)(30 * IPTL())));
        // With the top-right anchor, the button's right edge is TOP_PADDING in from the row's
        // right side. Its bottom ends up TOP_PADDING above the row's bottom.
        selectButton.setupPosition(new CGPoint(ContentSize.width - TOP_PADDING, buttonSize.height + TOP_PADDING),
                                         new CGPoint(1.0f, 1.0f),
                                         this,
                                         menu,
                                         buttonSize,
                                         6);
        selectButton.MenuItem.DrawArea = DRAW_AREAS;
        Utils.FitTextWidth(selectButton, 15 * IPTL());

        _stockTitle = CCLabelTTF.labelWithString(GET_TEXT("consumablesMenu_stock"), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
        // The stock title is 40 * IPTL() above the select button's anchor point, which is the
        // button's top.
        _stockTitle.Position = new CGPoint(upgradeName.Position.x, selectButton.Position.y + 40 * IPTL());
        _stockTitle.Color = global.TEXT_YELLOW_COLOR;
        _stockTitle.AnchorPoint = new CGPoint(0.0f, 1.0f);
        this.addChild(_stockTitle);

        // This must follow the creation of _stockTitle, which it uses for placement.
        this.setupStockValueLabel();

        // CONSUMABLE ICON ON THE LEFT
        CCSprite itemButtonImageBackground = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesBackground.png");
        this.addChild(itemButtonImageBackground);

        CCSprite itemButtonImage = CCSprite.spriteWithSpriteFrameName(c.IconName);
        this.addChild(itemButtonImage);

        itemButtonImage.AnchorPoint = new CGPoint(0.5f, 1.0f);
        // The icon is centered so that its left edge is 20 * IPTL() from the row's left side. Its
        // top is aligned with the name's bottom edge.
        itemButtonImage.Position = new CGPoint(20 * IPTL() + itemButtonImage.ContentSize.width* 0.5f, upgradeName.Position.y);

        itemButtonImageBackground.AnchorPoint = new CGPoint(0.5f, 1.0f);
        // The background shares the icon's anchor and position, so both are centered on the same
        // point.
        itemButtonImageBackground.Position = itemButtonImage.Position;

        // LEVEL
        _lvlTitle = CCLabelTTF.labelWithString(GET_TEXT("upgradeMenu_level"), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
        _lvlTitle.AnchorPoint = new CGPoint(1.0f, 1.0f);
        // The title's right edge is half the button's content width left of the button's right
        // edge. Its top is level with the stock title.
        _lvlTitle.Position = new CGPoint(selectButton.Position.x - selectButton.ContentSize.width * 0.5f, _stockTitle.Position.y);
        _lvlTitle.Color = global.TEXT_YELLOW_COLOR;
        this.addChild(_lvlTitle);

        this.setupLevelValueLabel();

        // At level 4, neither the next-level title nor its value label is created.
        if (_consumable.CurrentLevel != 4)
        {
            _nextTitle = CCLabelTTF.labelWithString(GET_TEXT("consumablesMenu_nextLevel"), "BlairITC-Bold.ttf", (float)(18 * IPTL()));
            _nextTitle.Position = new CGPoint((float)(37 * IPTL()), selectButton.Position.y - 10 * IPTL());
            _nextTitle.Color = global.TEXT_YELLOW_COLOR;
            _nextTitle.AnchorPoint = new CGPoint(0.0f, 1.0f);
            this.addChild(_nextTitle);

            this.setupNextValueLabel();
        }
    }

    public override void buttonPressed(Object sender)
    {
        SoundUtils.sharedSoundUtils().playEffect("click");
        // The row passes itself under "consumable" so that the observer can cast it back and read
        // its Consumable.
        NSDictionary userInfo = NSDictionary.dictionaryWithObject(this, "consumable");
        NSNotificationCenter.defaultCenter().postNotificationName("consumableLevelUp", null, userInfo);
    }

    /// <summary>
    /// Only the stock and level are refreshed; the next-level label keeps its text.
    /// </summary>
    public override void updateState()
    {
        this.setupStockValueLabel();
        this.setupLevelValueLabel();
    }

    /// <summary>
    /// The public wrapper lets the menu drive the selected look.
    /// </summary>
    public void select()
    {
        this.selected();
    }

    /// <summary>
    /// The public wrapper lets the menu clear the selected look.
    /// </summary>
    public void unselect()
    {
        this.unselected();
    }
}
