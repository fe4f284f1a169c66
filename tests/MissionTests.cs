/*
 * Drives missions through their public entry points: a count mission built from a dictionary and
 * advanced by posted notifications, and the shared manager's cycle of skipping its three active
 * missions and fetching new ones.
 */
using cocos2d;
using Xunit;

public class MissionTests
{
	public MissionTests()
	{
		// Completion popups need a running scene; the tests look at the missions only.
		PopupMessageQueue.@global().disable();
	}

	[Fact]
	public void CountMissionCompletesWhenItsEventCameMaxCountTimes()
	{
		NSMutableDictionary d = NSMutableDictionary.dictionary();
		d.setObject("CountMission", "type");
		d.setObject(NSNumber.numberWithInt(0), "mission_id");
		d.setObject("MISSION_TEST_EVENT", "event_start");
		d.setObject("MISSION_TEST_RESET", "event_reset_1");
		d.setObject("", "event_reset_2");
		// Three start events in a row complete the mission; a reset event starts the count over.
		d.setObject(NSNumber.numberWithInt(3), "maxCount");
		MYMission m = (MYMission)MYMission.missionWithDictionary(d);
		Assert.IsType<CountMission>(m);
		m.doActivate();

		NSNotificationCenter center = NSNotificationCenter.defaultCenter();
		center.postNotificationName("MISSION_TEST_EVENT", null);
		center.postNotificationName("MISSION_TEST_EVENT", null);
		center.postNotificationName("MISSION_TEST_RESET", null);
		center.postNotificationName("MISSION_TEST_EVENT", null);
		// Two events, a reset, then two more: the count is 2, not 4, so the mission stays open
		// until the next event.
		center.postNotificationName("MISSION_TEST_EVENT", null);
		Assert.False(m.isCompleted());
		center.postNotificationName("MISSION_TEST_EVENT", null);
		Assert.True(m.isCompleted());
		Assert.False(m.wasSkipped());
		Assert.Equal(MissionManager.sharedMissionManager().getCompletedTextWithIndex(0), m.completedDescription());
		m.deactivate();
	}

	[Fact]
	public void ManagerReportsAllActiveMissionsDoneAndFetchesNewOnes()
	{
		MissionManager manager = MissionManager.sharedMissionManager();
		Assert.Equal(3, manager.getActiveMissions().count());
		manager.fetchNewMissions();
		MYMission[] old = new MYMission[3];
		for (int i = 0; i < 3; i++)
		{
			Assert.False(manager.allActiveMissionsCompleted());
			// Skipping counts as done: after all three are skipped, the manager reports every
			// active mission completed.
			manager.skipActiveMissionWithIndex(i);
			old[i] = manager.getActiveMission(i);
			Assert.True(old[i].isDone());
		}
		Assert.True(manager.allActiveMissionsCompleted());

		// With all three done, a fetch replaces each one with a new, active mission whose
		// identifier is its selected id in decimal.
		manager.fetchNewMissions();
		Assert.False(manager.allActiveMissionsCompleted());
		for (int i = 0; i < 3; i++)
		{
			MYMission m = manager.getActiveMission(i);
			Assert.DoesNotContain(m, old);
			Assert.True(m.isActive());
			Assert.False(old[i].isActive());
			Assert.Equal(m.identifier(), NSString.stringWithFormat("%d", manager.selectedMissionId(i)));
		}
	}
}
