/*
 * Checks the menus in two ways. MenuJobsTests runs the host program in its own process through
 * HostRun, types commands into it (wait, screen, tap, down/move/up, back, quit) and asserts on the
 * printed screens. MenuJobsInProcessTests builds the main menu on GameWorld's shared device and
 * resources and calls menu objects directly. Because the game's singletons outlive each test, any
 * in-process test that switches to full mode restores trial mode and calls
 * Utils.notifyCheckForPurchase again in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cocos2d;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

public class MenuJobsTests
{
	[Fact]
	public void SplashLoadsThenTheMainMenuSlidesInWithMusicSuitAndCloneCount()
	{
		// Issues 42 screen commands: one after 0.1 s, forty more 0.1 s apart, then one after a
		// further 3 s, so the slide-in is sampled while it moves and once it has settled.
		string input = "wait 0.1\nscreen\n" + string.Concat(Enumerable.Repeat("wait 0.1\nscreen\n", 40)) + "wait 3\nscreen\nquit\n";
		string[] screens = HostRun.Screens(HostRun.Run(input));
		Assert.Contains("SplashLoader", screens[0]);
		Assert.Contains("loadingbar", screens[0]);
		// Each piece after the first begins with the music state that closed the screen before it,
		// so screens[1] starting with Stopped means the splash screen had no music.
		Assert.StartsWith("Stopped", screens[1]);

		// The first screen with the shop button shows it still right of its place.
		string first = screens.First(s => s.Contains("\"Shop\""));
		// The button is present but not yet at (1370,313): it is still sliding.
		Assert.DoesNotContain("MonstersGenericButton (1370,313) \"Shop\"", first);
		// The last piece holds only the final music state and what follows it, so the settled
		// screen is the one before it.
		string last = screens[screens.Length - 2];
		Assert.Contains("MonstersGenericButton (1370,313) \"Shop\"", last);
		Assert.Contains("MonstersGenericButton (1370,531) \"Play\"", last);
		Assert.Contains("\"Options\"", last);
		Assert.DoesNotContain("Exception", last);
		Assert.StartsWith("Playing", screens[screens.Length - 1]);
		Assert.Contains("RENRETIXAnimationNode (279,530)", last);
		Assert.Contains("\"Clone #1\"", last);
	}

	[Fact]
	public void SuitArrowsCycleTheSuitWhichIsKeptAndBuyOpensTheTrialUpsell()
	{
		string home = HostRun.NewHome();
		// The same home is passed again below, so the second run reads the savegame this run
		// wrote. The screens are: start, two steps forward, one step back, then buy plus shop tap,
		// then back.
		string output = HostRun.Run("wait 5\nscreen\ntap 250 601\nwait 1\nscreen\ntap 250 601\nwait 1\nscreen\ntap 122 601\nwait 1\nscreen\n"
			+ "tap 186 610\nwait 1\ntap 1100 313\nwait 1\nscreen\nback\nwait 1\nscreen\nquit\n", home);
		string[] screens = HostRun.Screens(output);
		// Suit 0 is owned: no price; suits 1 and 2 cost 400 and 500 and show the lock.
		Assert.DoesNotContain("\"400\"", screens[0]);
		Assert.Contains("\"400\"", screens[1]);
		Assert.Contains("MainMenuCharacterSelect_Lock.png", screens[1]);
		Assert.Contains("\"500\"", screens[2]);
		Assert.Contains("\"400\"", screens[3]);
		// The upsell takes the taps meant for the shop button under it.
		Assert.Contains("LitePromotinalScreen", screens[4]);
		Assert.Contains("MainMenu (", screens[4]);
		Assert.DoesNotContain("LitePromotinalScreen", screens[5]);
		Assert.Contains("MainMenu (", screens[5]);

		// A restart finds suit 1 selected.
		Assert.Contains("\"400\"", HostRun.Run("wait 5\nscreen\nquit\n", home));
	}

	[Fact]
	public void ShopListsScrollOpenTheUpsellOnPurchaseAndBackLeadsToTheMainMenu()
	{
		// The down, move, up drag from y 550 to 250 scrolls the coin list, so Coin pack 3 appears
		// only in the screen after it.
		string output = HostRun.Run("wait 5\ntap 1100 313\nwait 2\nscreen\n"
			+ "tap 190 215\nwait 2\nscreen\ndown 600 550\nmove 600 450\nmove 600 350\nmove 600 250\nwait 0.2\nup 600 250\nwait 2\nscreen\n"
			+ "tap 857 401\nwait 1\nscreen\nback\nwait 1\nscreen\nback\nwait 2\n"
			+ "tap 524 220\nwait 2\nscreen\ntap 1100 680\nwait 1\nscreen\nback\nwait 1\nback\nwait 2\n"
			+ "tap 1150 220\nwait 2\nscreen\nback\nwait 2\nscreen\nback\nwait 2\nscreen\nquit\n");
		string[] screens = HostRun.Screens(output);
		Assert.Contains("ShopMenu (", screens[0]);
		Assert.Contains("\"Coin pack 1\"", screens[1]);
		Assert.DoesNotContain("\"Coin pack 3\"", screens[1]);
		Assert.Contains("\"Coin pack 3\"", screens[2]);
		Assert.Contains("LitePromotinalScreen", screens[3]);
		Assert.DoesNotContain("LitePromotinalScreen", screens[4]);
		Assert.Contains("ShopListMenu (", screens[4]);
		Assert.Contains("SuitMenu (", screens[5]);
		Assert.Contains("\"Runner\"", screens[5]);
		Assert.Contains("LitePromotinalScreen", screens[6]);
		Assert.Contains("\"5 x Amplifier\"", screens[7]);
		Assert.Contains("ShopMenu (", screens[8]);
		Assert.Contains("MainMenu (", screens[9]);
		Assert.DoesNotContain("Exception", output);
	}
}

// In process, on the rule tests' device, director and global resources, with the store's DLC component
// and the main menu's resources.
public class MenuJobsInProcessTests
{
	/// <summary>
	/// Returns an empty list for a node with no Children collection, so Descendants can recurse
	/// into leaves without a null check.
	/// </summary>
	static List<CCNode> Children(CCNode node)
	{
		List<CCNode> list = new List<CCNode>();
		if (node.Children != null)
			foreach (CCNode child in node.Children)
				list.Add(child);
		return list;
	}

	static MainMenu MainMenu()
	{
		GameWorld.New();
		GameWorld.End();
		// As ZaldaVoGame.Initialize: the store's DLC component, which the coin balance reads.
		if (DLCFramework.DLCManager.Instance == null)
			new MyDLCManager(new Microsoft.Xna.Framework.Game());
		// changeResource is called again until it reports true, and each call advances the loading
		// by one step.
		while (!ResourceManager.sharedResourceManager().changeResource("Main_Menu")) { }
		Manager.sharedManager().MenuManager.initMainMenu();
		return (MainMenu)Manager.sharedManager().MenuMaster.ActiveMenu;
	}

	/// <summary>
	/// Walks depth first in pre-order: a child comes before its own descendants, and those come
	/// before its next sibling. For a root with children A (child A1) and B, the order is A, A1, B.
	/// </summary>
	static IEnumerable<CCNode> Descendants(CCNode node)
	{
		foreach (CCNode child in Children(node))
			foreach (CCNode inner in Descendants(child).Prepend(child))
				yield return inner;
	}

	[Fact]
	public void BuyingASuitInFullModeAsksForCoins()
	{
		MainMenu menu = MainMenu();
		// Single fails the test unless the main menu holds exactly one suit picker.
		BuySuitMenu picker = Children(menu).OfType<BuySuitMenu>().Single();
		try
		{
			// Bought: suit 1 costs 400 coins, none are owned, so a box offers a coin pack, not the upsell.
			picker.selectSuitWithId(1);
			Guide.IsTrialMode = false;
			Utils.notifyCheckForPurchase();
			picker.buyCurrentSuit();
			Assert.Empty(Children(menu).OfType<LitePromotinalScreen>());
			// The message box is attached to the current menu rather than to the main menu itself.
			Assert.Single(Children(Manager.sharedManager().MenuManager.CurrentMenu).OfType<MessageBox>());
		}
		finally
		{
			Guide.IsTrialMode = true;
			Utils.notifyCheckForPurchase();
			// The savegame is shared, so the selection is reset for later tests.
			Savegame.sharedSavegame().SuitId = 0;
		}
	}

	[Fact]
	public void ConsumableEquippedInFullModeFliesIntoTheFirstSlot()
	{
		MainMenu();
		CCNode master = (CCNode)Manager.sharedManager().MenuMaster;
		// Entering the master puts its nodes on the scheduler, which lets GameWorld.Frames drive
		// the menu switch and the flight.
		master.onEnter();
		Guide.IsTrialMode = false;
		Utils.notifyCheckForPurchase();
		try
		{
			Manager.sharedManager().MenuMaster.switchToConsumablesMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0f);
			// 60 frames at 1/60 s is one second of menu movement.
			GameWorld.Frames(60);
			CCNode loadout = (CCNode)Manager.sharedManager().MenuMaster.ActiveMenu;
			ConsumableListButton item = Descendants(loadout).OfType<ConsumableListButton>().First();
			item.Consumable.increaseStock();
			// Every list button hears the end of the icon's flight; only the pressed one holds the icon.
			item.buttonPressed(null);
			GameWorld.Frames(60);
			ActiveConsumableButton slot = Descendants(loadout).OfType<ActiveConsumableButton>().First();
			Assert.Same(item.Consumable, slot.Consumable);
			Assert.False(slot.Locked);
		}
		finally
		{
			Guide.IsTrialMode = true;
			Utils.notifyCheckForPurchase();
			Manager.sharedManager().ConsumablesManager.clearActiveConsumables();
			master.onExit();
		}
	}

	[Fact]
	public void APopupFrameTallerThanOneTileFillsEveryRow()
	{
		GameWorld.New();
		GameWorld.End();
		// As LitePromotinalScreen's frame: the middle and side tiles repeat down as well as across.
		FramedSprite frame = FramedSpriteCache.sFramedSpriteWithName("FramedSprite1Desc");
		frame.requestSize(new CGSize(600, 400), 1);
		// More than 9 quads means the frame used more than a 3 by 3 tiling, so tiles repeated
		// vertically, and every reserved quad is filled.
		Assert.True(frame.atlas().capacity > 9);
		Assert.Equal(frame.atlas().capacity, frame.atlas().totalQuads);
	}
}
