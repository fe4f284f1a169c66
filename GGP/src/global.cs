/*
 * Gathers the game's shared constants and small helpers into one static class. It holds string
 * keys for notifications, saved data, plist dictionaries and mission events, plus numeric tuning
 * values and layout sizes that scale with the screen. Most layout values are properties rather
 * than constants because they multiply by IPTL(), which reads Manager.__iPadToLocal__ on every
 * access, so each read follows whatever scale Manager holds at that moment. The unit helpers chain
 * together: meters become iPad pixels through IPAD_TO_METER_RATIO, then local units through the
 * game scale. Later regions add C-style math, random, logging, memory, file and sound shims, and a
 * reader for a binary animation mesh built on fopen and fread.
 */
using System;
using Box2D.XNA;
using Cocos2D;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SharpDX.Toolkit.Graphics; 
using SharpDX.Toolkit;

public static class @global
{
    public static string cocos2dVersion() { return "cocos2d v0.99.5"; }
	#region Constants

    /// <summary>
    /// The literal 2.1 equals MOVE_TIME twice plus VISIBLE_TIME (0.3 + 0.3 + 1.5). Because the
    /// getter returns a literal, changing either constant does not update this value.
    /// </summary>
    public static float TOTAL_TIME
    {
        get
        {
            return 2.1f;
        }
    }
	public const float MOVE_TIME = 0.3f;
	public const float VISIBLE_TIME = 1.5f;
		
	public const string ACHIEVEMENT_COMPLETE = "complete";
	public const string ACHIEVEMENT_SUBMITED = "submited";
	
	public const string ACHIEVEMENT_NAME = "name";
	public const string ACHIEVEMENT_ALLOW_INTERMEDIATE_PROGRESS = "submitProgress";

	public const string CUSTOM_TEST = "customTest";
	public const string CUSTOM_VALUE = "customValue";
	
	public const string EVENT = "event";

	public const string FIRST_RESET_EVENT = "resetEvent1";
	public const string SECOND_RESET_EVENT = "resetEvent2";
	
	public const string TARGET_COUNT = "count";
	
	public const string START_EVENT = "startEvent";
	/// <summary>
	/// SUCCESS_EVENT holds the same string as EVENT ("event"), so both constants address the same
	/// dictionary key or notification name.
	/// </summary>
	public const string SUCCESS_EVENT = "event";
	public const string DISABLE_EVENT = "disableEvent";
	
	public const string WAS_STARTED = "wasStarted";

	public const string START_TIMER_EVENT = "startTimerEvent";
	public const string STOP_TIMER_EVENT = "stopTimerEvent";
	public const string RESET_TIMER_EVENT = "resetEvent";

	public const string TIME = "time";
	public const string CURRENT_TIME = "currentTime";
	public const string IS_TIME_COUNTING = "isStarted";

	public const string VALUE_NAME = "valueName";
	public const string VALUE_TO_REACH = "valueToReach";
	
	public const string LAST_SUBMITED_SCORE = "lastSubmittedScore";
	public const string CURRENT_SCORE = "currentScore";
	
	public const string ACT1_SCORE = "act1Score";
	public const string ACT2_SCORE = "act2Score";
	
	public const string SCORE_LEADERBOARD_ID = "leaderboard";
	public const string SCORE_MD5 = "failsafe";
		
	/// <summary>
	/// These are three integer codes for the autorotation mode. GAME_AUTOROTATION below returns 2,
	/// which matches kGameAutorotationUIViewController. It is typed as float, so comparing it with
	/// these int constants relies on implicit conversion.
	/// </summary>
	public const int kGameAutorotationNone = 0;
	public const int kGameAutorotationCCDirector = 1;
	public const int kGameAutorotationUIViewController = 2;
	public static float GAME_AUTOROTATION
    {
        get
        {
            return 2;
        }
    }
		
	public const string NORRONOR_TEAM_TOKEN = "YOUR_TEAM_TOKEN";
	
	public const string MAIN_MENU_RESOURCE_NAME = "Main_Menu";
	
	public const string COVER_FLOW_RESOURCE_NAME = "CoverFlowState_IOS";

	public const string STORE_RESOURCE_NAME = "StoreState";

	public const string ATTEMPT_GAMECENTER_SUBMIT = "submitGameCenter";

	/// <summary>
	/// The value is recomputed on each read from the current IPTL(). With a scale of 0.5 it gives
	/// 20.
	/// </summary>
	public static float SCROLL_LIST_OFFSET
    {
        get
        {
            return 40 * IPTL();
        }
    }

    /// <summary>
    /// IS_WIDESCREEN always returns true, so only the 240 branch is ever taken. With IPTL() at 0.5
    /// the margin is 120, and the 140 branch stays unreachable until IS_WIDESCREEN changes.
    /// </summary>
    public static float MARGIN_X
    {
        get
        {
            return (IS_WIDESCREEN ? 240 : 140) * IPTL();
        }
    }

	public const float MENU_TRANSITION_DURATION = 0.5f; 	// 0.5f normal
	public const float FRAME_FLICKER_DURATION = 0.05f;
	public const int NUM_RAYS = 8;
    public const float FADE_MUSIC_DURATION = 0.4f;
	public const int Tag_Text = 1;
	public const float RETURN_DURATION = 0.3f;

	public const string TRANSACTION_MANAGER_PRODUCTS_LOADED = "TransactionManagerProductsLoaded";

    public static float MARGIN_TOP_Y
    {
        get
        {
            // 160 scaled units. For example, an IPTL() of 0.75 gives 120.
            return 160 * IPTL();
        }
    }

	/// <summary>
	/// This property forwards to GRUNT_UNCONSCIOUS_ROTATION (45), so editing that grunt constant
	/// also changes this angle.
	/// </summary>
	public static float ANGLE_ROTATION
    {
        get
        {
            return GRUNT_UNCONSCIOUS_ROTATION;
        }
    }
	/// <summary>
	/// Multiplying by 0 makes the result always 0, whatever the scale.
	/// </summary>
	public static float SCROLL_SWIPE_OFFSET
    {
        get
        {
            return 0 * IPTL();
        }
    }

	public static float TOP_PADDING
    {
        get
        {
            return 40 * IPTL();
        }
    }

	/// <summary>
	/// PERCENTAGE_X, WORLD_WALL_FRICTION and the roll threshold all read ROLL_TRESHOLD (0.7), so
	/// changing that one constant moves all three together.
	/// </summary>
	public static float PERCENTAGE_X
    {
        get
        {
            return ROLL_TRESHOLD;
        }
    }

	public static float PERCENTAGE_Y
    {
        get
        {
            return .6f;
        }
    }
	
	/// <summary>
	/// These depths are negative and ordered back sprites (-3) &lt; polygons (-2) &lt; front
	/// sprites (-1). Content drawn at depth 0 or higher lands above all three layers.
	/// </summary>
	public const int BACK_SPRITES_DEPTH = -3;
	public const int POLYGONS_DEPTH = -2;
	public const int FRONT_SPRITES_DEPTH = -1;
	
	/// <summary>
	/// The feature switches are ints, not bools: 0 means off and 1 means on. Callers compare them
	/// numerically.
	/// </summary>
	public const int SUPPORT_DOWNLOAD_MANAGER = 0;
	
	// In app support (unused)
	public const int SUPPORT_IN_APPS = 0;
	
	public const int SUPPORT_MULTI_TOUCH = 0;
	
	public const int SUPPORT_MC_UTILS = 0;
	public const int SUPPORT_NEWSFEED = 0;
	public const int SUPPORT_FACEBOOK_LIKE = 0;
	
	/// <summary>
	/// Again 0 means off and 1 means on: joints are off and paths are on.
	/// </summary>
	public const int USE_JOINTS = 0;
	public const int USE_PATHS = 1;

    public const string DROPBOX_URL = "http://downloads.example/GGO/LatestEditor/levels/";

	public const float LEVELUP_DESCRIPTION_PERCENTAGE_OF_BUTTON_WIDTH = 0.64f;
	public const float CONSUMABLE_DESCRIPTION_PERCENTAGE_OF_BUTTON_WIDTH = 0.64f;
	public const float DESCRIPTION_PERCENTAGE_OF_BUTTON_WIDTH = 0.68f;



	public const int SIZE_TO_GUARANTEE_TOWER = 40;// should be more than double the slab width
	public const int DISTANCE_TO_SPAWN_FIRST_COINS = 25;// must be more than slabs total width
	/// <summary>
	/// GUTL(), AUTL() and GUTAU() below use the literals 43 and 52 rather than these constants.
	/// Changing GAME_UNIT or ART_UNIT therefore does not change those helpers.
	/// </summary>
	public const int ART_UNIT = 52;
	public const int GAME_UNIT = 43;

	
	
	// From UserSelectionManager.mm
	
	public const string DIFFICULTY_SUFFIX = "_d.plist";
	public const string WORLD_SUFFIX = "_w.plist";
	
	// From ConsumableManager.mm
	
	public const string CONSUMABLE_COST = "cost";
	public const string CONSUMABLE_LEVEL = "DEBUG_currentLevel";
	public const string CONSUMABLE_LEVELS = "levels";
	public const string CONSUMABLE_ICON = "icon";
	public const int CONSUMABLE_LEVELS_COUNT = 4;
	
	
	public const float CONSUMABLE_PICKER_DURATION = 5.5f;
	
	public const string LEVEL_LOAD_COMPLETE = "levelLoadComplete";
	public const string LEVEL_AFTER_LOAD_COMPLETE = "levelAfterLoadComplete";
	public const string LEVEL_UNLOAD_STARTED = "levelUnloadStarted";
	public const string CONSUMABLE_ANIM_ENDED = "consumableAnimEnded";
	
	public const string PLACEHOLDER_CONSUMABLE_TEXT = "consumable";
	public const string CONSUMABLE_SELECTED_NOTIFICATION = "consumableSelected";

	public const string FINISHED_UNLOCK_ANIM = "finishedUnlockAnim";
	public const string START_UNLOCK_ANIM = "startUnlockAnim";
		
	// Play mode
	
	public const string PLAY_MODE_CHANGED_NOTIFICATION = "playModeChanged";
	// Game events
	
	public const string GAME_EVENT = "GameEvent";
	
	public const string GLOBAL_STATE_NAME = "GlobalState_IOS";
	
	public const string SECRET_MODE_CHANGED = "SecretModeChanged";
	public const string INPUT_TYPE_CHANGED = "InputTypeChanged";
	
	public const string INPUT_TYPE = "InputType";
	
	public const string WEAPON_Change = "wc";
	public const string WEAPON_StartFire = "wsF";
	public const string WEAPON_EndFire = "weF";
	public const string TARGET_Position = "tp";

	public const string EVENT_TYPE = "type";
	public const string TICK = "tick";
	public const string TARGET_DOWN_TIME = "targetDownTick";
	public const string TARGET_MOVE_TIME = "targetMoveTick";
	public const string TARGET_IDLE_TIME = "targetIdleTick";
	public const string WEAPON_TYPE = "weaponType";
	public const string WAIT_BEFORE_MOVE_TARGET = "bWait";
	public const string IDLE_TIME_AFTER_TARGET_MOVE = "waitP";
	
	// LevelHistory
	public const string LEVEL_RECORD = "LevelRecord";
	
	// ScoreManager.mm
		
	public const float POPUP_FADE_TIME = 0.3f;
	/// <summary>
	/// Point awards are whole ints. An enraged enemy is worth 12000, which is 2.4 times the normal
	/// 5000.
	/// </summary>
	public const int ENEMY_DOWN_VALUE = 5000;
	public const int ENEMY_DOWN_ENRAGED_VALUE = 12000;
    public const int BONUS_CRATE_VALUE = 5000;
	public const int MULTI_KILL_VALUE = 1750;	
	public const int REWARD_BONUS = 1000;
	
	public const float VISUAL_FX_SCALE_DURATION = 1.5f;
	public const float VISUAL_FX_FINAL_SCALE = 2f;
	
	
	public const string GRUNT_BLOWN_UP_NOTIFICATION = "GruntBlownUpNotification";

    public const int STAR_COUNT = 3;

	#endregion
	
	#region NonConsumables

	public const string NON_CONSUMABLE_PURCHASED = "nonConsumableProductPurchased";
	public const string NON_CONSUMABLE_SELECTED = "nonConsumableProductSelected";
	public const string PRODUCT = "product";
	public const string IN_APP_COINPACK1 = "coinpack0001";
	public const string IN_APP_COINPACK2 = "coinpack002";
	public const string IN_APP_COINPACK3 = "coinpack003";
	public const string IN_APP_COINPACK4 = "coinpack004";
	public const string IN_APP_COINPACK5 = "coinpack005";
	public const string COINS_PRODUCT = "com.norronor.zaldavo.coins";

	#endregion

	#region DownloadBundleManager

	public const string BUNDLE_INSTALL_COMPLETE = "BundleInstallComplete";
	public const string BUNDLE_INSTALL_FAILED = "BundleInstallFailed";
    public const string BUNDLE_INSTALL_PROGRESS = "BundleInstallProgress";

    public const string BUNDLE_LOADER = "loader";
    public const string BUNDLE_MissionID = "missionId";	

	#endregion

	#region Solution

	public const string SOLUTION_HELPER_PAUSE = "SolutionHelperPause";
	public const string SOLUTION_TAP_TO_START_PAUSE = "SolutionTapToStartPause";
	public const string LITE_PROMO_SCREEM_PAUSE = "LitePromotinalScreenPause";
	public const string CHARACTER_SUGESTION_PAUSE = "Character Suggestion";
	public const string LEVEL_BEFORE_STORE = "LevelBeforeStore";
	#endregion

	#region StoreManager

	
	/// <summary>
	/// This is the same value as IPTL(). It exists only under a different name.
	/// </summary>
	public static float CONVERSION_FACTOR
    {
        get
        {
            return IPTL();
        }
    }

	public const string Charaters_Key = "Characters";
	public const string Solutions_Key = "Solutions";
	public const string Skips_Key = "Skips";
	public const string Coins_Key = "Coins";
	
	public const string List_Key = "list";
	public const string Frame_Key = "frame";
	public const string Cost_Key = "cost";
	public const string ItemName_Key = "name";
	public const string Inc_Key = "inc";
	public const string Id_Key = "id";
	public const string Index_Key = "index";
	public const string Description_Key = "description";
	public const string STORE_DATA_FILE = "StoreData.plist_b";
	
	#endregion

    public const int LITE_PROMO_LEVE_Play_Count = 15; // set it to 15

	#region TransactionHistoryManager

	public const string FREE_COINS_PRODUCT = "freeCoinsAwarded";

	#endregion


    public const string V_1_1_COIN_AWARD = "1.1-CoinAward";

    public const int TUTORIAL_LEVEL_COUNT = 2;

	
	/// <summary>
	/// Each read returns UndoManager.instance at that moment. No reference is cached here.
	/// </summary>
	public static UndoManager UNDO_MGR
    {
        get
        {
            return UndoManager.instance;
        }
    }

    /// <summary>
    /// This property always returns null, so callers receive no picking manager through it.
    /// </summary>
    public static object PICKING_MGR
    {
        get
        {
            return null;
        }
    }

    public const string HUD_WEAPON_CLICKED = "HudWeaponClicked";
    public const string HUD_WEAPON_START_CLICK = "HudWeaponStartClick";
    public const string HUD_WEAPON_ABORT_CLICK = "HudWeaponAbortClick";

    public const string HUD_ABORT_GRENADE = "HudAbortGrenade";
    public const string TARGET_PositionChanged = "TargetPositionChanged";

    public const string POSTMAN_AVAILABILITY_CHANGED = "PostmanAvailabilityChanged";
    public const string POSTMAN_UNREAD_MESSAGES_CHANGED = "PostmanUnreadMessageNrChanged";
    public const string POSTMAN_BOARD_DISMISSED = "PostmanBoardDismissed";
	
	/// <summary>
	/// Each read calls GameControlsManager.sharedGameControlsManager() again.
	/// </summary>
	public static GameControlsManager CONTROL_MGR
    {
        get
        {
            return GameControlsManager.sharedGameControlsManager();
        }
    }
		
	/// <summary>
	/// This flag is typed float and is always 0.0f.
	/// </summary>
	public static float SUPPORT_TRANSACTION_MANAGER
    {
        get
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Each read builds a new ccColor3B. Callers get their own struct value with components 255,
    /// 231, 3.
    /// </summary>
    public static ccColor3B TEXT_YELLOW_COLOR
    {
        get
        {
            return new ccColor3B(255, 231, 3);
        }
    }
    
	/// <summary>
	/// The y component is 0 times the scale, so it is always 0. Only x (-2 units) scales.
	/// </summary>
	public static CGPoint SCROLLER_OFFSET
    {
        get
        {
            // With IPTL() at 0.5 the offset is (-1, 0).
            return new CGPoint(-2 * IPTL(), 0 * IPTL());
        }
    }
    
	public static CGPoint SCROLLBAR_OFFSET
    {
        get
        {
            // With IPTL() at 0.5 the offset is (21, 81).
            return new CGPoint(42 * IPTL(), 162 * IPTL());
        }
    }

	public static float MISSION_FONT_OFFSET_Y
    {
        get
        {
            return 2 * IPTL();
        }
    }

    /// <summary>
    /// The shop and upgrade buttons share the height of 284 and differ only in width: 742 versus
    /// 720, both scaled by IPTL().
    /// </summary>
    public static CGSize SHOP_LIST_BUTTON_SIZE
    {
        get
        {
            return new CGSize(742 * IPTL(), 284 * IPTL());
        }
    }

	public static CGSize UPGRADE_LIST_BUTTON_SIZE
    {
        get
        {
            return new CGSize(720 * IPTL(), 284 * IPTL());
        }
    }
	
	/// <summary>
	/// This is a fixed count of 3, returned by a property rather than declared as a constant.
	/// </summary>
	public static int NUMBER_OF_TIMES_TO_SHOW_TUTORIAL
    {
        get
        {
            return 3;
        }
    }


	public static float WORLD_STEP_RATIO
    {
        get
        {
            return 60f;//the lowest it was at 30, its never been lower than 60 in terms of speed difference
        }
    }
		
	public static bool DRAW_AREAS
    {
        get
        {
            return false;
        }
    }
	
	/// <summary>
	/// This reuses ROLL_TRESHOLD (0.7) as a friction value.
	/// </summary>
	public static float WORLD_WALL_FRICTION
    {
        get
        {
            return (ROLL_TRESHOLD);
        }
    }

    /// <summary>
    /// incrementShift is fixed at 1, so the result is always 0.0001f.
    /// </summary>
    static public float GRENADE_MINIMUM_DISTANCE
    {
        get
        {
            float incrementShift = 1;
            return (0.0001f * incrementShift);
        }
    }
	
	#region Ordering

	/// <summary>
	/// The topmost depth is tied to the score popup's editor depth, so moving kDepthScorePopup
	/// moves this too.
	/// </summary>
	static public EditorDepth Z_TOPMOST
    {
        get
        {
            return EditorDepth.kDepthScorePopup;
        }
    }

	#endregion

	/// <summary>
	/// This returns the same string as LEVEL_LOAD_COMPLETE. Posting or observing either name
	/// addresses the same notification.
	/// </summary>
	static public string ENTITY_CREATION_COMPLETE
    {
        get
        {
            return LEVEL_LOAD_COMPLETE;
        }
    }
		
	static public float TITLE_SIZE
    {
        get
        {
            // This title size is 30 scaled units. For example, IPTL() at 2 gives 60.
            return 30 * IPTL();
        }
    }

	// Enemy down
	
	static public float HIT_VALUE_MULTIPLIER
    {
        // This is a fixed multiplier of 10.5.
        get
        {
            return 10.5f;
        }
    }
	
	
	// Grunt

	public const float GRUNT_DENSITY = 1f;
	/// <summary>
	/// The grunt's physics values are a density of 1, friction of 0.5 and restitution of 0.2. Hits
	/// weaker than 9 score no points, and a rotation of 45 counts as unconscious.
	/// </summary>
	public const float GRUNT_FRICTION = 0.5f;
	public const float GRUNT_RESTITUTION = 0.2f;
	public const float GRUNT_MINIMUM_HIT_FORCE_FOR_POINTS = 9f;
	public const float GRUNT_UNCONSCIOUS_ROTATION = 45f;

	// GrenadeLauncher
	
	#region GrenadeLauncher

	public const int GRENADE_MINIMUM_DISTANCE_CHECK_TIME = 5;
	/// <summary>
	/// The grenade checks use tick counts, while the sound checks use force values. A hit below 20
	/// force plays no sound, and 0.1 scales the gain.
	/// </summary>
	public const int GRENADE_STATIONARY_TIME = 5;
	public const float GRENADE_MINIMUM_HIT_FORCE_FOR_SOUND = 20f;
	public const float GRENADE_SOUND_GAIN_FACTOR = 0.1f;
	public const int RAGE_PER_HIT = 39;
	public const float RAGE_PENALTY = 0.01f;
	public const int Z_GRENADE = 9;

	/// <summary>
	/// This margin is 20 scaled units. For example, IPTL() at 0.5 gives 10.
	/// </summary>
	static public float MARGIN
    {
        get
        {
            return (20 * IPTL());
        }
    }

	/// <summary>
	/// This is three grid units, or 129 × IPTL(), because GUTL() is 43 × IPTL().
	/// </summary>
	static public float SCREEN_COMPENSATION
    {
        get
        {
            return 3 * GUTL();
        }
    }
	
	#endregion
	
	#region CollisionGroups
	
    /// <summary>
    /// Each collision group is a separate power-of-two bit (2, 4, 8, 16, 32), so groups can be
    /// combined with | and tested with &amp;. COLLISION_MASK_ALL (65535) sets the low 16 bits.
    /// </summary>
    public const int COLLISION_GROUP_COLLIDER = 2;
    public const int COLLISION_GROUP_PLAYER = 4;
    public const int COLLISION_GROUP_GRUNT = 8;
    public const int COLLISION_GROUP_AMMO = 16;
    public const int COLLISION_GROUP_FRESH_AMMO = 32;
    public const int COLLISION_MASK_ALL = 65535;
    /// <summary>
    /// Subtracting the player bit from 65535 clears only that bit, giving 65531. This works because
    /// the bit is set in the full mask. The result is returned as float.
    /// </summary>
    static public float COLLISION_MASK_ALL_BUT_PLAYER
    {
        get
        {
            return (65535 - COLLISION_GROUP_PLAYER);
        }
    }
    /// <summary>
    /// Clearing bit 32 from 65535 gives 65503, again returned as float.
    /// </summary>
    static public float COLLISION_MASK_ALL_BUT_FRESH_AMMO
    {
        get
        {
            return (65535 - COLLISION_GROUP_FRESH_AMMO);
        }
    }
    public const int COLLISION_INDEX_AMMO_START = -1;
    #endregion

	
	// Closed eyes
	
	#region CLOSED_EYES

    public const int CLOSED_EYES_OPEN_MIN_TICKS = 5;//Eyes close if in the air
    public const int CLOSED_EYES_OPEN_MAX_TICKS = 15;//Eyes Open very fast if on the ground for less than 1/3 of a second
    public const int CLOSED_EYES_CLOSE_MIN_TICKS = 150;//but stay open for 5 seconds
    public const int CLOSED_EYES_CLOSE_MAX_TICKS = 800;//but stay openat least 133 seconds before closing again

    #endregion

	
	// Player
	
	#region PLAYER

    public const int LIFT_START_SOUND = 1;

    /// <summary>
    /// These platform sizes scale with IPTL(). At a scale of 1 they are a height of 25, an offset
    /// of 15 and a tower thickness of 20.
    /// </summary>
    static public float PLATFORM_HEIGHT
    {
        get
        {
            return 25 * IPTL();
        }
    }
    static public float PLATFORM_OFFSET
    {
        get
        {
            return 15 * IPTL();
        }
    }
    static public float TOWER_THICKNESS
    {
        get
        {
            return 20 * IPTL();
        }
    }
    /// <summary>
    /// This is twice TOWER_THICKNESS, or 40 × IPTL().
    /// </summary>
    static public float ELECTROCUSSION_X
    {
        get
        {
            return TOWER_THICKNESS * 2;
        }
    }
    static public float FADEOUT_TIME
    {
        get
        {
            return 0.3f;
        }
    }
    public const float ROLL_TRESHOLD = 0.7f;
    public const int MIN_PLATFORM_AU_SIZE = 2;
    /// <summary>
    /// This uses the game scale (GAME_IPTL) rather than the UI scale (IPTL), so it follows
    /// Manager.__game_iPadToLocal__. With a game scale of 0.5 it gives 55.
    /// </summary>
    static public float SLAB_SCORE_X_OFFSET
    {
        get
        {
            return GAME_IPTL(110);
        }
    }
    
	#endregion
		
	// Tutorial
	
	#region TUTORIAL

    public const int TUTORIAL_DEPTH = 1000;
    public const float LAST_TUTORIAL_DURATION = 5f;
    public const float TUTORIAL_TEXT_DURATION = 2.5f;
    public const float FADEIN_TIME = 0.3f;
    public const float TIME_TO_SHOW_INSTRUCTIONS_AGAIN = 5;
    public const float FADEIN_DURATION = 0.3f;

    /// <summary>
    /// The string "targetPos" is a key distinct from TARGET_Position ("tp") and
    /// TARGET_PositionChanged.
    /// </summary>
    public const string TARGET_POSITION = "targetPos"; // note- copy on HudManager and HudWeapon (XIB)

    #endregion

	
	// Mission data
	
	#region Mission Data

    public const string SELECTED_MISSION = "SelectedMission";
    public const string LAYERS = "Layers";
    public const string BACKGROUND_IMAGE = "background";
    public const string RESOURCES = "Resources";
    public const int LAST_CHANCE_TIME = 7;
    public const int LEVEL_RESULT_DETERMINED_TIMER = 100;
    public const string BACK_LAYER_NAME = "Back";
    public const string LOGIC_LAYER_NAME = "Logic";
    public const string FRONT_LAYER_NAME = "Front";
    public const string DEBUG_LAYER_NAME = "Debug";
    public const string DEBUG_LEVEL_SELECTED = "debugLvl";
    public const string DEBUG_DIFF_SELECTED = "debugDiff";
    public const string DEBUG_WORLD_SELECTED = "debugWorld";
    public const string DEBUG_GRID_ENABLED = "debugGrid";
    public const int EVENT_LOSS_SPRITE_TAG = 93640;
    public const float BOOST_MODIFIER = 3.5f;
    public const int COINS_AFFECT_ZOOM = 0;

    #endregion
	
	#region Naughty Dog Voice System
	
	public const int DEFAULT_RENRETIX_ANIMATION_FPS = 30;

    #endregion
	
	// 9Patch
	
	#region 9Patch
	
	public const int LEFT = 0;
	public const int CENTER = 2;
	public const int RIGHT = 4;
	
	public const string LEFT_SUFFIX = "Left.png";
	public const string CENTER_SUFFIX = "Center.png";
	public const string RIGHT_SUFFIX = "Right.png";

	public const string TEXTURE_NAME = "texture";
	public const string SPRITE_FRAME_NAME = "spriteFrame";
	public const string FLIPX_NAME = "flipX";
	public const string FLIPY_NAME = "flipY";
	public const string ALLOW_H_SCALE = "scaleHorizontal";
	public const string ALLOW_V_SCALE = "scaleVertical";

	#endregion

	#region Scaling
	
	/// <summary>
	/// This reads Manager's UI scale factor on each access. Every property or helper built on
	/// IPTL() therefore reflects the current value.
	/// </summary>
	public static float __iPadToLocal__
    {
        get
        {
            return Manager.__iPadToLocal__;
        }
    }
	
	/// <summary>
	/// This is a short alias of __iPadToLocal__. Most layout sizes in this class are a literal
	/// multiplied by this value.
	/// </summary>
	public static float IPTL()
    {
        return __iPadToLocal__;
    }
	
	
	public static float __game_iPadToLocal__
    {
        get 
        {
            // This is a second, separate factor for gameplay geometry, read from Manager on each
            // access.
            return Manager.__game_iPadToLocal__;
        }
    }
	
	/// <summary>
	/// This multiplies by the game scale: with a factor of 0.5, GAME_IPTL(110) gives 55.
	/// </summary>
	public static float GAME_IPTL(float x)
    {
        return (x * __game_iPadToLocal__);
    }
	
	/// <summary>
	/// This is the inverse of GAME_IPTL: GAME_LTIP(GAME_IPTL(x)) returns x, up to float rounding.
	/// </summary>
	public static float GAME_LTIP(float x)
    {
        return (x / __game_iPadToLocal__);
    }
		
	/// <summary>
	/// The game scale is applied to both coordinates. With a factor of 2, (3, 4) becomes (6, 8).
	/// </summary>
	public static CGPoint GAME_IPTL_POS(CGPoint p)
    {
        return new CGPoint(p.x * __game_iPadToLocal__, p.y * __game_iPadToLocal__);
    }
    
	public static CGPoint GAME_LTIP_POS(CGPoint p)
    {
        // This divides both coordinates by the game scale, undoing GAME_IPTL_POS.
        return new CGPoint(p.x / __game_iPadToLocal__, p.y / __game_iPadToLocal__);
    }
	
	/// <summary>
	/// This delegates to Utils.backgroundYToLocal with the dock fixed to kDockUp. BYTOLA_DOCK lets
	/// the caller choose the dock instead.
	/// </summary>
	public static float BYTOLA(float y)
    {
        return Utils.backgroundYToLocal(y, DockType.kDockUp);
    }
	
	public static float BYTOLA_DOCK(float y,DockType z)
    {
        return Utils.backgroundYToLocal(y, z);
    }

	public static float MIDDLE_AREA_WIDTH
    {
        get
        {
            return 7 * IPTL();
        }
    }
	/// <summary>
	/// This equals AUTL(), one art unit: 52 × IPTL().
	/// </summary>
	public static float MIDDLE_PLATFORM_AREA_WIDTH
    {
        get
        {
            return AUTL();
        }
    }



	public static float FLASH_PIXEL_TO_IPAD_PIXEL
    {
        get
        {
            return 1.6f;
        }
    }
	
	public static float GRID_UNIT_TO_IPAD_PIXEL_RATIO
    {
        get
        {
            // 10.2 × 1.6 gives 16.32 iPad pixels per grid unit.
            return (10.2f * FLASH_PIXEL_TO_IPAD_PIXEL);
        }
    }
	
	public static float IPAD_TO_METER_RATIO
    {
        get
        {
            // 30 × 1.6 gives 48 iPad pixels per meter. METER_TO_LOCAL, LOCAL_TO_METER and
            // IPAD_TO_METER all depend on this ratio.
            return (30f * FLASH_PIXEL_TO_IPAD_PIXEL);
        }
    }
	
	/// <summary>
	/// One game unit is 43 × IPTL(). At a scale of 0.5 that is 21.5.
	/// </summary>
	public static float GUTL()
    {
        return (43 * IPTL());
    }
	/// <summary>
	/// This is the reciprocal of GUTL(), converting local units back to game units. At a scale of
	/// 0.5 it is 1 / 21.5.
	/// </summary>
	public static float LTGU()
    {
        return (1.0f / GUTL());
    }
	/// <summary>
	/// This is the ratio of game unit to art unit, 43 / 52 ≈ 0.827. It does not depend on the
	/// screen scale.
	/// </summary>
	public static float GUTAU()
    {
        return (43.0f/52.0f);
    }
	
	/// <summary>
	/// Meters first become iPad pixels (× 48), then local units through the game scale. With a game
	/// scale of 0.5, METER_TO_LOCAL(2) = 2 × 48 × 0.5 = 48.
	/// </summary>
	public static float METER_TO_LOCAL(float x)
    {
        return GAME_IPTL(x * IPAD_TO_METER_RATIO);
    }
	
	/// <summary>
	/// Each coordinate is converted independently with METER_TO_LOCAL.
	/// </summary>
	public static CGPoint METER_TO_LOCAL_POS(CGPoint a)
    {
        return new CGPoint(METER_TO_LOCAL(a.x), METER_TO_LOCAL(a.y));
    }
	
	/// <summary>
	/// This is the inverse of METER_TO_LOCAL: first remove the game scale, then divide by 48. With
	/// a game scale of 0.5, 48 local units give 48 / 0.5 / 48 = 2 meters.
	/// </summary>
	public static float LOCAL_TO_METER(float x)
    {
        return (GAME_LTIP(x) / IPAD_TO_METER_RATIO);
    }
	
	/// <summary>
	/// This skips the game scale and only divides iPad pixels by 48, so 96 gives 2.
	/// </summary>
	public static float IPAD_TO_METER(float x)
    {
        return (x / IPAD_TO_METER_RATIO);
    }
	
	/// <summary>
	/// This multiplies by 16.32, so 2 grid units give 32.64 iPad pixels.
	/// </summary>
	public static float GRID_UNIT_TO_IPAD_PIXEL(float x)
    {
        return (x * GRID_UNIT_TO_IPAD_PIXEL_RATIO);
    }
	/// <summary>
	/// One art unit is 52 × IPTL(), the art-side counterpart of GUTL().
	/// </summary>
	public static float AUTL()
    {
        return (52 * IPTL());
    }
	public static float CAM_POINT
    {
        get
        {
            // This is one tenth of the current window width, read from Utils.winSize() on each
            // access. A width of 1024 gives 102.4.
            return Utils.winSize().width * 0.1f;
        }
    }

    public static float TOWER_SPACE_TO_LANDING_DOCK
    {
        get
        {
            // This is twelve grid units, or 516 × IPTL().
            return (12 * GUTL());
        }
    }

	public const float MAX_SCALE = 2;
	public const float MIN_SCALE = 0.3f;
	
	public const float SINGLE_NUMBER_ANIM_TIME = 0.5f;
	
    public static int GRID_UNIT
    {
        get 
        {
            // The cast truncates GUTL() toward zero. At a scale of 0.5, 21.5 becomes 21.
            return (int)GUTL();
        }
    }
	
	public static string GET_TEXT(string text)
    {
        // This looks the key up through the shared LocalizationManager on each call.
        return LocalizationManager.sharedLocalizationManager().textForKey(text);
    }	
	#endregion
	
	#region Mission Listener Events

	/// <summary>
	/// These are mission listener event names. The values are compared as exact strings, so each
	/// must stay distinct from the others it shares a listener with.
	/// </summary>
	public const string GRUNT_KILLED = "gruntKilled";
	public const string BACON_KILLED = "baconKilled";
	public const string HAMBO_KILLED = "hamboKilled";
	public const string GRUNT_CONTACT = "gruntContact";
	public const string GRUNT_CONTACT_HEADSHOT = "headshot";
	public const string LEVEL_CLEARED = "levelCleared";
	public const string LEVEL_CLEARED_3STARS = "levelCleared3Stars";
	public const string EXPLOSION_COMPLETE = "explosionComplete";
	public const string EXPLOSION_COMPLETE_KILL_COUNT = "killCount";
	public const string SOLUTION_VIEW_USED = "solutionViewUsed";
	public const string LEVEL_SKIP_USED = "levelSkipUsed";
	public const string STORE_TRANSACTION_COMPLETE = "storeTransactionComplete";

	public const string GRUNT = "Grunt";
	public const string IsInMidAir = "isInMidAir";
	public const string MISSION = "Mission";

	public const string NOTIFICATION_DIFFICULTY_CHANGED = "difficultyChanged";
	public const string LAND_PERFECT = "LAND_PERFECT";
	public const string LAND_NORMAL = "LAND_NORMAL";

	public const string DIE_FALL = "DIE_FALL";
	public const string DIE_ELECTRIC = "DIE_ELECTRIC";
	public const string DIE_ET = "DIE_ET";
	public const string DIE_APE = "DIE_APE";
	public const string DIE_ANY = "DIE_ANY";
	public const string DIE_TRUE = "DIE_TRUE";

    public const string RESTART = "RESTART";
    public const string LIFT_RAISE = "LIFT_RAISE";
    public const string LIFT_RAISE_TUTORIAL = "LIFT_RAISE_TUTORIAL";
    public const string LIFT_LOWER_TUTORIAL = "LIFT_LOWER_TUTORIAL";
    public const string MAX_LIFT_HEIGHT = "MAX_LIFT_HEIGHT";
    public const string LIFT_ROLL = "LIFT_ROLL";
	public const string JUMP = "JUMP";
	public const string DOUBLE_JUMP = "DOUBLE_JUMP";
	public const string CAN_JUMP = "CAN_JUMP";


	public const string TOWER_LEFT_SCREEN = "TOWER_LEFT_SCREEN";
	public const string LANDED_ON_TOWER = "LANDED_ON_TOWER";
	public const string LANDED_ON_DIFFERENT_TOWER = "LANDED_ON_DIFFERENT_TOWER";
	public const string BULLSEYE = "BULLSEYE";

	public const string BUY_CONSUMABLE = "BUY_CONSUMABLE";
	public const string USE_CONSUMABLE = "USE_CONSUMABLE";
	public const string USE_BOOST = "USE_BOOST";
	public const string USE_AMPLIFIER = "USE_AMPLIFIER";
	public const string USE_MAGNET = "USE_MAGNET";
	public const string USE_JEWELBOX = "USE_JEWELBOX";
    public const string USE_REVIVE = "USE_REVIVE";

	public const string COLLECT_COIN = "COLLECT_COIN";
	public const string COLLECT_REWARD = "COLLECT_REWARD";
	public const string COLLECT_JEWEL = "COLLECT_JEWEL";

	public const string GRAZE_APE = "GRAZE_APE";
	public const string GRAZE_ET = "GRAZE_ET";
	public const string START_RUN = "START_RUN";
	public const string LEVEL_UP = "LEVEL_UP";
	

    public const string FREE_SAMPLE = "FREE_SAMPLE";
    public const string USE_SKIP = "USE_SKIP";
    public const string SKIP_ALL = "SKIP_ALL";

	public const string TRAVEL_TOTAL = "TRAVEL_TOTAL";
	public const string COINS_TOTAL = "COINS_TOTAL";
	public const string COMBINED_SCORE = "COMBINED_SCORE";

	public const string TRAVEL_NOTDJ = "TRAVEL_NOTDJ";
	public const string TRAVEL_NOTLIFT = "TRAVEL_NOTLIFT";
	public const string TRAVEL_5000 = "TRAVEL_5000";
	public const string TRAVEL_LIFT = "TRAVEL_LIFT";
	public const string TRAVEL_AIR = "TRAVEL_AIR";

	public const string BUY_CLONE = "BUY_CLONE";
	public const string BUY_GIRL = "BUY_GIRL";
	public const string BUY_NEON = "BUY_NEON";
	public const string BUY_MECH = "BUY_MECH";
	public const string BUY_BEAUTYBEAST = "BUY_BEAUTYBEAST";
	public const string BUY_SLIM = "BUY_SLIM";
	public const string BUY_TROOP = "BUY_TROOP";

	public const string BUY_PACK_5 = "BUY_PACK_5";
	public const string BUY_PACK_50 = "BUY_PACK_50";

	public const string MISSION_COMPLETE = "MISSION_COMPLETE";

    public const string UNSUFFICIENT_COINS_NOTIFICATION = "unsufficientCoins";
    public const string CONSUMABLE_RETURNED = "consumableReturned";
    public const string CONSUMABLE_LEVEL_UP_NOTIFICATION = "consumableLevelUp";
    public const string RECEIVED_PACK = "receivedPack";

    public const string SHOP_TRANSACTION_COMPLETE = "shopTransactionComplete";
    public const string SHOP_TRANSACTION_FAILED = "shopTransactionFailed";
    
	public const string COIN_AMOUNT_CHANGED = "coinAmountChanged";
	public const string CONSUMABLE_REMOVED_FROM_LIST = "consumableRemoveFromList";
    public const string SUIT_CHANGE_NOTIFICATION = "suitChangeNotification";
	
	public const string TUTORIAL_END_NOTIFICATION = "tutorialEnd";
	public const string BREAK_DYNAMIC_TOWER = "BREAK_DYNAMIC_TOWER";

	public const string BOOST_END = "BOOST_END";
	public const string PLAYER_DIED_TUTORIAL = "PLAYER_DIED_TUTORIAL";
	
	#endregion

	#region Entity Creation Constants

	/// <summary>
	/// These are keys read from entity creation dictionaries. Several share their string with keys
	/// in other regions, such as "id", "type" and "name".
	/// </summary>
	public const string ENTITY_UNIQUE_ID = "id";
	public const string ENTITY_PARAMETERS = "params";

	public const string PHYSICS_BODY_RESTITUTION = "restitution";
	public const string PHYSICS_BODY_DENSITY = "density";
	public const string PHYSICS_BODY_FRICTION = "friction";
	public const string PHYSICS_BODY_MOUNTED_VISUAL_OBJECTS = "mounts";
	public const string PHYSICS_BODY_MATERIAL = "material";

	public const string GAME_OBJECT_TYPE = "gameObjectType";
	public const string TOWER_WIDTH = "width";
	public const string TOWER_HEIGHT = "height";
	public const string HAZARD_DESTROYED = "HAZARD_DESTROYED";
	public const string ET_DESTROYED = "ET_DESTROYED";

	public const string ENTITY_TYPE = "type";
	public const string ENTITY_NAME = "name";
	public const string ENTITY_POSITION = "pos";
	
	#endregion

    #region TRACK_ANIMATION

    public const string TRACK_NAME = "trackName";
    public const string ID_X_VAL = "x";
    public const string ID_Y_VAL = "y";
    public const string ID_CONTINUOUS_VAL = "continuous";
    public const string ID_NEXT_Y_VAL = "nextY";

    public const string NOTIFICATION_LOAD_NEW_TRACK = "animationTrackChanged";

    #endregion TRACK_ANIMATION

    #region Default parameter names

    public const string DEFAULT_VARIABLES_CHANGED = "DefaultVariablesChanged";
    /// <summary>
    /// These parameter names include spaces ("Polygon restitution"), so lookups must use the
    /// strings exactly as written here.
    /// </summary>
    public const string ID_GRAVITY = "Gravity";
    public const string ID_POLYGON_RESTITUTION = "Polygon restitution";
    public const string ID_POLYGON_DENSITY = "Polygon density";
    public const string ID_POLYGON_FRICTION = "Polygon friction";

    public const string ID_OBJECT_RADIUS = "size";
    public const string ID_OBJECT_RESTITUTION = "restitution";
    public const string ID_OBJECT_FRICTION = "friction";
    public const string ID_OBJECT_SCORE = "score";

    public const string ID_PLAYER_X_POS = "playerXPosition";
    public const string ID_PLAYER_Y_POS = "playerYPosition";
    public const string ID_PLAYER_X_SPEED = "playerXSpeed";
    public const string ID_PLAYER_RESTITUTION = "playerRestitution";
    public const string ID_PLAYER_DENSITY = "playerDensity";
    public const string ID_PLAYER_FRICTION = "playerFriction";
    public const string ID_PLAYER_LEAVING_IMPULSE_X = "playerLeavingImpulseX";
    public const string ID_PLAYER_LEAVING_IMPULSE_Y = "playerLeavingImpulseY";
    public const string ID_PLAYER_Y_JUMP_FORCE = "playerYJumpForce";
    public const string ID_PLAYER_GRAB_TIME = "playerGrabTime";

    public const string ID_COIN_SIZE = "coinSize";
    
    public const string ID_PERFECT_REWARD = "perfectLandingReward";
    public const string ID_PERFECT_PERCENTAGE = "perfectLandingPercentage";
    public const string ID_JUMP_FORCE = "jumpForce";
    public const string ID_JUMP_FORCE_UP = "jumpForceUP";

    public const string ID_MAX_PATTERN_WIDTH = "maxPatternWidth";
    public const string ID_SKIP_COST = "skipCost";

    #endregion

    #region Dialog parameters
    public const string ReviewPopup_RefusalsPerVersion = "ReviewPopup.refusalsPerVersion"; //3
    public const string DefeatPopup_ShowOnDefeatNumber = "DefeatPopup.showOnDefeatNumber"; //3
    public const string DefeatPopup_ShowOnRestartNumber = "DefeatPopup.showOnRestartNumber"; //3
    public const string DefeatPopup_TimesToShownInSession = "DefeatPopup.timesToShownInSession";//1
    public const string DefeatPopup_SessionIncrement = "DefeatPopup.sessionIncrement"; //1
    public const string CoinCoinversion_1Star = "CoinConversion.1Star";//1
    public const string CoinCoinversion_2Star = "CoinConversion.2Star";//2
    public const string CoinCoinversion_3Star = "CoinConversion.3Star";//3
    #endregion Dialog parameters

    #region File Names
    
    public const string GLOBAL_VARIABLES_FILE = "globalvariables.plist";
	public const string DIFFICULTY_FILE = "difficulty.plist";
	public const string GAME_VARS_FILE = "world.plist";

    #endregion

    #region Managers

    #region Game Controls Manager
    public const string MANAGER_HUD_TYPE_CHANGED = "HUDTypeChanged";
    /// <summary>
    /// The constant names and their string values differ: MANAGER_StartPowerIterationUp_CHANGED
    /// holds "tapToSnapDirection" and MANAGER_OFFSET_TARGET_CHANGED holds "pauseOnFireChanged".
    /// Observers match on the strings.
    /// </summary>
    public const string MANAGER_StartPowerIterationUp_CHANGED = "tapToSnapDirection";
    public const string MANAGER_ANIMATE_TARGET_IDLE_CHANGED = "animateTargetIdleChanged";
    public const string MANAGER_MAKE_TARGET_VISIBLE_CHANGED = "makeTargetVisibleChanged";
    public const string MANAGER_OFFSET_TARGET_CHANGED = "pauseOnFireChanged";
	
    #endregion Game Control Manager

    #region Pause System
    /// <summary>
    /// These are notification names for the three separate pause channels: input, time and looped
    /// sounds.
    /// </summary>
    public const string PAUSE_SYSTEM_INPUT_PAUSE_CHANGED = "InputPauseChanged";
    public const string PAUSE_SYSTEM_TIME_PAUSE_CHANGED = "TimePauseChanged";
    public const string PAUSE_SYSTEM_LOOPED_SOUNDS_PAUSE_CHANGED = "LoopedSoundsPauseChanged";

    #endregion Pause System
    #endregion Managers

    #region Store Lite
	    public static float MARGIN_BOTTOM_Y
    {
        get
        {
            // This bottom margin is 100 scaled units. For example, IPTL() at 0.5 gives 50.
            return 100 * IPTL();
        }
    }


    #endregion

	#region StoreLite
    public static int MIN(int a, int b)
    {
        // On a tie the comparison is false, so b is returned. For example, MIN(3, 3) yields b.
        return a < b ? a : b;
    }

    public static uint MIN(uint a, uint b)
    {
        return a < b ? a : b;
    }

	    /// <summary>
	    /// With floats, a NaN in a makes a &lt; b false, so b is returned. A NaN in b is returned
	    /// as is.
	    /// </summary>
	    public static float MIN(float a, float b)
    {
        return a < b ? a : b;
    }

    public static int MAX(int a, int b)
    {
        // On a tie, b is returned here as well.
        return a > b ? a : b;
    }

    public static uint MAX(uint a, uint b)
    {
        return a > b ? a : b;
    }

    public static float MAX(float a, float b)
    {
        return a > b ? a : b;
    }

    public static int ABS(int a)
    {
        // Negative input is negated, so ABS(-7) = 7 and ABS(7) = 7.
        return a < 0 ? -a : a;
    }

    public static float ABS(float a)
    {
        return a < 0 ? -a : a;
    }

    public static int CLAMP(int x, int min, int max)
    {
        // The lower bound is checked first. If min > max, any x at or above min returns max, and
        // any x below it returns min. For example, CLAMP(5, 0, 3) = 3 and CLAMP(-1, 0, 3) = 0.
        if (x < min)
            return min;
        return x < max ? x : max;
    }

    public static float CLAMP(float x, float min, float max)
    {
        // With a NaN x both comparisons are false, so max is returned.
        if (x < min)
            return min;
        return x < max ? x : max;
    }

	#endregion

	#region AudioController Constants
 
    // notifications
    public const string MUSIC_FINISHED = "MusicFinishedNotification";
	#endregion

    #region Level History
    public const string CURRENT_NAME = "currentName";
    public const string SUIT_ID = "suiId";
    public const string SHOWED_TUTORIAL = "showedTutorial";
    public const string DANGER_ET = "dangerEt";
    public const string DANGER_HAZARD = "dangerHazard";
    public const string UNLOCKED_SLOT1 = "unlockedSlot1";
    public const string UNLOCKED_SLOT2 = "unlockedSlot2";
    public const string BEST_DISTANCE = "bestDistance";
    #endregion Level History


    #region AudioManager

    /// <summary>
    /// These are the 32-bit int limits, the same values as int.MaxValue and int.MinValue. The
    /// INT32_ pair repeats them.
    /// </summary>
    public const int INT_MAX = 2147483647;
    public const int INT_MIN = -2147483648;

    public const int INT32_MAX = 2147483647;
    public const int INT32_MIN = -2147483648;

    /// <summary>
    /// FLT_MIN here is the negative of FLT_MAX, the most negative float. It is not the smallest
    /// positive value. FLT_EPSILON is fixed at 1e-6.
    /// </summary>
    public const float FLT_MAX = 3.40282346638528859e+38F;
    public const float FLT_MIN = -3.40282346638528859e+38F;
    public const float FLT_EPSILON = 1e-06f;

    /// <summary>
    /// These are π, π/2 and π/4 as float literals. The extra digits are rounded to float precision.
    /// </summary>
    public const float M_PI = 3.14159265358979323846f;
    public const float M_PI_2 = 1.57079632679489661923f;
    public const float M_PI_4 = 0.785398163397448309616f;

    /// <summary>
    /// CC_BLEND_SRC equals GL_SRC_ALPHA (30) and CC_BLEND_DST equals GL_ONE_MINUS_SRC_ALPHA (31).
    /// The default blend pair is therefore source alpha with one minus source alpha.
    /// </summary>
    public const int CC_BLEND_SRC = 30;
    public const int CC_BLEND_DST = 31;

    #region ccMacros
    /// <summary>
    /// These are small integer codes named after graphics enums. Related names are grouped in runs:
    /// 50–55 for primitives, 70–74 for arrays, 150–163 for texture parameters.
    /// </summary>
    public const int GL_TRIANGLES = 55;
    public const int GL_TRIANGLE_STRIP = 50;
    public const int GL_TRIANGLE_FAN = 51;
    public const int GL_BLEND = 10;
    public const int GL_TEXTURE_2D = 11;
    public const int GL_VERTEX_ARRAY = 70;
    public const int GL_COLOR_ARRAY = 71;
    public const int GL_TEXTURE_COORD_ARRAY = 72;
    public const int GL_ARRAY_BUFFER = 73;
    public const int GL_ELEMENT_ARRAY_BUFFER = 74;
    public const int GL_SCISSOR_TEST = 13;

    // Blending factors: used by glBlendFunc
    public const int GL_ONE = 1;
    public const int GL_SRC_ALPHA = 30;
    public const int GL_ONE_MINUS_SRC_ALPHA = 31;

    // Texture Parameter Names: used by glTexParameteri
    public const int GL_TEXTURE_MAG_FILTER = 160;
    public const int GL_TEXTURE_MIN_FILTER = 161;
    public const int GL_TEXTURE_WRAP_S = 150;
    public const int GL_TEXTURE_WRAP_T = 151;

    public const int GL_NEAREST = 163;
    public const int GL_LINEAR = 162;
    public const int GL_REPEAT = 153;
    public const int GL_CLAMP_TO_EDGE = 152;

    public const int GL_FLOAT = 100;
    public const int GL_UNSIGNED_SHORT = 102;
    #endregion ccMacros


    #endregion

#region StoreLite

    /// <summary>
    /// These are fixed node tags, one for the dialog and one for the promo screen.
    /// </summary>
    public const int kTag_Dialog = 4200;
	public const int kTag_LITE_PROMO_SCREEN = 94432364;

	public static ccColor3B NORMAL_COLOR
    {
        get
        {
            // NORMAL_COLOR and HIGHLIGHT_COLOR build identical RGB values (103, 27, 27), so the
            // two states look the same. Each read returns a new struct.
            return new ccColor3B(103, 27, 27);
        }
    }
	public static ccColor3B HIGHLIGHT_COLOR
    {
        get
        {
            return new ccColor3B(103, 27, 27);
        }
    }

	/// <summary>
	/// These are dictionary keys for content descriptions. CONTENT_FRAMED_SPRITE and
	/// MessageBox_FRAMED_SPRITE share the string "framedSprite".
	/// </summary>
	public const string CONTENT_TYPE = "content";
	public const string CONTENT_SINGLE_LINE_TEXT = "text";
	public const string CONTENT_SINGLE_MULTILINE_TEXT = "multiline";
	public const string CONTENT_FONT = "font";
	public const string CONTENT_FONT_SIZE = "fontSize";
	public const string CONTENT_IMAGE = "image";
	public const string CONTENT_FRAME = "frame";
    public const string CONTENT_FRAMED_SPRITE = "framedSprite";
	public const string CONTENT_HEIGHT = "height";
	public const string CONTENT_WIDTH = "width";
    public const string CONTENT_OFFSET_X = "offsetX";
    public const string CONTENT_OFFSET_Y = "offsetY";
	public const string CONTENT_TAG = "tag";

	public const string DUAL_BUTTON_FRONT = "front";
	public const string DUAL_BUTTON_BACK = "back";

	/// <summary>
	/// These are dictionary keys for message box layout. They are matched as exact strings,
	/// including the capitalised "Title", "Text" and "Buttons".
	/// </summary>
	public const string MessageBox_SECTION_MIN_HEIGHT = "minHeight";
	public const string MessageBox_TITLE = "Title";
	public const string MessageBox_TEXT = "Text";
	public const string MessageBox_BUTTONS = "Buttons";
	public const string MessageBox_BUTTONS2 = "Buttons2";
	public const string MessageBox_BUTTON_NORMAL = "normal";
	public const string MessageBox_BUTTON_ON = "on";
	public const string MessageBox_START_SELECTOR = "startSelector";
	public const string MessageBox_END_SELECTOR = "endSelector";
	public const string MessageBox_BUTTON_SELECTOR = "selector";
	public const string MessageBox_BUTTON_NAME = "name";
    public const string MessageBox_FRAMED_SPRITE = "framedSprite";
	public const string MessageBox_BORDER_TOP = "borderTop";
	public const string MessageBox_BORDER_LEFT = "borderLeft";
	public const string MessageBox_BORDER_BOTTOM = "borderBottom";
	public const string MessageBox_BORDER_RIGHT = "borderRight";
	public const string MessageBox_USE_CLOSE_BUTTON = "useCloseButton";
	public const string MessageBox_CLOSE_BUTTON_SELECTOR = "closeButtonSelector";

	#region ReviewPopup

	public const string REFUSAL_COUNT = "refusalCount";
	public const string HAS_REVIEWED = "hasReviewed";

	#endregion
	
	#region ResourceManager constants
	
	public const string RESOURCE_INDEX = "index";

	public const string SPRITE_ATLAS_RESOURCE = "sprite-batch-node";
	public const string COMMON_LEVEL_ATLAS_RESOURCE = "common-level-atlas";
	public const string COMMON_INGAME_GROUP_RESOURCE = "common-ingame-group";
	public const string LEVEL_PACK_RESOURCE = "level-pack";
	
	#endregion

    #region SaveManager

    public const string SAVE_PASSWORD = "SAVE_PASSWORD_PLACEHOLDER";
    public const string SAVED_GAME = "saveGameInfo";
    public const string GRENADES_USED = "grenadesUsed";
    public const string SCORE = "score";
    public const string MEDALS = "medals";
    public const string COINS = "coins";
    public const string UNLOCKED = "unlocked";
    public const string SKIPPED = "skipped";
    public const string SOLUTION_UNLOCKED = "solution";
    public const string LAST_LEVEL_SELECTED = "lastLevelSelected";
    public const string LEVELS = "levels";
    public const string WORLDS = "worlds";
    public const string LAST_VERSION = "lastVersion";
    public const string IS_MUSIC_ENABLED = "isMusicEnabled";
    public const string IS_SOUND_ENABLED = "isSoundEnabled";
    public const string COIN_COUNT = "coinCount";
    public const string CLONE_COUNT = "cloneCount";
    public const string SKIP_COUNT = "skipCount";
    public const string SOLUTION_COUNT = "solutionCount";
    public const string NON_CONSUMABLE_PURCHASES = "non-consumables";
    public const string REVIEW_DATA = "reviewData";
    public const string DEFEAT_DATA = "defeatPopupData";
    public const string DOWNLOAD_MANAGER_DATA = "downlaodManagerData";
    public const string LITE_LEVEL_PLAY_COUNT = "liteLevelPlayCount";

    #endregion

    #region ConsumableSaveManager
    public const string FLAGS = "flags";
	public const string SHOULD_LEVELUP = "shouldLevelUp";
    #endregion

    #region Mission Manager

    public const string MISSIONS = "missions";
    public const string SUITS = "suits";
    public const string CONSUMABLES = "consumables";
    public const string SELECTED_MISSION1_ID = "selectedMission1Id";
    public const string SELECTED_MISSION2_ID = "selectedMission2Id";
    public const string SELECTED_MISSION3_ID = "selectedMission3Id";
    public const string CURRENT_LEVEL = "currentLevel";
    public const string CURRENT_COUNT = "currentCount";
    public const string MAX_COUNT = "maxCount";
    public const string CONSUMABLE_NAME = "consumableName";
    public const string NEXT_ALLOWED_PLAYER_LEVEL = "nextAllowedPlayerLevel";
    public const string PLAYER_LEVEL = "playerLevel";
    #endregion

    #region Missions

    /// <summary>
    /// Some font values are file names ending in .ttf and others are bare font names. MISSION_FONT
    /// and MISSION_FONT_NAME name the same font in both forms.
    /// </summary>
    public const string DEFAULT_FONT = "cooperblackstd.ttf";
    public const string ARMY_FONT = "CourierNewPS-BoldMT";
    public const string SYSTEM_FONT = "SegoeUI.ttf";
    public const string HUD_FONT = "prometheanbe.ttf";
    public const string MISSION_FONT = "BlairITC-Bold.ttf";
    public const string MISSION_FONT_NAME = "BlairITC-Bold";

    #region Mission Listener

    #region IAP Events

    public const string COINS_REFUNDED = "coinsRefunded";
    #endregion IAP Events


    #endregion Mission Listener


    #region Reward Batch

    /// <summary>
    /// These three action tags are distinct consecutive values, 123 to 125.
    /// </summary>
    public const int Tag_MoveAction = 123;
    public const int Tag_FadeAction = 124;
    public const int Tag_MoveYAction = 125;

    public const float TransitionTime = 0.3f;

    #endregion Reward Batch

    #endregion Missions

    #region Main Menu

    /// <summary>
    /// The Z orders rise from the batch node (0) through the selection and replay layers (2 to 4).
    /// The value 2000 sits above all of them.
    /// </summary>
    public const int BATCH_NODE_Z = 0;
    public const int SELECTION_BATCH_NODE_Z = 2;
    public const int REPLAY_SPRITE_Z = 3;
    public const int REPLAY_TAP_Z = 4;
    public const int TOPMOST_OF_HUD_Z = 2000;

    #endregion Main Menu

    #region UI Components

    #region WarningSprite

    public const float WARNING_FINAL_SCALE = 1.5f;
    public const float WARNING_SCALE_DURATION = 0.35f;

    #endregion WarningSprite

    #endregion UI Components


    #region Transaction Manager

    public const string TRANSACTION_TYPE = "type";

    #endregion Transaction Manager

    #region From TutorialLevelListener.mm

    public const string FINISHED_TUTORIAL = "FINISHED_TUTORIAL";

    #endregion From TutorialLevelListener.mm




    // Class name: missionController

    #region Constants

    public const int MISSION_LEVELS_NUM = 4;
    public const int NUM_LEVELS_TO_BE_UNSEEN = 1;

    #endregion

    #region TrackAnimation

    /// <summary>
    /// These graph scale factors are 20 on x and 10 on y, with text spacing given in whole units.
    /// </summary>
    public const float X_GRAPH_SCALE = 20f;
    public const float Y_GRAPH_SCALE = 10f;
    public const int X_GRAPH_TEXT_SPACING = 3;
    public const int Y_GRAPH_TEXT_SPACING = 2;
    public const int GRAPH_TEXT_SIZE = 12;

    #endregion TrackAnimation

    #region StoreManager

    /// <summary>
    /// This opacity is 130 on the 0–255 range that cocos2d uses, roughly half transparent.
    /// </summary>
    public const int DISABLED_OPACITY = 130;

    #endregion StoreManager


    #region New Scroll Pane

    public const float MINIMUM_VELOCITY_CHECK = 0.01f;

    #endregion New Scroll Pane


    #region Audio Controller Constants

    public const float COIN_TIME_TO_ATRACT = 0.5f;
    #endregion

    #region TransactionHistoryManager

    public const string PRODUCT_COINS = "actual_coins";

    #endregion TransactionHistoryManager


    #region CCType

    /// <summary>
    /// This constant holds the literal text of its own name, not the name of the calling method.
    /// </summary>
    public const string __PRETTY_FUNCTION__ = "__PRETTY_FUNCTION__";

    public const int CCLineBreakModeWordWrap = 0;

    /// <summary>
    /// The value 0 is the only parameter code that alGetSourcef and alSourcef act on.
    /// </summary>
    public const int AL_GAIN = 0;

    #endregion //CCType

    #endregion //StoreLite

    #region RENRETIX files

    /// <summary>
    /// The arrays are passed by value to the non-ref overload, so the renretix fields keep their
    /// references.
    /// </summary>
    public static void cleanupLayout(renretix_layout renretix)
    {
        free<float[]>(renretix.vertices);
        free<short[]>(renretix.indices);
        free<float[]>(renretix.texcoords);
        // Each animation's frame array is released before the anims array that contains it.
        // Reading anims after the last step would leave nothing to iterate.
        for (int anim = 0; anim < renretix.animsAmount; anim++)
        {
            free<frame_layout[]>(renretix.anims[anim].frames);
        }
        free<anim_layout[]>(renretix.anims);
        free<renretix_layout>(renretix);
    }

    /// <summary>
    /// Reads a binary animation mesh file and scales vertex positions by ratio. The file order is:
    /// the animation count; then for each animation a path length, the texture path and a frame
    /// count; then six uint32 values per frame; then the shared vertex, index and texcoord blocks.
    /// Each block starts with its own count. Every read is sequential, so this order must match the
    /// file exactly. If the file cannot be opened, a renretix_layout with only its default values is
    /// returned.
    /// </summary>
    public static renretix_layout readRENRETIXFileWithRatio(string path, float ratio)
    {
        renretix_layout renretix = new renretix_layout();
        // These are per-element component counts. Vertices are x,y pairs, indices come three per
        // triangle, and texcoords are u,v pairs.
        int vertexComponents = 2;
        int indexComponents = 3;
        int texcoordComponents = 2;
        uint pathLength = 0;

        BinaryReader file = fopen(path, "rb");
        if (file != null)
        {
            // The uint overload of fread always reads one 4-byte value and ignores the size and
            // count arguments.
            fread(ref renretix.animsAmount, 4, 1, file);
            // The array is sized from the count just read, so a count of 0 gives an empty array
            // and the loop body never runs.
            renretix.anims = new anim_layout[renretix.animsAmount];
            for (int anim = 0; anim < renretix.animsAmount; anim++)
            {
                fread(ref pathLength, 4, 1, file);
                // Exactly pathLength bytes are read, and one trailing zero byte is dropped from
                // the resulting string.
                fread(ref renretix.anims[anim].texturePath, (int)pathLength, 1, file);
                fread(ref renretix.anims[anim].framesAmount, 4, 1, file);
                // This allocates one frame_layout per frame. The six uint reads below fill each
                // entry in file order.
                renretix.anims[anim].frames = new frame_layout[renretix.anims[anim].framesAmount];
                for (int frame = 0; frame < renretix.anims[anim].framesAmount; frame++)
                {
                    fread(ref renretix.anims[anim].frames[frame].verticesAmount, 4, 1, file);
                    fread(ref renretix.anims[anim].frames[frame].verticesOffset, 4, 1, file);
                    fread(ref renretix.anims[anim].frames[frame].indicesAmount, 4, 1, file);
                    fread(ref renretix.anims[anim].frames[frame].indicesOffset, 4, 1, file);
                    fread(ref renretix.anims[anim].frames[frame].texcoordsAmount, 4, 1, file);
                    fread(ref renretix.anims[anim].frames[frame].texcoordsOffset, 4, 1, file);
                }
            }

            fread(ref renretix.verticesCompressionType, 4, 1, file);
            fread(ref renretix.verticesAmount, 4, 1, file);
            renretix.vertices = new float[(int)renretix.verticesAmount * vertexComponents];
            // The float overload reads size × count / 4 floats. Here that is verticesAmount × 2
            // floats, which fills the array allocated just above.
            fread(ref renretix.vertices, 4, (int)renretix.verticesAmount * vertexComponents, file);
            // A ratio of exactly 1 skips the loop, so readRENRETIXFile never touches the vertex data.
            if (ratio != 1f)
            {
                // verticesAmount × 2 equals the array length, so every x and y component is
                // scaled. With a ratio of 0.5, a vertex at (100, 40) becomes (50, 20).
                for (int i = 0; i < renretix.verticesAmount * 2; i++)
                {
                    renretix.vertices[i] *= ratio;
                }
            }

            fread(ref renretix.indicesAmount, 4, 1, file);
            renretix.indices = new short[(int)renretix.indicesAmount * indexComponents];
            // The short overload reads size × count / 2 values, which is indicesAmount × 3 shorts.
            fread(ref renretix.indices, 2, (int)renretix.indicesAmount * indexComponents, file);

            fread(ref renretix.texcoordsAmount, 4, 1, file);
            renretix.texcoords = new float[(int)renretix.texcoordsAmount * texcoordComponents];
            // This reads texcoordsAmount × 2 floats. Texcoords are never multiplied by ratio.
            fread(ref renretix.texcoords, 4, (int)renretix.texcoordsAmount * texcoordComponents, file);

            // The reader is disposed only on this path, after the last block has been read.
            fclose(file);
        }

        // With compression type 2, the loaded vertices are stored component-major: every x first,
        // then every y. Within each component, the values for all frames of one vertex are
        // adjacent. This block rebuilds them as interleaved x,y pairs placed at each frame's
        // offset. It uses anims[0] only, and takes the vertex count from its first frame.
        if (renretix.verticesCompressionType == 2)
        {
            uint verticesPerFrame = renretix.anims[0].frames[0].verticesAmount;
            uint framesAmount = renretix.anims[0].framesAmount;
            // The stride is the total number of x values. For example, 2 frames × 3 vertices gives
            // a stride of 6, so the y values start at index 6.
            int componentStride = (int)(framesAmount * verticesPerFrame);
            float[] vertices = new float[componentStride * vertexComponents];
            for (int frame = 0; frame < renretix.anims[0].framesAmount; frame++)
            {
                // The frame's verticesOffset is used directly as an index into the rebuilt float
                // array.
                int frameOffset = (int)renretix.anims[0].frames[frame].verticesOffset;
                for (int vertex = 0; vertex < verticesPerFrame; vertex++)
                {
                    // The source index is vertex * framesAmount + frame. The y component of that
                    // element sits one stride further on.
                    int source = vertex * (int)framesAmount + frame;
                    // With 2 frames, frame 1 and vertex 2 read x from index 5 and y from index 11.
                    vertices[frameOffset + vertex * 2] = renretix.vertices[source];
                    vertices[frameOffset + vertex * 2 + 1] = renretix.vertices[source + componentStride];
                }
            }
            // The rebuilt array replaces the loaded one, so later readers see interleaved data.
            renretix.vertices = vertices;
        }
        return renretix;
    }

    public static renretix_layout readRENRETIXFile(string path)
    {
        // This passes a ratio of 1, so the vertices keep their stored values.
        return readRENRETIXFileWithRatio(path, 1f);
    }

    #endregion

    #region Texts

    public static string BUY_NOW_TEXT
    {
        get
        {
            // The key includes a line break, so the localized text is split over two lines. The
            // empty second argument is the comment passed to NSLocalizedString.
            return NSObject.NSLocalizedString("Buy\nNow", "");
        }
    }

    public static string BUY_LATER_TEXT
    {
        get
        {
            return NSObject.NSLocalizedString("Buy\nLater", "");
        }
    }

    #endregion

    #region Math helpers

    public static float LERP(float start, float end, float factor)
    {
        // This moves from start toward end by factor. LERP(10, 20, 0.25) = 12.5. A factor outside
        // 0–1 extrapolates, so 1.5 gives 25.
        return (end - start) * factor + start;
    }

    /// <summary>
    /// CLAMP expects min &lt;= max, so the bounds are ordered before clamping and end &lt; start
    /// also works.
    /// </summary>
    public static float CLAMP_LERP(float start, float end, float factor)
    {
        // For example, CLAMP_LERP(20, 10, 1.5): the LERP gives 5, which is clamped to the range
        // [10, 20], giving 10.
        return CLAMP(LERP(start, end, factor), MIN(start, end), MAX(start, end));
    }

    public static CGSize ccsz(float __WIDTH__, float __HEIGHT__)
    {
        return new CGSize(__WIDTH__, __HEIGHT__);
    }

    public static CGRect ccr(float __X__, float __Y__, float __WIDTH__, float __HEIGHT__)
    {
        return new CGRect(__X__, __Y__, __WIDTH__, __HEIGHT__);
    }

    public static bool isPowerOfTwo(uint value)
    {
        // A power of two has a single set bit, so value & (value - 1) clears it to 0. For 8: 1000
        // & 0111 = 0, which is true. For 6: 110 & 101 = 100, which is false. 0 is excluded
        // explicitly, because 0 & uint.MaxValue would also be 0.
        return value != 0 && (value & (value - 1)) == 0;
    }

    public static float round(float x)
    {
        // This rounds halves upward: 2.5 gives 3, but -2.5 gives floor(-2.0) = -2.
        return StdC.floor(x + 0.5f);
    }

    public static float convertTo01Interval(float value, float min, float max)
    {
        // The value is clamped into range first, then mapped to 0–1. With min 10 and max 20, a
        // value of 15 gives 0.5 and 25 gives 1.
        return (CLAMP(value, min, max) - min) / (max - min);
    }

    public static float convertToInterval(float value, float sourceMin, float sourceMax, float destMin, float destMax, bool clamp = true)
    {
        // factor is the position of value inside the source range. Clamping keeps the result
        // inside the destination range. With source 0–10 and destination 100–200, a value of 5
        // gives 150. A value of 15 gives 200 when clamped and 250 when clamp is false.
        float factor = (value - sourceMin) / (sourceMax - sourceMin);
        if (clamp)
        {
            factor = CLAMP(factor, 0f, 1f);
        }
        return LERP(destMin, destMax, factor);
    }

    public static CGPoint ccpLerp(CGPoint start, CGPoint end, float factor)
    {
        // LERP is applied to x and y separately with the same factor.
        return new CGPoint(LERP(start.x, end.x, factor), LERP(start.y, end.y, factor));
    }

    public static CGPoint ccpClampLerp(CGPoint start, CGPoint end, float factor)
    {
        // Each axis is clamped to its own start and end, so a reversed range on one axis still
        // works.
        return new CGPoint(CLAMP_LERP(start.x, end.x, factor), CLAMP_LERP(start.y, end.y, factor));
    }

    public static void randomSeed(uint seed)
    {
        // The uint seed is cast to int, so seeds above int.MaxValue become negative with the same
        // bit pattern.
        StdC.srand((int)seed);
    }

    public static uint randomUnsignedInt()
    {
        // Every random helper below draws from this single StdC.rand() sequence, so randomSeed
        // makes all of them repeatable together.
        return (uint)StdC.rand();
    }

    public static uint numDigits(int number)
    {
        // The count is taken on the absolute value. For example, -345 gives 345.
        number = ABS(number);
        uint digits = 1;
        // limit moves through 10, 100 and 1000. For 345 the first two are ≤ 345, so digits ends at
        // 3. The input 0 returns 1. limit is a long, so reaching 10^10 cannot overflow int while
        // testing large numbers.
        for (long limit = 10; limit <= number; limit *= 10)
        {
            digits++;
        }
        return digits;
    }

    public static int iPower(int @base, uint exp)
    {
        int result = 1;
        // This is exponentiation by squaring. For iPower(3, 5): exp 101b makes result 3 with base
        // 9; the bit 0 is skipped while base becomes 81; the final 1 bit gives result 3 × 81 =
        // 243. An exp of 0 returns 1.
        while (exp != 0)
        {
            if ((exp & 1) != 0)
            {
                result *= @base;
            }
            exp >>= 1;
            @base *= @base;
        }
        return result;
    }

    public static int addAccumulate(int start, int step, uint numIterations)
    {
        // This sums numIterations terms of an arithmetic series that starts at start. For
        // addAccumulate(2, 3, 4) the terms are 2 + 5 + 8 + 11 = 26. Both 0 and 1 iterations return
        // start.
        int total = start;
        int current = start + step;
        for (uint i = 1; i < numIterations; i++)
        {
            total += current;
            current += step;
        }
        return total;
    }

    public static uint randomIndexBasedOnOdds(float[] oddsArray, uint arraySize)
    {
        float totalOdds = 0f;
        uint i;
        for (i = 0; i < arraySize; i++)
        {
            totalOdds += oddsArray[i];
        }

        // rand() modulo 1001 gives 0–1000, which is divided into a 0–1 fraction in steps of 0.001
        // and scaled to the total. With odds {1, 0, 3} the total is 4, and a pick of 2.5 passes
        // index 0 (running total 1), skips the zero entry, and returns index 2 (running total 4).
        float pick = CLAMP((randomUnsignedInt() % 1001) / 1000f, 0f, 1f) * totalOdds;
        float accumulated = 0f;
        for (i = 0; i < arraySize; i++)
        {
            // Zero-weight entries are skipped, so they are never chosen inside the loop, even when
            // the pick is 0.
            if (oddsArray[i] != 0f)
            {
                accumulated += oddsArray[i];
                if (pick <= accumulated)
                {
                    return i;
                }
            }
        }
        // This is reached when no running total reaches the pick. One case is every weight being
        // zero, which returns the last index.
        return arraySize - 1;
    }

    public static uint randomUnsignedInt(uint min, uint max)
    {
        if (min == max)
        {
            return min;
        }
        // The result lies in [min, max), so max itself is never returned. For example, the range 5
        // to 8 yields 5, 6 or 7. Equal bounds return min.
        return min + randomUnsignedInt() % (max - min);
    }

    public static int randomInt(int min, int max)
    {
        if (min == max)
        {
            return min;
        }
        // The result is also half-open here. randomInt(-2, 3) spans 5 values and yields -2 to 2.
        return min + (int)(randomUnsignedInt() % (uint)(max - min));
    }

    public static float randomFloat(float min, float max)
    {
        if (min == max)
        {
            return min;
        }
        // The raw value is divided by 2^31 and clamped to 0–1, so the result stays within [min,
        // max] even if rand() returns a larger value.
        float factor = CLAMP(randomUnsignedInt() / 2147483648f, 0f, 1f);
        return min + (max - min) * factor;
    }

    public static double randomDouble(double min, double max)
    {
        if (min == max)
        {
            return min;
        }
        // The factor is computed in float as in randomFloat, so the double result carries only
        // float-precision steps between the bounds.
        float factor = CLAMP(randomUnsignedInt() / 2147483648f, 0f, 1f);
        return min + (max - min) * factor;
    }

    #endregion

    #region Cocos macros

    /// <summary>
    /// Conditional("TRACE") removes every call, including evaluation of its arguments, from builds
    /// where TRACE is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("TRACE")]
    public static void CCLOG(string text)
    {
    }

    [System.Diagnostics.Conditional("TRACE")]
    public static void CCLOG(string text, params object[] args)
    {
        // With TRACE defined, the arguments are formatted into the local text variable only.
        // Nothing else is done with the result.
        text = NSString.stringWithFormat(text, args);
    }

    [System.Diagnostics.Conditional("TRACE")]
    public static void CCLOGINFO(string text, params object[] args)
    {
    }

    [System.Diagnostics.Conditional("TRACE")]
    public static void CCLOGERROR(string text, params object[] args)
    {
    }

    public static void CC_SWAP<T>(ref T a, ref T b)
    {
        // This swaps through a temporary, so it works for any T. Both arguments must be assignable
        // variables because they are passed by ref.
        T temp = a;
        a = b;
        b = temp;
    }

    public static float CCRANDOM_MINUS1_1()
    {
        // The StdC.random() value r becomes r / 2^30 − 1. For r = 2^30 the result is 0, and r = 0
        // gives -1.
        return StdC.random() / 1073741824f - 1f;
    }

    public static float CCRANDOM_0_1()
    {
        // This divides by 2^31, so r = 2^30 gives 0.5.
        return StdC.random() / 2147483648f;
    }

    public static float CC_DEGREES_TO_RADIANS(float angle)
    {
        // The factor is π/180, so 180 degrees gives about 3.14159.
        return angle * 0.017453292f;
    }

    public static float CC_RADIANS_TO_DEGREES(float angle)
    {
        // The factor is 180/π, so π radians gives about 180.
        return angle * 57.29578f;
    }

    public static void CC_ENABLE_DEFAULT_GL_STATES()
    {
        // These forward to ccMacros, which performs the real state work.
        ccMacros.CC_ENABLE_DEFAULT_GL_STATES();
    }

    public static void CC_DISABLE_DEFAULT_GL_STATES()
    {
        ccMacros.CC_DISABLE_DEFAULT_GL_STATES();
    }

    public static UIWindow CC_DIRECTOR_INIT()
    {
        return ccMacros.CC_DIRECTOR_INIT();
    }

    public static void CC_DIRECTOR_END()
    {
        ccMacros.CC_DIRECTOR_END();
    }

    public static CGRect CC_RECT_POINTS_TO_PIXELS(CGRect rect)
    {
        // The rectangle is returned unchanged, so points and pixels are treated as the same unit.
        return rect;
    }

    #endregion

    public static string FLURRY_API_KEY
    {
        get
        {
            return "YOUR_FLURRY_API_KEY";
        }
    }

    #region Memory helpers

    public static void SAFE_RELEASE<T>(ref T a) where T : class
    {
        // This only clears the caller's reference. Nothing is disposed.
        a = default(T);
    }

    /// <summary>
    /// dealloc runs only when hardDealloc is set and the object is an NSObject. The reference is
    /// cleared in every case.
    /// </summary>
    public static void SAFE_RELEASE_VAR<T>(ref T a, bool hardDealloc = false) where T : class
    {
        NSObject nsObject = a as NSObject;
        if (hardDealloc && nsObject != null)
        {
            nsObject.dealloc();
        }
        a = default(T);
    }

    /// <summary>
    /// Like CCLOG, the assert and fail helpers have empty bodies under a Conditional attribute, so
    /// calls vanish entirely when DEBUG is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void DEBUG_ASSERT(bool condition, string message)
    {
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void DEBUG_ASSERT(object not_null, string message)
    {
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void DEBUG_FAIL(string message)
    {
    }

    /// <summary>
    /// The condition symbol is not otherwise used in this class, so calls are compiled away unless
    /// a build defines it.
    /// </summary>
    [System.Diagnostics.Conditional("B2_NOT_USED__DUMMY_CONDITION")]
    public static void B2_NOT_USED(object o)
    {
    }

    public static float METER_TO_PIXEL(float a)
    {
        // This is an alias of METER_TO_LOCAL: 1 meter becomes 48 × the game scale.
        return METER_TO_LOCAL(a);
    }

    /// <summary>
    /// This accepts any object and does nothing with it.
    /// </summary>
    public static void delete<T>(T o)
    {
    }

    public static void free<T>(ref T[] o)
    {
        // Only this ref overload clears the caller's array reference. The overload without ref
        // below does nothing.
        o = null;
    }

    public static void free<T>(T o) where T : class
    {
    }

    public static T AUTO_ALLOC<T>() where T : NSObject, new()
    {
        // This constructs a new T through its parameterless constructor and returns it through the
        // autorelease extension.
        return ObjectExtensions.autorelease<T>(new T());
    }

    #endregion

    #region C file helpers

    public static BinaryReader fopen(string path, string mode)
    {
        // The mode argument is ignored, and the file is always opened through NSFileManager's read
        // stream.
        Stream stream = NSFileManager.defaultManager()._getFileStreamForReading(path);
        return new BinaryReader(stream);
    }

    public static void fclose(BinaryReader file)
    {
        // Disposing the BinaryReader also disposes the stream it wraps.
        file.Dispose();
    }

    public static void fread(ref uint data, int size, int count, BinaryReader stream)
    {
        // size and count are ignored, and exactly one 4-byte value is read. BinaryReader reads
        // little-endian, so the file must store counts that way.
        data = stream.ReadUInt32();
    }

    public static void fread(ref string data, int size, int count, BinaryReader stream)
    {
        // size × count bytes are consumed. If the last byte is 0 it is left out of the string, so
        // a path of N bytes with a terminating 0 yields N − 1 characters.
        int length = size * count;
        byte[] bytes = new byte[length];
        stream.Read(bytes, 0, length);
        if (bytes[length - 1] == 0)
        {
            length--;
        }
        data = NSPropertyListReader_binary1.StringFromAscii(bytes, 0u, (uint)length);
    }

    public static void fread(ref float[] data, int size, int count, BinaryReader stream)
    {
        // size is treated as bytes per element, so (4, n) reads n floats. The caller's existing
        // array is filled in place, and it must already hold at least that many elements.
        int amount = size * count / 4;
        for (int i = 0; i < amount; i++)
        {
            data[i] = stream.ReadSingle();
        }
    }

    public static void fread(ref short[] data, int size, int count, BinaryReader stream)
    {
        // With 2-byte elements, (2, n) reads n shorts into the preallocated array.
        int amount = size * count / 2;
        for (int i = 0; i < amount; i++)
        {
            data[i] = stream.ReadInt16();
        }
    }

    #endregion

    #region Sound helpers

    public static void alGetSourcef(int effect, int parameter, ref float result)
    {
        // An unknown source id returns at once, leaving result as the caller set it.
        if (!NextStepExtensions.soundSources.ContainsKey(effect))
        {
            return;
        }
        // Only the gain parameter is supported. Any other parameter code also leaves result
        // unchanged.
        if (parameter == AL_GAIN)
        {
            result = NextStepExtensions.soundSources[effect].gain;
        }
    }

    public static void alSourcef(int effect, int parameter, float value)
    {
        // Unknown sources and any parameter other than AL_GAIN are ignored without error.
        if (!NextStepExtensions.soundSources.ContainsKey(effect))
        {
            return;
        }
        if (parameter == AL_GAIN)
        {
            NextStepExtensions.soundSources[effect].gain = value;
        }
    }

    #endregion

    #region Screen

    /// <summary>
    /// The two factors are reciprocals (1.25 × 0.8 = 1), so applying one after the other restores
    /// the original x.
    /// </summary>
    public const float RETINA_TO_IPHONE5_FACTOR_X = 1.25f;
    public const float IPHONE5_TO_RETINA_FACTOR_X = 0.8f;

    public static bool IS_WIDESCREEN
    {
        get
        {
            // This is always true, which fixes MARGIN_X to its 240 branch.
            return true;
        }
    }

    #endregion
}
