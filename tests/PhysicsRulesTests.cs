using cocos2d;
using Framework2D;
using Xunit;

// Box2D through the game's own classes: the player, a tower's lift and coins in a running game layer,
// stepped by its tick (world step, contact manager, object updates).
public class PhysicsRulesTests : System.IDisposable
{
	public void Dispose() { GameWorld.End(); }

	[Fact]
	public void PlayerStaysLandedOnALiftAndIsCarriedUpWhenItRises()
	{
		GameLayer layer = GameWorld.New();
		Player player = layer.Player;
		Platform lift = GameWorld.Tower(-200, 100 * @global.GUTL(), 150).Platform;
		GameWorld.Frames(60);
		Assert.Same(lift, player.attachedPlatform());
		float y = player.Position.y;
		for (int i = 0; i < 120; i++)
		{
			GameWorld.Frames(1);
			Assert.Equal(PlayerState.kPlayerRunning, player.State);
			Assert.Same(lift, player.attachedPlatform());
			Assert.Equal(y, player.Position.y, 1);
		}

		// What a tap on the right does: the lift under the player rises at platformSpeed (3 m/s now).
		layer.notifyPlatformsGravityChanged();
		float above = player.Position.y - lift.Position.y;
		for (int i = 0; i < 30; i++)
		{
			GameWorld.Frames(1);
			Assert.Equal(PlayerState.kPlayerRunning, player.State);
			Assert.Same(lift, player.attachedPlatform());
			Assert.Equal(above, player.Position.y - lift.Position.y, 1);
		}
		Assert.InRange(player.Position.y - y, @global.METER_TO_LOCAL(1.4f), @global.METER_TO_LOCAL(1.6f));
	}

	[Fact]
	public void APassedCoinAddsItsValueOnce()
	{
		GameLayer layer = GameWorld.New();
		Player player = layer.Player;
		GameWorld.Tower(-200, 100 * @global.GUTL(), 150);
		// A silver coin's value is the number of coins it adds.
		layer.createCoinAt(new CGPoint(600, 190), CoinValue.kCoinValueSilver);
		int frames = 0;
		while (player.getLeftBound() < 600 && frames++ < 300)
			GameWorld.Frames(1);
		GameWorld.Frames(20);
		Assert.Equal(2, player.NumCoins);
	}
}
