using System;

/// <summary>
/// Holds every mission of missions.plist (its index is the mission_id) and the three active ones,
/// whose ids the save game keeps as SelectedMission1Id..3Id. Finishing all three levels the player
/// up; fetchNewMissions then swaps the done ones for others.
/// </summary>
public class MissionManager : NSObject
{
	protected NSMutableArray _missions;
	protected NSMutableArray _activeMissions;
	protected bool _isLoading;

	private static MissionManager sharedMissionManager_ = null;

	public bool IsLoading
	{
		get { return isLoading(); }
	}

	public bool isLoading()
	{
		return _isLoading;
	}

	public static MissionManager sharedMissionManager()
	{
		lock (typeof(MissionManager))
		{
			if (sharedMissionManager_ == null)
			{
				// Set before loading, as the missions ask the shared manager for their texts.
				sharedMissionManager_ = (MissionManager)new MissionManager().init();
				sharedMissionManager_.loadMissions();
			}
		}
		return sharedMissionManager_;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			_missions = (NSMutableArray)NSMutableArray.arrayWithCapacity(10).retain();
			_activeMissions = (NSMutableArray)NSMutableArray.arrayWithCapacity(3).retain();
		}
		return this;
	}

	public override void dealloc()
	{
		_missions.release();
		_activeMissions.release();
		base.dealloc();
	}

	/// <summary>
	/// Missions load in file order, so each one's save entry is the one at its id. While loading,
	/// missions completed by saved progress show no popup.
	/// </summary>
	public void loadMissions()
	{
		_isLoading = true;
		foreach (NSDictionary d in NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("missions.plist")))
		{
			MYMission m = (MYMission)MYMission.missionWithDictionary(d);
			m.doLoad();
			_missions.addObject(m);
		}
		for (int i = 0; i < 3; i++)
		{
			int missionId = selectedMissionId(i);
			// -1 means no mission chosen for that slot yet.
			MYMission m = missionId >= 0 && missionId < _missions.count() ? (MYMission)_missions.objectAtIndex(missionId) : nextMission();
			setSelectedMissionId(i, ObjectExtensions.intValue(m.identifier()));
			_activeMissions.addObject(m);
			m.doActivate();
		}
		_isLoading = false;
	}

	public int selectedMissionId(int slot)
	{
		Savegame s = Savegame.sharedSavegame();
		return slot == 0 ? s.SelectedMission1Id : (slot == 1 ? s.SelectedMission2Id : s.SelectedMission3Id);
	}

	public void setSelectedMissionId(int slot, int missionId)
	{
		Savegame s = Savegame.sharedSavegame();
		if (slot == 0)
			s.SelectedMission1Id = missionId;
		else if (slot == 1)
			s.SelectedMission2Id = missionId;
		else
			s.SelectedMission3Id = missionId;
	}

	/// <summary>
	/// The next mission to offer: not active, of the lowest level, first in file order. Missions
	/// seen at this player level come only when no other is left.
	/// </summary>
	public MYMission nextMission()
	{
		MYMission next = null;
		foreach (MYMission m in _missions)
		{
			if (_activeMissions.containsObject(m))
			{
				continue;
			}
			if (next == null || (m.canBeSeen() && !next.canBeSeen()) || (m.canBeSeen() == next.canBeSeen() && m.CurrentLevel < next.CurrentLevel))
			{
				next = m;
			}
		}
		return next;
	}

	public string getDescriptionTextWithIndex(uint index)
	{
		return @global.GET_TEXT(NSString.stringWithFormat("mission_%d_desc", (int)index));
	}

	public string getCompletedTextWithIndex(uint index)
	{
		return @global.GET_TEXT(NSString.stringWithFormat("mission_%d_done", (int)index));
	}

	public NSArray getActiveMissions()
	{
		return _activeMissions;
	}

	public MYMission getActiveMission(int index)
	{
		return (MYMission)_activeMissions.objectAtIndex(index);
	}

	public bool allActiveMissionsCompleted()
	{
		foreach (MYMission m in _activeMissions)
		{
			if (!m.isDone())
			{
				return false;
			}
		}
		return true;
	}

	public void processActiveMissionsForGameStart()
	{
		foreach (MYMission m in _activeMissions)
		{
			m.prepareForGameStart();
		}
	}

	public void skipActiveMissionWithIndex(int index)
	{
		getActiveMission(index).skip();
	}

	public void seenMissionWithIdentifier(string identifier)
	{
		foreach (MYMission m in _missions)
		{
			if (NSString.isEqualToString(m.identifier(), identifier))
			{
				m.seen();
			}
		}
	}

	/// <summary>
	/// On level up each done mission leaves its slot for the next one; it goes up a level with its
	/// progress cleared, so it can come back later.
	/// </summary>
	public void fetchNewMissions()
	{
		for (int i = 0; i < _activeMissions.count(); i++)
		{
			MYMission m = getActiveMission(i);
			if (!m.isDone())
			{
				continue;
			}
			m.deactivate();
			m.levelUp();
			MYMission next = nextMission();
			_activeMissions.replaceObjectAtIndex(i, next);
			setSelectedMissionId(i, ObjectExtensions.intValue(next.identifier()));
			next.doActivate();
		}
		save();
	}

	public void save()
	{
		foreach (MYMission m in _missions)
		{
			m.doSave();
		}
		Savegame.sharedSavegame().writeSavegameInfo();
	}

	/// <summary>
	/// A completed mission shows its completed text over the running scene.
	/// </summary>
	public void showPopup(MYMission mission)
	{
		PopupMessage.messageWithParent(CCDirector.sharedDirector().runningScene(), mission.completedDescription());
	}
}
