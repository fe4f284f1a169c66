/*
 * Each test builds a fresh layer with one tower under the player, lets 60 frames pass for it to
 * land, then calls the layer directly; Dispose takes the layer off the stage even when an
 * assertion fails.
 */
using cocos2d;
using Framework2D;
using Xunit;

// The rules a run rests on, through the game layer's own entry points (a left tap's notifyPlayerJump)
// and contacts.
public class RunRulesTests : System.IDisposable
{
	public void Dispose() { GameWorld.End(); }

	/// <summary>
	/// Notification observer that only counts how many times its seen selector was called.
	/// </summary>
	public class Counter : NSObject
	{
		public int count;
		public void seen(NSNotification notification) { count++; }
	}

	[Fact]
	public void TapJumpsFromTheGroundDoubleJumpsOnceInTheAirThenDoesNothingUntilLanding()
	{
		GameLayer layer = GameWorld.New();
		Player player = layer.Player;
		GameWorld.Tower(-200, 100 * @global.GUTL(), 150);
		GameWorld.Frames(60);
		Assert.Equal(PlayerState.kPlayerRunning, player.State);
		float force = GlobalVariables.sharedGlobalVariables().JumpForce;

		layer.notifyPlayerJump();
		Assert.Equal(PlayerState.kPlayerJumping, player.State);
		// A jump sets the vertical velocity to the jump force, on the ground here and again in the
		// air below.
		Assert.Equal(force, player.Body.GetLinearVelocity().Y);
		// Near the top of the jump (15 m/s against 30 m/s²), a second tap jumps again.
		GameWorld.Frames(30);
		layer.notifyPlayerJump();
		Assert.Equal(PlayerState.kPlayerDoubleJumping, player.State);
		Assert.Equal(force, player.Body.GetLinearVelocity().Y);
		GameWorld.Frames(10);
		PlayerState state = player.State;
		float vy = player.Body.GetLinearVelocity().Y;
		// A third tap in the air changes neither the state nor the vertical velocity.
		layer.notifyPlayerJump();
		Assert.Equal(state, player.State);
		Assert.Equal(vy, player.Body.GetLinearVelocity().Y);

		// Landing gives the jump back.
		int frames = 0;
		// Bounded at 300 frames so a player who never lands fails the next assertion instead of
		// looping forever.
		while (player.State != PlayerState.kPlayerRunning && frames++ < 300)
			GameWorld.Frames(1);
		layer.notifyPlayerJump();
		Assert.Equal(PlayerState.kPlayerJumping, player.State);
	}

	[Fact]
	public void HazardKillsThePlayerOnceAndTheDeadPlayerTakesNoInput()
	{
		GameLayer layer = GameWorld.New();
		Player player = layer.Player;
		GameWorld.Tower(-200, 100 * @global.GUTL(), 150);
		layer.createCoinAt(new CGPoint(600, 190), CoinValue.kCoinValueHazard);
		Counter deaths = new Counter();
		NSNotificationCenter.defaultCenter().addObserver(deaths, new SEL("seen"), "DIE_TRUE", null);
		int frames = 0;
		while (!player.isDead() && frames++ < 300)
			GameWorld.Frames(1);
		Assert.Equal(PlayerState.kPlayerDying, player.State);
		Assert.Equal(0, player.NumCoins);
		float x = player.Position.x;
		// One more frame after dying shows the death was posted once and the player no longer
		// moves.
		GameWorld.Frames(1);
		NSNotificationCenter.defaultCenter().removeObserver(deaths);
		Assert.Equal(1, deaths.count);
		Assert.Equal(x, player.Position.x);
		Assert.False(player.canAcceptInput());
	}
}
