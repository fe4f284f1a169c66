using cocos2d;
using Cocos2D;
using Framework2D;

// The game's singletons (director, scheduler, notification centre, managers) are shared: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A running game layer started the way a run starts (level loaded with no entities, then startGame and
// resetGame), without the host: a device and the content folder, the director's view, the global
// resources (all but the Game Center popup), the consumables, the standard level's tracks read as a run reads them.
static class GameWorld
{
	static Microsoft.Xna.Framework.Game game;
	static GameLayer running;

	public static GameLayer New()
	{
		if (game == null)
		{
			game = new Microsoft.Xna.Framework.Game();
			new XnaTaskQueue(game);
			game.Content.RootDirectory = "Content";
			XNAGlue.Init(new SharpDX.Toolkit.Graphics.GraphicsDevice(480, 800), game.Content);
			ccMacros.CC_DIRECTOR_INIT();
			Utils.initResourceManager();
			ResourceGroup all = (ResourceGroup)ResourceManager.sharedResourceManager().getResource("GlobalState_IOS");
			foreach (string name in (NSArray)all.Info.Parameters.objectForKey("resources"))
			{
				if (name == "achievementPopup")
					continue;
				Resource res = ResourceManager.sharedResourceManager().getResource(name);
				res.incRefCount();
				while (!res.processStateChange()) { }
			}
			Manager.sharedManager().initConsumablesManager();
			// As MenuManager.initPlayMenu: the level file's path names the game layer, then its tracks load.
			GameLayer level = (GameLayer)new GameLayer().initGameScene();
			level.readFile(CCFileUtils.fullPathFromRelativePath("standard.plist"));
			GlobalVariables.sharedGlobalVariables().readConfigurationForLevelFile();
			// A mission the test's events complete would show its popup, which needs a running scene.
			PopupMessageQueue.@global().disable();
		}
		End();
		Savegame.sharedSavegame().ShowedTutorial = true;
		running = (GameLayer)new GameLayer().initGameScene();
		running.readFromDictionary(NSDictionary.dictionaryWithObject(NSDictionary.dictionary(), "Layers"));
		running.levelLoadComplete();
		running.onEnter();
		return running;
	}

	// Takes the layer off the stage: its tick and its nodes' updates stop.
	public static void End()
	{
		if (running != null)
			running.onExit();
		running = null;
	}

	// A tower as GameLayer.createTower builds one: x and sizes in local units.
	public static Tower Tower(float x, float width, float height)
	{
		Tower tower = (Tower)new Tower().initWithWorld(running.World, new CGPoint(x, 0f), width, height, running);
		tower.registerPlatform();
		running.registerPhysicsObject(tower);
		return tower;
	}

	// Frames of 1/60 s, as the director runs them.
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			CCScheduler.sharedScheduler().tick(1 / 60f);
	}
}
