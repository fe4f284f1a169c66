// The game's own enums for a round: player, towers, lifts, coins and input.

public enum PlayerState
{
    kPlayerRunning = 0,
    kPlayerLanding,
    kPlayerJumping,
    kPlayerDoubleJumping,
    kPlayerFalling,
    kPlayerFallingToDie,
    kPlayerRolling,
    kPlayerReachedMaxHeight,
    kPlayerPrepareBoost,
    kPlayerBoosting,
    kPlayerBoostingWaitingForLandingDock,
    kPlayerBoostingToLandingDock,
    kPlayerBoostEnd,
    kPlayerReviving,
    kPlayerRevivingToBoost,
    kPlayerDying,
    kPlayerDead,
}

public enum TravelType
{
    /// <summary>
    /// The player sets Lift; the game layer tests InSurface for TRAVEL_LIFT, so both share a value.
    /// </summary>
    kTravelTypeLift = 0,
    kTravelTypeInSurface = 0,
    kTravelTypeAir = 1,
}

public enum TowerType
{
    /// <summary>
    /// Normal towers are the ones built without a special type; Plugged, which perfect and normal
    /// landings test for, is the same value.
    /// </summary>
    kTowerTypeNormal = 0,
    kTowerTypePlugged = 0,
    kTowerTypeMoving = 1,
    kTowerTypeET = 2,
}

/// <summary>
/// A z depth for tower visuals; the code only casts numbers to it.
/// </summary>
public enum TowerDepth
{
}

public enum PlatformState
{
    /// <summary>
    /// A platform starts Resting; Initial is the name the game layer tests for that first state.
    /// </summary>
    kPlatformResting = 0,
    kPlatformStateInitial = 0,
    kPlatformMoving = 1,
}

public enum PlatformCollisionType
{
    kPlatformNotColliding = 0,
    kPlatformCollidingAbove,
    kPlatformCollidingBelow,
    kPlatformCollidingInFront,
}

/// <summary>
/// Direction a lift platform moves in (the player's gravity never flips).
/// </summary>
public enum Gravity
{
    kGravityDown = 0,
    kGravityUp = 1,
}

public enum CoinState
{
    kCoinNormal = 0,
    kCoinFollowing,
    kCoinCaught,
    kCoinWaitingToDie,
}

/// <summary>
/// The integer of a coin kind is the number of coins a pickup adds; the coinValue track is cast
/// straight to it, so its values run 1 to 4 for the coin kinds. A hazard is never counted.
/// </summary>
public enum CoinValue
{
    kCoinValueBronze = 1,
    kCoinValueSilver = 2,
    kCoinValueGold = 3,
    kCoinValuePlatinum = 4,
    kCoinValueJewel = 5,
    kCoinValueHazard = -1,
}

/// <summary>
/// Box2D filter category bits. The player uses 4 and platforms 2.
/// </summary>
public static class CollisionCategory
{
    public const int Category_Tower = 1;
    public const int Category_Coin = 8;
    public const int Category_Everything = 0xFFFF;
}

/// <summary>
/// Where an x lies against a platform's left and right edges.
/// </summary>
public enum LocationCue
{
    kLocationBefore = 0,
    kLocationInside,
    kLocationAfter,
}

public enum TapAreaType
{
    kTapAreaLeft = 0,
    kTapAreaRight = 1,
}

public enum DebugTag
{
    kTagRayLine = 1,
}

public enum HazardWarningState
{
    kHazardWarningFirstWarning = 0,
    kHazardWarningIntenseWarning = 1,
}

/// <summary>
/// Themes 1 to 3 are the level themes (Theme1..Theme3 in the theme file); NONE is the generic one.
/// </summary>
public enum ThemeId
{
    THEMENONE = 0,
    THEMEPINK = 1,
    kThemeOne = 1,
    THEMEYELLOW = 2,
    THEMEGREEN = 3,
}

/// <summary>
/// The suit plays Start, Flight, End and Revive; the player sends the boost names, which share
/// their values.
/// </summary>
public enum SuitState
{
    kSuitHidden = 0,
    kSuitStart = 1,
    kSuitPreparingToBoost = 1,
    kSuitFlight = 2,
    kSuitBoosting = 2,
    kSuitEnd = 3,
    kSuitBoostEnd = 3,
    kSuitRevive = 4,
    kSuitReviving = 4,
}

/// <summary>
/// World numbers, as in the level file's SelectedMission and worldsettings-N.plist.
/// </summary>
public enum World_
{
    kMission1 = 1,
}

/// <summary>
/// Compared with the int Savegame.ControlType, which nothing writes, so buttons are the default.
/// </summary>
public static class ControlTypes
{
    public const int kControlTypeButtons = 0;
}

public enum ControlType
{
}

public enum JumpType
{
}
