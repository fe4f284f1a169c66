/*
 * A single shared node loads achievement and leaderboard definitions from two plist files, builds
 * an Achievement or GKPersistentScore for each, and restores their saved state from user defaults,
 * where data sits in per-player dictionaries. Achievements raise their own progress from game
 * notifications. This class reports unsubmitted progress on the "submitGameCenter" notification or
 * when the app resigns active, saves on termination, and forwards a five-second tick to timed
 * achievements. On sign-in it saves progress, rebuilds both lists and attaches the loaded GameKit
 * achievements by identifier. init must run readSavedState before initAchievementData and
 * initLeaderboardData, because their state reads go through the save dictionaries it sets up.
 */
using System;

public class Achievement_mm_local
{
	/// <summary>
	/// This is the same key string that the count and sum achievements write in saveState.
	/// </summary>
	public const string CURRENT_COUNT = "currentCount";
}

public class GKGameCenterSubmitter : CCNode, GKAchievementViewControllerDelegate, GKLeaderboardViewControllerDelegate
{
	/// <summary>
	/// Saved layout under the defaults key ACHIEVEMENT_DAT_FILE: ACHIEVEMENT_DATA and
	/// LEADERBOARD_DATA each map a player id to a dictionary of per-item state, and LAST_PLAYER_ID
	/// names the player that those reads use.
	/// </summary>
	private const string ACHIEVEMENT_DATA = "achData";
	private const string LEADERBOARD_DATA = "leaderboardData";
	private const string NO_USER_LOGGED_IN = "__++GCSubmitterNoLogin++__";
	private const string LAST_PLAYER_ID = "lastPlayer";
	private const string ACHIEVEMENT_DAT_FILE = "achievement.plist_b";

	private static GKGameCenterSubmitter sharedGKGameCenterSubmitter_ = null;

	protected NSMutableDictionary _achievementSaveData;
	protected NSMutableDictionary _leaderboardSaveData;
	protected NSMutableDictionary _saveData;
	protected int viewsInQueue;
	/// <summary>
	/// Popup nodes made by initAchievementPopup; clearCache empties this set.
	/// </summary>
	protected NSMutableSet _bakery;

	/// <summary>
	/// Achievements keyed by GkId. _timedAchievements holds the TimedAchievement ones a second
	/// time, so tick can reach them without scanning.
	/// </summary>
	protected NSMutableDictionary _activeAchievements;
	protected NSMutableDictionary _localGKAchiements;
	protected NSMutableArray _timedAchievements;
	protected string _lastPlayerId;

	protected NSMutableDictionary _activeLeaderboardScores;

	/// <summary>
	/// Identifiers that get a locally created GKAchievement when the loaded list lacks one. These
	/// are the same twenty ids that ZaldaVoGame registers.
	/// </summary>
	private static NSSet<string> windowsAchievementIds = NSSet<string>.setWithObjects(new string[] {
		"travel_total_02",
		"use_consumable_01",
		"lift_raise_02",
		"die_true_02",
		"free_sample_02",
		"level_up_01",
		"restart_01",
		"use_consumable_04",
		"use_skip_02",
		"collect_coin_01",
		"land_perfect_02",
		"collect_reward_05",
		"travel_total_05",
		"travel_total_06",
		"collect_coin_06",
		"travel_total_07",
		"mission_complete_01",
		"land_perfect_03",
		"bullseye_03",
		"buy_beautybeast_01"
	});

	protected UIViewController myViewController;

	public static GKGameCenterSubmitter sharedGKGameCenterSubmitter()
	{
		// Double-checked creation: the unlocked test avoids taking the lock once the instance
		// exists, and the second test inside the lock stops two threads from both creating one.
		if (sharedGKGameCenterSubmitter_ == null)
		{
			lock (typeof(GKGameCenterSubmitter))
			{
				if (sharedGKGameCenterSubmitter_ == null)
				{
					sharedGKGameCenterSubmitter_ = (GKGameCenterSubmitter)new GKGameCenterSubmitter().init();
				}
			}
		}

		return sharedGKGameCenterSubmitter_;
	}

	/// <summary>
	/// Allocation succeeds only while no shared instance exists, and the result becomes the shared
	/// instance; any later call returns null.
	/// </summary>
	public static object allocWithZone(NSZone zone)
	{
		lock (typeof(GKGameCenterSubmitter))
		{
			if (sharedGKGameCenterSubmitter_ == null)
			{
				return sharedGKGameCenterSubmitter_ = NSObject.allocWithZone<GKGameCenterSubmitter>(zone);
			}
		}

		return null;
	}

	public override object copyWithZone(NSZone zone)
	{
		return this;
	}

	/// <summary>
	/// Reference counting is disabled for the shared instance: retain, autorelease and copy return
	/// it, release does nothing, and retainCount reports int.MaxValue.
	/// </summary>
	public object retain()
	{
		return this;
	}

	public override int retainCount()
	{
		return int.MaxValue;
	}

	public void release()
	{
	}

	public object autorelease()
	{
		return this;
	}

	public NSMutableDictionary LocalGKAchiements 
	{ 
		get {
			return localGKAchiements();
		} 
		set {
			setLocalGKAchiements(value);
		} 
	}

    public NSMutableDictionary localGKAchiements()
	{
		return _localGKAchiements;
	}

    public void setLocalGKAchiements(NSMutableDictionary localGKAchiements)
	{
		_localGKAchiements = localGKAchiements;
	}

	public GKGameCenterSubmitterDataSource DataSource 
	{ 
		get {
			return dataSource();
		} 
		set {
			setDataSource(value);
		} 
	}

	protected GKGameCenterSubmitterDataSource _dataSource;

    public GKGameCenterSubmitterDataSource dataSource()
	{
		return _dataSource;
	}

    public void setDataSource(GKGameCenterSubmitterDataSource dataSource)
	{
		_dataSource = dataSource;
	}

    public NSMutableDictionary getLocalPlayerAchievementData()
	{
		// The player's dictionary is created and stored on first access, so callers get a place to
		// read and write.
		NSMutableDictionary playerAchData = (NSMutableDictionary)_achievementSaveData.objectForKey(_lastPlayerId);
		if (playerAchData == null)
		{
			playerAchData = NSMutableDictionary.dictionaryWithCapacity(4);
			_achievementSaveData.setObject(playerAchData, _lastPlayerId);
		} 

		return playerAchData;
	}

    public NSMutableDictionary getActiveAchievementData(string gkId)
	{
		NSMutableDictionary localPlayerAchData = getLocalPlayerAchievementData();

		NSMutableDictionary actAchData = (NSMutableDictionary)localPlayerAchData.objectForKey(gkId);

		if (actAchData == null)
		{
			// achievement not yet unlocked save data 
			actAchData = NSMutableDictionary.dictionaryWithCapacity(4);
			// Storing the new dictionary in the player's map makes later saveState calls land in
			// the persisted tree.
			localPlayerAchData.setObject(actAchData, gkId);
		} 

		return actAchData;
	}

    public NSMutableDictionary getLocalPlayerLeaderboardData()
	{
		NSMutableDictionary playerLbData = (NSMutableDictionary)_leaderboardSaveData.objectForKey(_lastPlayerId);
		if (playerLbData == null)
		{
			playerLbData = NSMutableDictionary.dictionaryWithCapacity(1);
			_leaderboardSaveData.setObject(playerLbData, _lastPlayerId);
		} 

		return playerLbData;
	}

    public NSMutableDictionary getActiveLeaderboardData(string leaderboardId)
	{
		NSMutableDictionary localPlayerAchData = getLocalPlayerLeaderboardData();

		NSMutableDictionary actLbData = (NSMutableDictionary)localPlayerAchData.objectForKey(leaderboardId);

		// Unlike the achievement lookup, a null leaderboard id yields null and stores nothing;
		// readPlayerLeaderboardsState checks for that.
		if (actLbData == null && leaderboardId != null)
		{
			actLbData = NSMutableDictionary.dictionaryWithCapacity(4);
			localPlayerAchData.setObject(actLbData, leaderboardId);
		} 

		return actLbData;
	}

    public void readSavedState()
	{
		_saveData = NSUserDefaults.standardUserDefaults().dictionaryForKey(ACHIEVEMENT_DAT_FILE);

		// With no saved data yet, a fresh tree is built with empty achievement and leaderboard
		// maps and the current player id.
		if (_saveData == null)
		{
			_saveData = new NSMutableDictionary().initWithCapacity(3);
			_saveData.setObject(NSMutableDictionary.dictionaryWithCapacity(10), ACHIEVEMENT_DATA);
			_saveData.setObject(NSMutableDictionary.dictionaryWithCapacity(10), LEADERBOARD_DATA);
			_saveData.setObject(_lastPlayerId, LAST_PLAYER_ID);
		}

		_achievementSaveData = (NSMutableDictionary)_saveData.objectForKey(ACHIEVEMENT_DATA);
		_leaderboardSaveData = (NSMutableDictionary)_saveData.objectForKey(LEADERBOARD_DATA);
		object loadedPlayer = _saveData.objectForKey(LAST_PLAYER_ID);

		// A saved player id replaces the default set in init, so state is read for the player who
		// was last saved.
		if (loadedPlayer != null)
		{
			_lastPlayerId.release<string>();
			_lastPlayerId = ((string)loadedPlayer).retain<string>();
		}
	}

    public void readPlayerAchievementState()
	{
		foreach (Achievement ach in _activeAchievements.allValues())
		{
			NSMutableDictionary actAchData = getActiveAchievementData(ach.GkId);
			if (actAchData != null)
			{
				ach.readState(actAchData);
			}
		}
	}

    public static string processGameKitName(string name)
	{
		// Formats the name with "%@", giving its string form; both achievement and leaderboard ids
		// pass through here.
		return NSString.stringWithFormat("%@", name);
	}

	public virtual void initAchievementData()
	{
		// The first call creates the collections. Later calls, from authenticationChanged,
		// deallocate and clear the existing achievements before rebuilding.
		if (_activeAchievements == null)
		{
			_activeAchievements = new NSMutableDictionary().initWithCapacity(17);
			_timedAchievements = new NSMutableArray().initWithCapacity(4);
		}
		else
		{
			foreach (NSObject obj in _activeAchievements.Values)
			{
				obj.dealloc();
			}

			_activeAchievements.removeAllObjects();
			_timedAchievements.removeAllObjects();
		}

		NSDictionary achievementOverides = Utils.dictionaryWithContentsOfFile(
			CCFileUtils.fullPathFromRelativePath(@"AchievementsDescription.plist")
		);

		// Without the description file, the lists stay empty and no saved state is read.
		if (achievementOverides == null)
		{
			return;
		}

		NSArray achievementDescriptions = (NSArray)achievementOverides.objectForKey("achievements");

		if (achievementDescriptions != null)
		{
			foreach (NSDictionary desc in achievementDescriptions)
			{
				NSDictionary initParams = (NSDictionary)desc.objectForKey("params");
				string name = processGameKitName((string)initParams.objectForKey("name"));
				string className = (string)desc.objectForKey("class");
				// Each entry gives the id in params "name" and the class in "class"; entries whose
				// class cannot be resolved are skipped.
				Achievement achievement = (Achievement)Achievement.factoryAlloc(className, name, initParams);

				if (achievement != null)
				{
					if (achievement is TimedAchievement)
					{
						_timedAchievements.addObject(achievement);
					}

					achievement.ImageName = (string)initParams.objectForKey("name");
					// An entry whose id is already present replaces the earlier one in the
					// dictionary.
					_activeAchievements.setObject(achievement.autorelease<Achievement>(), achievement.GkId);
				}
			}
		}

		// Saved state is applied only after every achievement exists.
		readPlayerAchievementState();
	}

	public virtual void initLeaderboardData()
	{
		if (_activeLeaderboardScores == null)
		{
			_activeLeaderboardScores = new NSMutableDictionary().initWithCapacity(3);
		}
		else
		{
			foreach (NSObject obj in _activeLeaderboardScores.Values)
			{
				obj.dealloc();
			}

			_activeLeaderboardScores.removeAllObjects();
		}

		NSDictionary data = Utils.dictionaryWithContentsOfFile(CCFileUtils.fullPathFromRelativePath("LeaderboardsDescription.plist"));

		if (data == null)
		{
			return;
		}

		NSArray leaderboards = (NSArray)data.objectForKey("leaderboards");

		if (leaderboards != null)
		{
			foreach (NSDictionary desc in leaderboards)
			{
				string leaderboardId = processGameKitName((string)desc.objectForKey("leaderboardId"));
				string evt = (string)desc.objectForKey("event");
				GKPersistentScore score = (GKPersistentScore)GKPersistentScore.gkPersistentScoreWithLeaderboard(leaderboardId, this, evt);

				// Scores that report themselves invalid are dropped.
				if (score.IsValid)
				{
					_activeLeaderboardScores.setObject(score, leaderboardId);
				}
			}
		}

		readPlayerLeaderboardsState();
	}

    public void readPlayerLeaderboardsState()
	{
		foreach (GKPersistentScore score in _activeLeaderboardScores.allValues())
		{
			NSMutableDictionary actAchData = getActiveLeaderboardData(score.gkId());
			if (actAchData != null)
			{
				score.readState(actAchData);
			}
		}
	}

    public virtual void initAchievementDataWithGKAchievements(NSArray achievements)
	{
		if (achievements != null && achievements.count() > 0)
		{
			foreach (GKAchievement achievement in achievements)
			{
				// GameKit objects are matched to local achievements by identifier; those with no
				// local match are ignored.
				Achievement ach = (Achievement)_activeAchievements.objectForKey(achievement.Identifier);
				if (ach != null)
				{
					ach.GkAchievement = achievement;
				}
			}
		}

		foreach (Achievement achievement in _activeAchievements.allValues())
		{
			// Listed ids still without a GameKit object get a new one so they can be reported.
			// Other unmatched achievements keep null, and resubmitAchievements and showPopup skip
			// them.
			if (achievement.GkAchievement == null && windowsAchievementIds.containsObject(achievement.GkId))
			{
				achievement.GkAchievement = new GKAchievement().initWithIdentifier(achievement.GkId).autorelease<GKAchievement>();
			}
		}
	}

	public override object init()
	{
		if (base.init() != null)
		{
			GKScore.SetLeaderboardId(0, "globalscores");
			GKScore.SetLeaderboardId(1, "maximumdistance");
			GKScore.SetLeaderboardId(2, "mostdistance");

			// Default player id; readSavedState may replace it, and a fresh save tree records it.
			_lastPlayerId = "WP7User";
			_activeAchievements = null;
			_timedAchievements = null;
			_activeLeaderboardScores = null;

			// The order matters: both init methods read state through the dictionaries that
			// readSavedState sets up.
			readSavedState();
			initAchievementData();
			initLeaderboardData();

			GKLocalPlayer localPlayer = GKLocalPlayer.localPlayer();

			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("resubmitAchievements"), "submitGameCenter", null);
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("authenticationChanged"), "GKPlayerAuthenticationDidChangeNotification", null);
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("applicationLeaving"), "UIApplicationWillResignActiveNotification", null);
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("applicationTerminating"), "UIApplicationWillTerminateNotification", null);
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("recalculateGlobalScore"), "levelCleared", null);

			// Every 5 seconds, tick passes the elapsed time to the timed achievements.
			this.schedule(new SEL("tick"), 05.0f);
			CCDirector.sharedDirector().NotificationNode.addChild(this);
			// The data source answers canUpdateAchievements, which the count and sum achievements
			// check before every update.
			DataSource = Manager.sharedManager();

			if (localPlayer.IsAuthenticated)
			{
				GKAchievement.loadAchievementsWithCompletionHandler((achievements, error) =>
				{
					// A load error leaves the achievements without GameKit objects; no retry is
					// made here.
					if (error != null)
					{
						return;
					}

					initAchievementDataWithGKAchievements(achievements);
				});
			}
		}

		return this;
	}

	public static void clearCache()
	{
		if (sharedGKGameCenterSubmitter_ != null)
		{
			sharedGKGameCenterSubmitter_._bakery.removeAllObjects();
		}
	}

	public virtual void initAchievementPopup()
	{
		if (_bakery != null)
		{
			// Runs only once and creates three popups, which are kept in _bakery.
			return;
		}

		_bakery = new NSMutableSet().initWithCapacity(3);

		for (int i = 0; i < 3; ++i)
		{
			_bakery.addObject(new AchievementPopup().initWithGKGameCenterSubmitter(this).autorelease());
		}
	}

    public void saveAchievementData()
	{
		// Save a object with all the Achievements.
		Utils.documentsFolderPath();

		// Each achievement and score writes into its own dictionary in the save tree. The whole
		// tree is then stored under ACHIEVEMENT_DAT_FILE and flushed with synchronize.
		_saveData.setObject(_lastPlayerId, LAST_PLAYER_ID);

		foreach (Achievement achievement in _activeAchievements.allValues())
		{
			NSMutableDictionary actAchData = getActiveAchievementData(achievement.GkId);
			achievement.saveState(actAchData);
		}

		foreach (GKPersistentScore score in _activeLeaderboardScores.allValues())
		{
			NSMutableDictionary actAchData = getActiveLeaderboardData(score.GkId);
			score.saveState(actAchData);
		}

		NSUserDefaults.standardUserDefaults().setObject(_saveData, ACHIEVEMENT_DAT_FILE);
		NSUserDefaults.standardUserDefaults().synchronize();
	}

    public void updateScore(long score, string leaderboardId)
	{
		string processedGkId = processGameKitName(leaderboardId);
		GKPersistentScore persistentScore = (GKPersistentScore)_activeLeaderboardScores.objectForKey(processedGkId);

		if (persistentScore == null)
		{
			// An unknown leaderboard gets a score object created on demand, without an event, and
			// kept for later submission.
			persistentScore = (GKPersistentScore)GKPersistentScore.gkPersistentScoreWithLeaderboard(processedGkId, this);
			_activeLeaderboardScores.setObject(persistentScore, processedGkId);
		}

		persistentScore.CurrentScore = score;
	}

    public override void dealloc()
	{
		_timedAchievements.release<NSMutableArray>();

		// Game Center observers are removed only when the manager reports Game Center as possible;
		// the others are removed unconditionally. State is saved before the collections are
		// released.
		if (Manager.sharedManager().IsGameCenterPossible)
		{
			NSNotificationCenter.defaultCenter().removeObserver(this, "submitGameCenter", null);
			NSNotificationCenter.defaultCenter().removeObserver(this, "GKPlayerAuthenticationDidChangeNotification", null);
		}

		NSNotificationCenter.defaultCenter().removeObserver(this, "UIApplicationWillResignActiveNotification", null);
		NSNotificationCenter.defaultCenter().removeObserver(this, "UIApplicationWillTerminateNotification", null);
		NSNotificationCenter.defaultCenter().removeObserver(this, "levelCleared", null);
		saveAchievementData();

		_activeAchievements.release<NSMutableDictionary>();
		_activeLeaderboardScores.release<NSMutableDictionary>();
		_saveData.release<NSMutableDictionary>();
		_bakery.release<NSMutableSet>();

		base.dealloc();
	}

    public void resubmitAchievements()
	{
		if (Manager.sharedManager().IsLocalPlayerAuthenticated)
		{
			foreach (Achievement achievement in _activeAchievements.allValues())
			{
				// Only achievements that have a GameKit object and unreported progress are
				// considered.
				if (achievement.GkAchievement != null && achievement.IsSubmited == false)
				{
					// Hidden achievements stay unreported until they are nearly complete.
					if (achievement.GkAchievement.Hidden && achievement.Progress < .99f)
					{
						continue;
					}

					// Progress becomes a percentage. For example, 0.004 gives 0.4, which is
					// skipped as no progress; 0.3 gives 30, which is sent only when intermediate
					// progress is allowed; 0.996 gives 99.6, which is sent.
					float percent = achievement.Progress * 100;
					achievement.GkAchievement.PercentComplete = percent;

					if (percent <= .5)
					{
						continue;
					}

					if (achievement.AllowIntermediateProgress == false && percent > .5 && percent < 99.5)
					{
						continue;
					}

					achievement.GkAchievement.reportAchievementWithCompletionHandler((error2) =>
					{
						if (error2 == null)
						{
							// The flag is set only after a successful report, so a failed report
							// is retried on the next pass.
							achievement.IsSubmited = true;
						}
					});
				}
			}

			foreach (GKPersistentScore score in _activeLeaderboardScores.allValues())
			{
				score.submitScore();
			}
		}

		// State is saved even when no player is signed in.
		saveAchievementData();
	}

    public void applicationLeaving(NSNotification notification)
	{
		resubmitAchievements();
	}

    public void applicationTerminating(NSNotification notification)
	{
		saveAchievementData();
	}

    public void authenticationChanged()
	{
		if (GKLocalPlayer.localPlayer().IsAuthenticated)
		{
			GKAchievement.loadAchievementsWithCompletionHandler((achievements, error) =>
			{
				if (error != null)
				{
					return;
				}

				// Current progress is saved first, so rebuilding the lists, which re-reads saved
				// state, keeps it.
				if (achievements != null)
				{
					// store current progress before reloading.
					saveAchievementData();

					initAchievementData();
					initLeaderboardData();

					initAchievementDataWithGKAchievements(achievements);
					Manager.sharedManager().IsLocalPlayerAuthenticated = true;
				}
			});
		}
		else
		{
			Manager.sharedManager().IsLocalPlayerAuthenticated = false;
		}
	}

    public string imageForIdentifier(string identifier)
	{
		Achievement achievement = (Achievement)_activeAchievements.objectForKey(identifier);
		// The image file is the achievement's image name with ".png" appended.
		string simage = NSString.stringWithFormat("%@.png", achievement.ImageName);
		return simage;
	}

    public string nameForIdentifier(string identifier)
	{
		Achievement achievement = (Achievement)_activeAchievements.objectForKey(identifier);
		return achievement.Text;
	}

	public void showPopup(string identifier)
	{
		if (_activeAchievements == null)
		{
			return;
		}

		Achievement achievement = (Achievement)_activeAchievements.objectForKey(identifier);
		if (achievement == null)
		{
			return;
		}

		GKAchievement achievementToDisplay = achievement.GkAchievement;

		if (achievementToDisplay == null)
		{
			return;
		}

		// Reports the achievement as fully complete at once and ignores the outcome. Its submitted
		// flag is left as is, so resubmitAchievements reports it again later.
		achievementToDisplay.PercentComplete = 100f;
		achievementToDisplay.reportAchievementWithCompletionHandler((error) =>
		{
		});
	}

	public void popupAnimationComplete(AchievementPopup popupView)
	{
	}

	public void tick(float dt)
	{
		if (_timedAchievements != null)
		{
			// Each timed achievement receives the elapsed seconds since the last tick.
			foreach (TimedAchievement descAchievement in _timedAchievements)
			{
				descAchievement.tick(dt);
			}
		}
	}

    public bool canUpdateAchievements()
	{
		return _dataSource.areAchievementsEnabled();
	}

    public void showAchievements(CCNode parent)
	{
		ShowAchievements(parent, 1000);
	}

	public void showAllLeaderboards(CCNode parent)
	{
		ShowLeaderboards(0, parent, 1000);
	}

	internal static bool ShowAchievements(CCNode parent, int z)
	{
		// When a title update is needed, the message is shown and no screen is added; false tells
		// the caller that nothing opened.
		if (XBoxLIVE.IsUpdateNeeded)
		{
			XBoxLIVE.DisplayTitleUpdateMessage();
			return false;
		}

		parent.addChild(AchievementsScreen.node(), z);

		return true;
	}

	internal static bool ShowLeaderboards(int leaderboardId, CCNode parent, int z)
	{
		// Lite builds show a promotional screen instead of the leaderboards and still return true.
		if (Utils.isLite())
		{
			LitePromotinalScreen promo = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Leaderboards", false);
			parent.addChild(promo, z);
		}
		else
		{
			if (XBoxLIVE.IsUpdateNeeded)
			{
				XBoxLIVE.DisplayTitleUpdateMessage();
				return false;
			}

			parent.addChild(LeaderboardsScreen.node(leaderboardId), z);
		}

		return true;
	}
}
