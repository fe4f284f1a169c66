using Box2D;
using cocos2d;
using Microsoft.Xna.Framework;
using Xunit;

public class TowerTests
{
	public class Recorder : NSObject
	{
		public Tower tower;
		public void landed(NSNotification notification) { tower = (Tower)notification.UserInfo.objectForKey("tower"); }
	}

	[Fact]
	public void PerfectWindowIsTheCentredShareOfTheLiftAndLandingNamesTheTower()
	{
		GlobalVariables.sharedGlobalVariables().PerfectLandingPercentage = 0.3f;
		b2World world = new b2World(new Vector2(0, -10), true);
		Tower tower = (Tower)new Tower().init();
		Platform lift = (Platform)new Platform().initWithWorld(world, new CGPoint(100, 0), 200, 300, null);
		lift.setOwner(tower);

		// A tower of no special type counts as plugged, the only kind with a perfect window.
		Assert.Equal(TowerType.kTowerTypePlugged, tower.Type);
		// 30% of a 200 wide lift at x 100, centred: 170 to 230.
		Assert.Equal(170f, lift.getLeftPerfectBound(), 3);
		Assert.Equal(230f, lift.getRightPerfectBound(), 3);

		Recorder recorder = new Recorder();
		NSNotificationCenter.defaultCenter().addObserver(recorder, new SEL("landed"), "LANDED_ON_TOWER", null);
		tower.playerLanded();
		NSNotificationCenter.defaultCenter().removeObserver(recorder);
		Assert.Same(tower, recorder.tower);
	}
}
