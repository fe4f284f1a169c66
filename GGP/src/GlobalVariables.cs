/*
 * Holds the game's tunable settings in one shared instance: physics and player scalars from a
 * globals plist, named AnimationTrack curves from a game-configuration plist, a difficulty curve,
 * and a small table of integer system values. Loading goes through
 * readConfigurationWithDifficultyFile or readConfigurationForLevelFile. Both read three
 * dictionaries and pass them to readConfigurationWithDifficultyDic, which applies them in a fixed
 * order and then posts DefaultVariablesChanged. Curves are stored and fetched by name through
 * valueForKey and setValue, which capitalise the first letter and use reflection to reach the
 * matching public property. getGameValue and its Min and Max variants evaluate a named curve at
 * the elapsed time, or at the difficulty level for that time, and can scale the result by
 * global.IPTL().
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Behaves as a singleton: allocWithZone hands out an instance only once, and retain, release and
/// autorelease are overridden here so the shared object never reaches a zero count through these
/// methods.
/// </summary>
public class GlobalVariables : NSObject
{
    /// <summary>
    /// Scalar fields are filled from the globals dictionary by readConfigurationWithGlobalsDic. A
    /// key missing from that dictionary leaves -1, or false for booleans, rather than the previous
    /// value.
    /// </summary>
    protected float _worldGravity;
    protected float _polygonRestitution;
    protected float _polygonDensity;
    protected float _polygonFriction;
    protected float _playerXPos;
    protected float _playerYPos;
    protected float _playerRestitution;
    protected float _playerDensity;
    protected float _playerFriction;
    protected float _playerLeavingImpulseX;
    protected float _playerLeavingImpulseY;
    protected float _playerGrabTime;
    /// <summary>
    /// Curve fields start as null. They are filled only through reflection in
    /// updateGroupConfigurationWithDictionary, using the capitalised form of a configuration key
    /// such as "towerWidth". unloadProperties sets every one of them back to null.
    /// </summary>
    protected AnimationTrack _playerXSpeed;
    protected AnimationTrack _playerYJumpForce;
    protected AnimationTrack _playerZoom;
    protected AnimationTrack _perfectLandingReward;
    /// <summary>
    /// Maps elapsed time to a difficulty level. That level becomes the x value for the other curves
    /// whenever getGameValue is called with difficultyInfluence set. Both the Difficulty and
    /// DifficultyTrack properties read and write this one field.
    /// </summary>
    protected AnimationTrack _difficultyTrack;
    protected AnimationTrack _towerHeight;
    protected AnimationTrack _towerWidth;
    protected AnimationTrack _towerSpacing;
    protected AnimationTrack _towerDiff;
    protected AnimationTrack _platformSpeed;
    protected AnimationTrack _chanceToSpecial;
    protected AnimationTrack _coinChanceToSpawn;
    protected AnimationTrack _coinAmountUp;
    protected AnimationTrack _coinAmountFront;
    protected AnimationTrack _coinValue;
    protected AnimationTrack _noCoinsArea;
    protected AnimationTrack _coinLineHeight;
    protected AnimationTrack _noHazardsArea;
    protected AnimationTrack _minWidthForHazard;
    protected AnimationTrack _distanceToWarnHazards;
    protected AnimationTrack _ETtowerWidth;
    protected AnimationTrack _singleWidthMargin;
    protected AnimationTrack _twinWidthMargin;
    protected AnimationTrack _chanceToSpawnET;
    protected AnimationTrack _chanceToElectrify;
    protected AnimationTrack _distanceToEdges;
    protected AnimationTrack _chanceToTwin;
    protected AnimationTrack _redAreaExtraWidth;
    protected AnimationTrack _clusterMotherOffsetY;
    protected AnimationTrack _numHazards;
    protected AnimationTrack _gridUnitsWidth;
    protected AnimationTrack _gridUnitsHeight;
    protected AnimationTrack _hazardMinGapSpace;
    protected float _coinSize;
    protected float _perfectLandingPercentage;
    /// <summary>
    /// Copy of the last globals dictionary passed to readConfigurationWithGlobalsDic. It is sent as
    /// the notification payload by notifyValuesChanged, and it is replaced and released on each new
    /// read.
    /// </summary>
    protected NSDictionary _oldValues;
    /// <summary>
    /// Integer settings keyed by dotted names. They are seeded in init with defaults, and
    /// getSystemValue returns them.
    /// </summary>
    protected NSMutableDictionary _systemValues;
    /// <summary>
    /// Names of the last difficulty and game-track files. They start as the defaults set in init
    /// and are replaced whenever a difficulty/game file pair is loaded.
    /// </summary>
    protected string _difficultyTrackFilename;
    protected string _gameTracksFilename;
    /// <summary>
    /// These two flags are not read from any plist. readConfigurationWithDifficultyDic sets them to
    /// true and false on every load.
    /// </summary>
    protected bool _platformJump;
    protected bool _switchControls;
    protected float _jumpForce;
    protected float _jumpForceUp;
    protected int _maxPatternWidth;
    protected int _skipCost;
    protected int _unlockSlot1Cost;
    protected int _unlockSlot2Cost;
    protected int _unlockSlot1Level;
    protected int _unlockSlot2Level;
    protected float _platformMaxHeight;
    protected float _inGameMaxHeight;
    protected bool _jumpWhenMaxHeight;

    /// <summary>
    /// The public PascalCase properties are what the reflection lookups in valueForKey and setValue
    /// find. Renaming a property breaks any configuration key whose capitalised form matched it.
    /// The WorldGravity setter also updates the live physics world through setWorldGravity.
    /// </summary>
    public float WorldGravity { get { return worldGravity(); } set { setWorldGravity(value); } }

    public float PolygonRestitution { get { return polygonRestitution(); } set { setPolygonRestitution(value); } }
    
    public float PolygonDensity { get { return polygonDensity(); } set { setPolygonDensity(value); } }

    public float PolygonFriction { get { return polygonFriction(); }set { setPolygonFriction(value); } }

    public float PlayerXPos { get { return playerXPos(); }set { setPlayerXPos(value); } }

    public float PlayerYPos { get { return playerYPos(); }set { setPlayerYPos(value); } }

    public float PlayerRestitution { get { return playerRestitution(); }set { setPlayerRestitution(value); } }

    public float PlayerDensity { get { return playerDensity(); } set { setPlayerDensity(value); } }

    public float PlayerFriction { get { return playerFriction(); }set { setPlayerFriction(value); } }

    public float PlayerLeavingImpulseX { get { return playerLeavingImpulseX(); }set { setPlayerLeavingImpulseX(value); } }

    public float PlayerLeavingImpulseY { get { return playerLeavingImpulseY(); }set { setPlayerLeavingImpulseY(value); } }

    public float PlayerGrabTime { get { return playerGrabTime(); }set { setPlayerGrabTime(value); } }

    public AnimationTrack PlayerXSpeed { get { return playerXSpeed(); }set { setPlayerXSpeed(value); } }

    public AnimationTrack PlayerYJumpForce { get { return playerYJumpForce(); }set { setPlayerYJumpForce(value); } }

    public AnimationTrack PlayerZoom { get { return playerZoom(); }set { setPlayerZoom(value); } }

    public AnimationTrack PerfectLandingReward { get { return perfectLandingReward(); }set { setPerfectLandingReward(value); } }


    /// <summary>
    /// Both properties read and write _difficultyTrack, so a configuration key of either
    /// "difficulty" or "difficultyTrack" replaces the same curve. unloadProperties visits both
    /// properties.
    /// </summary>
    public AnimationTrack Difficulty { get { return difficulty(); }set { setDifficulty(value); } }
    public AnimationTrack DifficultyTrack { get { return difficulty(); }set { setDifficulty(value); } }


    public AnimationTrack CoinChanceToSpawn { get { return coinChanceToSpawn(); }set { setCoinChanceToSpawn(value); } }
    public AnimationTrack CoinAmountFront { get { return coinAmountFront(); }set { setCoinAmountFront(value); } }
    public AnimationTrack CoinAmountUp { get { return coinAmountUp(); }set { setCoinAmountUp(value); } }
    public AnimationTrack NoCoinsArea { get { return noCoinsArea(); }set { setNoCoinsArea(value); } }
    public AnimationTrack CoinValue { get { return coinValue(); }set { setCoinValue(value); } }
    /// <summary>
    /// CoinSize is a plain float from the globals dictionary, unlike the coin settings around it,
    /// which are curves from the game configuration.
    /// </summary>
    public float CoinSize { get { return coinSize(); }set { setCoinSize(value); } }
    public AnimationTrack CoinLineHeight { get { return coinLineHeight(); }set { setCoinLineHeight(value); } }

    public AnimationTrack NoHazardsArea { get { return noHazardsArea(); }set { setNoHazardsArea(value); } }
    public AnimationTrack DistanceToWarnHazards { get { return distanceToWarnHazards(); }set { setDistanceToWarnHazards(value); } }
    public AnimationTrack MinWidthForHazard { get { return minWidthForHazard(); }set { setMinWidthForHazard(value); } }

    /// <summary>
    /// Read from the globals dictionary under "perfectLandingPercentage". It is a fixed number and
    /// does not change with difficulty.
    /// </summary>
    public float PerfectLandingPercentage { get { return perfectLandingPercentage(); }set { setPerfectLandingPercentage(value); } }

    public AnimationTrack TowerHeight { get { return towerHeight(); }set { setTowerHeight(value); } }
    public AnimationTrack TowerWidth { get { return towerWidth(); }set { setTowerWidth(value); } }
    public AnimationTrack TowerSpacing { get { return towerSpacing(); }set { setTowerSpacing(value); } }
    public AnimationTrack TowerDiff { get { return towerDiff(); }set { setTowerDiff(value); } }

    public AnimationTrack PlatformSpeed { get { return platformSpeed(); }set { setPlatformSpeed(value); } }
    public AnimationTrack ChanceToSpecial { get { return chanceToSpecial(); }set { setChanceToSpecial(value); } }

    public AnimationTrack ETtowerWidth { get { return eTtowerWidth(); }set { setETtowerWidth(value); } }
    public AnimationTrack SingleWidthMargin { get { return singleWidthMargin(); }set { setSingleWidthMargin(value); } }
    public AnimationTrack TwinWidthMargin { get { return twinWidthMargin(); }set { setTwinWidthMargin(value); } }

    public AnimationTrack ChanceToSpawnET { get { return chanceToSpawnET(); }set { setChanceToSpawnET(value); } }
    public AnimationTrack ChanceToElectrify { get { return chanceToElectrify(); }set { setChanceToElectrify(value); } }
    public AnimationTrack DistanceToEdges { get { return distanceToEdges(); }set { setDistanceToEdges(value); } }
    public AnimationTrack ChanceToTwin { get { return chanceToTwin(); }set { setChanceToTwin(value); } }
    public AnimationTrack RedAreaExtraWidth { get { return redAreaExtraWidth(); }set { setRedAreaExtraWidth(value); } }
    public AnimationTrack ClusterMotherOffsetY { get { return clusterMotherOffsetY(); }set { setClusterMotherOffsetY(value); } }

    public AnimationTrack NumHazards { get { return numHazards(); }set { setNumHazards(value); } }
    public AnimationTrack GridUnitsWidth { get { return gridUnitsWidth(); }set { setGridUnitsWidth(value); } }
    public AnimationTrack GridUnitsHeight { get { return gridUnitsHeight(); }set { setGridUnitsHeight(value); } }
    public AnimationTrack HazardMinGapSpace { get { return hazardMinGapSpace(); }set { setHazardMinGapSpace(value); } }

    /// <summary>
    /// Stored under "jumpForce" and "jumpForceUP" in the globals dictionary. Note the upper-case
    /// "UP" in the second key.
    /// </summary>
    public float JumpForce { get { return jumpForce(); }set { setJumpForce(value); } }
    public float JumpForceUp { get { return jumpForceUp(); }set { setJumpForceUp(value); } }
    public int MaxPatternWidth { get { return maxPatternWidth(); }set { setMaxPatternWidth(value); } }


    /// <summary>
    /// Integer costs and levels read with setValueI. An absent key stores -1, so a caller that
    /// reads -1 cannot tell "missing" apart from a real value of -1.
    /// </summary>
    public int SkipCost { get { return skipCost(); }set { setSkipCost(value); } }
    public int UnlockSlot1Cost { get { return unlockSlot1Cost(); }set { setUnlockSlot1Cost(value); } }
    public int UnlockSlot2Cost { get { return unlockSlot2Cost(); }set { setUnlockSlot2Cost(value); } }
    public int UnlockSlot1Level { get { return unlockSlot1Level(); }set { setUnlockSlot1Level(value); } }
    public int UnlockSlot2Level { get { return unlockSlot2Level(); }set { setUnlockSlot2Level(value); } }

    /// <summary>
    /// Overwritten on every full configuration load in readConfigurationWithDifficultyDic. Values
    /// assigned directly last only until the next load.
    /// </summary>
    public bool SwitchControls { get { return switchControls(); }set { setSwitchControls(value); } }
    public bool PlatformJump { get { return platformJump(); }set { setPlatformJump(value); } }

    public float PlatformMaxHeight { get { return platformMaxHeight(); }set { setPlatformMaxHeight(value); } }
    public float InGameMaxHeight { get { return inGameMaxHeight(); }set { setInGameMaxHeight(value); } }
    public bool JumpWhenMaxHeight { get { return jumpWhenMaxHeight(); }set { setJumpWhenMaxHeight(value); } }

    /// <summary>
    /// The matching setter, setWorldGravity, sits further down because it does more than store the
    /// field.
    /// </summary>
    public float worldGravity() { return this._worldGravity; }
    public float polygonRestitution() { return this._polygonRestitution; }
    public void setPolygonRestitution(float polygonRestitution) { this._polygonRestitution = polygonRestitution; }
    public float polygonDensity() { return this._polygonDensity; }
    public void setPolygonDensity(float polygonDensity) { this._polygonDensity = polygonDensity; }
    public float polygonFriction() { return this._polygonFriction; }
    public void setPolygonFriction(float polygonFriction) { this._polygonFriction = polygonFriction; }
    public float playerXPos() { return this._playerXPos; }
    public void setPlayerXPos(float playerXPos) { this._playerXPos = playerXPos; }
    public float playerYPos() { return this._playerYPos; }
    public void setPlayerYPos(float playerYPos) { this._playerYPos = playerYPos; }
    public float playerRestitution() { return this._playerRestitution; }
    public void setPlayerRestitution(float playerRestitution) { this._playerRestitution = playerRestitution; }
    public float playerDensity() { return this._playerDensity; }
    public void setPlayerDensity(float playerDensity) { this._playerDensity = playerDensity; }
    public float playerFriction() { return this._playerFriction; }
    public void setPlayerFriction(float playerFriction) { this._playerFriction = playerFriction; }
    public float playerLeavingImpulseX() { return this._playerLeavingImpulseX; }
    public void setPlayerLeavingImpulseX(float playerLeavingImpulseX) { this._playerLeavingImpulseX = playerLeavingImpulseX; }
    public float playerLeavingImpulseY() { return this._playerLeavingImpulseY; }
    public void setPlayerLeavingImpulseY(float playerLeavingImpulseY) { this._playerLeavingImpulseY = playerLeavingImpulseY; }
    public float playerGrabTime() { return this._playerGrabTime; }
    public void setPlayerGrabTime(float playerGrabTime) { this._playerGrabTime = playerGrabTime; }
    public AnimationTrack playerXSpeed() { return this._playerXSpeed; }
    public void setPlayerXSpeed(AnimationTrack playerXSpeed) { this._playerXSpeed = playerXSpeed; }
    public AnimationTrack playerYJumpForce() { return this._playerYJumpForce; }
    public void setPlayerYJumpForce(AnimationTrack playerYJumpForce) { this._playerYJumpForce = playerYJumpForce; }
    public AnimationTrack playerZoom() { return this._playerZoom; }
    public void setPlayerZoom(AnimationTrack playerZoom) { this._playerZoom = playerZoom; }
    public AnimationTrack perfectLandingReward() { return this._perfectLandingReward; }
    public void setPerfectLandingReward(AnimationTrack perfectLandingReward) { this._perfectLandingReward = perfectLandingReward; }
    /// <summary>
    /// Named difficulty rather than difficultyTrack. The two properties wrap this getter and
    /// setter.
    /// </summary>
    public AnimationTrack difficulty() { return this._difficultyTrack; }
    public void setDifficulty(AnimationTrack difficulty) { this._difficultyTrack = difficulty; }

    public AnimationTrack coinChanceToSpawn() { return this._coinChanceToSpawn; }
    public void setCoinChanceToSpawn(AnimationTrack coinChanceToSpawn) { this._coinChanceToSpawn = coinChanceToSpawn; }
    public AnimationTrack coinAmountFront() { return this._coinAmountFront; }
    public void setCoinAmountFront(AnimationTrack coinAmountFront) { this._coinAmountFront = coinAmountFront; }
    public AnimationTrack coinAmountUp() { return this._coinAmountUp; }
    public void setCoinAmountUp(AnimationTrack coinAmountUp) { this._coinAmountUp = coinAmountUp; }
    public AnimationTrack noCoinsArea() { return this._noCoinsArea; }
    public void setNoCoinsArea(AnimationTrack noCoinsArea) { this._noCoinsArea = noCoinsArea; }
    public AnimationTrack coinValue() { return this._coinValue; }
    public void setCoinValue(AnimationTrack coinValue) { this._coinValue = coinValue; }
    public float coinSize() { return this._coinSize; }
    public void setCoinSize(float coinSize) { this._coinSize = coinSize; }
    public AnimationTrack coinLineHeight() { return _coinLineHeight; }
    public void setCoinLineHeight(AnimationTrack coinLineHeight) { _coinLineHeight = coinLineHeight; }

    public AnimationTrack noHazardsArea() { return this._noHazardsArea; }
    public void setNoHazardsArea(AnimationTrack noHazardsArea) { this._noHazardsArea = noHazardsArea; }
    public AnimationTrack distanceToWarnHazards() { return this._distanceToWarnHazards; }
    public void setDistanceToWarnHazards(AnimationTrack distanceToWarnHazards) { this._distanceToWarnHazards = distanceToWarnHazards; }
    public AnimationTrack minWidthForHazard() { return this._minWidthForHazard; }
    public void setMinWidthForHazard(AnimationTrack minWidthForHazard) { this._minWidthForHazard = minWidthForHazard; }

    public float perfectLandingPercentage() { return this._perfectLandingPercentage; }
    public void setPerfectLandingPercentage(float perfectLandingPercentage) { this._perfectLandingPercentage = perfectLandingPercentage; }

    public AnimationTrack towerHeight() { return this._towerHeight; }
    public void setTowerHeight(AnimationTrack towerHeight) { this._towerHeight = towerHeight; }

    public AnimationTrack towerWidth() { return this._towerWidth; }
    public void setTowerWidth(AnimationTrack towerWidth) { this._towerWidth = towerWidth; }

    public AnimationTrack towerSpacing() { return this._towerSpacing; }
    public void setTowerSpacing(AnimationTrack towerSpacing) { this._towerSpacing = towerSpacing; }

    public AnimationTrack towerDiff() { return this._towerDiff; }
    public void setTowerDiff(AnimationTrack towerDiff) { this._towerDiff = towerDiff; }

    public AnimationTrack platformSpeed() { return this._platformSpeed; }
    public void setPlatformSpeed(AnimationTrack platformSpeed) { this._platformSpeed = platformSpeed; }
    public AnimationTrack chanceToSpecial() { return this._chanceToSpecial; }
    public void setChanceToSpecial(AnimationTrack chanceToSpecial) { this._chanceToSpecial = chanceToSpecial; }

    public AnimationTrack eTtowerWidth() { return this._ETtowerWidth; }
    public void setETtowerWidth(AnimationTrack ETtowerWidth) { this._ETtowerWidth = ETtowerWidth; }
    public AnimationTrack singleWidthMargin() { return this._singleWidthMargin; }
    public void setSingleWidthMargin(AnimationTrack singleWidthMargin) { this._singleWidthMargin = singleWidthMargin; }
    public AnimationTrack twinWidthMargin() { return this._twinWidthMargin; }
    public void setTwinWidthMargin(AnimationTrack twinWidthMargin) { this._twinWidthMargin = twinWidthMargin; }
    public AnimationTrack chanceToSpawnET() { return this._chanceToSpawnET; }
    public void setChanceToSpawnET(AnimationTrack chanceToSpawnET) { this._chanceToSpawnET = chanceToSpawnET; }
    public AnimationTrack chanceToElectrify() { return this._chanceToElectrify; }
    public void setChanceToElectrify(AnimationTrack chanceToElectrify) { this._chanceToElectrify = chanceToElectrify; }
    public AnimationTrack distanceToEdges() { return this._distanceToEdges; }
    public void setDistanceToEdges(AnimationTrack distanceToEdges) { this._distanceToEdges = distanceToEdges; }
    public AnimationTrack chanceToTwin() { return this._chanceToTwin; }
    public void setChanceToTwin(AnimationTrack chanceToTwin) { this._chanceToTwin = chanceToTwin; }
    public AnimationTrack redAreaExtraWidth() { return this._redAreaExtraWidth; }
    public void setRedAreaExtraWidth(AnimationTrack redAreaExtraWidth) { this._redAreaExtraWidth = redAreaExtraWidth; }
    public AnimationTrack clusterMotherOffsetY() { return this._clusterMotherOffsetY; }
    public void setClusterMotherOffsetY(AnimationTrack clusterMotherOffsetY) { this._clusterMotherOffsetY = clusterMotherOffsetY; }

    public AnimationTrack numHazards() { return this._numHazards; }
    public void setNumHazards(AnimationTrack numHazards) { this._numHazards = numHazards; }
    public AnimationTrack gridUnitsWidth() { return this._gridUnitsWidth; }
    public void setGridUnitsWidth(AnimationTrack gridUnitsWidth) { this._gridUnitsWidth = gridUnitsWidth; }
    public AnimationTrack gridUnitsHeight() { return this._gridUnitsHeight; }
    public void setGridUnitsHeight(AnimationTrack gridUnitsHeight) { this._gridUnitsHeight = gridUnitsHeight; }
    public AnimationTrack hazardMinGapSpace() { return this._hazardMinGapSpace; }
    public void setHazardMinGapSpace(AnimationTrack hazardMinGapSpace) { this._hazardMinGapSpace = hazardMinGapSpace; }

    public float jumpForce() { return this._jumpForce; }
    public void setJumpForce(float jumpForce) { this._jumpForce = jumpForce; }

    public float jumpForceUp() { return this._jumpForceUp; }
    public void setJumpForceUp(float jumpForceUp) { this._jumpForceUp = jumpForceUp; }

    public int maxPatternWidth() { return this._maxPatternWidth; }
    public void setMaxPatternWidth(int maxPatternWidth) { this._maxPatternWidth = maxPatternWidth; }

    public int skipCost() { return this._skipCost; }
    public void setSkipCost(int skipCost) { this._skipCost = skipCost; }

    public int unlockSlot1Cost() { return this._unlockSlot1Cost; }
    public void setUnlockSlot1Cost(int unlockSlot1Cost) { this._unlockSlot1Cost = unlockSlot1Cost; }

    public int unlockSlot2Cost() { return this._unlockSlot2Cost; }
    public void setUnlockSlot2Cost(int unlockSlot2Cost) { this._unlockSlot2Cost = unlockSlot2Cost; }

    public int unlockSlot1Level() { return this._unlockSlot1Level; }
    public void setUnlockSlot1Level(int unlockSlot1Level) { this._unlockSlot1Level = unlockSlot1Level; }

    public int unlockSlot2Level() { return this._unlockSlot2Level; }
    public void setUnlockSlot2Level(int unlockSlot2Level) { this._unlockSlot2Level = unlockSlot2Level; }

    public bool switchControls() { return this._switchControls; }
    public void setSwitchControls(bool switchControls) { this._switchControls = switchControls; }

    public bool platformJump() { return this._platformJump; }
    public void setPlatformJump(bool platformJump) { this._platformJump = platformJump; }

    public float platformMaxHeight() { return this._platformMaxHeight; }
    public void setPlatformMaxHeight(float platformMaxHeight) { this._platformMaxHeight = platformMaxHeight; }

    public float inGameMaxHeight() { return this._inGameMaxHeight; }
    public void setInGameMaxHeight(float inGameMaxHeight) { this._inGameMaxHeight = inGameMaxHeight; }

    public bool jumpWhenMaxHeight() { return this._jumpWhenMaxHeight; }
    public void setJumpWhenMaxHeight(bool jumpWhenMaxHeight) { this._jumpWhenMaxHeight = jumpWhenMaxHeight; }


    /// <summary>
    /// Stores defaultValue boxed as an NSNumber under the given name. Declaring the same name again
    /// replaces the earlier entry.
    /// </summary>
    public void declareSystemValue(string @string, int defaultValue)
    {
        this._systemValues.setObject(NSNumber.numberWithInt(defaultValue), @string);
    }

    /// <summary>
    /// The body runs only when base.init() succeeds. In every case the method returns this, so the
    /// caller gets the object back even without the setup.
    /// </summary>
    public override object init()
    {
        if (base.init() != null)
        {
            this._oldValues = null;

            // Capacity 20 is only an initial size hint. The eight declarations below fit well
            // within it.
            this._systemValues = (NSMutableDictionary)new NSMutableDictionary().initWithCapacity(20);
            this.declareSystemValue("ReviewPopup.refusalsPerVersion", 3);
            this.declareSystemValue("DefeatPopup.showOnDefeatNumber", 3);
            this.declareSystemValue("DefeatPopup.showOnRestartNumber", 5);
            this.declareSystemValue("DefeatPopup.timesToShownInSession", 3);
            this.declareSystemValue("DefeatPopup.sessionIncrement", 2);
            this.declareSystemValue("CoinConversion.1Star", 6);
            this.declareSystemValue("CoinConversion.2Star", 8);
            this.declareSystemValue("CoinConversion.3Star", 10);

            // These defaults match the file names used by readDefaultConfiguration and by the
            // fallbacks in readDifficultyWithDic and readGameConfigurationWithName.
            this._difficultyTrackFilename = "difficulty.plist".retain();
            this._gameTracksFilename = "world.plist".retain();
        }

        return this;
    }

    /// <summary>
    /// Releases the owned dictionaries and file names, then nulls every curve property through
    /// unloadProperties before base.dealloc runs.
    /// </summary>
    public override void dealloc()
    {
        global.SAFE_RELEASE_VAR(ref this._oldValues,false);
        global.SAFE_RELEASE_VAR(ref this._systemValues,false);
        global.SAFE_RELEASE_VAR(ref this._difficultyTrackFilename,false);
        global.SAFE_RELEASE_VAR(ref this._gameTracksFilename,false);

        this.unloadProperties();

        base.dealloc();
    }

    /// <summary>
    /// Reads a float under ID from dic and passes it to the setter in var, or -1.0f when the key is
    /// absent. Example: a dictionary without "playerGrabTime" leaves playerGrabTime at -1. Because
    /// the setter delegate runs, setter side effects happen too, such as the gravity update in
    /// setWorldGravity.
    /// </summary>
    public void setValue(Action<float> var, string ID, NSDictionary dic)
    {
        NSNumber tmp = (NSNumber)dic.objectForKey(ID);
        if (tmp != null)
        {
            var(tmp.floatValue());
        }
        else
        {
            var(-1.0f);
        }
    }
    /// <summary>
    /// Integer form of setValue. An absent key passes -1, and a present number is passed through
    /// intValue, which drops any fraction.
    /// </summary>
    public void setValueI(Action<int> var, string ID, NSDictionary dic)
    {
        NSNumber tmp = (NSNumber)dic.objectForKey(ID);
        if (tmp != null)
        {
            var(tmp.intValue());
        }
        else
        {
            var(-1);
        }
    }

    /// <summary>
    /// Boolean form of setValue. An absent key passes false, so a missing "jumpWhenMaxHeight" turns
    /// that flag off.
    /// </summary>
    public void setValueB(Action<bool> var, string ID, NSDictionary dic)
    {
        NSNumber tmp = (NSNumber)dic.objectForKey(ID);
        if (tmp != null)
        {
            var(tmp.boolValue());
        }
        else
        {
            var(false);
        }
    }



    /// <summary>
    /// For each name whose current value is non-null, sets that property to null through
    /// reflection. Names that are already null are skipped, and a null array does nothing.
    /// </summary>
    public void clearGameConfigurationValues(NSArray values)
    {
        if (values != null)
        {
            foreach (string value in values)
            {
                if (this.valueForKey(value) != null)
                {
                    setValue(null, value);
                }
            }
        }
    }

    /// <summary>
    /// Checks only whether the "gameUnits" key is present, not what it holds. A dictionary with
    /// gameUnits set to false still returns true.
    /// </summary>
    public bool isAnimationGameUnitBased(NSDictionary dic)
    {
        object value = dic.objectForKey("gameUnits") as object;
        return value != null;
    }


    /// <summary>
    /// A curve counts as min/max whenever a "min" key exists, whatever its value. That choice
    /// decides which AnimationTrack class updateGroupConfigurationWithDictionary builds.
    /// </summary>
    public bool isAnimationTrackMinMax(NSDictionary dic)
    {
        object value = dic.objectForKey("min") as object;
        return value != null;
    }

    /// <summary>
    /// config maps a curve name to that curve's dictionary. First the existing values for those
    /// same names are cleared. Then each entry becomes a MinMaxAnimationTrack or a plain
    /// AnimationTrack and is stored on the property with the capitalised name. For example,
    /// "towerSpacing" with a "min" key becomes a MinMaxAnimationTrack stored through TowerSpacing.
    /// </summary>
    public void updateGroupConfigurationWithDictionary(NSDictionary config)
    {
        NSArray keys = config.allKeys();
        this.clearGameConfigurationValues(keys);

        if (keys != null)
        {
            foreach (string key in keys)
            {
                // Each value must be a dictionary. The cast requires it, and the two presence
                // checks below read keys from it.
                NSDictionary tmp = (NSDictionary)config.objectForKey(key);
                var gameUnits = this.isAnimationGameUnitBased(tmp);
                AnimationTrack animationValue;
                if (this.isAnimationTrackMinMax(tmp))
                {
                    animationValue = (AnimationTrack)new MinMaxAnimationTrack().initWithDictionary(tmp, gameUnits);
                }
                else
                {
                    animationValue = (AnimationTrack)new AnimationTrack().initWithDictionary(tmp, gameUnits);
                }
                // Goes through setValue(object, string), the reflection overload, not the delegate
                // overloads above. The key is capitalised before lookup.
                setValue(animationValue, key);
                animationValue.release();
            }
        }
    }

    /// <summary>
    /// Builds the difficulty curve from the dictionary. If that construction returns null, it
    /// builds one from "difficulty.plist" instead. The result replaces whatever Difficulty held
    /// before.
    /// </summary>
    public void readDifficultyWithDic(NSDictionary difficultyDic)
    {
        AnimationTrack difficultyTrack = (AnimationTrack)new AnimationTrack().initWithDictionary(difficultyDic);

        if (difficultyTrack == null)
            difficultyTrack = (AnimationTrack)new AnimationTrack().initWithFile("difficulty.plist");

        this.Difficulty = null;
        this.Difficulty = difficultyTrack;
        difficultyTrack.release();
    }

    /// <summary>
    /// Resolves the name through Utils.sharedResourcePath, loads it as a plist dictionary and
    /// passes it on. The fallback to "difficulty.plist" in readDifficultyWithDic still applies when
    /// the curve cannot be built.
    /// </summary>
    public void readDifficultyFromFile(string str)
    {
        var difficultyPath = Utils.sharedResourcePath(str);

        var difficultyDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(difficultyPath);


        readDifficultyWithDic(difficultyDic);
    }

    /// <summary>
    /// configDic has one more level than the group dictionaries: each top-level key names a group,
    /// and each value is a group dictionary. Groups are applied one by one, so a curve name
    /// appearing in two groups ends up with the value from the group visited last in allKeys order.
    /// </summary>
    public void readGameConfigurationWithDic(NSDictionary configDic)
    {
        NSArray keys = configDic.allKeys();
        if (keys != null)
        {
            foreach (string i in keys)
            {
                NSDictionary value = (NSDictionary)configDic.objectForKey(i);
                this.updateGroupConfigurationWithDictionary(value);
            }
        }
    }

    /// <summary>
    /// Posts "DefaultVariablesChanged" with this object as sender and the saved globals copy as the
    /// payload. readConfigurationWithDifficultyDic calls it last, so observers see every value
    /// already applied.
    /// </summary>
    public void notifyValuesChanged()
    {
        NSNotificationCenter.defaultCenter().postNotificationName("DefaultVariablesChanged",this, this._oldValues);
    }

    /// <summary>
    /// Loads the named game-track plist. If that yields no dictionary, it loads "world.plist"
    /// instead and then applies the curves. It does not touch difficulty or globals, and it posts
    /// no notification.
    /// </summary>
    public void readGameConfigurationWithName(String configName)
    {
        var configPath = Utils.sharedResourcePath(configName);

        var configDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(configPath);


        if (configDic == null)
        {
            configPath = Utils.sharedResourcePath("world.plist");
            configDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(configPath);
        }

        this.readGameConfigurationWithDic(configDic);
    }

    /// <summary>
    /// The order matters. Globals come first because setWorldGravity and the scalars do not depend
    /// on curves. The two flags are then forced regardless of any plist. The difficulty curve and
    /// game curves follow, and observers are notified only after all of it.
    /// </summary>
    public void readConfigurationWithDifficultyDic(NSDictionary difficultyDic, NSDictionary gameDic, NSDictionary globalsDic)
    {
        this.readConfigurationWithGlobalsDic(globalsDic);

        this._platformJump = true;
        this._switchControls = false;

        this.readDifficultyWithDic(difficultyDic);
        this.readGameConfigurationWithDic(gameDic);
        this.notifyValuesChanged();
    }



    /// <summary>
    /// Saves the two file names, then loads the difficulty and game plists by those names plus
    /// "globalvariables.plist", and applies all three. The globals file name is fixed here and
    /// cannot be passed in.
    /// </summary>
    public void readConfigurationWithDifficultyFile(string difficultyFile, string gameFile)
    {
        //Guardamos los nombres de los archivos
        string previous = this._difficultyTrackFilename;
        // Retaining the new name before releasing the old one keeps the string alive when both are
        // the same object. That happens when readConfigurationForLevelFile passes in the fields it
        // has just set.
        this._difficultyTrackFilename = difficultyFile.retain();
        previous.release();
        previous = this._gameTracksFilename;
        this._gameTracksFilename = gameFile.retain();
        previous.release();

        var didifficultyPath = Utils.sharedResourcePath(difficultyFile);
        var difficultyDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(didifficultyPath);

        var gameConfigPath = Utils.sharedResourcePath(gameFile);		
        var gameDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(gameConfigPath);
        
        var globalsPath = Utils.sharedResourcePath("globalvariables.plist");
        var globalsDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(globalsPath);

        this.readConfigurationWithDifficultyDic(difficultyDic, gameDic, globalsDic);
    }
		
    /// <summary>
    /// Keeps a fresh copy of globalsDic for the change notification, then pushes each known key
    /// through its setter. Keys absent from the dictionary produce -1, or false, as described on
    /// setValue.
    /// </summary>
    public void readConfigurationWithGlobalsDic(NSDictionary globalsDic)
    {
        global.SAFE_RELEASE_VAR(ref this._oldValues, false);
        this._oldValues = NSDictionary.dictionaryWithDictionary(globalsDic).retain();


        //Section "Globals"
        setValue(this.setWorldGravity, "Gravity", globalsDic);
        setValue(this.setPolygonRestitution, "Polygon restitution", globalsDic);
        setValue(this.setPolygonDensity, "Polygon density", globalsDic);
        setValue(this.setPolygonFriction, "Polygon friction", globalsDic);


        setValue(this.setPlayerXPos, "playerXPosition", globalsDic);
        setValue(this.setPlayerYPos, "playerYPosition", globalsDic);
        setValue(this.setPlayerRestitution, "playerRestitution", globalsDic);
        setValue(this.setPlayerDensity, "playerDensity", globalsDic);
        setValue(this.setPlayerFriction, "playerFriction", globalsDic);
        setValue(this.setPlayerLeavingImpulseX, "playerLeavingImpulseX", globalsDic);
        setValue(this.setPlayerLeavingImpulseY, "playerLeavingImpulseY", globalsDic);
        setValue(this.setPlayerGrabTime, "playerGrabTime", globalsDic);

        setValue(this.setCoinSize, "coinSize", globalsDic);
        setValue(this.setPerfectLandingPercentage, "perfectLandingPercentage", globalsDic);

        setValue(this.setJumpForce, "jumpForce", globalsDic);
        setValue(this.setJumpForceUp, "jumpForceUP", globalsDic);

        setValueI(this.setMaxPatternWidth, "maxPatternWidth", globalsDic);

        setValueI(this.setSkipCost, "skipCost", globalsDic);

        setValueI(this.setUnlockSlot1Cost, "unlockSlot1Cost", globalsDic);
        setValueI(this.setUnlockSlot1Level, "unlockSlot1Level", globalsDic);

        setValueI(this.setUnlockSlot2Cost, "unlockSlot2Cost", globalsDic);
        setValueI(this.setUnlockSlot2Level, "unlockSlot2Level", globalsDic);
        
        setValue(this.setPlatformMaxHeight, "platformMaximumHeight", globalsDic);
        setValue(this.setInGameMaxHeight, "inGameMaximumHeight", globalsDic);
        setValueB(this.setJumpWhenMaxHeight, "jumpWhenMaxHeight", globalsDic);
    }

    /// <summary>
    /// Applies only the globals plist. Difficulty and game curves stay as they are, and no change
    /// notification is posted.
    /// </summary>
    public void readConfigurationGlobals()
    {
        //Variables propias del Level, no de la configuración del mismo.
        var globalsPath = Utils.sharedResourcePath("globalvariables.plist");
        var globalsDic = (NSDictionary)NSDictionary.dictionaryWithContentsOfFile(globalsPath);
        this.readConfigurationWithGlobalsDic(globalsDic);
    }

    /// <summary>
    /// Loads the default difficulty and world plists together with the globals file, through the
    /// same path as a level-specific load.
    /// </summary>
    public void readDefaultConfiguration()
    {
        this.readConfigurationWithDifficultyFile("difficulty.plist", "world.plist");
    }

    /// <summary>
    /// Has the same effect as readConfigurationForLevelFile, which it calls directly.
    /// </summary>
    public void readConfiguration()
    {
        this.readConfigurationForLevelFile();
    }

    /// <summary>
    /// Derives the configuration file names from the current game layer's file. Example: a filename
    /// "levels/tower3.xml" gives the base name "tower3", which loads "tower3_d.plist" and
    /// "tower3_w.plist". Without a game layer or a base name, nothing changes.
    /// </summary>
    public void readConfigurationForLevelFile()
    {
        var gameLayer = Manager.sharedManager().GameLayer;
        if (gameLayer == null)
        {
            return;
        }

        string filename = gameLayer.Filename;
        // Strips the directory first and the extension second, so only the bare file name feeds
        // the format strings below.
        string basename = NSString.stringByDeletingPathExtension(NSString.lastPathComponent(filename));

        if (basename == null)
        {
            return;
        }

        //El archivo para la dificultad
        if (this._difficultyTrackFilename != null)
        {
            this._difficultyTrackFilename.release();

        }

        this._difficultyTrackFilename = NSString.stringWithFormat("%@%@", basename, "_d.plist").retain();

        //El archivo para la configuracion del juego (tamaño de las torres, cadencia de aparición de el, etc)
        if (this._gameTracksFilename != null)
        {
            this._gameTracksFilename.release();
        }


        this._gameTracksFilename = NSString.stringWithFormat("%@%@", basename, "_w.plist").retain();


        // Passes the names just stored. readConfigurationWithDifficultyFile stores them again,
        // which is why it retains the new names before releasing the old ones.
        this.readConfigurationWithDifficultyFile(this._difficultyTrackFilename, this._gameTracksFilename);
    }

    /// <summary>
    /// Always stores the value. If a game layer with a physics world exists, it also replaces only
    /// the Y part of that world's gravity and keeps X. Example: a world gravity of (2, -10) and a
    /// value of -15 give (2, -15).
    /// </summary>
    public void setWorldGravity(float value)
    {
        this._worldGravity = value;
        var world = Manager.sharedManager().GameLayer == null ? null : Manager.sharedManager().GameLayer.World;
        if (world != null)
        {
            var gravity = world.GetGravity();
            gravity.Y = value;
            world.SetGravity(gravity);
        }
    }

    /// <summary>
    /// Returns the integer stored under the given name. Only names passed to declareSystemValue,
    /// here the eight declared in init, have entries.
    /// </summary>
    public int getSystemValue(string value)
    {
        return this._systemValues.objectForKey(value).intValue();
    }

    /// <summary>
    /// Evaluates the named curve. With difficultyInfluence, the x value is the difficulty level at
    /// time dt, which is 0 when no difficulty curve is loaded; without it, x is dt itself. An
    /// unknown or unset name returns 0. Example: difficulty 0.5 at dt 30 and a curve giving 100 at
    /// 0.5 return 100 * global.IPTL() when convertToLocal is set and the curve is not game-unit
    /// based.
    /// </summary>
    public float getGameValue(string valueName, float dt, bool difficultyInfluence, bool convertToLocal)
    {
        var difficulty = this._difficultyTrack == null ? 0 : this._difficultyTrack.valueForX(dt);

        AnimationTrack animationValue = (AnimationTrack)this.valueForKey(valueName);
        if (animationValue == null)
        {
            return 0; //Valor por defecto
        }

        float value;
        if (difficultyInfluence)
        {
            value = (animationValue.valueForX(difficulty));
        }
        else
        {
            value = (animationValue.valueForX(dt));
        }

        // Curves whose dictionary had a "gameUnits" key skip this scaling. All other curves are
        // multiplied only when the caller asks for local conversion.
        if (convertToLocal && !animationValue.usesGameUnits())
        {
            return value * global.IPTL(); //Se agrega al INTERVALOX_POR_THISLAYER
        }
        return value;
    }

    /// <summary>
    /// Shorthand that applies both the difficulty mapping and the local conversion.
    /// </summary>
    public float getGameValue(string valueName, float dt)
    {
        return this.getGameValue(valueName, dt, true, true);
    }

    /// <summary>
    /// Same flow as getGameValue, but it reads the lower bound through minValueForX. Unlike
    /// getGameValue, it has no null checks: a difficulty curve must be loaded and valueName must
    /// name a set curve.
    /// </summary>
    public float getGameValueMin(string valueName, float dt, bool difficultyInfluence, bool convertToLocal)
    {
        var difficulty = this._difficultyTrack.valueForX(dt);
        AnimationTrack animationValue = (AnimationTrack)this.valueForKey(valueName);

        float value;
        if (difficultyInfluence)
        {
            value = (animationValue.minValueForX(difficulty));
        }
        else
        {
            value = (animationValue.minValueForX(dt));
        }
       
        if (convertToLocal && !animationValue.usesGameUnits())
        {
            return value * global.IPTL(); //Se agrega al INTERVALOX_POR_THISLAYER
        }
        return value;
    }

    /// <summary>
    /// Shorthand with both the difficulty mapping and the local conversion on.
    /// </summary>
    public float getGameValueMin(string valueName, float dt)
    {
        return this.getGameValueMin(valueName, dt, true, true);
    }

    /// <summary>
    /// Upper-bound counterpart of getGameValueMin, through maxValueForX, with the same requirement
    /// that both the difficulty curve and the named curve are set.
    /// </summary>
    public float getGameValueMax(string valueName, float dt, bool difficultyInfluence, bool convertToLocal)
    {
        var difficulty = this._difficultyTrack.valueForX(dt);
        AnimationTrack animationValue = (AnimationTrack)this.valueForKey(valueName);

        float value;
        if (difficultyInfluence)
        {
            value = (animationValue.maxValueForX(difficulty));
        }
        else
        {
            value = (animationValue.maxValueForX(dt));
        }

        if (convertToLocal && !animationValue.usesGameUnits())
        {
            return value * global.IPTL(); //Se agrega al INTERVALOX_POR_THISLAYER
        }
        return value;
    }

    /// <summary>
    /// Shorthand with both the difficulty mapping and the local conversion on.
    /// </summary>
    public float getGameValueMax(string valueName, float dt)
    {
        return this.getGameValueMax(valueName, dt, true, true);
    }

    /// <summary>
    /// Creates the single instance on first use. The second null check inside the lock stops two
    /// threads that both saw null from each creating one.
    /// </summary>
    public static GlobalVariables sharedGlobalVariables()
    {
        if (sharedGlobalVariables_ == null)
        {
            lock (typeof(GlobalVariables))
            {
                if (sharedGlobalVariables_ == null)
                {
                    sharedGlobalVariables_ = (GlobalVariables)new GlobalVariables().init();
                }
            }
        }

        return sharedGlobalVariables_;
    }

     /// <summary>
     /// Returns a new allocation only while no shared instance exists. Every later call returns
     /// null, so the instance must be obtained through sharedGlobalVariables.
     /// </summary>
     new public static object allocWithZone(NSZone zone)
    {
        lock (typeof(GlobalVariables))
        {
            if (sharedGlobalVariables_ == null)
            {
                sharedGlobalVariables_ = NSObject.allocWithZone<GlobalVariables>(zone);
                return sharedGlobalVariables_;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies share the one instance, so copying yields the same object.
    /// </summary>
    public override object copyWithZone(NSZone zone)
	{
		return this;
	}

	public new object retain()
	{
		return this;
	}

    /// <summary>
    /// Reports the largest int so that the count never appears to reach zero.
    /// </summary>
    public override int retainCount()
    {
        return int.MaxValue;
    }

    public new void release()
    {
        //no effect
    }

    public new object autorelease()
    {
        return this;
    }

    /// <summary>
    /// Finds every public property of type AnimationTrack and sets it to null by name. This
    /// includes both Difficulty and DifficultyTrack, which share _difficultyTrack. Scalar
    /// properties are left untouched.
    /// </summary>
    public void unloadProperties() {
        var typeProperties = typeof(GlobalVariables).GetProperties();
        foreach (var property in typeProperties)
        {
            if (property.PropertyType == typeof(AnimationTrack))
            {
                String name = property.Name;
                setValue(null, name);
            }
        }
    }

    //Implementación de objectForKey usando propiedades internas a través de la reflexión,
    //dada una clave key devuelve un objeto (o valor) que corresponde a una propiedad.
    public object valueForKey(string key)
    {
        // Maps a configuration key to a property name by upper-casing its first character, and
        // caches the result in keyMap for later calls. Example: "coinValue" maps to "CoinValue".
        // The key must be non-empty because key[0] is read.
        if (!GlobalVariables.keyMap.ContainsKey(key))
        {
            String value = Char.ToUpper(key[0]) + key.Substring(1);
            GlobalVariables.keyMap[key] = value;
            key = value;
        }
        else
        {
            key = GlobalVariables.keyMap[key];
        }
        //Get value usando ReflectionExtentions
        return ObjectRTTID.getValue(this, key);
    }

    //Implementación de setObject usando propiedades internas,
    //dada una clave key y un obj lo guarda dentro del objeto que corresponde.
    public void setValue(object value, string key)
    {
        // Uses the same mapping and cache as valueForKey, then sets the value through reflection.
        // For example, setValue(null, "towerWidth") writes null through the TowerWidth property.
        if (!GlobalVariables.keyMap.ContainsKey(key))
        {
            String tmp = Char.ToUpper(key[0]) + key.Substring(1);
            GlobalVariables.keyMap[key] = tmp;
            key = tmp;
        }
        else
        {
            key = GlobalVariables.keyMap[key];
        }
        //Set value usando ReflectionExtentions
        ObjectRTTID.setValue(this, value,key);
    }

    /// <summary>
    /// Holds the single instance created by sharedGlobalVariables or allocWithZone. Both paths
    /// check and assign it under a lock on the type.
    /// </summary>
    private static GlobalVariables sharedGlobalVariables_ = null;

    /// <summary>
    /// Static cache from configuration key to capitalised property name, shared by valueForKey and
    /// setValue. It keeps growing with each new key seen.
    /// </summary>
    static Dictionary<string, string> keyMap = new Dictionary<string, string>();




}
