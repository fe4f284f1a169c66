// The game's own enums for menus, lists and shop.

public enum MenuGuyState
{
    kMainMenuGuyAppearing = 0,
    kMainMenuGuyIdle,
    kMainMenuGuyFalling,
    kMainMenuGuyIdleLevelUp,
    kMainMenuGuyEquipingSuit,
    kConsumablesMenuGuyLand,
    kConsumablesMenuGuyIdle,
    kConsumablesMenuGuyDesintegrate,
    kConsumablesMenuGuyLevelUp,
}

/// <summary>
/// Callers pass the kMenuMovement names; menus switch on the short names and the parallax on the
/// MovementOrientation names. BottomToTop brings a menu in from the bottom, so it is Bottom.
/// </summary>
public enum MenuMovementOrientation
{
    Left = 0,
    kMenuMovementLeftToRight = 0,
    MovementOrientationLeft = 0,
    Right = 1,
    kMenuMovementRightToLeft = 1,
    MovementOrientationRight = 1,
    Top = 2,
    kMenuMovementTopToBottom = 2,
    MovementOrientationTop = 2,
    Bottom = 3,
    kMenuMovementBottomToTop = 3,
    MovementOrientationBottom = 3,
}

/// <summary>
/// ShopMenu opens the list with the List names; the list and its buttons switch on the others.
/// </summary>
public enum ShopMenuState
{
    kShopMenuListSelection = 0,
    kShopMenuCoins = 1,
    kShopMenuCoinList = 1,
    ShopMenuCoins = 1,
    kShopMenuSuits = 2,
    ShopMenuSuits = 2,
    kShopMenuPowerb = 3,
    kShopMenuPowerList = 3,
}

public enum SuitMenuButtonState
{
    kSuitButtonEquip = 0,
    kSuitButtonBuy = 1,
}

public enum SceneTransitionState
{
    kStopped = 0,
    kFirstStageStarted,
    kFirstStageCompleted,
    kSecondStageStarted,
    kSecondStageComeplted,
}

/// <summary>
/// In order: the tutorial tests for states before Completing.
/// </summary>
public enum TutorialState
{
    kTutorialBeginning = 0,
    kTutorialEntering,
    kTutorialRunning,
    kTutorialCounting,
    kTutorialFailing,
    kTutorialRestarting,
    kTutorialCompleting,
    kTutorialComplete,
}

/// <summary>
/// Menu z orders, back to front.
/// </summary>
public enum ZOrdering
{
    kZOrderMenuShopFeaturedBottom = 1,
    kZOrderMenuShopFeaturedBottomLeftFrame,
    kZOrderMenuShopFeaturedBottomRightFrame,
    kZOrderSuitListButtons,
    kZOrderMenuShopBottomCover,
    kZOrderMenuFooterSigns,
    kZOrderMenuFooterLabels,
    kZOrderMenuPrimeLabels,
    resultsLabelTitle,
    kZOrderMenuHeaderMenuItems,
}

/// <summary>
/// Options menu z orders: content behind the menu (z 0), frames and covers above its lights (10).
/// </summary>
public static class frontPackOrder
{
    public enum frontMenu
    {
        CONTENT_FRAMES = -2,
        CREDITS_FRAMES = -1,
        TOP_FRAME = 11,
        TOP_COVER = 12,
    }
}

public enum EditorDepth
{
    /// <summary>
    /// Above everything in a game layer (Z_TOPMOST).
    /// </summary>
    kDepthScorePopup = 10000,
}

public enum LevelUpMenuMode
{
}

public enum ButtonState
{
}

public enum CellsMovementType
{
    CELLS_MOVEMENT_TYPE_NONE = 0,
    CELLS_MOVEMENT_TYPE_SNAP,
    CELLS_MOVEMENT_TYPE_SPRING,
    CELLS_MOVEMENT_TYPE_DRAG_FALLOFF,
}

public enum TableDirection
{
    TABLE_DIRECTION_HORIZONTAL = 0,
    TABLE_DIRECTION_VERTICAL = 1,
}

/// <summary>
/// Where a background element docks; only a top dock shifts its y on small screens.
/// </summary>
public enum DockType
{
    DockTypeNone = 0,
    DockTypeTop = 1,
    kDockUp = 1,
    DockTypeBottom = 2,
}

/// <summary>
/// Suits by their index in the suits config (the default suit is 0). A SuitCode name shares the
/// value of the suit whose texture has that name (Girl, Neon, Prototype_0, ...).
/// </summary>
public enum SuitId
{
    kGuy = 0,
    SuitOurSoldier = 0,
    SuitCode_Base = 0,
    SuitIronOvercoat = 1,
    SuitCode_Girl = 1,
    SuitNeon = 2,
    SuitCode_Neon = 2,
    SuitMechSuit = 3,
    SuitCode_Prototype0 = 3,
    SuitBeautyBeast = 4,
    SuitCode_Beast = 4,
    SuitGarbageMask = 5,
    SuitCode_Cat = 5,
    SuitSlim = 6,
    SuitCode_Chubby = 6,
    SuitSoldierOfFortune = 7,
    SuitCode_ChasingGuy = 7,
}
