using cocos2d;
using Framework2D;
using Xunit;

// Box2D through the game's own classes: the player, a tower's lift and coins in a running game layer,
// stepped by its tick (world step, contact manager, object updates).
public class PhysicsRulesTests : System.IDisposable
{
	public void Dispose() { GameWorld.End(); }

	// A coin that counts the contacts the game's contact manager hands it.
	public class CountingCoin : Coin
	{
		public int added, removed;
		public override void addContact(RealB2Contact contact) { added++; base.addContact(contact); }
		public override void removeContact(RealB2Contact contact) { removed++; base.removeContact(contact); }
	}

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
	public void CoinSensorReportsThePlayerOnceAndEndsWhenItLeavesAddingItsValue()
	{
		GameLayer layer = GameWorld.New();
		Player player = layer.Player;
		GameWorld.Tower(-200, 100 * @global.GUTL(), 150);
		// The kind createCoins gives at full difficulty: the coinValue track reads 2 there.
		CoinValue value = (CoinValue)(int)GlobalVariables.sharedGlobalVariables().getGameValue("coinValue", 300f, true, false);
		Assert.Equal(CoinValue.kCoinValueSilver, value);
		CountingCoin coin = (CountingCoin)layer.createCoinAt(new CGPoint(600, 190), value, typeof(CountingCoin));
		int frames = 0;
		while (player.getLeftBound() < 600 && frames++ < 300)
		{
			GameWorld.Frames(1);
			Assert.True(coin.added <= 1);
		}
		Assert.Equal(1, coin.added);
		Assert.Equal(0, coin.removed);
		Assert.Equal(2, player.NumCoins);
		GameWorld.Frames(20);
		Assert.Equal(1, coin.added);
		Assert.Equal(1, coin.removed);
		Assert.Equal(2, player.NumCoins);
	}
}
