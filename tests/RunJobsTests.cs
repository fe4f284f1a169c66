using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RunJobsTests
{
	// Main menu Play, then the tutorial's steps done as asked: three left taps, two holds on the right.
	const string Tutorial = "wait 6\ntap 1073 531\nwait 6\nscreen\ntap 200 400\nwait 1.2\ntap 200 400\nwait 1.2\ntap 200 400\nwait 4.5\nscreen\n"
		+ "down 1100 400\nwait 1\nup 1100 400\nwait 1.5\ndown 1100 400\nwait 1\nup 1100 400\nwait 1\nscreen\n";
	// A second's hold on the right raises the lift through the first coins, then taps on the left every
	// half second jump, and double-jump in the air, until the run ends.
	const string Lift = "down 1100 400\nwait 1\nup 1100 400\n";
	static readonly string Play = Lift + string.Concat(Enumerable.Repeat("tap 200 400\nwait 0.5\n", 12)) + "wait 90\n";
	// From the main menu of a home that has seen the tutorial: Play, then Start on the loadout.
	const string StartRun = "wait 6\ntap 1073 531\nwait 3\ntap 1300 660\nwait 2\n";

	static int Number(string screen, string pattern)
	{
		return int.Parse(Regex.Match(screen, pattern).Groups[1].Value);
	}

	// The HUD's distance and coin labels.
	const string HudDistance = "CCLabelBMFont \\(1133,59\\) \"(\\d+)\"";
	const string HudCoins = "CCLabelBMFont \\(1133,30\\) \"(\\d+)\"";

	static string HomeAfterTutorial()
	{
		string home = HostRun.NewHome();
		HostRun.Run(Tutorial + "wait 6\nquit\n", home);
		return home;
	}

	[Fact]
	public void TheFirstPlayShowsTheTutorialStepsInTurnThenTheStandardRun()
	{
		string home = HostRun.NewHome();
		string[] screens = HostRun.Screens(HostRun.Run(Tutorial + "wait 6\nscreen\nquit\n", home));
		Assert.Contains("\"Jumps: 0 / 3\"", screens[0]);
		Assert.Contains("\"Lifts: 0 / 2\"", screens[1]);
		Assert.Contains("\"You are ready. Run!\"", screens[2]);
		Assert.Contains("TutorialTapArea", screens[2]);
		// The standard run: towers from its tracks, no tutorial.
		Assert.DoesNotContain("TutorialScreen", screens[3]);
		Assert.True(Regex.Matches(screens[3], "\n      Tower \\(").Count > 3);
		Assert.DoesNotContain("Exception", string.Concat(screens));

		// Shown once: Play now leads to the loadout.
		string output = HostRun.Run("wait 6\ntap 1073 531\nwait 3\nscreen\nquit\n", home);
		Assert.Contains("ConsumablesMenu (", output);
		Assert.DoesNotContain("GameLayer", output);
	}

	[Fact]
	public void PlayLaterOpensTheLoadoutWhoseListAndLockedSlotOpenTheUpsellAndStartRuns()
	{
		string[] screens = HostRun.Screens(HostRun.Run("wait 6\ntap 1073 531\nwait 3\nscreen\ntap 1112 402\nwait 1\nscreen\nback\nwait 1\nscreen\n"
			+ "tap 245 133\nwait 1\nscreen\nback\nwait 1\ntap 1300 660\nwait 3\nscreen\nquit\n", HomeAfterTutorial()));
		Assert.Contains("\"Powers\"", screens[0]);
		Assert.DoesNotContain("LitePromotinalScreen", screens[0]);
		Assert.Contains("LitePromotinalScreen", screens[1]);
		Assert.DoesNotContain("LitePromotinalScreen", screens[2]);
		Assert.Contains("LitePromotinalScreen", screens[3]);
		Assert.Contains("GameLayer", screens[4]);
		Assert.DoesNotContain("TutorialScreen", screens[4]);
	}

	[Fact]
	public void ARunCountsDistanceAndCoinsUntilThePlayerFalls()
	{
		string home = HomeAfterTutorial();
		string[] screens = HostRun.Screens(HostRun.Run(StartRun + "screen\nwait 1\nscreen\n" + Play + "screen\nquit\n", home));
		int first = Number(screens[0], HudDistance), second = Number(screens[1], HudDistance);
		Assert.True(first > 0 && second > first);
		Assert.Contains("Player (", screens[1]);
		Assert.Contains("\n      Coin (", screens[1]);
		// Jumping over the gaps collects coins; falling at last ends the run with the game over.
		Assert.Contains("GameOverMenu", screens[2]);
		Assert.True(Number(screens[2], "\"(\\d+) m\"") > second);
		Assert.True(Number(screens[2], "CCLabelTTF \\(1080,183\\)  \"(\\d+)\"") > 0);
		Assert.Contains("\"Clone destroyed\"", screens[2]);
	}

	[Fact]
	public void PauseResumesRestartsAndLeavesTheRun()
	{
		string home = HomeAfterTutorial();
		// Back pauses, Back again counts down and goes on; the pause button, Restart and Yes begin again.
		string[] screens = HostRun.Screens(HostRun.Run(StartRun + "back\nwait 1\nscreen\nwait 1\nscreen\nback\nwait 3.5\nscreen\n"
			+ "tap 1230 30\nwait 1\ntap 973 682\nwait 1\nscreen\ntap 543 437\nwait 2\nscreen\n"
			+ "tap 1230 30\nwait 1\ntap 307 682\nwait 1\nscreen\ntap 543 437\nwait 3\nscreen\nquit\n", home));
		Assert.Contains("\"Paused\"", screens[0]);
		Assert.Equal(Number(screens[0], HudDistance), Number(screens[1], HudDistance));
		Assert.True(Number(screens[2], HudDistance) > Number(screens[1], HudDistance));
		Assert.DoesNotContain("PauseLayer", screens[2]);
		Assert.Contains("\"Restart this run?\"", screens[3]);
		Assert.True(Number(screens[4], HudDistance) < Number(screens[2], HudDistance));
		Assert.Contains("\"Leave this run?\"", screens[5]);
		Assert.Contains("MainMenu (", screens[6]);
		Assert.DoesNotContain("GameLayer", screens[6]);
	}

	[Fact]
	public void GameOverBanksTheCoinsKeepsTheBestDistanceAndRetryLeadsToTheLoadout()
	{
		// A short run left from the pause menu sets the best distance, which is kept when the game quits.
		string home = HomeAfterTutorial();
		HostRun.Run(StartRun + "wait 1\ntap 1230 30\nwait 1\ntap 307 682\nwait 1\ntap 543 437\nwait 3\nquit\n", home);

		// After the restart the next run marks the best distance; its game over banks its coins, and Retry
		// leads to the loadout that shows them.
		string[] screens = HostRun.Screens(HostRun.Run("wait 6\ntap 1073 531\nwait 3\nscreen\ntap 1300 660\nwait 2\nscreen\n" + Play
			+ "screen\ntap 1250 660\nwait 3\nscreen\nquit\n", home));
		const string LoadoutCoins = "CCLabelTTF \\(693,712\\)  \"(\\d+)\"";
		int before = Number(screens[0], LoadoutCoins);
		Assert.Contains("\"Best\"", screens[1]);
		int coins = Number(screens[2], "CCLabelTTF \\(1080,183\\)  \"(\\d+)\"");
		Assert.True(coins > 0);
		Assert.Contains("ConsumablesMenu (", screens[3]);
		Assert.Equal(before + coins, Number(screens[3], LoadoutCoins));
		// The banked coins are kept in the savegame.
		Assert.Equal(before + coins, Number(HostRun.Run("wait 6\ntap 1073 531\nwait 3\nscreen\nquit\n", home), LoadoutCoins));
	}

	[Fact]
	public void MissionsCountWhatRunsDoAndKeepTheirCountsAcrossRestarts()
	{
		string home = HomeAfterTutorial();
		string first = HostRun.Run(StartRun + Play + "screen\nquit\n", home);
		Assert.Contains("\"Reach 10 towers", first);
		Assert.Contains("\"Jump 20 times\"", first);
		HostRun.Run(StartRun + Play + "quit\n", home);
		string third = HostRun.Run(StartRun + Play + "screen\nquit\n", home);
		// Towers landed on in three runs, two of them in earlier processes, complete the tower mission.
		Assert.Contains("\"Reach 10 towers: done!\"", third);
		Assert.Contains("PauseMenuCheck.png", third);
		Assert.Contains("\"Land perfectly 5 times", third);
	}

	[Fact]
	public void WhenAllMissionsAreDoneRetryBringsTheLevelUpPopupThenTheLevelUpMenu()
	{
		// Runs one after another, each left by Retry, until the three missions are done; the popup then holds the screen.
		string runs = string.Concat(Enumerable.Repeat("tap 1300 660\nwait 2\n" + Play + "tap 1250 660\nwait 4\n", 16));
		string[] screens = HostRun.Screens(HostRun.Run("wait 6\ntap 1073 531\nwait 3\n" + runs + "screen\ntap 896 637\nwait 4\nscreen\nquit\n", HomeAfterTutorial()));
		Assert.Contains("LevelUpRewardPopup", screens[0]);
		Assert.Contains("\"+ 1,000\"", screens[0]);
		Assert.Contains("LevelUpMenu (", screens[1]);
		Assert.Contains("\"Level 2\"", screens[1]);
	}

	[Fact]
	public void AchievementProgressFromTheRunsEventsIsKeptInTheSavegame()
	{
		string home = HomeAfterTutorial();
		Assert.Contains("\"restart_01\":[\"{System.Object\",{\"complete\":false", Settings(home));
		// Restarting a run from the pause menu posts RESTART, which completes the first restart achievement.
		HostRun.Run(StartRun + "tap 1230 30\nwait 1\ntap 973 682\nwait 1\ntap 543 437\nwait 2\nquit\n", home);
		string settings = Settings(home);
		Assert.Contains("\"restart_01\":[\"{System.Object\",{\"complete\":true", settings);
		Assert.Contains("\"achievement.plist_b\"", settings);
	}

	// The phone's isolated-store settings, where the game's NSUserDefaults keep achievement.plist_b.
	static string Settings(string home)
	{
		return File.ReadAllText(Directory.GetFiles(home, "__ApplicationSettings", SearchOption.AllDirectories).Single());
	}

	[Fact]
	public void AfterFifteenMinutesOfPlayTheRunEndsWithTheFinalUpsellAndPlayIsBlocked()
	{
		// The tutorial revives its player, so a long wait in it adds up the play time the game saves.
		string home = HostRun.NewHome();
		// The final upsell counts down before Later is enabled; Later then leaves the run for the main menu.
		string[] screens = HostRun.Screens(HostRun.Run("wait 6\ntap 1073 531\nwait 906\nscreen\nwait 8\nscreen\ntap 475 569\nwait 2\nscreen\nquit\n", home));
		Assert.Contains("\"Trial mode limit reached\"", screens[0]);
		Assert.Matches("GenericButtonDisabledLeft.png\n(.*\n)*        CCLabelTTF \\([-\\d]+,\\d+\\)  \"[1-9]\"", screens[0]);
		Assert.Contains("\"Buy\nLater\"", screens[1]);
		Assert.Contains("MainMenu (", screens[2]);
		Assert.DoesNotContain("GameLayer", screens[2]);

		string output = HostRun.Run("wait 6\ntap 1073 531\nwait 2\nscreen\nquit\n", home);
		Assert.Contains("MainMenu (", output);
		Assert.Contains("\"Trial mode limit reached\"", output);
		Assert.DoesNotContain("GameLayer", output);
	}
}
