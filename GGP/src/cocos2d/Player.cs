/*
 * Runs the player character as a Box2D body whose body type and velocity are driven by a state
 * machine, with animation nodes drawn at the body position plus an offset. changePlayerStateTo is
 * the one entry point for state changes: it refuses some transitions and runs each state's entry
 * actions (animation, sound, body type, warp targets). update does the per-frame work of the
 * current state, and renretixAnimationEnded moves the state on when an animation finishes. While
 * rolling or boosting, the body is kinematic and is moved by warps or set velocities, so
 * checkKinematicCollisions finds coins and hazards with an AABB query. Deaths go through die(),
 * which revives while lives remain, and a revive then enters the same boost sequence as
 * startBoostingTillXIs.
 */
namespace cocos2d
{
	using Microsoft.Xna.Framework;

	using Box2D.XNA;
	using System;

	public class Player : PhysicsObject, RENRETIXAnimationProtocol
	{
		/// <summary>
		/// Of the constants below, only the roll and rise-to-boost durations, the arms level and
		/// BOOST_SPEED are read in this class.
		/// </summary>
		private const float PLAYER_X_SPEEED = 5f;
		private const float PLAYER_Y_SPEEED = 0f;
		private const float PLAYER_HOP_SPEED = 6f;
		private const float PLAYER_HOP_ANIM_DURATION = 1f;
		private const float PLAYER_ROLL_ANIM_DURATION = 0.3f;
		private const float PLAYER_REVIVE_ANIM_DURATION = 1.5f;
		private const float PLAYER_RISE_TO_BOOST_ANIM_DURATION = 0.55f;
		private const float PLAYER_BOOST_ANIM_DURATION = 5.5f;
		/// <summary>
		/// Fraction of the player's height taken as arm level. attachToPlatform compares it with a
		/// platform's top to choose between rolling onto the platform and dying.
		/// </summary>
		private const float PLAYER_ARMS_LEVEL = 0.85f;
		/// <summary>
		/// Horizontal velocity in the boost loop. It is also the starting value that the
		/// kPlayerBoostEnd case of update lerps down to the running speed.
		/// </summary>
		private const float BOOST_SPEED = 100f;

		/// <summary>
		/// Local width scaled by IPTL. It sets ContentSize and the half-extent of the body box and
		/// the magnet sensor.
		/// </summary>
		private static float PLAYER_WIDTH {
			get {
				return 43f * @global.IPTL ();
			}
		}

		private static float PLAYER_HEIGHT {
			get {
				return 86f * @global.IPTL ();
			}
		}

		/// <summary>
		/// Already converted with LOCAL_TO_METER, so it is used directly as a body Y coordinate
		/// when rising to boost or reviving to boost.
		/// </summary>
		private static float BOOST_MAX_HEIGHT {
			get {
				return @global.LOCAL_TO_METER (16f * @global.GUTL ());
			}
		}

		/// <summary>
		/// Distance below the top of the window at which the best-distance marker sits, before zoom
		/// correction.
		/// </summary>
		private static float BEST_DISTANCE_Y_TOP {
			get {
				return 50f * @global.IPTL ();
			}
		}

		/// <summary>
		/// Velocity returned by updateSpeed at creation and on every settings change;
		/// restoreInitialSpeed puts it back on the body.
		/// </summary>
		protected Vector2 _initialSpeed;
		protected int _numCoins;
		protected RENRETIXAnimationNode _playerAnimNode;
		protected CCTexture2D _playerTexture;
		protected RENRETIXAnimationNode _sfxDeathAnim;
		protected GravitySuit _suit;
		/// <summary>
		/// _isAttached and _attachedPlatform are set by attachToPlatform and cleared by
		/// detachFromPlatform. Rolling, calcPlatformLandingPos and detaching from a roll all read
		/// _attachedPlatform without a null check.
		/// </summary>
		protected bool _isAttached;
		protected Platform _attachedPlatform;
		protected PlayerState _playerState;
		/// <summary>
		/// Local position saved on entering kPlayerPrepareBoost, so the sprite can be held at that
		/// height while the body rises.
		/// </summary>
		protected CGPoint _animInitPos;
		/// <summary>
		/// Sensor fixture added by activateMagnetWithReach. A non-null value is how hasMagnet and
		/// checkKinematicCollisions tell that the magnet is active.
		/// </summary>
		protected b2Fixture _magnet;
		protected float _magnetReach;
		protected int _numLives;
		/// <summary>
		/// Warp start, end and finish time for rolling and the rise to boost. Start and end are in
		/// meters at first, but the kPlayerBoosting case overwrites _warpStartPos.X with a local x
		/// that the later boost cases compare against base.Position.x.
		/// </summary>
		protected Vector2 _warpStartPos;
		protected Vector2 _warpEndPos;
		protected float _warpTimer;
		protected float _boostEndingX;
		protected float _boostLength;
		/// <summary>
		/// Added to the body position to place _playerAnimNode. playAnimationWithName resets it to
		/// zero, and several states set it every frame.
		/// </summary>
		protected CGPoint _animOffset;
		/// <summary>
		/// Offset captured when the rise to boost ends. The boost-waiting and landing-dock cases
		/// lerp from it to zero as x moves from _warpStartPos.X to getBoostBrakeX.
		/// </summary>
		protected CGPoint _offsetToInterpolate;
		protected float _timeToNextStep;
		protected b2Body _supportBody;
		protected TravelType _travelType;
		/// <summary>
		/// Gate for jump(). It is set back to true on init, landing, rolling and revive, and every
		/// change is broadcast as a CAN_JUMP notification.
		/// </summary>
		protected bool _canJump;
		/// <summary>
		/// Zero means no boost loop sound is playing. kPlayerBoostEnd stops the sound and resets
		/// this to zero, so the waiting state can tell whether it must start the loop itself.
		/// </summary>
		protected int _boostSoundId;
		protected int _footstepSoundId;
		/// <summary>
		/// Time of the last footstep sound, used to space footsteps by distance run.
		/// </summary>
		protected float _footstepTime;
		protected CCSprite _bestDistanceMarker;
		protected CCSprite _bestDistanceCharacter;
		protected CCSprite _bestDistanceLine;
		protected CCLabelTTF _bestLabel;

		// Properties

		public int NumCoins { get { return numCoins ();} }
		/// <summary>
		/// Each public property below forwards to a lowercase method that returns the backing
		/// field.
		/// </summary>
		public int numCoins() { return _numCoins; }

		public int NumLives { get { return numLives ();} }
		public int numLives() { return _numLives; }

		public b2Fixture Magnet { get { return magnet ();} }
		public b2Fixture magnet() { return _magnet; }

		public PlayerState State { get { return state ();} }
		public PlayerState state() { return _playerState; }

		public TravelType TravelType { get { return travelType ();} }
		public TravelType travelType() { return _travelType; }

		/// <summary>
		/// Counts falling-to-die as dead as well as dying and dead. canDie and die() depend on this
		/// through IsDead.
		/// </summary>
		public bool isDead()
		{
			return _playerState == PlayerState.kPlayerDead || _playerState == PlayerState.kPlayerDying || _playerState == PlayerState.kPlayerFallingToDie;
		}

		/* Create Objects */
 
		public void createBodyAt(CGPoint pos)
		{
			// The body
			b2BodyDef bodyDef = new b2BodyDef();
			// The body is created dynamic. Rolling, reviving and boosting later switch it to
			// kinematic through turnToKinematicAndStop.
			bodyDef.type = b2BodyType.b2_dynamicBody;
			// pos is in local units and is converted to meters for Box2D.
			bodyDef.position = new Vector2( @global.LOCAL_TO_METER(pos.x), @global.LOCAL_TO_METER(pos.y) );

			// The shape
			b2PolygonShape shape = new b2PolygonShape();
			var fixtureDef = new b2FixtureDef();
			fixtureDef.shape = shape;
			// The box's center is shifted up by half the height, so the body origin sits at the
			// player's feet. This matches getDownBound returning Position.y and getUpBound
			// returning Position.y plus the height.
			shape.SetAsBox( @global.LOCAL_TO_METER(PLAYER_WIDTH) / 2.0f, @global.LOCAL_TO_METER(PLAYER_HEIGHT) / 2.0f, new Vector2(0, @global.LOCAL_TO_METER(PLAYER_HEIGHT / 2.0f)), 0.0f );

			// Needs world to be set first, as initWithWorld does before calling this.
			body_ = world.CreateBody(bodyDef);
			body_.CreateFixture(fixtureDef);

			// Recomputes mass from the fixture just added, so later setDensity changes in
			// valuesChanged have a shape to act on.
			body_.ResetMassData();

			// We will need this reference when doing the collision detection
			body_.SetUserData(this);

			// We don't need the body to rotate, it is basically a rectangle
			body_.SetAngularDamping(0.0f);
			// With fixed rotation, contacts never tilt the box, so the sprite can be drawn upright
			// at the body position.
			body_.SetFixedRotation(true);

			// Sets this body's collision category and mask through the inherited setCategory.
			setCategory (4, 65535);

			// updateSpeed needs body_, so it has to run after CreateBody. _playerAnimNode is still
			// null at this point, so only the velocity is set.
			_initialSpeed = updateSpeed();

			_magnet = null;
		}

		/* Notifications */

		public void registerForNotifications()
		{
			// Register notifications
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("valuesChanged"), "DefaultVariablesChanged", null);
		}

		/// <summary>
		/// Setup order matters: the body must exist before changePlayerStateTo(kPlayerRunning) can
		/// turn it dynamic, and GameLayer must already exist because changeTravelTypeTo and the
		/// front-layer adds use it. Returns this even when base.init() returns null.
		/// </summary>
		public virtual object initWithWorld(b2World w, CGPoint pos, object d)
		{
			if(base.init() != null) {
				world = w;
				@delegate = d;

				_numCoins = 0;

				// set properties
				ContentSize = new CGSize(PLAYER_WIDTH, PLAYER_HEIGHT);
				Position = pos;

				// create body
				createBodyAt(pos);

				// listen to value changes
				registerForNotifications();

				// set state
				changePlayerStateTo(PlayerState.kPlayerRunning);

				// Create player animation
				_suit = (GravitySuit)new GravitySuit().init();
				// The suit is a child of this node. update moves it to the animation node's
				// position every frame.
				addChild(_suit);

				// create the player animation
				_playerAnimNode = RENRETIXAnimationNode.node().retain();
				// Added to the game layer's front layer, not to this node, and positioned by hand
				// in update from the body position plus _animOffset.
				Manager.sharedManager().GameLayer.FrontLayer.addChild(_playerAnimNode, 100000);

				// create animations
				_playerTexture = ((ImageResource)ResourceManager.sharedResourceManager().getResource(Utils.inGameSuitTextureNameFromSuitId((SuitId)Savegame.sharedSavegame().SuitId))).Texture;
				_playerAnimNode.Texture = _playerTexture;
				// With the delegate set, renretixAnimationEnded on this object drives the state
				// changes that happen when an animation ends.
				_playerAnimNode.Delegate = this;

				// create the sfx animation
				_sfxDeathAnim = RENRETIXAnimationNode.node().retain();
				Manager.sharedManager().GameLayer.FrontLayer.addChild(_sfxDeathAnim, 100000);

				// create animations
				_sfxDeathAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("SFX")).Texture;
				// Death effects play on their own node so they stay visible after dieByHazard and
				// the other death methods hide _playerAnimNode. When this node's animation ends in
				// the dying state, the player becomes dead.
				_sfxDeathAnim.Delegate = this;

				// initial anim offset
				_animOffset = CGPoint.Zero;

				// set initial state
				changeTravelTypeTo(TravelType.kTravelTypeLift);

				// Jumping is allowed from the start, and listeners are told so.
				_canJump = true;

				NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(true));

				_bestDistanceMarker = null;
			}

			return this;
		}

		/// <summary>
		/// Tears down everything initWithWorld created: the suit, both animation nodes (detached
		/// and with delegates cleared so no further end callbacks arrive), the best-distance
		/// sprites and the notification observer.
		/// </summary>
		public override void prepareDeletion() {

			if(_suit != null) { _suit.prepareDeletion(); }
			@global.SAFE_RELEASE_VAR<GravitySuit>(ref _suit, false);

			if(_playerAnimNode != null) {
				_playerAnimNode.removeFromParentAndCleanup(true);
			}
			if(_playerAnimNode != null) { _playerAnimNode.Delegate = null; }
			if(_playerAnimNode != null) { _playerAnimNode.Visible = false; }
			@global.SAFE_RELEASE_VAR<RENRETIXAnimationNode>(ref _playerAnimNode, false);

			if(_sfxDeathAnim != null) {
				_sfxDeathAnim.removeFromParentAndCleanup(true);
			}
			if(_sfxDeathAnim != null) { _sfxDeathAnim.Delegate = null; }
			@global.SAFE_RELEASE_VAR<RENRETIXAnimationNode>(ref _sfxDeathAnim, false);

			destroyBestDistanceMarker();

			// remove all notifications
			NSNotificationCenter.defaultCenter().removeObserver(this);
			_magnet = null;

			cleanup();
		}

		/// <summary>
		/// Runs prepareDeletion before the base teardown, so the null checks there also cover the
		/// case where it has already been called.
		/// </summary>
		public override void dealloc()
		{
			prepareDeletion();
			base.dealloc();
		}

		/// <summary>
		/// Builds four front-layer sprites for the best distance: a box at bestDistance times GUTL
		/// on x, near the top of the screen, and a robot icon, a vertical line and a label, all
		/// placed relative to that box. Only call this when _bestDistanceMarker is null, as update
		/// does, or the old sprites stay on the layer.
		/// </summary>
		public void createBestDistanceMarker()
		{
			_bestDistanceMarker = CCSprite.spriteWithSpriteFrameName("BestBox.png");
			Manager.sharedManager().GameLayer.FrontLayer.addChild(_bestDistanceMarker, 2);
			// best distance position
			int playerX = Savegame.sharedSavegame().bestDistance();
			_bestDistanceMarker.Position = new CGPoint(playerX * @global.GUTL(), Utils.winSize().height - BEST_DISTANCE_Y_TOP);
			_bestDistanceMarker.Visible = true;
			_bestDistanceMarker.AnchorPoint = new CGPoint(0.5f, 0.5f);

			_bestDistanceCharacter = CCSprite.spriteWithSpriteFrameName("BestBoxRobot.png");
			Manager.sharedManager().GameLayer.FrontLayer.addChild( _bestDistanceCharacter, 2);
			// The robot sits to the right of the box, with its anchor on its left edge, 0.55 of
			// the box width from the box's center.
			_bestDistanceCharacter.Position = new CGPoint(_bestDistanceMarker.Position.x + _bestDistanceMarker.ContentSize.width * 0.55f,
			                                             _bestDistanceMarker.Position.y - _bestDistanceCharacter.ContentSize.height * 0.3f);
			_bestDistanceCharacter.Visible = true;
			_bestDistanceCharacter.AnchorPoint = new CGPoint(0.0f, 0.5f);

			_bestDistanceLine = CCSprite.spriteWithSpriteFrameName("BestLine.png");
			Manager.sharedManager().GameLayer.FrontLayer.addChild( _bestDistanceLine, 2);
			_bestDistanceLine.Position = new CGPoint(_bestDistanceMarker.Position.x, _bestDistanceMarker.Position.y - _bestDistanceMarker.ContentSize.height * 0.4f);
			_bestDistanceLine.Visible = true;
			// CCSprite.position is by default at the center of the sprite. we'll put it top center
			_bestDistanceLine.AnchorPoint = new CGPoint(0.5f, 1.0f);

			_bestLabel = CCLabelTTF.labelWithString(@global.GET_TEXT("inGame_best"), "BlairITC-Bold.ttf", 28f * @global.IPTL());
			_bestLabel.AnchorPoint = new CGPoint(0.5f, 0.5f);
			_bestLabel.Position = new CGPoint(_bestDistanceLine.Position.x, _bestDistanceMarker.Position.y);
			Manager.sharedManager().GameLayer.FrontLayer.addChild(_bestLabel, 2);
		}

		/// <summary>
		/// All four sprites are created together, so checking the box alone is enough to decide
		/// whether to remove the rest.
		/// </summary>
		public void destroyBestDistanceMarker()
		{

			if(_bestDistanceMarker != null) {
				_bestDistanceMarker.removeFromParentAndCleanup(true);
				_bestDistanceMarker = null;

				_bestDistanceCharacter.removeFromParentAndCleanup(true);
				_bestDistanceCharacter = null;

				_bestDistanceLine.removeFromParentAndCleanup(true);
				_bestDistanceLine = null;

				_bestLabel.removeFromParentAndCleanup(true);
				_bestLabel = null;
			}
		}

		/// <summary>
		/// The front layer is zoomed, so each sprite is scaled by 1/zoom to keep its on-screen
		/// size. For example, a zoom of 0.5 gives a scale of 2. The y positions are recomputed from
		/// 1/zoomY so the marker stays near the top edge, and the x positions are kept.
		/// </summary>
		public void updateBestDistanceMarker()
		{
			var zoomY = Manager.sharedManager().GameLayer.ZoomFactorY;
			var zoom = Manager.sharedManager().GameLayer.ZoomFactor;

			_bestDistanceMarker.setScale(1 / zoom);
			_bestDistanceCharacter.setScale(1 / zoom);
			_bestDistanceLine.setScale(1 / zoom);
			_bestLabel.setScale(1 / zoom);

			_bestDistanceMarker.Position = new CGPoint(_bestDistanceMarker.Position.x, (Utils.winSize().height - BEST_DISTANCE_Y_TOP) * (1 / zoomY));
			_bestDistanceCharacter.Position = new CGPoint(_bestDistanceCharacter.Position.x, _bestDistanceMarker.Position.y - _bestDistanceCharacter.ContentSize.height * 0.3f);
			_bestDistanceLine.Position = new CGPoint(_bestDistanceLine.Position.x, _bestDistanceMarker.Position.y - _bestDistanceMarker.ContentSize.height * 0.4f);
			_bestLabel.Position = new CGPoint(_bestDistanceLine.Position.x, _bestDistanceMarker.Position.y);
		}

		/// <summary>
		/// The new x velocity is read from the playerXSpeed curve at the current difficulty time,
		/// and the body's y velocity is kept. The run animation speed is that speed divided by the
		/// curve's value at time 0, so a curve giving 7.5 now and 5 at time 0 plays the run at 1.5
		/// times its normal rate.
		/// </summary>
		public Vector2 updateSpeed() {
			// need to check if method is called before body is initialised
			if( body_ == null ) return new Vector2(0f, 0f);

			// the speed of the player increases with the game's difficulty
			float time = Manager.sharedManager().GameLayer.DifficultyTime;
			// Only the y component is used, so vertical motion from jumps or falls survives this
			// call.
			Vector2 velocity = body_.GetLinearVelocity();
			// hack: ignore difficultyXLinearity if tutorial hasn't been shown.
        	// this will prevent startup chasm from failing at higher difficulty levels
			if( !Savegame.sharedSavegame().ShowedTutorial ) {
				time = 0.0f;
			}
			var newSpeed = new Vector2(GlobalVariables.sharedGlobalVariables().getGameValue("playerXSpeed", time), velocity.Y);
			body_.SetLinearVelocity(newSpeed);

			// animate run
			if(_playerAnimNode != null) {
				_playerAnimNode.Speed = newSpeed.X / GlobalVariables.sharedGlobalVariables().getGameValue("playerXSpeed", 0);
			}

			return newSpeed;
		}

		/// <summary>
		/// Observer for DefaultVariablesChanged, registered by selector name in
		/// registerForNotifications. It expects the user info to hold the playerDensity,
		/// playerRestitution and playerFriction keys, then recomputes and stores the initial speed.
		/// </summary>
		public void valuesChanged(NSNotification notification)
		{
			// get dict
			NSDictionary info = notification.UserInfo;

			// set vars
			this.setDensity(info.objectForKey( "playerDensity" ).floatValue());
			this.setRestitution(info.objectForKey( "playerRestitution" ).floatValue());
			this.setFriction(info.objectForKey( "playerFriction" ).floatValue());

			// update speed
			_initialSpeed = updateSpeed();
		}

		/* Logic */

		public void printStateName(PlayerState state)
		{
			// Every case is empty, so this call has no effect.
			switch(state) {
			case PlayerState.kPlayerRunning: break;
			case PlayerState.kPlayerLanding: break;
			case PlayerState.kPlayerJumping: break;
			case PlayerState.kPlayerDoubleJumping: break;
			case PlayerState.kPlayerFalling: break;
			case PlayerState.kPlayerRolling: break;
			case PlayerState.kPlayerDying: break;
			case PlayerState.kPlayerRevivingToBoost: break;
			case PlayerState.kPlayerReviving: break;
			case PlayerState.kPlayerPrepareBoost: break;
			case PlayerState.kPlayerBoosting: break;
			case PlayerState.kPlayerBoostingToLandingDock: break;
			case PlayerState.kPlayerBoostingWaitingForLandingDock: break;
			case PlayerState.kPlayerBoostEnd: break;
			case PlayerState.kPlayerDead: break;
			case PlayerState.kPlayerFallingToDie: break;
			}
		}

		// jumping & sliding logic
		public void turnToKinematicAndStop(bool stop) {
			if( body_ != null) {
				Vector2 currVelocity = body_.GetLinearVelocity();
				body_.SetType(b2BodyType.b2_kinematicBody);
				if (stop) {
					body_.SetLinearVelocity(new Vector2(0f, 0f));
				} else {
					body_.SetLinearVelocity(currVelocity);
				}
			}
		}

		public void turnToKinematicAndStop() {
			turnToKinematicAndStop(true);
		}

		/// <summary>
		/// Gives the body back to the simulation with whatever velocity it has. Callers such as the
		/// jumping and falling cases call updateSpeed before or after this.
		/// </summary>
		public void turnToDynamicAndContinue() {
			if( body_ != null ) {
				body_.SetType( b2BodyType.b2_dynamicBody );
			}
		}

		/// <summary>
		/// Boosting starts braking 48 GUTL before the boost's end x. From there the kPlayerBoostEnd
		/// case of update lerps the speed down to the running speed.
		/// </summary>
		public float getBoostBrakeX() {
			return _boostEndingX - 48 * @global.GUTL();
		}

		/* Animations */

		public void setupBoostLoop() {
			// change suit anim
			_suit.changeSuitStateTo(SuitState.kSuitBoosting);
			// playAnimationWithName zeroes _animOffset. The kPlayerBoosting case therefore saves
			// and restores the offset around this call.
			playAnimationWithName("boostFlight");

			if(body_ != null) {
				body_.SetLinearVelocity(new Vector2(BOOST_SPEED, 0.0f));
			}
		}

		// change player state
		public void changeTravelTypeTo(TravelType type) {
			_travelType = type;

			// NOTIFY SLIDING STATE CHANGED
			Manager.sharedManager().GameLayer.playerTravelTypeChangedTo(type);
		}

		/// <summary>
		/// reachedMaxHeight and setFalling are thin wrappers for callers elsewhere that only need
		/// to request a state.
		/// </summary>
		public void reachedMaxHeight() {
			changePlayerStateTo(PlayerState.kPlayerReachedMaxHeight);
		}
		public void setFalling() {
			changePlayerStateTo(PlayerState.kPlayerFalling);
		}

		/// <summary>
		/// Guard rules: from dying, only dead is accepted, and from reviving, only
		/// reviving-to-boost is accepted. Other requests are dropped silently, so a second death or
		/// jump during a revive does nothing.
		/// </summary>
		public void changePlayerStateTo(PlayerState state) {
			// a dying player can only end up dead
			if(_playerState == PlayerState.kPlayerDying && state != PlayerState.kPlayerDead) return;
			// a reviving player can only go on to the boost
			if(_playerState == PlayerState.kPlayerReviving && state != PlayerState.kPlayerRevivingToBoost) return;

			// Max height is a side state. It only restores a dynamic body and the run animation
			// when not already running, then returns before the exit handling and the entry switch
			// below.
			if(state == PlayerState.kPlayerReachedMaxHeight) {
				if(_playerState != PlayerState.kPlayerRunning) {
					turnToDynamicAndContinue();
					playAnimationWithName("run");
				}
				_playerState = PlayerState.kPlayerReachedMaxHeight;
				return;
			}

			if(_playerState == PlayerState.kPlayerRolling && state == PlayerState.kPlayerRunning && _attachedPlatform != null) {
				// stop vertical movement when the roll ends on a platform
				Vector2 rollVelocity = body_.GetLinearVelocity();
				body_.SetLinearVelocity(new Vector2(rollVelocity.X, 0f));
			} else if(_playerState == PlayerState.kPlayerBoostEnd) {
				NSNotificationCenter.defaultCenter().postNotificationName("BOOST_END", null);
			}

			// The previous state is kept so the falling case can choose its animation and
			// max-height exit can be detected.
			PlayerState previousState = _playerState;
			_playerState = state;

			// Leaving max height gives the body the platformSpeed curve value as its y velocity,
			// with x kept. It goes through Manager's Player rather than body_ directly.
			if(previousState == PlayerState.kPlayerReachedMaxHeight) {
				// leaving max height: move along with the platforms again
				float time = Manager.sharedManager().GameLayer.DifficultyTime;
				float platformSpeed = GlobalVariables.sharedGlobalVariables().getGameValue("platformSpeed", time);
				Vector2 playerVelocity = Manager.sharedManager().GameLayer.Player.body().GetLinearVelocity();
				Manager.sharedManager().GameLayer.Player.body().SetLinearVelocity(new Vector2(playerVelocity.X, platformSpeed));
			}

			switch(_playerState) {
			case PlayerState.kPlayerRunning:
				turnToDynamicAndContinue();
				playAnimationWithName("run");
				break;
			// Rolling warps the body's y onto the platform top over PLAYER_ROLL_ANIM_DURATION. The
			// body is made kinematic but keeps its velocity, and jumping is enabled again.
			case PlayerState.kPlayerRolling:
				playAnimationWithName("roll");
				SoundUtils.sharedSoundUtils().playEffect("roll");
				// warp towards the platform while rolling
				_warpStartPos = new Vector2(@global.LOCAL_TO_METER(base.Position.x), @global.LOCAL_TO_METER(base.Position.y));
				_warpTimer = Manager.sharedManager().GameLayer.CurrentTime + PLAYER_ROLL_ANIM_DURATION;
				_warpEndPos = calcPlatformLandingPos();
				turnToKinematicAndStop(false);
				updateSpeed();
				NSNotificationCenter.defaultCenter().postNotificationName("LIFT_ROLL", null);
				_canJump = true;
				NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(true));
				break;
			case PlayerState.kPlayerJumping:
				SoundUtils.sharedSoundUtils().playEffect("jump");
				updateSpeed();
				turnToDynamicAndContinue();
				playAnimationWithName("jumpLow");
				changeTravelTypeTo(TravelType.kTravelTypeAir);
				break;
			case PlayerState.kPlayerDoubleJumping:
				// For two suit ids, the double-jump sound is skipped.
				if(Savegame.sharedSavegame().SuitId != 5 && Savegame.sharedSavegame().SuitId != 4) {
					SoundUtils.sharedSoundUtils().playEffect("doubleJump");
				}
				updateSpeed();
				turnToDynamicAndContinue();
				playAnimationWithName("doublejump");
				changeTravelTypeTo(TravelType.kTravelTypeAir);
				break;
			// Entering falling from running or max height plays ledgeFall. When that animation
			// ends, renretixAnimationEnded requests falling again, and since the previous state is
			// now falling, the plain fall animation plays.
			case PlayerState.kPlayerFalling:
				// falling off a ledge has its own animation
				if(previousState == PlayerState.kPlayerRunning || previousState == PlayerState.kPlayerReachedMaxHeight) {
					playAnimationWithName("ledgeFall");
				} else {
					playAnimationWithName("fall");
				}
				updateSpeed();
				turnToDynamicAndContinue();
				break;
			case PlayerState.kPlayerLanding:
				playAnimationWithName("land");
				changeTravelTypeTo(TravelType.kTravelTypeLift);
				_canJump = true;
				NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(true));
				break;
			// The body stops in place as kinematic. The revive animation ending moves the player
			// on to kPlayerRevivingToBoost, the only state the guard above allows from here.
			case PlayerState.kPlayerReviving:
				turnToKinematicAndStop();
				playAnimationWithName("revive");
				_suit.changeSuitStateTo(SuitState.kSuitReviving);
				break;
			case PlayerState.kPlayerRevivingToBoost:
				// place the player at boost height
				Vector2 bodyPos = body_.GetPosition();
				body_.SetTransform(new Vector2(bodyPos.X, BOOST_MAX_HEIGHT), 0f);
				_suit.changeSuitStateTo(SuitState.kSuitPreparingToBoost);
				playAnimationWithName("reviveBoost");
				break;
			// Sets up a warp that keeps x and moves y to BOOST_MAX_HEIGHT over
			// PLAYER_RISE_TO_BOOST_ANIM_DURATION. The update case moves the body along it and
			// switches to boosting once _warpTimer has passed.
			case PlayerState.kPlayerPrepareBoost:
				_animInitPos = base.Position;
				turnToKinematicAndStop();
				// rise to boost height
				_warpStartPos = new Vector2(@global.LOCAL_TO_METER(base.Position.x), @global.LOCAL_TO_METER(base.Position.y));
				_warpEndPos = _warpStartPos;
				_warpEndPos.Y = BOOST_MAX_HEIGHT;
				_warpTimer = Manager.sharedManager().GameLayer.CurrentTime + PLAYER_RISE_TO_BOOST_ANIM_DURATION;
				_suit.changeSuitStateTo(SuitState.kSuitPreparingToBoost);
				playAnimationWithName("boostStart");
				SoundUtils.sharedSoundUtils().playEffect("reviveStart");
				break;
			case PlayerState.kPlayerBoosting:
				// _warpTimer now marks the start of boosting. update leaves this state one second
				// later.
				_warpTimer = Manager.sharedManager().GameLayer.CurrentTime;
				_boostSoundId = SoundUtils.sharedSoundUtils().playEffect("boostLoop", 1f, true);
				// keep the current anim offset
				CGPoint savedOffset = _animOffset;
				setupBoostLoop();
				_animOffset = savedOffset;
				break;
			case PlayerState.kPlayerBoostingWaitingForLandingDock:
				// Starts the loop sound only if none is playing. After a revive, boosting is
				// skipped and this state is entered directly, so this is where that path's loop
				// sound starts.
				if(_boostSoundId == 0) {
					_boostSoundId = SoundUtils.sharedSoundUtils().playEffect("boostLoop", 1f, true);
				}
				break;
			case PlayerState.kPlayerBoostEnd:
				_suit.changeSuitStateTo(SuitState.kSuitBoostEnd);
				SoundUtils.sharedSoundUtils().stopEffect(_boostSoundId);
				_boostSoundId = 0;
				playAnimationWithName("boostEnd");
				SoundUtils.sharedSoundUtils().playEffect("boostEnd");
				break;
			case PlayerState.kPlayerFallingToDie:
				playAnimationWithName("fall");
				turnToDynamicAndContinue();
				break;
			}
		}

		/// <summary>
		/// Per-frame work. base.update runs first, then the animation node is placed at the body
		/// position plus _animOffset, and the suit follows that visual position last so it matches
		/// any offset this frame's state set.
		/// </summary>
		public override void update()
		{
			// set position
			base.update();
			_playerAnimNode.Position = NSObject.ccpAdd(base.Position, _animOffset);

			float currTime = Manager.sharedManager().GameLayer.CurrentTime;

			// player fell below the screen
			if (getUpBound() <= 0) {
				SoundUtils.sharedSoundUtils().playEffect("fallDeath");
			}

			// check monitoring overlap with best distance
			var bestDistance = (int)(Savegame.sharedSavegame().BestDistance * @global.GUTL());
			// The marker is created once the best distance lies ahead of the player's left bound
			// but within 2000 IPTL of it. It is removed once the player's x passes the best
			// distance by 1000 IPTL. Before the tutorial is shown, or with a best distance of
			// zero, it is never created.
			if(_bestDistanceMarker == null && bestDistance != 0 && bestDistance > getLeftBound() && bestDistance - 2000 * @global.IPTL() < getLeftBound() && Savegame.sharedSavegame().ShowedTutorial) {
				createBestDistanceMarker();
			} else if(_bestDistanceMarker != null && bestDistance != 0 && (Savegame.sharedSavegame().BestDistance * @global.GUTL() + 1000 * @global.IPTL() < base.Position.x)) {
				destroyBestDistanceMarker();
			} else if(_bestDistanceMarker != null) {
				updateBestDistanceMarker();
			}

			// logic
			switch(_playerState) {
			case PlayerState.kPlayerRunning:
				// check for falling
				float yVelocity = body_.GetLinearVelocity().Y;
				// A downward speed of more than 0.05 with no attached platform counts as falling
				// off. Small negative jitter while on the ground does not trigger it.
				if(yVelocity < -0.05f && _attachedPlatform == null) {
					changePlayerStateTo(PlayerState.kPlayerFalling);
				}

				// update running speed, since it is related to difficulty
				updateSpeed();

				// play footstep sfx every 5 meters
				if(currTime - _footstepTime >= 5 / body_.GetLinearVelocity().X) {
					SoundUtils.sharedSoundUtils().stopEffect(_footstepSoundId);
					_footstepSoundId = SoundUtils.sharedSoundUtils().playEffect("footsteps");
					_footstepTime = currTime;
				}
				break;
			case PlayerState.kPlayerReachedMaxHeight:
				// update running speed, since it is related to difficulty
				updateSpeed();

				// play footstep sfx every 5 meters
				if(currTime - _footstepTime >= 5 / body_.GetLinearVelocity().X) {
					SoundUtils.sharedSoundUtils().stopEffect(_footstepSoundId);
					_footstepSoundId = SoundUtils.sharedSoundUtils().playEffect("footsteps");
					_footstepTime = currTime;
				}
				break;
			case PlayerState.kPlayerRolling:
				// update warping towards target
				_warpEndPos = calcPlatformLandingPos();
				// warp on Y axis
				warpPolygonX(false, true, PLAYER_ROLL_ANIM_DURATION);

				// Draws the roll 20 IPTL above the platform top, whatever the body's y is
				// mid-warp.
				_animOffset = new CGPoint(0.0f, _attachedPlatform.Position.y - base.Position.y + 20.0f * @global.IPTL());

				// The kinematic body moves outside normal dynamics here, so coins and hazards are
				// picked up by an explicit query.
				checkKinematicCollisions();
				break;
			case PlayerState.kPlayerPrepareBoost:
				warpPolygonToAttachedPlatformWithDuration(PLAYER_RISE_TO_BOOST_ANIM_DURATION);
				float animOffsetLeft = 0.0f;
				// Holds the sprite at the height it had when the boost began while the body rises,
				// so the offset grows as the body climbs.
				float animOffsetBottom = _animInitPos.y - base.Position.y;

				_animOffset = new CGPoint(animOffsetLeft, animOffsetBottom);

				// when anim ends, change state
				if(currTime > _warpTimer) {
					// save current anim offset
					_offsetToInterpolate = _animOffset;
					_animInitPos = base.Position;

					changePlayerStateTo(PlayerState.kPlayerBoosting);
				} else {
					checkKinematicCollisions();
				}
				break;
			case PlayerState.kPlayerBoosting: {
				float currTime2 = currTime - _warpTimer;
				// For the first second of boosting, _warpStartPos.X follows the player's x in
				// local units. The last value it takes becomes the start of the offset
				// interpolation.
				if(currTime2 > 1.0f) {
					changePlayerStateTo(PlayerState.kPlayerBoostingWaitingForLandingDock);
				} else {
					// fixes player x to start
					_warpStartPos.X = base.Position.x;
				}

				// check for collision on the way
				checkKinematicCollisions();
				break;
			} case PlayerState.kPlayerBoostingWaitingForLandingDock: {
				// Brings the sprite down to the body linearly over x. With a start of 1000 and a
				// brake x of 3000, a player at x 2000 gets t = 0.5 and half the saved offset. When
				// coming from a revive, the saved offset is zero, so the sprite stays on the body.
				float posX = getBoostBrakeX() - _warpStartPos.X;
				float t = (base.Position.x - _warpStartPos.X) / posX;
				t = StdC.clampf(t, 0.0f, 1.0f);
				float offsetY = Utils.lerp(_offsetToInterpolate.y, 0.0f, t);
				_animOffset = new CGPoint(0.0f, offsetY);

				// check for collision on the way
				checkKinematicCollisions();
				break;
			}
			case PlayerState.kPlayerBoostingToLandingDock: {
				float posX = getBoostBrakeX();
				// Passing the brake x ends the boost. Before that, the same offset interpolation
				// is used as while waiting, with t forced to 0 when the brake x is not past the
				// start.
				if(base.Position.x > posX) {
					changePlayerStateTo(PlayerState.kPlayerBoostEnd);
				} else {
					float posX2 =  getBoostBrakeX() - _warpStartPos.X;
					float t;
					if (posX2 <= 0.0f) {
						t = 0.0f;
					} else {
						t = (base.Position.x - _warpStartPos.X) / posX2;
					}
					t = StdC.clampf(t, 0.0f, 1.0f);
					float offsetY = Utils.lerp(_offsetToInterpolate.y, 0.0f, t);
					_animOffset = new CGPoint(0.0f, offsetY);
				}

				// check for collision on the way
				checkKinematicCollisions();
				break;
			}
			case PlayerState.kPlayerBoostEnd: {
				// adjust velocity to player run speed
				float posX = getBoostBrakeX();
				float t = Manager.sharedManager().GameLayer.DifficultyTime;
				float playerSpinSpeed = GlobalVariables.sharedGlobalVariables().getGameValue("playerXSpeed", t);
				// The span from the brake x to the boost end is 48 GUTL. If the run speed is 6,
				// halfway through it the speed is 100 + (6 - 100) * 0.5 = 53, and past the end it
				// stays at 6.
				float posX2 = _boostEndingX - posX;
				float t2 = StdC.clampf((base.Position.x - posX) / posX2, 0.0f, 1.0f);
				// lerp for smoothing
				float speed = Utils.lerp(BOOST_SPEED, playerSpinSpeed, t2);
				Vector2 velocity = new Vector2(speed, 0);

				// apply velocity
				body_.SetLinearVelocity(velocity);

				// check for collision on the way
				checkKinematicCollisions();
				break;
			}
			}

			// suit nodal
			_suit.updateSuitPosition(_playerAnimNode.Position);
		}

		/// <summary>
		/// Adds to the total and broadcasts the amount under both the coins and value keys, with
		/// the caller's notification name.
		/// </summary>
		public void incrementCoinCount(int count, string notificationName) {
			_numCoins += count;
			NSDictionary dict = NSDictionary.dictionaryWithObjectsAndKeys(NSNumber.numberWithInt(count), "coins", NSNumber.numberWithInt(count), "value", null);
			NSNotificationCenter.defaultCenter().postNotificationName(notificationName, null, dict);
		}

		public void incrementCoinCount(int count) {
			incrementCoinCount(count, "COLLECT_COIN");
		}

		/// <summary>
		/// Hazard coins kill instead of paying. Any other coin adds its enum value as a count, and
		/// jewels also post COLLECT_JEWEL.
		/// </summary>
		public void catchCoin(Coin coin) {
			if(coin.Value == CoinValue.kCoinValueHazard) {
				dieByHazard();
			} else {
				incrementCoinCount((int)coin.Value);
				if (coin.Value == CoinValue.kCoinValueJewel) {
					NSNotificationCenter.defaultCenter().postNotificationName("COLLECT_JEWEL", null);
				}
			}

			// mark as dont delete. Platform will take care of it
			coin.catchMe();
		}

		public bool hasMagnet() {
			return _magnet != null ;
		}

		/// <summary>
		/// Puts back the velocity stored by createBodyAt or valuesChanged.
		/// </summary>
		public void restoreInitialSpeed() {
			if( body_ != null ) {
				body_.SetLinearVelocity(_initialSpeed);
			}
		}

		public bool canDie() {
			return (_playerState != PlayerState.kPlayerPrepareBoost
			        && _playerState != PlayerState.kPlayerReviving
			        && _playerState != PlayerState.kPlayerRevivingToBoost
			        && _playerState != PlayerState.kPlayerDying
			        && _playerState != PlayerState.kPlayerDead
			        && _playerState != PlayerState.kPlayerBoosting
			        && _playerState != PlayerState.kPlayerBoostingToLandingDock
			        && _playerState != PlayerState.kPlayerBoostingWaitingForLandingDock
			        && _playerState != PlayerState.kPlayerBoostEnd
			        && !IsDead
			        );
		}

		/// <summary>
		/// Posts DIE_ANY first on every call. A reviving player is ignored. With lives left, or
		/// before the tutorial has been shown, it revives instead. Otherwise it starts dying and
		/// returns true, and only then do the die methods below play their effects.
		/// </summary>
		public bool die() {
			NSNotificationCenter.defaultCenter().postNotificationName("DIE_ANY", null);
			// if reviving.., don't die!
			if(_playerState == PlayerState.kPlayerReviving) { return false; }

			// if it has lives, revive instead of die.
			if(_numLives > 0 || !Savegame.sharedSavegame().ShowedTutorial ) {
				revive();
				return false;
			} else {
				// don't call multiple times.
				if( IsDead ) return false;

				// remove the best distance marker
				destroyBestDistanceMarker();

				turnToKinematicAndStop();
				changePlayerStateTo(PlayerState.kPlayerDying);

				return true;
			}
		}

		/// <summary>
		/// dieByHazard, dieByET and dieElectrified differ only in the notification names. Each
		/// hides the player node and clears its delegate, so the death effect node's animation end
		/// is what moves dying to dead.
		/// </summary>
		public void dieByHazard() {
			if(die()) {
				var dict = NSDictionary.dictionaryWithObject("DIE_APE", "type");
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_TRUE", null, dict);
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_APE", null);

				// play death effect anim
				playDeathEffectsAnimationWithName("SFXdeathZap");

				// stop the player and remove it from screen
				this._playerAnimNode.stop();
				this._playerAnimNode.Visible = false;
				this._playerAnimNode.Delegate = null;

				SoundUtils.sharedSoundUtils().playEffect("hazardDeath");
			}
		}

		public void dieByET() {
			if(die()) {
				var dict = NSDictionary.dictionaryWithObject("DIE_ET", "type");
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_TRUE", null, dict);
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_ET", null);

				// play death effect anim
				playDeathEffectsAnimationWithName("SFXdeathZap");

				// stop the player and remove it from screen
				this._playerAnimNode.stop();
				this._playerAnimNode.Visible = false;
				this._playerAnimNode.Delegate = null;

				SoundUtils.sharedSoundUtils().playEffect("hazardDeath");
			}
		}

		public void dieElectrified() {
			if(die()) {
				var dict = NSDictionary.dictionaryWithObject("DIE_ELECTRIC", "type");
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_TRUE", null, dict);
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_ELECTRIC", null);

				// play death effect anim
				playDeathEffectsAnimationWithName("SFXdeathZap");

				// stop the player and remove it from screen
				this._playerAnimNode.stop();
				this._playerAnimNode.Visible = false;
				this._playerAnimNode.Delegate = null;

				SoundUtils.sharedSoundUtils().playEffect("hazardDeath");
			}
		}

		/// <summary>
		/// Unlike the other deaths, the player node stays visible and plays deathHitWall. Its
		/// delegate is still set, so that animation ending completes the death.
		/// </summary>
		public void dieByFalling() {
			if(die()) {
				var dict = NSDictionary.dictionaryWithObject("DIE_FALL", "type");
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_TRUE", null, dict);
				NSNotificationCenter.defaultCenter().postNotificationName("DIE_FALL", null);

				playAnimationWithName("deathHitWall");

				SoundUtils.sharedSoundUtils().playEffect("fallHit");
			}
		}

		/* Platform cases */
		public void attachToPlatform(Platform p) {
			_isAttached = true;
			_attachedPlatform = p;

			// skip while player reaching max height
			if(State == PlayerState.kPlayerReachedMaxHeight) return;

			if(p.isCollidingInFront()) {
				// player touch platform danger area and slams into it.
				if( (base.Position.y + PLAYER_ARMS_LEVEL * base.ContentSize.height) > _attachedPlatform.getUpBound() ) {
					changePlayerStateTo(PlayerState.kPlayerRolling);
				} else {
					dieByFalling();
				}
			}
		}

		public Platform attachedPlatform() {
			return _attachedPlatform;
		}

		/// <summary>
		/// Pushes at the world center so the fixed-rotation body gets a pure linear kick.
		/// </summary>
		public void applyLeavingImpulse()
		{
			if(body_ != null) {
				Vector2 force = new Vector2(GlobalVariables.sharedGlobalVariables().PlayerLeavingImpulseX, GlobalVariables.sharedGlobalVariables().PlayerLeavingImpulseY);
				body_.ApplyLinearImpulse(force, body_.GetWorldCenter());
			}
		}

		/// <summary>
		/// Leaving a roll uses the time since the platform last changed gravity as the input of the
		/// playerYJumpForce curve, then sets the y velocity to 10. Attachment is cleared in every
		/// state.
		/// </summary>
		public void detachFromPlatform(Platform p) {
			if(_playerState == PlayerState.kPlayerRolling) {
				float currTime = Manager.sharedManager().GameLayer.CurrentTime;
				float timeUntilLastChanged = currTime - _attachedPlatform.LastChangedGravityTime;
				// we need to reapply speed since player has kinematic speed and ground
				// back needs dynamicSpeed
				updateSpeed();

				applyLeavingImpulseWithDuration(timeUntilLastChanged);
				turnToDynamicAndContinue();
				// change player's y speed to avoid passing through ground!
				body_.SetLinearVelocity(new Vector2(body_.GetLinearVelocity().X, 10f));
				// Tells the platform the roll is over so it stops reporting a collision.
				_attachedPlatform.setNotColliding();
			}

			_isAttached = false;
			_attachedPlatform = null;
		}

		public float getArmsLevel() {
			return base.Position.y + PLAYER_ARMS_LEVEL * base.ContentSize.height;
		}

		/// <summary>
		/// The order differs on purpose. From max height, the state changes first, because leaving
		/// max height overwrites the y velocity with platformSpeed, and the impulse is then added
		/// on top of it. Otherwise the impulse comes first, and the jumping case's updateSpeed
		/// keeps y.
		/// </summary>
		public void applyLeavingImpulseWithValue(float yForce) {
			if(body_ == null) return;
			if( Manager.sharedManager().GameLayer.Player.state() == PlayerState.kPlayerReachedMaxHeight ) {
				changePlayerStateTo(PlayerState.kPlayerJumping);

				Vector2 impulse = new Vector2(0, yForce);
				body_.ApplyLinearImpulse(impulse, body_.GetWorldCenter());
			} else {
				Vector2 impulse = new Vector2(0, yForce);
				body_.ApplyLinearImpulse(impulse, body_.GetWorldCenter());
				changePlayerStateTo(PlayerState.kPlayerJumping);
			}
		}

		/// <summary>
		/// The time argument is the input of the playerYJumpForce curve, not a duration.
		/// </summary>
		public void applyLeavingImpulseWithDuration(float time) {
			float yForce = GlobalVariables.sharedGlobalVariables().getGameValue("playerYJumpForce", time, false, false);
			applyLeavingImpulseWithValue(yForce);
		}

		/// <summary>
		/// The reward is the perfectLandingReward value plus its amplified share, each truncated to
		/// int. For example, 7 with an amplifier of 0.5 gives 7 + (int)3.5 = 10. The formatted text
		/// goes to GameLayer.
		/// </summary>
		public void awardBonus(string rewardFormat)
		{
			// count reward
			int reward = (int)GlobalVariables.sharedGlobalVariables().getGameValue("perfectLandingReward", Manager.sharedManager().GameLayer.DifficultyTime);
			// amplify it
			reward += (int)(reward * Manager.sharedManager().GameLayer.AmplifierPercentage);
			// award it
			incrementCoinCount(reward);

			// award bonus
			NSNotificationCenter.defaultCenter().postNotificationName("COLLECT_REWARD", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(reward), "value"));
			Manager.sharedManager().GameLayer.notifyPerfectLanding(NSString.stringWithFormat(rewardFormat, reward));
		}

		public void didPerfectLanding() {
			landedOnPlatform(true);
		}
		/// <summary>
		/// Only airborne states land, so a landing report while running, rolling or boosting is
		/// ignored.
		/// </summary>
		public void landedOnPlatform(bool perfect) {
			// landed after falling or jumping
			if(_playerState == PlayerState.kPlayerFalling
			   || _playerState == PlayerState.kPlayerJumping
			   || _playerState == PlayerState.kPlayerDoubleJumping) {
				if(perfect) {
					SoundUtils.sharedSoundUtils().playEffect("perfectLand");
				} else {
					SoundUtils.sharedSoundUtils().playEffect("land");
				}
				changePlayerStateTo(PlayerState.kPlayerLanding);
			}
		}

		/// <summary>
		/// Returns, in meters, the platform body's x shifted by half the player width and the
		/// platform's top as y. It reads _attachedPlatform without a check, so a platform must be
		/// attached.
		/// </summary>
		public Vector2 calcPlatformLandingPos() {
			if(body_ == null) return new Vector2(0, 0);
			Vector2 posA = _attachedPlatform.Body.GetPosition();
			posA.X += @global.LOCAL_TO_METER((base.ContentSize.width / 2.0f));
			posA.Y = @global.LOCAL_TO_METER(_attachedPlatform.getUpBound());
			return posA;
		}

		/// <summary>
		/// The factor is clamped to [0, 1], so the body stops at the end point once the timer has
		/// passed. Rotation is reset to 0, which the fixed-rotation body keeps anyway.
		/// </summary>
		public void warpPolygonPosFrom(Vector2 start, Vector2 end, bool warpX, bool warpY, float factor) {
			if(body_ == null) return;
			Vector2 pos = body_.GetPosition();
			factor = StdC.clampf(factor, 0.0f, 1.0f);
			if(warpX) pos.X = Utils.lerp(start.X, end.X, factor);
			if(warpY) pos.Y = Utils.lerp(start.Y, end.Y, factor);

			body_.SetTransform(pos, 0);
		}

		/// <summary>
		/// factor = 1 - (time left) / duration. With _warpTimer set to start + duration, this runs
		/// from 0 at the start to 1 at the end.
		/// </summary>
		public void warpPolygonToAttachedPlatformWithDuration(float duration) {
			float currTime = Manager.sharedManager().GameLayer.CurrentTime;
			float factor = 1.0f - (_warpTimer - currTime) / duration;
			warpPolygonPosFrom(_warpStartPos, _warpEndPos, true, true, factor);
		}

		public void warpPolygonX(bool warpX, bool warpY, float duration) {
			float currTime = Manager.sharedManager().GameLayer.CurrentTime;
			float factor = 1.0f - (_warpTimer - currTime) / duration;
			warpPolygonPosFrom(_warpStartPos, _warpEndPos, warpX, warpY, factor);
		}

		/// <summary>
		/// The reach is scaled by GUTL and added to each half-extent of a sensor box with the
		/// body's center offset. No fixture is made, and hasMagnet stays false, if the body does
		/// not exist yet.
		/// </summary>
		public void activateMagnetWithReach(float magnetReach) {
			// remember
			_magnetReach = magnetReach  * @global.GUTL();

			// create the sensor
			b2PolygonShape shape = new b2PolygonShape();
			var fixtureDef = new b2FixtureDef();
			fixtureDef.shape = shape;
			shape.SetAsBox(@global.LOCAL_TO_METER(PLAYER_WIDTH / 2.0f + _magnetReach), @global.LOCAL_TO_METER(PLAYER_HEIGHT / 2.0f + _magnetReach), new Vector2(0, @global.LOCAL_TO_METER(PLAYER_HEIGHT / 2.0f)), 0.0f );
			fixtureDef.isSensor = true;
			if(body_ != null) {
				_magnet = body_.CreateFixture(fixtureDef);
			}
		}

		public void grantExtraLives(int extraLives) {
			_numLives += extraLives;
		}

		/// <summary>
		/// Lives are decremented here even when die() revived only because the tutorial had not
		/// been shown.
		/// </summary>
		public void revive() {
			Manager.sharedManager().GameLayer.notifyPlayerRevive();
			--_numLives;
			_canJump = true;
			NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(true));
			changePlayerStateTo(PlayerState.kPlayerReviving);
		}

		public void updateBoostEndingX(float xVal) {
			_boostEndingX = xVal;
		}

		/// <summary>
		/// Entry point for a boost: stores where the boost ends, then starts the rise. The later
		/// states use getBoostBrakeX, derived from that end x.
		/// </summary>
		public void startBoostingTillXIs(float xVal) {
			updateBoostEndingX(xVal);
			changePlayerStateTo(PlayerState.kPlayerPrepareBoost);
		}

		/// <summary>
		/// Only a player already waiting for a dock reacts. The tower argument is not used.
		/// </summary>
		public void notifyLandingTowerCreated(Tower t) {
			if(_playerState == PlayerState.kPlayerBoostingWaitingForLandingDock) {
				changePlayerStateTo(PlayerState.kPlayerBoostingToLandingDock);
			}
		}

		public void stopBoosting() {
			changePlayerStateTo(PlayerState.kPlayerFalling);
		}

		/// <summary>
		/// Every animation change resets the sprite offset. States that need an offset set it again
		/// afterwards, as update and the kPlayerBoosting case do.
		/// </summary>
		public void playAnimationWithName(string name) {
			// set offset back to zero
			_animOffset = CGPoint.Zero;
			RENRETIXAnimationData anim = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(name);
			playRENRETIXAnimation(anim);
		}

		public void playDeathEffectsAnimationWithName(string name) {
			// set offset back to zero
			_animOffset = CGPoint.Zero;
			RENRETIXAnimationData anim = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(name);

			// place anim at player
			_sfxDeathAnim.Position = visualPosition();
			_sfxDeathAnim.Visible = true;
			
			// play anim. Assume it doesn't loop
			_sfxDeathAnim.playNewAnimationData(anim);
		}

		public void playRENRETIXAnimation(RENRETIXAnimationData anim) {
			if(_playerAnimNode != null) {
				_playerAnimNode.playNewAnimationData(anim);
			}
		}

		/// <summary>
		/// Receives end callbacks from both animation nodes. A finished ledgeFall always moves on
		/// to the plain fall animation, and otherwise the current state decides the next one. This
		/// is how landing, rolling, reviving and the end of a boost move on.
		/// </summary>
		public void renretixAnimationEnded(RENRETIXAnimationNode node) {
			// check for ledge fall
			if( NSString.hasSuffix(node.CurrentRENRETIXAnimation.Name, "ledgeFall.renretix") ) {
				changePlayerStateTo(PlayerState.kPlayerFalling);
				return;
			}

			switch(_playerState) {
			case PlayerState.kPlayerLanding:
				changePlayerStateTo(PlayerState.kPlayerRunning);
				break;
			case PlayerState.kPlayerJumping:
				changePlayerStateTo(PlayerState.kPlayerFalling);
				break;
			case PlayerState.kPlayerDoubleJumping:
				changePlayerStateTo(PlayerState.kPlayerFalling);
				break;
			case PlayerState.kPlayerRolling:
				// continue on normal course
				changePlayerStateTo(PlayerState.kPlayerRunning);
				break;
			case PlayerState.kPlayerReviving:
				changePlayerStateTo(PlayerState.kPlayerRevivingToBoost);
				break;
			case PlayerState.kPlayerRevivingToBoost:
				// The offset and its interpolation source are zeroed before the boost loop, so the
				// waiting state keeps the sprite on the body.
				_animOffset = CGPoint.Zero;
				_offsetToInterpolate = _animOffset;
				setupBoostLoop();

				changePlayerStateTo(PlayerState.kPlayerBoostingWaitingForLandingDock);
				break;
			case PlayerState.kPlayerBoostEnd:
				// update velocity now
				updateSpeed();

				// updateSpeed runs before the body becomes dynamic again, so the simulation
				// resumes at running speed instead of the boost speed.
				turnToDynamicAndContinue();
				Manager.sharedManager().GameLayer.notifyBoostEnd();

				// change state to falling. Tunnel collision end will overwrite this :)
				changePlayerStateTo(PlayerState.kPlayerFalling);
				break;
			case PlayerState.kPlayerDying:
				// stop the death effect and remove it from screen
				this._sfxDeathAnim.stop();
				this._sfxDeathAnim.Visible = false;
				this._sfxDeathAnim.Delegate = null;

				changePlayerStateTo(PlayerState.kPlayerDead);
				break;
			}
		}

		/// <summary>
		/// Left bound plus content width.
		/// </summary>
		public float getCorrectRightBound() {
			return getLeftBound() + contentSize_.width;
		}

		public override float getUpBound() 
		{
			return base.Position.y + base.ContentSize.height;
		}

		public override float getDownBound() {
			return base.Position.y;
		}

		public bool isBoosting() {
			return (_playerState == PlayerState.kPlayerPrepareBoost
			        || _playerState == PlayerState.kPlayerBoosting
			        || _playerState == PlayerState.kPlayerBoostingToLandingDock
			        || _playerState == PlayerState.kPlayerBoostingWaitingForLandingDock);
		}

		/// <summary>
		/// Builds a box in meters around the visual position and handles every coin the query
		/// returns. While boosting, the box extends right and up from the position, raised by 0.8
		/// meters and widened by 800 IPTL with a magnet. Otherwise it is centered on x and runs
		/// from 0.2 of the height below to 0.8 above. For a 1 by 2 meter player at (10, 5), that
		/// gives (9.5, 4.6) to (10.5, 6.6).
		/// </summary>
		public void checkKinematicCollisions() {
			b2AABB aabb;
			// platform query must be made in real coordinates, since scene scales..
			CGPoint vPos = visualPosition();
			Vector2 absPos = new Vector2(@global.LOCAL_TO_METER(vPos.x), @global.LOCAL_TO_METER(vPos.y));
			CGSize absSize = new CGSize(@global.LOCAL_TO_METER(base.ContentSize.width), @global.LOCAL_TO_METER(base.ContentSize.height));

			if( isBoosting() ) {
				// let it collide with objects on top as well
				if ( this.Magnet != null) {
					absSize = new CGSize(@global.LOCAL_TO_METER(base.ContentSize.width + 800 * @global.IPTL()), @global.LOCAL_TO_METER(base.ContentSize.height + 800 * @global.IPTL()));
				}

				// adjust magnitude to fit collision, then add it to the check origin
				float adjust = 0.80f;
				aabb.lowerBound = new Vector2(absPos.X, absPos.Y + adjust);
				aabb.upperBound = new Vector2(absPos.X + absSize.width, absPos.Y + absSize.height + adjust);
			} else {
				aabb.lowerBound = new Vector2(absPos.X - absSize.width * 0.5f, absPos.Y - absSize.height * 0.2f);
				aabb.upperBound = new Vector2(absPos.X + absSize.width * 0.5f, absPos.Y + absSize.height * 0.8f);
			}

			var query = b2LocalAllocator.Allocate<CoinCustomQueryCallback>();
			world.QueryAABB(query, aabb);
			for(int i = 0; i < query.GetCount(); ++i) {
				var currObj = query.GetCoin(i);

				// Ordinary coins are always caught. Hazards only kill when input is accepted, so
				// boosts and revives pass through them. After a first death starts a revive, later
				// hazards in the same query are skipped.
				if(currObj.Value != CoinValue.kCoinValueHazard) {
					// catch coin
					currObj.forcedCatchMeWithMagnet(Magnet != null);
				} else if(canDieByHazard()) {
					// player killed by hazard
					bool bullseyeMissed = false;
					if(currObj is HazardMother) {
						HazardMother hm = (HazardMother)currObj;
						// Hitting a HazardMother on its bullseye fixture triggers its bullseye
						// instead of killing the player.
						if(hm.isBullseyeFixture(query.GetFixture(i))) {
							hm.bullseye();
						} else {
							bullseyeMissed = true;
						}
					} else {
						bullseyeMissed = true;
					}
					if(bullseyeMissed) {
						dieByHazard();
					}
				}
			}
			// Cleanup.
			query._cpp_destructor_();
			b2LocalAllocator.Free(ref query);
		}

		/// <summary>
		/// Falls back to the origin once prepareDeletion has released the animation node.
		/// </summary>
		public CGPoint visualPosition() {
			if(_playerAnimNode != null) {
				return _playerAnimNode.Position;
			}
			return CGPoint.Zero;
		}


		/* Tap handler */
		public void jump() {

			// The jump sets the y velocity directly instead of adding an impulse. JumpForceUp
			// replaces JumpForce when already rising faster than 1.
			if(_canJump) {
				float force = GlobalVariables.sharedGlobalVariables().JumpForce;
				if(body_.GetLinearVelocity().Y > 1f) {
					force = GlobalVariables.sharedGlobalVariables().JumpForceUp;
				}
				body_.SetLinearVelocity(new Vector2(body_.GetLinearVelocity().X, force));
				// A jump from any state other than running, rolling or landing counts as the
				// double jump and uses up _canJump. A ground jump only uses it up when the control
				// manager has double jumping disabled.
				if(_playerState != PlayerState.kPlayerRunning && _playerState != PlayerState.kPlayerRolling && _playerState != PlayerState.kPlayerLanding) {
					NSNotificationCenter.defaultCenter().postNotificationName("DOUBLE_JUMP", null);
					_canJump = false;
					NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(_canJump));
					changePlayerStateTo(PlayerState.kPlayerDoubleJumping);
				} else {
					changePlayerStateTo(PlayerState.kPlayerJumping);
					NSNotificationCenter.defaultCenter().postNotificationName("JUMP", null);

					if(!@global.CONTROL_MGR.DoubleJumpEnabled) {
						_canJump = false;
						NSNotificationCenter.defaultCenter().postNotificationName("CAN_JUMP", NSNumber.numberWithBool(_canJump));
					}
				}
			}
		}

		/// <summary>
		/// These are the same states canDie excludes, and canDieByHazard reuses this check.
		/// </summary>
		public bool canAcceptInput() {
			// the player is dead or boosting, so no more input is craved
			if( _playerState == PlayerState.kPlayerPrepareBoost
			   || _playerState == PlayerState.kPlayerReviving
			   || _playerState == PlayerState.kPlayerRevivingToBoost
			   || _playerState == PlayerState.kPlayerDying
			   || _playerState == PlayerState.kPlayerDead
			   || _playerState == PlayerState.kPlayerBoosting
			   || _playerState == PlayerState.kPlayerBoostingToLandingDock
			   || _playerState == PlayerState.kPlayerBoostingWaitingForLandingDock
			   || _playerState == PlayerState.kPlayerBoostEnd
			) {
				return false;
			}

			return true;
		}

		public bool canDieByHazard() {
			return canAcceptInput();
		}

		/// <summary>
		/// Reads the node without a check, so this must not be called after prepareDeletion.
		/// </summary>
		public int animZOrder() 
		{
			return _playerAnimNode.ZOrder;
		}

		public bool hasAttachedPlatform() {
			return _attachedPlatform != null;
		}

		public bool IsDead { get { return isDead(); } }
	}
}
