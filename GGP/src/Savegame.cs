/*
 * Keeps the game's persistent player state in one shared instance: mission, consumable and suit
 * records, settings, counters and several free-form dictionaries. init assigns defaults, then
 * readSavegameInfo replaces them with whatever is stored under saveGameInfo in NSUserDefaults.
 * writeSavegameInfo rebuilds that dictionary from the current fields and flushes it to disk. Coin
 * totals are not held here; they are read from and written to PurchaseCenter. The cumulative play
 * time is kept both in the saved dictionary and in isolated-storage application settings, and on
 * load the larger value wins. The reference-counting calls are overridden so the shared instance
 * is never freed.
 */
using System;
using System.Runtime;
using System.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;

public class Savegame : NSObject
{
	/// <summary>
	/// Key under which writeVars mirrors the play time into
	/// IsolatedStorageSettings.ApplicationSettings and readVars reads it back; changing it loses
	/// the mirrored value.
	/// </summary>
	private const string GUID = @"48527638-AAF3-425D-951C-AE0613BEB528";
	
	// the objects that need saving
	protected NSMutableArray _missions; // SavegameMissionInfo
	/// <summary>
	/// Entries appear on first lookup through getInfoForConsumableWithName, so the dictionary holds
	/// only names that were asked for or loaded.
	/// </summary>
	protected NSMutableDictionary _consumables; // SavegameConsumableInfo wrapped by NSString
	/// <summary>
	/// As with _missions, the array index serves as the id in the getInfoFor methods, so entries
	/// must not be removed or reordered.
	/// </summary>
	protected NSMutableArray _suits; // SavegameSuitInfo
	
	// the variables that need saving
	protected int _selectedMission1Id;
	/// <summary>
	/// init sets all three selected mission ids to -1; they are stored as plain ints under
	/// selectedMission1Id to selectedMission3Id.
	/// </summary>
	protected int _selectedMission2Id;
	protected int _selectedMission3Id;
	protected bool _isMusicEnabled;
	protected bool _isSoundEnabled;
	protected int _cloneCount;
	protected int _skipCount;
	protected int _playerLevel;
	protected int _levelPlayCount;
	/// <summary>
	/// Also mirrored to isolated storage; readVars merges the two copies.
	/// </summary>
	protected float _levelPlayTime;


	/// <summary>
	/// Keyed by Utils.createTransactionId of a product name rather than the name itself; the values
	/// are whatever state setNonConsumableProduct was given.
	/// </summary>
	protected NSMutableDictionary _nonConsumableProducts;
	protected NSMutableDictionary _requestForReviewData;
	protected NSMutableDictionary _defeatPopupData;
	protected NSMutableDictionary _downloadManagerData;

	/// <summary>
	/// Both version flags come only from comparing the saved lastVersion with
	/// Utils.getBundleVersion in readVars; writeVars never saves them.
	/// </summary>
	protected bool _isVersionUpdate;
	protected bool _isFirstRunInVersion;
	protected bool _shouldLevelUp;

	/// <summary>
	/// A presence-only set: hasFlag checks whether a key exists, setFlag stores 1, and nothing here
	/// removes a key.
	/// </summary>
	protected NSMutableDictionary _flags;
	
	protected int _controlType;
	protected int _jumpType;

	/// <summary>
	/// Not assigned by init and not saved; it changes only through setIsInit.
	/// </summary>
	protected bool _isInit;

	protected bool _showedTutorial;
	protected bool _unlockedSlot1;
	protected bool _unlockedSlot2;
	protected int _suitId;

	protected int _bestDistance;
	protected int _numberOfTimesLeftToExplainHazard;
	protected int _numberOfTimesLeftToExplainET;

	/// <summary>
	/// Loaded from suitsList.plist in init and only read afterwards, by getSuitConfigForId matching
	/// on each entry's index key.
	/// </summary>
	protected NSArray _suitsConfig;
	
	/// <summary>
	/// The single instance, created lazily by sharedSavegame or allocWithZone.
	/// </summary>
	private static Savegame sharedSavegame_;

    /// <summary>
    /// A plain field that init, readVars and writeVars never touch, so it is not persisted.
    /// </summary>
    public bool PreviouslyShowedTutorial;

	/// <summary>
	/// Most capitalized properties below forward to an Objective-C style getter and setter pair on
	/// the same field; changes reach storage only when writeSavegameInfo runs.
	/// </summary>
	public bool IsMusicEnabled
	{
		get{return isMusicEnabled();}
		set{setIsMusicEnabled(value);}
	}

	public bool isMusicEnabled()
	{
		return _isMusicEnabled;
	}
	
	public void setIsMusicEnabled(bool isMusicEnabled)
	{		
		_isMusicEnabled = isMusicEnabled;
	}


	public bool IsSoundEnabled
	{
		get{return isSoundEnabled();}
		set{setIsSoundEnabled(value);}
	}
	
	// is the sound enabled
	public bool isSoundEnabled()
	{
		return _isSoundEnabled;
	}
	
	// enable / disable sound
	public void setIsSoundEnabled(bool isSoundEnabled)
	{		
		_isSoundEnabled = isSoundEnabled;
	}
	
	public int SelectedMission1Id
	{
		get{return selectedMission1Id();}
		set{setSelectedMission1Id(value);}
	}

	public int selectedMission1Id()
	{
		return _selectedMission1Id;
	}
	public void setSelectedMission1Id(int selectedMission1Id)
	{
		_selectedMission1Id = selectedMission1Id;
	}

	public int SelectedMission2Id
	{
		get{return selectedMission2Id();}
		set{setSelectedMission2Id(value);}
	}

	public int selectedMission2Id()
	{
		return _selectedMission2Id;
	}
	public void setSelectedMission2Id(int selectedMission2Id)
	{
		_selectedMission2Id = selectedMission2Id;
	}

	public int SelectedMission3Id
	{
		get{return selectedMission3Id();}
		set{setSelectedMission3Id(value);}
	}

	public int selectedMission3Id()
	{
		return _selectedMission3Id;
	}
	public void setSelectedMission3Id(int selectedMission3Id)
	{
		_selectedMission3Id = selectedMission3Id;
	}


	/// <summary>
	/// Has no backing field: the total lives in PurchaseCenter under the product actual_coins, so
	/// it is not part of the saved dictionary.
	/// </summary>
	public int CoinCount
	{
		get{return coinCount();}
		set{setCoinCount(value);}
	}
	
	// get the total coin count
	public int coinCount()
	{
		return PurchaseCenter.sharedPurchaseCenter().productQuantity("actual_coins");
	}
	
	// set the coin count
	public void setCoinCount(int coinCount)
	{
		// Applies only the difference. With 50 coins held, setting 30 gives coinDif -20 and
		// consumes 20; setting 80 adds a purchase of 30. A difference of zero goes to
		// consumeProduct with 0.
		int currentCoins = PurchaseCenter.sharedPurchaseCenter().productQuantity("actual_coins");
		int coinDif = coinCount - currentCoins;
		
		if(coinDif > 0)
			PurchaseCenter.sharedPurchaseCenter().addPurchase("actual_coins", coinDif);
		else
			PurchaseCenter.sharedPurchaseCenter().consumeProduct("actual_coins", -coinDif);
	}

	public int CloneCount
	{
		get{return cloneCount();}
		set{setCloneCount(value);}
	}
	
	// get clone count
	public int cloneCount()
	{
		return _cloneCount;
	}
	
	// set clonecount
	public void setCloneCount(int cloneCount)
	{
		_cloneCount = cloneCount;
	}

	public int ControlType
	{
		get{return controlType();}
		set{setControlType(value);}
	}
	
	// get control type
	public int controlType()
	{
		return _controlType;
	}
	
	// set control type
	public void setControlType(int controlType)
	{
		_controlType = controlType;
	}

	public int JumpType
	{
		get{return jumpType();}
		set{setJumpType(value);}
	}
	
	// get jump type
	public int jumpType()
	{
		return _jumpType;
	}
	
	// set jump type
	public void setJumpType(int jumpType)
	{
		_jumpType = jumpType;
	}
	
    public int PlayerLevel
	{
		get{return playerLevel();}
		set{setPlayerLevel(value);}
	}

	public int playerLevel()
	{
		return _playerLevel;
	}
	public void setPlayerLevel(int playerLevel)
	{
		_playerLevel = playerLevel;
	}


	public int SkipCount
	{
		get{return skipCount();}
		set{setSkipCount(value);}
	}

	public int skipCount()
	{
		return _skipCount;
	}
	public void setSkipCount(int skipCount)
	{
		_skipCount = skipCount;
	}

	/// <summary>
	/// Returns the live dictionary, which callers change in place; writeVars saves it under
	/// reviewData. readVars replaces the instance, so a reference kept across a reload points to
	/// the old dictionary.
	/// </summary>
	public NSMutableDictionary RequestForReviewData
	{
		get{return requestForReviewData();}
	}
	public NSMutableDictionary requestForReviewData()
	{
		return _requestForReviewData;
	}

	public NSMutableDictionary DefeatPopupData
	{
		get{return defeatPopupData();}
	}
	public NSMutableDictionary defeatPopupData()
	{
		return _defeatPopupData;
	}

	public bool IsVersionUpdate
	{
		get{return isVersionUpdate();}
	}
	// is version update - only valid during the very first run
	public bool isVersionUpdate()
	{
		return _isVersionUpdate;
	}

	public bool IsFirstRunInVersion
	{
		get{return isFirstRunInVersion();}
	}
	// is this the first run in the version- once incremented - never again ( until new version installed )
	public bool isFirstRunInVersion()
	{
		return _isFirstRunInVersion;
	}

	/// <summary>
	/// Saved under shouldLevelUp; readVars assigns it through this property rather than the field.
	/// </summary>
	public bool ShouldLevelUp
	{
		get{return shouldLevelUp();}
		set{setShouldLevelUp(value);}
	}

	public bool shouldLevelUp()
	{
		return _shouldLevelUp;
	}

	public void setShouldLevelUp(bool shouldLevelUp)
	{
		_shouldLevelUp = shouldLevelUp;
	}

	public NSMutableDictionary DownloadManagerData
	{
		get{return downloadManagerData();}
	}

	public NSMutableDictionary downloadManagerData()
	{
		return _downloadManagerData;
	}

	public bool IsInit
	{
		get{return isInit();}
		set{setIsInit(value);}
	}
	
	public bool isInit()
	{
		return _isInit;
	}
	
	public void setIsInit(bool isInit)
	{
		_isInit = isInit;
	}
	
	/// <summary>
	/// Saved and loaded under the key suiId, spelled the same way in readVars and writeVars.
	/// </summary>
	public int SuitId
	{
		get{return suitId();}
		set{setSuitId(value);}
	}

	public int suitId()
	{
		return _suitId;
	}

	public void setSuitId(int suitId)
	{
		_suitId = suitId;
	}


	public bool ShowedTutorial
	{
		get{return showedTutorial();}
		set{setShowedTutorial(value);}
	}

	public bool showedTutorial()
	{
		return _showedTutorial;
	}
	
	public void setShowedTutorial(bool showedTutorial)
	{
		_showedTutorial = showedTutorial;
	}
	
	public bool UnlockedSlot1
	{
		get{return unlockedSlot1();}
		set{setUnlockedSlot1(value);}
	}

	public bool unlockedSlot1()
	{
		return _unlockedSlot1;
	}

	public void setUnlockedSlot1(bool unlockedSlot1)
	{
		_unlockedSlot1 = unlockedSlot1;
	}


	public bool UnlockedSlot2
	{
		get{return unlockedSlot2();}
		set{setUnlockedSlot2(value);}
	}

	public bool unlockedSlot2()
	{
		return _unlockedSlot2;
	}
	
	public void setUnlockedSlot2(bool unlockedSlot2)
	{
		_unlockedSlot2 = unlockedSlot2;
	}


	/// <summary>
	/// recordDistance updates this value and only ever raises it.
	/// </summary>
	public int BestDistance
	{
		get{return bestDistance();}
		set{setBestDistance(value);}
	}

	public int bestDistance()
	{
		return _bestDistance;
	}

	public void setBestDistance(int bestDistance)
	{
		_bestDistance = bestDistance;
	}

    public int NumberOfTimesLeftToExplainHazard
    {
        get { return numberOfTimesLeftToExplainHazard(); }
        set { setNumberOfTimesLeftToExplainHazard(value); }
    }

    public int numberOfTimesLeftToExplainHazard()
    {
        return _numberOfTimesLeftToExplainHazard;
    }

    public void setNumberOfTimesLeftToExplainHazard(int numberOfTimesLeftToExplainHazard)
    {
        _numberOfTimesLeftToExplainHazard = numberOfTimesLeftToExplainHazard;
    }

    public int NumberOfTimesLeftToExplainET
    {
        get { return numberOfTimesLeftToExplainET(); }
        set { setNumberOfTimesLeftToExplainET(value); }
    }


    public int numberOfTimesLeftToExplainET()
    {
        return _numberOfTimesLeftToExplainET;
    }

    public void setNumberOfTimesLeftToExplainET(int numberOfTimesLeftToExplainET)
    {
        _numberOfTimesLeftToExplainET = numberOfTimesLeftToExplainET;
    }

    public NSArray SuitsConfig
	{
		get{return suitsConfig();}
	}

	public NSArray suitsConfig()
	{
		return _suitsConfig;
	}

	/// <summary>
	/// Saved under liteLevelPlayCount.
	/// </summary>
	public int LevelPlayCount
	{
		get{return levelPlayCount();}
		set{setLevelPlayCount(value);}
	}

	public int levelPlayCount()
	{
		return _levelPlayCount;
	}

	public void setLevelPlayCount(int c)
	{
		_levelPlayCount = c;
	}

	/// <summary>
	/// Unlike the surrounding properties, this reads and writes the field directly.
	/// </summary>
	public float LevelPlayTime
	{
		get { return _levelPlayTime; }
		set { _levelPlayTime = value; }
	}

	public override object init()
	{
		// Defaults are assigned before readSavegameInfo so they stand when no saved dictionary
		// exists; when one does, readVars overwrites them.
		if(base.init() != null)
		{
			_missions = null;
			_consumables = null;
			_suits = null;
			_isMusicEnabled = true;
			_isSoundEnabled = true;

			_isVersionUpdate = false;
			_isFirstRunInVersion = true;
			_shouldLevelUp = false;
			_cloneCount = 0;
			_controlType = 0;
			_jumpType = 0;
			// A fresh save starts at player level 1 with 2 skips.
			_playerLevel = 1;
			_skipCount = 2;

			_selectedMission1Id = -1;
			_selectedMission2Id = -1;
			_selectedMission3Id = -1;

			_suitId = 0;

			_showedTutorial = false;
			_unlockedSlot1 = false;
			_unlockedSlot2 = false;
			// Each dictionary starts empty so its accessor returns a usable object even without
			// save data.
			_nonConsumableProducts = new NSMutableDictionary().init();
			_requestForReviewData = new NSMutableDictionary().init();
			_defeatPopupData = new NSMutableDictionary().init();
			_downloadManagerData = new NSMutableDictionary().init();

			_flags = new NSMutableDictionary().init();

			_bestDistance = 0;
			_numberOfTimesLeftToExplainET = @global.NUMBER_OF_TIMES_TO_SHOW_TUTORIAL;
			_numberOfTimesLeftToExplainHazard = @global.NUMBER_OF_TIMES_TO_SHOW_TUTORIAL;
			_levelPlayCount = 0;
			_levelPlayTime = 0;
			// The resource file is read on every init, independently of the save data.
			_suitsConfig = new NSArray().initWithContentsOfFile( Utils.sharedResourcePath("suitsList.plist") );

			// Also replaces the collections just set to null with fresh empty ones, whether or not
			// save data exists.
			readSavegameInfo();
			
			// Registers recordDistance for TRAVEL_TOTAL notifications; dealloc removes this
			// registration.
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("recordDistance"), "TRAVEL_TOTAL", null);
		}

		return this;
	}
	public override void dealloc()
	{
		NSNotificationCenter.defaultCenter().removeObserver(this);
		@global.SAFE_RELEASE_VAR(ref _missions);
		@global.SAFE_RELEASE_VAR(ref _consumables);
		@global.SAFE_RELEASE_VAR(ref _suits);
		@global.SAFE_RELEASE_VAR(ref _nonConsumableProducts);
		@global.SAFE_RELEASE_VAR(ref _requestForReviewData);
		@global.SAFE_RELEASE_VAR(ref _defeatPopupData);
		@global.SAFE_RELEASE_VAR(ref _downloadManagerData);
		@global.SAFE_RELEASE_VAR(ref _flags);
		@global.SAFE_RELEASE_VAR(ref _suitsConfig);
		base.dealloc();
	}
		
	/// <summary>
	/// Searches the shared instance's suitsConfig, not this object's, comparing each entry's index
	/// value with suitId; returns the first match, or null when none matches.
	/// </summary>
	public NSDictionary getSuitConfigForId(int suitId)
	{
		foreach(NSDictionary curSuitConfig in sharedSavegame().suitsConfig())
		{
			if(curSuitConfig.objectForKey("index").intValue() == suitId)
			{
				return curSuitConfig;
			}
		}
		
		return null;
    }

	
	/// <summary>
	/// Overwrites every saved field from saveData, so it expects a dictionary in the shape
	/// writeVars produces. Keys must match the strings used there exactly, including suiId and
	/// downlaodManagerData.
	/// </summary>
	public void readVars(NSDictionary saveData)
	{
		@global.SAFE_RELEASE_VAR(ref _nonConsumableProducts);
		_isMusicEnabled = saveData.objectForKey("isMusicEnabled").boolValue();
		_isSoundEnabled = saveData.objectForKey("isSoundEnabled").boolValue();
		_cloneCount = saveData.objectForKey("cloneCount").intValue();
		_controlType = saveData.objectForKey("controlType").intValue();
		_jumpType = saveData.objectForKey("jumpType").intValue();
		_playerLevel = saveData.objectForKey("playerLevel").intValue();
		_skipCount = saveData.objectForKey("skipCount").intValue();

		_selectedMission1Id = saveData.objectForKey("selectedMission1Id").intValue();
		_selectedMission2Id = saveData.objectForKey("selectedMission2Id").intValue();
		_selectedMission3Id = saveData.objectForKey("selectedMission3Id").intValue();

		_suitId = saveData.objectForKey("suiId").intValue();

		_showedTutorial = saveData.objectForKey("showedTutorial").boolValue();
		_unlockedSlot1 = saveData.objectForKey("unlockedSlot1").boolValue();
		_unlockedSlot2 = saveData.objectForKey("unlockedSlot2").boolValue();

		_bestDistance = saveData.objectForKey("bestDistance").intValue();
		_numberOfTimesLeftToExplainET = saveData.objectForKey("dangerEt").intValue();
		_numberOfTimesLeftToExplainHazard = saveData.objectForKey("dangerHazard").intValue();

		// A missing non-consumables entry yields an empty dictionary, so later lookups never run
		// against null.
		NSDictionary nonConsumables = (NSDictionary)saveData.objectForKey("non-consumables");
		@global.SAFE_RELEASE_VAR(ref _nonConsumableProducts);
		if(nonConsumables != null)
		{
			_nonConsumableProducts = new NSMutableDictionary().initWithDictionary(nonConsumables);
		}
		else
		{
			_nonConsumableProducts = new NSMutableDictionary().init();
		}
		
		@global.SAFE_RELEASE_VAR(ref _requestForReviewData);
		// When the stored value comes back null, a new empty dictionary takes its place; the next
		// three dictionaries follow the same pattern.
		_requestForReviewData = (NSMutableDictionary)saveData.objectForKey("reviewData").retain();
		if(_requestForReviewData == null)
		{
			_requestForReviewData = new NSMutableDictionary().init();
		}
		
		@global.SAFE_RELEASE_VAR(ref _defeatPopupData);
		_defeatPopupData = (NSMutableDictionary)saveData.objectForKey("defeatPopupData").retain();
		if(_defeatPopupData == null)
		{
			_defeatPopupData = new NSMutableDictionary().init();
		}

		@global.SAFE_RELEASE_VAR(ref _downloadManagerData);
		_downloadManagerData = (NSMutableDictionary)saveData.objectForKey("downlaodManagerData").retain();
		if(_downloadManagerData == null)
		{
		_downloadManagerData = new NSMutableDictionary().init();
		}


		@global.SAFE_RELEASE_VAR(ref _flags);
		_flags = (NSMutableDictionary)saveData.objectForKey("flags").retain();
		if(_flags == null)
		{
			_flags = new NSMutableDictionary().init();
		}
		

		// If the stored version equals the current bundle version, this is a repeat launch in that
		// version. Any other result marks both a first run and a version update.
		string lastVersion = null;
		lastVersion = (string)saveData.objectForKey("lastVersion");
		if(NSString.isEqualToString(lastVersion, Utils.getBundleVersion()))
		{
			_isFirstRunInVersion = false;
			_isVersionUpdate = false;
		}
		else
		{
			_isVersionUpdate = true;
			_isFirstRunInVersion = true;
		}
		
		ShouldLevelUp = saveData.objectForKey("shouldLevelUp").boolValue();

		_levelPlayCount = saveData.objectForKey("liteLevelPlayCount").intValue();
		_levelPlayTime = saveData.objectForKey("liteLevelPlayTime").floatValue();

		// read from registr
		if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(GUID))
		{
			// The larger of the two stored play times wins, and a NaN or infinite dictionary value
			// is always replaced. For example, saved 120 and mirrored 300 give 300, while saved
			// 300 and mirrored 120 keep 300.
			float timeR = (float)(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[GUID]);
			if (timeR > _levelPlayTime || Single.IsNaN(_levelPlayTime) || Single.IsInfinity(_levelPlayTime))
			{
				_levelPlayTime = timeR;
			}
		}
	}

	
	/// <summary>
	/// The counterpart of readVars. It writes the current bundle version as lastVersion, so the
	/// next load in the same version clears both first-run flags.
	/// </summary>
	public void writeVars(NSMutableDictionary saveData)
	{
		saveData.setObject(NSNumber.numberWithBool(_isMusicEnabled), "isMusicEnabled");
		saveData.setObject(NSNumber.numberWithBool(_isSoundEnabled), "isSoundEnabled");
		saveData.setObject(Utils.getBundleVersion(), "lastVersion");
		saveData.setObject(NSNumber.numberWithInt(_cloneCount), "cloneCount");
		saveData.setObject(NSNumber.numberWithInt(_controlType), "controlType");
		saveData.setObject(NSNumber.numberWithInt(_jumpType), "jumpType");
		saveData.setObject(NSNumber.numberWithInt(_playerLevel), "playerLevel");
		saveData.setObject(NSNumber.numberWithInt(_skipCount), "skipCount");

		saveData.setObject(NSNumber.numberWithInt(_selectedMission1Id), "selectedMission1Id");
		saveData.setObject(NSNumber.numberWithInt(_selectedMission2Id), "selectedMission2Id");
		saveData.setObject(NSNumber.numberWithInt(_selectedMission3Id), "selectedMission3Id");
		
		saveData.setObject(_nonConsumableProducts, "non-consumables");
		saveData.setObject(_requestForReviewData, "reviewData");
		saveData.setObject(_defeatPopupData, "defeatPopupData");
		saveData.setObject(_downloadManagerData, "downlaodManagerData");
		
		saveData.setObject(_flags, "flags");
		
		saveData.setObject(NSNumber.numberWithBool(ShouldLevelUp), "shouldLevelUp");

		saveData.setObject(NSNumber.numberWithInt(SuitId), "suiId");

		saveData.setObject(NSNumber.numberWithBool(_showedTutorial), "showedTutorial");
		saveData.setObject(NSNumber.numberWithBool(UnlockedSlot1), "unlockedSlot1");
		saveData.setObject(NSNumber.numberWithBool(UnlockedSlot2), "unlockedSlot2");


		saveData.setObject(NSNumber.numberWithInt(BestDistance), "bestDistance");
		saveData.setObject(NSNumber.numberWithInt(NumberOfTimesLeftToExplainET), "dangerEt");
		saveData.setObject(NSNumber.numberWithInt(NumberOfTimesLeftToExplainHazard), "dangerHazard");

		saveData.setObject(NSNumber.numberWithInt(_levelPlayCount), "liteLevelPlayCount");
		// The play time goes into the dictionary and also, under GUID, into isolated storage;
		// readVars later compares the two.
		saveData.setObject(NSNumber.numberWithFloat(_levelPlayTime), "liteLevelPlayTime");

		// write to registry
		System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[GUID] = _levelPlayTime;
	}
	
	/// <summary>
	/// Discards the in-memory collections first, so unsaved mission, consumable and suit records
	/// are lost; then rebuilds them from the stored dictionary when one exists.
	/// </summary>
	public void readSavegameInfo()
	{
		@global.SAFE_RELEASE_VAR(ref _missions);
		@global.SAFE_RELEASE_VAR(ref _consumables);
		@global.SAFE_RELEASE_VAR(ref _suits);
		
		_missions = (NSMutableArray)NSMutableArray.arrayWithCapacity(1).retain();
		_consumables = (NSMutableDictionary)NSMutableDictionary.dictionary().retain();
		_suits = (NSMutableArray)NSMutableArray.arrayWithCapacity(1).retain();
		
		NSError error = null;
		NSDictionary dictionary = NSUserDefaults.standardUserDefaults().dictionaryForKey("saveGameInfo");
		
		if(error == null && dictionary != null)
		{
			{
				// Mission records are appended in stored order, and that position becomes their id
				// for getInfoForMissionWithId.
				NSArray missionsInfo = (NSArray)dictionary.objectForKey("missions");
				SavegameMissionInfo missionInfo;
				
				if(missionsInfo != null)
				{
					foreach(NSDictionary missionDictionary in missionsInfo)
					{
						missionInfo = (SavegameMissionInfo)new SavegameMissionInfo().initWithDictionary(missionDictionary).autorelease();
						_missions.addObject(missionInfo);
					}
				}
			}
			
			{
				NSDictionary consumables = (NSDictionary)dictionary.objectForKey("consumables");
				NSArray allKeys = consumables.allKeys();
				
				if(allKeys != null)
				{
					foreach(string consumableName in allKeys)
					{
						NSDictionary consumableDictionary = (NSDictionary)consumables.objectForKey(consumableName);
						SavegameConsumableInfo consumableInfo = (SavegameConsumableInfo)new SavegameConsumableInfo().initWithDictionary(consumableDictionary).autorelease();
						_consumables.setObject(consumableInfo, consumableName);
					}
				}
			}
			
			{
				NSArray suitsInfo = (NSArray)dictionary.objectForKey("suits");
				SavegameSuitInfo suitInfo;
				
				if(suitsInfo != null)
				{
					foreach(NSDictionary suitDictionary in suitsInfo)
					{
						suitInfo = (SavegameSuitInfo)new SavegameSuitInfo().initWithDictionary(suitDictionary).autorelease();
						_suits.addObject(suitInfo);
					}
				}
			}
			
			// readVars runs last and only when a stored dictionary exists; otherwise init's
			// defaults remain.
			readVars(dictionary);
		}
	}
	
	// write savegame
	public void writeSavegameInfo()
	{
		// Builds a fresh root dictionary on each call, so any key not written here does not
		// survive a save.
		NSMutableDictionary root = NSMutableDictionary.dictionary();
		if(_missions == null || _consumables == null || _suits == null)
		{
			// Something wrong, probably didn't get init. Try to get the save data, if we can
			readSavegameInfo();
		}
		
		{
			// write the missions
			NSMutableArray missions = NSMutableArray.arrayWithCapacity(1);
			if(_missions != null)
			{
				foreach(SavegameMissionInfo missionInfo in _missions)
				{
					NSMutableDictionary missionDictionary = NSMutableDictionary.dictionary();
					missionInfo.writeToDictionary(missionDictionary);
					missions.addObject(missionDictionary);
				}
			}
			((NSObject)root).setValue(missions, "missions");
		}
		
		{
			// Walks the keys of _consumables and serializes each record into its own dictionary
			// under the same name.
			NSArray allKeys = ((NSDictionary)_consumables).allKeys();
			NSMutableDictionary consumables = NSMutableDictionary.dictionary();
			
			if(allKeys != null)
			{
				foreach(string consumableName in allKeys)
				{
					SavegameConsumableInfo consumableInfo = (SavegameConsumableInfo)_consumables.objectForKey(consumableName);
					NSMutableDictionary dictionary = NSMutableDictionary.dictionaryWithCapacity(1);
					consumableInfo.writeToDictionary(dictionary);
					consumables.setObject(dictionary, consumableName);
				}
			}
			((NSObject)root).setValue(consumables, "consumables");
		}
		
		// write the suits
		NSMutableArray suits = NSMutableArray.arrayWithCapacity(1);
		if(_suits != null)
		{
			foreach(SavegameSuitInfo suitInfo in _suits)
			{
				NSMutableDictionary suitDictionary = NSMutableDictionary.dictionary();
				suitInfo.writeToDictionary(suitDictionary);
				suits.addObject(suitDictionary);
			}
		}
		((NSObject)root).setValue(suits, "suits");
		
		// writeVars adds the scalar fields and updates the isolated-storage play time before the
		// defaults store is replaced and flushed.
		writeVars(root);
		// write the dictionary to the settings store
		((NSObject)NSUserDefaults.standardUserDefaults()).setValue(root, "saveGameInfo");
		// and write it to disk
		NSUserDefaults.standardUserDefaults().synchronize();
	}
	
	
	// create the savegame info for a mission
	public SavegameMissionInfo createMissionInfo()
	{
		// _missions keeps its reference after release, so the returned object stays valid while it
		// remains in the array.
		SavegameMissionInfo mission = (SavegameMissionInfo)new SavegameMissionInfo().init();
		_missions.addObject(mission);
		mission.release();
		
		return mission;
	}
	
	// get the savegame info for a mission
	public SavegameMissionInfo getInfoForMissionWithId(int missionId)
	{
		// Any id at or past the end appends one new record and returns it. With 2 missions stored,
		// id 5 yields the record at index 2.
		if(_missions.count() == 0 || _missions.count() <= missionId)
		{
			return createMissionInfo();
		}
		
		return (SavegameMissionInfo)_missions.objectAtIndex(missionId);
	}
	
	// create a consumable
	public SavegameConsumableInfo createConsumableInfoWithName(string name)
	{
		SavegameConsumableInfo consumable = (SavegameConsumableInfo)new SavegameConsumableInfo().init();
		_consumables.setObject(consumable, name);
		consumable.release();
		return consumable;
	}
	
	// get the savegame info for a consumable
	public SavegameConsumableInfo getInfoForConsumableWithName(string consumableName)
	{
		// An unknown name creates and stores an empty record, so this lookup does not return null.
		SavegameConsumableInfo consumable = (SavegameConsumableInfo)_consumables.objectForKey(consumableName);
		if(consumable == null)
		{
			return createConsumableInfoWithName(consumableName);
		}
		
		return consumable;
	}

	
	public SavegameSuitInfo createSuitInfo()
	{
		SavegameSuitInfo suit = (SavegameSuitInfo)new SavegameSuitInfo().init();
		// The first suit record created in an empty list starts purchased, so a fresh save owns
		// its first suit.
		if(_suits.count() == 0)
		{
			suit.Purchased = true;
		}
		_suits.addObject(suit);
		suit.release();
		
		return suit;
	}

	// get the savegame info for a suit
	public SavegameSuitInfo getInfoForSuitWithId(int suitId)
	{
		// Uses the same append-on-miss rule as missions: an id at or past the end adds one record.
		if(_suits.count() == 0 || _suits.count() <= suitId)
		{
			return createSuitInfo();
		}
			
		return (SavegameSuitInfo)_suits.objectAtIndex(suitId);
	}
	
	public bool isSuitIdPurchased(int suitId)
	{
		return getInfoForSuitWithId(suitId).Purchased;
	}
	
	/// <summary>
	/// Counts purchased records and returns true only when more than one suit is owned. With suits
	/// 0 and 2 purchased the count is 2 and the result true; with only suit 0 it is false. The loop
	/// passes in-range indices only, so no records are created here.
	/// </summary>
	public bool hasAvailableSuits()
	{
		int numPurchased = 0;
		
		for(int i = 0; i < _suits.count(); ++i)
		{
			SavegameSuitInfo info = getInfoForSuitWithId(i);
			
			if(info.Purchased)
			{
				numPurchased++;
			}
		}

        return numPurchased > 1;
	}

	/// <summary>
	/// Both accessors pass the name through Utils.createTransactionId, so a state stored with one
	/// is found by the other.
	/// </summary>
	public object getNonConsumableProductState(string product)
	{
		return _nonConsumableProducts.objectForKey(Utils.createTransactionId(product));
	}
	
	public void setNonConsumableProduct(string product, object state)
	{
		_nonConsumableProducts.setObject(state, Utils.createTransactionId(product));
	}

	public bool hasFlag(string @string)
	{
		return _flags.objectForKey(@string) != null ? true : false;
	}
	
	public void setFlag(string @string)
	{
		_flags.setObject(NSNumber.numberWithInt(1), @string);
	}
	
	// record distance in km
	public void recordDistance(NSNotification notification)
	{
		// Distances are ignored until the shared instance has ShowedTutorial set. After that, only
		// a larger value replaces BestDistance: a best of 900 and a report of 750 changes nothing.
		if(!sharedSavegame().ShowedTutorial)
		{
			return;
		}
		
		// The notification's userInfo must carry the distance under the key value.
		int distance = notification.userInfo().objectForKey("value").intValue();
		if(distance > BestDistance)
		{
			setBestDistance(distance);
		}
	}
	
	// shared instance
	
	public static Savegame sharedSavegame()
	{
		// Double-checked locking on the type. The unlocked test skips the lock once the instance
		// exists, and the inner test stops two threads from both creating it.
		if(sharedSavegame_ == null)
		{
			lock(typeof(Savegame))
			{
				if(sharedSavegame_ == null)
				{
					sharedSavegame_ = (Savegame)new Savegame().init();
				}
			}
		}
		
		return sharedSavegame_;
		
	}

	// OBJECT
	public static object allocWithZone(NSZone zone)
	{
		// Hands out an allocation only while no shared instance exists, recording it as the shared
		// one; later calls get null.
		lock(typeof(Savegame))
		{
			if(sharedSavegame_ == null)
			{
				sharedSavegame_ = NSObject.allocWithZone<Savegame>(zone);
				return sharedSavegame_;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Copying and the reference-count overrides below all return or keep this same object, and
	/// retainCount reports int.MaxValue. Retain and release bookkeeping therefore never duplicates
	/// or frees the shared instance.
	/// </summary>
	public override object copyWithZone(NSZone zone)
	{
		return this;
	}
	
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
}
