/*
 * Runs the host program on scripted taps, waits and screen dumps to check the options menu, the
 * trial upsells and the store, then checks the sound settings and the trial purchase rule in
 * process. Each host run starts in a fresh home unless one is passed in, which is how settings are
 * carried from one run to the next.
 */
using System.Text.RegularExpressions;
using cocos2d;
using Microsoft.Xna.Framework.GamerServices;
using SharpDX.Xna.Framework.GamerServices;
using Xunit;

public class OptionsJobsTests
{
	// Main menu buttons, then the options toggles (sound, music); in trial the top button (achievements) opens the upsell.
	const string Start = "wait 6\n", Options = "tap 1100 422\nwait 3\n", Achievements = "tap 947 30\nwait 2\n";
	const string Toggles = "tap 1113 195\nwait 1\ntap 1113 305\nwait 1\n";

	/// <summary>
	/// Splitting at each scene dump's first line puts any output before the first dump at index 0,
	/// and each later element runs from one dump up to the next, so it also holds what the commands
	/// after that dump print.
	/// </summary>
	static string[] Screens(string output)
	{
		return output.Split("CCScene (640,384)");
	}

	static int CreditsY(string screen)
	{
		// The y of the Credits label in one dump; the parse throws if the label is absent.
		return int.Parse(Regex.Match(screen, "CCLabelTTF \\(\\d+,(-?\\d+)\\)  \"- Credits -\"").Groups[1].Value);
	}

	[Fact]
	public void OptionsTogglesShowTheirStateCreditsFollowASwipeAndBackReturns()
	{
		// The drag from y 300 to 500 scrolls the credits by 200, read off the dumps before and
		// after it; the release and then the tap at 144 711 lead back to the main menu.
		string run = HostRun.Run(Start + Options + "screen\n" + Toggles + "screen\ndown 640 300\nmove 640 400\nmove 640 500\nscreen\n"
			+ "up 640 500\ntap 144 711\nwait 3\nscreen\nquit\n");
		string[] screens = Screens(run);
		Assert.DoesNotContain("OptionsMenuDisable.png", screens[1]);
		Assert.Equal(2, Regex.Matches(screens[2], "OptionsMenuDisable.png").Count);
		Assert.Equal(CreditsY(screens[2]) + 200, CreditsY(screens[3]));
		Assert.Contains("MainMenu (", screens[4]);
		Assert.DoesNotContain("Exception", run);
	}

	[Fact]
	public void TheTogglesSetTheEngineVolumes()
	{
		SoundUtils sound = SoundUtils.sharedSoundUtils();
		sound.SoundEnabled = false;
		sound.MusicEnabled = false;
		Assert.Equal(0f, SimpleAudioEngine.sharedEngine().EffectsVolume);
		Assert.Equal(0f, SimpleAudioEngine.sharedEngine().BackgroundMusicVolume);
		Assert.False(Savegame.sharedSavegame().IsSoundEnabled || Savegame.sharedSavegame().IsMusicEnabled);
		sound.SoundEnabled = true;
		sound.MusicEnabled = true;
		Assert.Equal(1f, SimpleAudioEngine.sharedEngine().EffectsVolume);
		Assert.Equal(1f, SimpleAudioEngine.sharedEngine().BackgroundMusicVolume);
	}

	[Fact]
	public void TutorialReplayStartsTheTutorialRun()
	{
		string run = HostRun.Run(Start + Options + "tap 1100 545\nwait 6\nscreen\nquit\n");
		Assert.Contains("GameLayer (", run);
		Assert.Contains("TutorialScreen (", run);
		Assert.DoesNotContain("Exception", run);
	}

	[Fact]
	public void TrialUpsellFromAchievementsClosesWithLaterAndBuyNowOpensTheStore()
	{
		string run = HostRun.Run(Start + Achievements + "screen\ntap 475 569\nwait 2\nscreen\n" + Achievements + "tap 805 569\nwait 2\nscreen\nquit\n");
		string[] screens = Screens(run);
		Assert.Contains("LitePromotinalScreen (", screens[1]);
		Assert.Contains("\"Get Full Version Now!\"", screens[1]);
		Assert.DoesNotContain("Marketplace", screens[0] + screens[1]);
		for (int i = 2; i <= 3; i++)
		{
			Assert.Contains("MainMenu (", screens[i]);
			Assert.DoesNotContain("LitePromotinalScreen", screens[i]);
		}
		// The Buy Now tap comes after the second dump, so its store line lands in screens[2],
		// while Later's output, in screens[1], has none.
		Assert.Contains("Marketplace: the store page opened.", screens[2]);
		Assert.DoesNotContain("Exception", run);
	}

	[Fact]
	public void TrialLeaderboardsButtonOpensTheStore()
	{
		string run = HostRun.Run(Start + "screen\ntap 486 740\nwait 2\nscreen\nquit\n");
		string[] screens = Screens(run);
		Assert.Contains("\"Buy Full Game\"", screens[1]);
		Assert.Contains("Marketplace: the store page opened.", screens[1]);
		Assert.Contains("MainMenu (", screens[2]);
	}

	[Fact]
	public void BackLeavesOptionsClosesTheUpsellAndOnTheMainMenuExits()
	{
		string run = HostRun.Run(Start + Options + "back\nwait 3\nscreen\n" + Achievements + "back\nwait 2\nscreen\nback\n");
		string[] screens = Screens(run);
		Assert.Contains("MainMenu (", screens[1]);
		Assert.Contains("MainMenu (", screens[2]);
		Assert.DoesNotContain("LitePromotinalScreen", screens[2]);
		// Only the last Back, pressed on the main menu, exits the app.
		Assert.DoesNotContain("back: the app exits", screens[1]);
		Assert.EndsWith("back: the app exits\n", run);
	}

	[Fact]
	public void ARestartFindsTheSettingsAsLeft()
	{
		string home = HostRun.NewHome();
		HostRun.Run(Start + Options + Toggles + "quit\n", home);
		string second = HostRun.Run(Start + Options + "screen\nquit\n", home);
		Assert.Equal(2, Regex.Matches(second, "OptionsMenuDisable.png").Count);
		Assert.DoesNotContain("Exception", second);
	}

	[Fact]
	public void PurchasesAreRefusedInTrialOnly()
	{
		// The shared game (its main-thread queue carries the menu reload on a licence change) and the store's manager.
		GameWorld.New();
		GameWorld.End();
		new XBoxLIVE().Initialize(null);
		// The store manager is created only if none exists yet, since its instance stays shared
		// between tests.
		if (DLCFramework.DLCManager.Instance == null)
			new MyDLCManager(null);
		try
		{
			Guide.IsTrialMode = false;
			Utils.notifyCheckForPurchase();
			// Cleared before each purchase so the assertion sees only that purchase's error.
			PurchaseCenter.LastPurchaseError = null;
			PurchaseCenter.sharedPurchaseCenter().purchaseProduct("coinpack0001", null);
			Assert.NotEqual("SKErrorPaymentNotAllowed", PurchaseCenter.LastPurchaseError);

			Guide.IsTrialMode = true;
			Utils.notifyCheckForPurchase();
			PurchaseCenter.LastPurchaseError = null;
			PurchaseCenter.sharedPurchaseCenter().purchaseProduct("coinpack0001", null);
			Assert.Equal("SKErrorPaymentNotAllowed", PurchaseCenter.LastPurchaseError);
		}
		finally
		{
			// Restores trial mode even if an assertion fails, so the tests after this one run in
			// trial mode.
			Guide.IsTrialMode = true;
		}
	}
}
