/*
 * Runs one moving lift platform as a kinematic Box2D body sitting on a tower. `changeGravity`
 * toggles its travel direction, `updateSpeed` turns that direction into a vertical velocity, and
 * `update` moves the scene node with the body, clamping travel between the resting position and a
 * ceiling. Player contacts arrive through `addContact` and `removeContact`. These classify the
 * collision, attach or detach the player, award perfect landings and hand the platform's motion
 * over to the player. Electrified tiles laid on top can kill the player each frame.
 * `initWithWorld` must run first because it creates the body, and `createElectrifiedTiles` must
 * run before the tile getters.
 */
using Microsoft.Xna.Framework;
using SharpDX.Toolkit.Graphics;
using System;
public class Platform : PhysicsObject
{
	/// <summary>
	/// Owning tower, read for its content size, type, position and landing notifications; set
	/// through `setTower` or `setOwner`.
	/// </summary>
	protected Tower _tower;
	/// <summary>
	/// Lowest point of travel, in meters. `update` rests the body here when it drops below it, and
	/// `isInInitPos` compares the body position to it by exact equality.
	/// </summary>
	protected Vector2 _metersRestingPos;
	/// <summary>
	/// Travel direction of the lift rather than a physics force: `kGravityUp` gives a positive Y
	/// velocity in `updateSpeed`, and `kGravityDown` gives a negative one.
	/// </summary>
	protected Gravity _gravity;
	/// <summary>
	/// Written by the contact handlers. It decides how `removeContact` and `changeGravity` detach
	/// the player, and the electrocution check in `update` only runs while it is not
	/// `kPlatformNotColliding`.
	/// </summary>
	protected PlatformCollisionType _collisionType;
	protected PlatformState _state;
	/// <summary>
	/// Game time of the last switch to upward travel; the time elapsed since then sizes the
	/// player's leaving impulse.
	/// </summary>
	protected float _lastChangedGravityTime;
	/// <summary>
	/// Parallel to `_visualsOffset`: node i is placed using offset i in
	/// `updateSpriteTransformation`, so the offsets array needs at least as many entries as there
	/// are visuals.
	/// </summary>
	protected NSMutableArray _visuals;
	protected NSMutableArray _visualsOffset;
	/// <summary>
	/// Only the first non-magnet player contact can count as a perfect landing; `addContact` clears
	/// this flag after that contact.
	/// </summary>
	protected bool _firstHit;
	/// <summary>
	/// Stays null until `createElectrifiedTiles` builds it, which is why most users test it for
	/// null first.
	/// </summary>
	protected NSMutableArray _electrifiedTiles;
	/// <summary>
	/// Sound effect ids for the start, loop and drop clips. They are reset to zero once stopped or
	/// faded.
	/// </summary>
	protected int _startId;
	protected int _loopId;
	protected int _downId;
	/// <summary>
	/// Makes "LIFT_RAISE" post at most once per platform, while the tutorial notification posts on
	/// every raise.
	/// </summary>
	protected bool _firedEvent;
	/// <summary>
	/// The player's velocity captured just before only its Y component is replaced with the
	/// platform's.
	/// </summary>
	protected Vector2 _prevVel;

    public Tower Tower
    {
        get { return this.tower(); }
        set { this.setTower(value); }
    }

    public Tower tower()
    {
        return _tower;
    }

    
	public void setTower(Tower tower)
	{
		_tower = tower;
	}

	public NSMutableArray Visuals 
    { 
        get { return this.visuals(); } 
        set { this.setVisuals(value); } 
    }

    public NSMutableArray visuals()
    {
        return _visuals;
    }

    public void setVisuals(NSMutableArray visuals)
	{
		_visuals = visuals;
	}

    public NSMutableArray VisualsOffset
    {
        get { return this.visualsOffset(); }
        set { this.setVisualsOffset(value); }
    }

    public NSMutableArray visualsOffset()
	{
		return _visualsOffset;
	}

	public void setVisualsOffset(NSMutableArray visualsOffset)
	{
		_visualsOffset = visualsOffset;
	}
    public PlatformState State
    {
        get
        {
            return this.state();
        }
    }

    public PlatformState state()
    {
        return _state;
    }

    public Gravity Gravity
    {
        get
        {
            return this.gravity();
        }
    }
    public Gravity gravity()
    { 
	    return _gravity; 
    }
    public float LastChangedGravityTime
    {
        get
        { 
            return this.lastChangedGravityTime(); 
        }
    }

    public float lastChangedGravityTime()
    {
        return _lastChangedGravityTime; 
    }

	// metric space methods
	public void updateMetersRestingPosX(float x) 
	{
 		// Only the horizontal resting coordinate moves; the vertical one is kept, so `update`'s
 		// floor and ceiling are unaffected.
 		_metersRestingPos = new Vector2(@global.LOCAL_TO_METER(x), _metersRestingPos.Y);
	}

	public void createPlatformBodyAt(CGPoint pos, float width, float height)
	{
		b2BodyDef bodyDef = new b2BodyDef();
		// A kinematic body moves only by the velocity set on it, so the lift ignores world gravity
		// and is driven entirely by `updateSpeed`.
		bodyDef.type = b2BodyType.b2_kinematicBody;
		
		// Centers the body vertically so the box's top meets `pos.y + height`. For example, pos.y
		// 0, height 200 and PLATFORM_HEIGHT 20 give a center of 190 and a top of 200.
		float posY = pos.y + height - @global.PLATFORM_HEIGHT * 0.5f;		
		_metersRestingPos = new Vector2(@global.LOCAL_TO_METER(pos.x), @global.LOCAL_TO_METER(posY));	
		bodyDef.position = _metersRestingPos;
		
		// The box is shifted right by half its width, so the body origin is the platform's left
		// edge. This matches `getLeftBound` returning `Position.x` and `getRightBound` adding the
		// width.
		float offsetX = @global.LOCAL_TO_METER(width * 0.5f);

		b2PolygonShape platformShape = new b2PolygonShape();
		b2FixtureDef fixtureDef = new b2FixtureDef();
		fixtureDef.shape = platformShape;
		
		platformShape.SetAsBox(@global.LOCAL_TO_METER(width * 0.5f), @global.LOCAL_TO_METER(@global.PLATFORM_HEIGHT * 0.5f), new Vector2(offsetX, 0.0f), 0.0f);
		
		fixtureDef.density = _density;
		fixtureDef.friction = _friction;
			
		body_ = world.CreateBody(bodyDef);
		body_.CreateFixture(fixtureDef);
		body_.ResetMassData();
		// User data lets contact processing map the fixture back to this `Platform`.
		body_.SetUserData(this);	
		body_.SetAngularDamping(0.0f);
		
		this.setCategory(2, 65535);
	}

	public virtual object initWithWorld(b2World w, CGPoint pos, float width, float height, object d) 
	{
        // When base `init` returns null, no body is created, yet `this` is still returned.
        if (base.init() != null)
        {
            world = w;
            @delegate = d;

            // The body must exist before its position is read below to place the node.
            createPlatformBodyAt(pos, width, height);

            // update position
            Vector2 metersPosition = body_.GetPosition();
            // The node is placed from the body's own position, so node and body start in
            // agreement.
            this.Position = new CGPoint(@global.METER_TO_LOCAL(metersPosition.X), @global.METER_TO_LOCAL(metersPosition.Y));

            // update content size
            this.ContentSize = new CGSize(width, @global.PLATFORM_HEIGHT);
            
            // initial gravity
            _gravity = global::Gravity.kGravityDown;

			// we are not colliding with anything initially
			_collisionType = PlatformCollisionType.kPlatformNotColliding;

			// state is resting
            _state = PlatformState.kPlatformResting;
			_firstHit = true;
			
			// create visuals array
            NSMutableArray temp = new NSMutableArray().init(); 
            // The array is stored through the property and then the local reference is released,
            // following the retain/release pattern used throughout.
            this.Visuals = temp; temp.release();
            
            temp = new NSMutableArray().init(); 
            this.VisualsOffset = temp;temp.release();
			
			// initial id for sounds
			_startId = 0;
			_loopId = 0;
			_downId = 0;
			
			_firedEvent = false;
        }
		
		return this;
	}

	public override void dealloc()
	{
        // release
        this.Visuals = null;
        // Both arrays are cleared through their setters before the base teardown runs.
        this.VisualsOffset = null;

        base.dealloc();
	}


	public void setOwner(Tower tower)
	{
		_tower = tower;
	}

    public override void setEditorPosition(CGPoint position, float rotation)
    {

        // Applies the same vertical shift as `createPlatformBodyAt` (tower height minus half the
        // platform height), so editor placement lines up with the body's center line.
        CGSize contentSize = new CGSize(_tower.ContentSize.width, _tower.ContentSize.height);
        CGPoint correctPosition = new CGPoint(position.x, position.y + contentSize.height - @global.PLATFORM_HEIGHT * 0.5f);
        base.setEditorPosition(correctPosition, rotation);
    }
	
	public void updateSpeed()
	{
		// The speed comes from the "platformSpeed" difficulty curve at the current difficulty
		// time. A speed of 3 gives a velocity of (0, 3) going up and (0, -3) going down.
		float time = Manager.sharedManager().GameLayer.DifficultyTime;
		float speed = GlobalVariables.sharedGlobalVariables().getGameValue("platformSpeed", time, true, false);
		body_.SetLinearVelocity(new Vector2(0.0f, speed * ((_gravity == global::Gravity.kGravityUp) ? 1.0f : -1.0f)));
	}
	
	public void startUpSounds()
	{
		// The tag-1 action is the scheduled loop start. While it is pending, further calls do
		// nothing, so rapid toggles do not stack start clips.
		if (CCActionManager.sharedManager().getActionByTag(1, this) == null)
		{
			_startId = SoundUtils.sharedSoundUtils().playEffect("liftStart");
			
			SoundResource soundRes = (SoundResource)ResourceManager.sharedResourceManager().getResource("liftStart");
			// The delay equals the start clip's length, so `playLoopSound` begins the looping clip
			// just as the start clip ends.
			float duration = soundRes.duration();
			
			CCDelayTime delay = CCDelayTime.actionWithDuration(duration);
			CCAction seq = CCSequence.actions(delay, CCCallFunc.actionWithTarget(this, new SEL("playLoopSound")), null);
			seq.Tag = 1;	
			base.runAction(seq);
		}
	}

	public void playLoopSound()
	{
		_loopId = SoundUtils.sharedSoundUtils().playEffect("liftLoop", 1.0f, true);
	}

	public void stopUpSounds()
	{
		// The pending tag-1 action is stopped first; otherwise it could start the loop after the
		// sounds were stopped.
		base.stopActionByTag(1);

		SoundUtils.sharedSoundUtils().stopEffect(_startId);
		_startId = 0;
		
		SoundUtils.sharedSoundUtils().stopEffect(_loopId);
		_loopId = 0;
	}

	public void stopUpSoundsWithFade()
	{
		base.stopActionByTag(1);

		// Both clips fade out over 1.0, and their ids are cleared at once so later stops do not
		// target them.
		SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0.0f, _startId, 1.0f);
		_startId = 0;
		
		SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0.0f, _loopId, 1.0f);
		_loopId = 0;
	}

	public void startDownSounds()
	{
		// The drop clip is played once and its id is kept but not stopped here.
		_downId = SoundUtils.sharedSoundUtils().playEffect("liftDrop");
	}

	public void changeGravity()
	{		
		// Only the first toggle from rest starts movement and the up sounds; toggles while already
		// moving only flip direction.
		if(_state == PlatformState.kPlatformResting)
		{
			_state = PlatformState.kPlatformMoving;

			this.startUpSounds();
		}
		
		_gravity = (_gravity == global::Gravity.kGravityDown) ? global::Gravity.kGravityUp : global::Gravity.kGravityDown;

		if(_gravity == global::Gravity.kGravityUp)
		{
			// The time is recorded only on a switch to upward travel.
			_lastChangedGravityTime = Manager.sharedManager().GameLayer.CurrentTime;
			
			NSNotificationCenter.defaultCenter().postNotificationName("LIFT_RAISE_TUTORIAL", null);
			
			if (!this._firedEvent)
            {
                NSNotificationCenter.defaultCenter().postNotificationName("LIFT_RAISE", null);
				this._firedEvent = true;
				
            }
		}		
		else NSNotificationCenter.defaultCenter().postNotificationName("LIFT_LOWER_TUTORIAL", null);
		
		// If the player was stopped in front of the platform and it now heads down, the player is
		// released.
		if(_collisionType == PlatformCollisionType.kPlatformCollidingInFront && _gravity == global::Gravity.kGravityDown)
				this.detachFromPlayer();
		
		// The velocity is refreshed after flipping, so the new direction takes effect at once.
		this.updateSpeed();

		// When the player already reached max height, any toggle releases it. If `PlatformJump` is
		// on, it first gets an impulse sized by the time since the last upward switch; after a
		// switch to up in this same call, that time was just recorded, so it is near zero.
		if(Manager.sharedManager().GameLayer.Player.state() == PlayerState.kPlayerReachedMaxHeight)
		{
			float currentTime = Manager.sharedManager().GameLayer.CurrentTime;
			float elapsedTime = currentTime - this._lastChangedGravityTime;

            if (GlobalVariables.sharedGlobalVariables().PlatformJump)
            {
                this.applyLeavingImpulseOnPlayerWithDuration(elapsedTime);
            }
            this.detachFromPlayer();
		}
	}

	public void forceChangeGravity()
	{
		this.changeGravity();
	}

	public void registerOnGameScene()
	{
		Manager.sharedManager().GameLayer.registerPlatform(this);
	}

	public void unregisterOnGameScene()
	{
		Manager.sharedManager().GameLayer.unregisterPlatform(this);
	}
	
	public void restToPosition(Vector2 pos)
	{
        // Snaps the body to `pos`, stops it and marks it resting; the up sounds stop whichever
        // position is given.
        body_.SetTransform(pos, 0.0f);
		body_.SetLinearVelocity(new Vector2(0.0f, 0.0f));

		_state = PlatformState.kPlatformResting;
		this.stopUpSounds();

		// The drop sound plays only when resting exactly at the start position. Rests elsewhere,
		// such as the freeze in `update`, are silent.
		if(_metersRestingPos == pos)
			this.startDownSounds();
			
		// If the player rides this lift and it stopped above its start, the player keeps its X
		// velocity and takes the platform's Y velocity, which is zero after the line above, then
		// is flagged as reached max height.
		if(Manager.sharedManager().GameLayer.Player.attachedPlatform() == this &&  _state == PlatformState.kPlatformResting  && this.isInInitPos() == false && Manager.sharedManager().GameLayer.Player.state() != PlayerState.kPlayerReachedMaxHeight)
		{
			_prevVel = Manager.sharedManager().GameLayer.Player.body().GetLinearVelocity();
			Vector2 platVel = body_.GetLinearVelocity();
			Manager.sharedManager().GameLayer.Player.body().SetLinearVelocity(new Vector2(_prevVel.X, platVel.Y));
			Manager.sharedManager().GameLayer.Player.reachedMaxHeight();
		}
	}

	public override void update()
	{
        base.update();
		
		// Only active tiles are updated, and this runs even when there is no body.
		if (_electrifiedTiles != null)
        {
            foreach (ElectrifiedTile et in _electrifiedTiles)
            {
                if (et.Active)
                {
                    et.update();
                }
            }
        }
		
		if(body_ == null) 
		{
			return;
		}
		
		Player player = Manager.sharedManager().GameLayer.Player;
		
		// Per-frame electrocution: the player must be able to die and be touching the platform,
		// the tower must be of the ET type, and the player's right edge must lie over an
		// electrified tile.
		if (player.canDie() && _collisionType != PlatformCollisionType.kPlatformNotColliding && _tower.Type == TowerType.kTowerTypeET && this.checkElectrifiedTilesCollisionWithPlayer(player))
        {
            player.dieByET();
        }
		
		if(_state == PlatformState.kPlatformMoving)
		{
			// Ceiling 1000 meters above the resting height.
			float deathY = 1000.0f + _metersRestingPos.Y;

			// death limit
			Vector2 position = body_.GetPosition();
			if(position.Y > deathY)
            {
                // Above the ceiling the body is pinned back at it. Its velocity is untouched, so
                // this repeats each frame until the direction changes.
                body_.SetTransform(new Vector2(_metersRestingPos.X, deathY), 0.0f);
            }
			else if (position.Y < _metersRestingPos.Y) 
            {
                // Falling below the start point snaps back to rest there, which also plays the
                // drop sound.
                this.restToPosition(_metersRestingPos);
            }
            else if (!player.canAcceptInput() && Savegame.sharedSavegame().ShowedTutorial)
            {
                // Freezes the lift where it is while the player cannot accept input, once the
                // tutorial has been shown.
                this.restToPosition(position);
            }
            // The position is re-read after any snap, so the node matches the body. The node is
            // only synced while moving.
            position = body_.GetPosition();
            this.Position = new CGPoint(@global.METER_TO_LOCAL(position.X), @global.METER_TO_LOCAL(position.Y));
		}
    }

	public bool isResting()
	{
		return _state == PlatformState.kPlatformResting;
	}

	public bool isInInitPos()
	{
		// Exact vector equality, so any drift from the resting position counts as not at the
		// initial position. Without a body the answer is false.
		if(body_ != null)
		{
			return !(body_.GetPosition() != _metersRestingPos);
		}

		return false;
	}

	public override void cleanup()
	{
  		base.cleanup();

        if (_electrifiedTiles != null)
        {
            // Each tile is removed from the scene graph and its back-reference to this platform is
            // cleared before the array is emptied and released.
            foreach (ElectrifiedTile et in _electrifiedTiles)
            {
                et.removeFromParentAndCleanup(true);
                et.Platform = null;
            }
        }
        if (_electrifiedTiles != null)
        {
            _electrifiedTiles.removeAllObjects();
        }

        @global.SAFE_RELEASE_VAR<NSMutableArray>(ref _electrifiedTiles, false);
	}

    public override void prepareDeletion()
    {
        // Order: fade the sounds, leave the game layer's platform registry, then tear down the
        // tiles.
        this.stopUpSoundsWithFade();
        this.unregisterOnGameScene();
        this.cleanup();
    }

	public void attachToPlayer(Player p)
	{
		// Attachment state lives in the player; this platform keeps no reference to it.
		p.attachToPlatform(this);
	}

	public void detachFromPlayer()
	{
		Player player = Manager.sharedManager().GameLayer.Player;
		player.detachFromPlatform(this);
	}

    public override bool isListenningToContacts()
	{
		return true;
	}

    /// <summary>
    /// Intentionally empty; the work happens in `addContact` and `removeContact`.
    /// </summary>
    public override void contact(RealB2Contact contact)
	{
		
	}

    public bool checkElectrifiedTilesCollisionWithPlayer(Player p)
    {
        if (_electrifiedTiles != null)
        {
            foreach (ElectrifiedTile et in _electrifiedTiles)
            {
                // Treats `Position.x` as the player's horizontal center, so this is its right
                // edge. The first tile that reports that X as electrified decides the result.
                float playerRightX = p.Position.x + p.ContentSize.width * 0.5f;
                if (et.isElectrifiedOnX(playerRightX))
                {
                    return true;
                }
            }
        }

        return false;
    }

	public override void addContact(RealB2Contact contact)
	{
		base.addContact(contact);

		if(contact.TargetObj is Player)
		{
			Player player = (Player)contact.TargetObj;
			bool shouldAttachPlayer = true;

            // Contacts while the player is falling to die are ignored, leaving the collision type
            // untouched.
            if (player.State == PlayerState.kPlayerFallingToDie)
            {
                return;
            }
			
			// A player already at max height is re-marked as below and reattached, skipping all
			// landing logic.
			if(player.State == PlayerState.kPlayerReachedMaxHeight)
			{
				_collisionType = PlatformCollisionType.kPlatformCollidingBelow;
				this.attachToPlayer(player);

				return;
			}
			
			// this happens when the player is colliding before the platform finished its course (backwards players with fast platform speed)
			if(_state == PlatformState.kPlatformResting && this.isInInitPos() == false && Manager.sharedManager().GameLayer.Player.state() != PlayerState.kPlayerReachedMaxHeight)
			{
				// Same handoff as in `restToPosition`: the player keeps its X velocity, takes the
				// platform's Y velocity and is flagged as at max height.
				_prevVel = Manager.sharedManager().GameLayer.Player.body().GetLinearVelocity();
				Vector2 platVel = body_.GetLinearVelocity();
				Manager.sharedManager().GameLayer.Player.body().SetLinearVelocity(new Vector2(_prevVel.X, platVel.Y));
				Manager.sharedManager().GameLayer.Player.reachedMaxHeight();
                shouldAttachPlayer = true;
			}
			
			// Contacts through the player's magnet fixture skip classification and landing scoring
			// but still attach the player.
			if(contact.TargetFixture != player.Magnet)
			{
				// Compares top edges. A player whose top is lower than the platform's top is
				// marked as above, and the next check can override that with "in front".
				if(player.getUpBound() < this.getUpBound())
				{
					_collisionType = PlatformCollisionType.kPlatformCollidingAbove;
                    shouldAttachPlayer = true;
				}

                // A player entirely left of the platform's left edge is marked as in front.
                if (player.getRightBound() < this.getLeftBound())
				{
					_collisionType = PlatformCollisionType.kPlatformCollidingInFront;
                    shouldAttachPlayer = true;
				}
				else if(player.getUpBound() > this.getUpBound() && player.getRightBound() > this.getLeftBound())
				{
                    // `playerX` is the player's horizontal center.
                    float playerX = player.getLeftBound() + player.ContentSize.width * 0.5f;
					float leftBound = this.getLeftPerfectBound();
					float rightBound = this.getRightPerfectBound();
					
					// A perfect landing needs: no earlier collision, a plugged tower, the first
					// hit, the player's corrected right edge at or past the window's left end, and
					// its center at or before the window's right end.
					if(_collisionType == PlatformCollisionType.kPlatformNotColliding && _tower.Type == TowerType.kTowerTypePlugged && player.getCorrectRightBound() >= leftBound && playerX <= rightBound && _firstHit == true)
					{
                        NSNotificationCenter.defaultCenter().postNotificationName("LAND_PERFECT", null);

                        player.didPerfectLanding();
						player.awardBonus(@global.GET_TEXT("inGame_perfectLand"));
						_tower.notifyPerfectLanding();
                        shouldAttachPlayer = true;
					}
					else
					{
						if (_tower.Type == TowerType.kTowerTypePlugged)
                        {
                            NSNotificationCenter.defaultCenter().postNotificationName("LAND_NORMAL", null);
                            shouldAttachPlayer = true;
                        }
						
						// On an ET tower, landing over a live tile kills the player and suppresses
						// attachment. The unperfect-landing calls below still run afterwards.
						if (_tower.Type == TowerType.kTowerTypeET && this.checkElectrifiedTilesCollisionWithPlayer(player))
                        {
                            player.dieByET();
                            shouldAttachPlayer = false;
                        }
												   
						player.landedOnPlatform(false);
						_tower.notifyUnperfectLanding();
					}
					
					// Called for both perfect and normal landings, before the type is set to
					// below.
					_tower.playerLanded();
					
					_collisionType = PlatformCollisionType.kPlatformCollidingBelow;
				}

				// Cleared after any non-magnet contact, so no later contact can score a perfect
				// landing.
				_firstHit = false;
			}
			
			// dont attach player if the collision is outside correct ranges
			if(shouldAttachPlayer)
				this.attachToPlayer(player);
		}
	}

    public void applyLeavingImpulseOnPlayerWithDuration(float time)
    {
        Manager.sharedManager().GameLayer.Player.applyLeavingImpulseWithDuration(time);
    }

    public override void removeContact(RealB2Contact contact)
	{
		base.removeContact(contact);

		if(contact.TargetObj is Player)
		{
			switch(_collisionType)
			{
				case PlatformCollisionType.kPlatformCollidingInFront:
					// A player in front is released only when its body is not kinematic.
					if(Manager.sharedManager().GameLayer.Player.Body.GetType() != b2BodyType.b2_kinematicBody)
					{
						   this.detachFromPlayer();
					}
				break;

				case PlatformCollisionType.kPlatformCollidingBelow:
					// resting
					if(_state == PlatformState.kPlatformResting && this.isInInitPos())
					{
						this.detachFromPlayer();	
						return;
					}
					
					// Resting above the start with the player not yet at max height: the velocity
					// handoff from `restToPosition` is repeated.
					if(_state == PlatformState.kPlatformResting && this.isInInitPos() == false && Manager.sharedManager().GameLayer.Player.state() != PlayerState.kPlayerReachedMaxHeight)
					{
						_prevVel = Manager.sharedManager().GameLayer.Player.body().GetLinearVelocity();
						Vector2 platVel = body_.GetLinearVelocity();
						Manager.sharedManager().GameLayer.Player.body().SetLinearVelocity(new Vector2(_prevVel.X, platVel.Y));
						Manager.sharedManager().GameLayer.Player.reachedMaxHeight();
					}
					else if(_state == PlatformState.kPlatformResting && this.isInInitPos() == false && Manager.sharedManager().GameLayer.Player.state() == PlayerState.kPlayerReachedMaxHeight)
					{
						// set falling
						Manager.sharedManager().GameLayer.Player.setFalling();
						this.detachFromPlayer();
					}
					// backwards and slowmo close to max height
					else if(this.getRightBound() < Manager.sharedManager().GameLayer.Player.getCorrectRightBound())
					{
						// set falling
						Manager.sharedManager().GameLayer.Player.setFalling();
						this.detachFromPlayer();
					}
					else
                    {
                        // Otherwise the lift is still moving and the player leaves it; with
                        // `PlatformJump` on, the impulse is sized by the time since the last
                        // upward switch.
                        float currentTime = Manager.sharedManager().GameLayer.CurrentTime;
                        float elapsedTime = currentTime - this._lastChangedGravityTime;

                        if (GlobalVariables.sharedGlobalVariables().PlatformJump)
                        {
                            this.applyLeavingImpulseOnPlayerWithDuration(elapsedTime);
                        }
                        this.detachFromPlayer();
                    }
				break;
			}

			// Rolling or max-height players keep the current collision type, so later contacts and
			// toggles still see it.
			if (Manager.sharedManager().GameLayer.Player.State != PlayerState.kPlayerRolling && Manager.sharedManager().GameLayer.Player.State != PlayerState.kPlayerReachedMaxHeight) { _collisionType = PlatformCollisionType.kPlatformNotColliding; }
		}
	}

	public void setNotColliding()
	{
		_collisionType = PlatformCollisionType.kPlatformNotColliding;
	}
	
	public bool isColliding()
	{
		return (_collisionType == PlatformCollisionType.kPlatformNotColliding);
	}

	public bool isCollidingAbove()
	{
		return (_collisionType == PlatformCollisionType.kPlatformCollidingAbove);
	}

	public bool isCollidingInFront()
	{
		return (_collisionType == PlatformCollisionType.kPlatformCollidingInFront);
	}

	/// <summary>
	/// Both edges count as inside. With bounds 100 and 300, the value 99 is before, 100 and 300 are
	/// inside, and 301 is after.
	/// </summary>
	public LocationCue whereIsXValueLocated(float xWorldVal)
	{
		float leftBordure = this.getLeftBound();
		float rightBordure = this.getRightBound();
		
		if(xWorldVal < leftBordure) return LocationCue.kLocationBefore;
		if(xWorldVal >= leftBordure && xWorldVal <= rightBordure) return LocationCue.kLocationInside;
		
		return LocationCue.kLocationAfter;
	}

    private static float EXTRA_WIDTH
    {
        get { return 100.0f * @global.IPTL(); }
    }

	public override float getLeftBound()
	{
		// The body origin is the left edge (see `createPlatformBodyAt`), so `Position.x` is the
		// left bound.
		return this.Position.x;
	}

	public override float getRightBound()
	{
        return this.Position.x + this.ContentSize.width;
	}

	public float getLeftPerfectBound()
	{
        // Centered window spanning `PerfectLandingPercentage` of the width. With x 100, width 200
        // and a percentage of 0.3, the center is 200 and the window is 170 to 230.
        return (this.Position.x + this.ContentSize.width * 0.5f) - (this.ContentSize.width * GlobalVariables.sharedGlobalVariables().PerfectLandingPercentage) * 0.5f;
	}

	public float getRightPerfectBound()
	{
        return (this.Position.x + this.ContentSize.width * 0.5f) + (this.ContentSize.width * GlobalVariables.sharedGlobalVariables().PerfectLandingPercentage) * 0.5f;
	}

	public override float getUpBound()
	{
        return this.Position.y + this.ContentSize.height;
	}

	public override float getDownBound()
	{
        return this.Position.y;
	}

    /// <summary>
    /// Each visual keeps its own X but has its Y set to the platform's top plus its offset, so
    /// decorations ride along with the lift.
    /// </summary>
    public override void updateSpriteTransformation()
    {
        base.updateSpriteTransformation();

        // link the visuals positions to the platform, plus and offset value
     
        int counter = 0;

        if (_visuals != null)
        {
            foreach (CCNode node in _visuals)
            {
                float offset = ((NSArray<object>)_visualsOffset).objectAtIndex(counter).floatValue();
                node.Position = new CGPoint(node.Position.x, this.getUpBound() + offset);
                counter++;
            }
        }
    }

	public bool willCollideWithPlayer(Player player)
	{		
		// the slippery release makes it buggy
		if(_collisionType != PlatformCollisionType.kPlatformNotColliding)
		{
			return true;
		}
		
		// formula that calculates the possible playerX position without collision using quadratic functions
		float grav = 0.5f * world.GetGravity().Y;
		CGPoint playerPos = new CGPoint(player.getLeftBound(), player.Position.y);

		Vector2 metersPlayerPos = new Vector2(@global.LOCAL_TO_METER(playerPos.x), @global.LOCAL_TO_METER(playerPos.y));
		Vector2 pos = body_.GetPosition();
		
		Vector2 velp = player.Body.GetLinearVelocity();
		
		float time = Manager.sharedManager().GameLayer.DifficultyTime;
		float speed = GlobalVariables.sharedGlobalVariables().getGameValue("platformSpeed", time, true, false);
		float velpy = velp.Y - speed;

		float subc = -pos.Y + metersPlayerPos.Y;

		// Example: gravity -10 gives grav -5; with velpy 0 and subc 5 the root is sqrt(100) = 10,
		// t1 = 1 and t2 = -1, so t = 1.
		float sqrr = (float)System.Math.Sqrt((velpy * velpy) - (4.0f * grav * subc));
		  
		float t1 = (-velpy - sqrr)/(2.0f * grav);
		float t2 = (-velpy + sqrr)/(2.0f * grav);	
		
		float t;
		// The smallest positive root is chosen when both are positive; otherwise t1 is used if
		// positive, else t2.
		if(t1 > 0 && t2 > 0)
			t = @global.MIN(t1, t2);
		else
			t = ( t1 > 0 ) ? t1 : t2;
		
		// The player's left edge is projected horizontally over time t and compared with the
		// platform's right edge in meters. For example, x 2 plus velocity 3 over 1 second gives 5.
		float possibleXTravel = metersPlayerPos.X + velp.X * t;
		float platformRightX = @global.LOCAL_TO_METER(this.getRightBound());

		return possibleXTravel <= platformRightX;
	}

	public void createElectrifiedTileWithWidth(float tileWidth)
	{
		float time = Manager.sharedManager().GameLayer.DifficultyTime;
		
		float randomValue = @global.CCRANDOM_0_1();

		float chanceToElectrify = GlobalVariables.sharedGlobalVariables().getGameValue("chanceToElectrify", time, true, false);
		
		// The tile is live when the random value in [0, 1] is below the difficulty chance; a
		// chance of 0.4 electrifies about 40% of tiles.
		bool active = (chanceToElectrify > randomValue);
		
		ElectrifiedTile tile = (ElectrifiedTile)new ElectrifiedTile().initWithWidth(tileWidth, active);
		
		// Requires the array from `createElectrifiedTiles`. The local reference is released after
		// the array takes the tile.
		_electrifiedTiles.addObject(tile);
		@global.SAFE_RELEASE_VAR<ElectrifiedTile>(ref tile, false);
	}

	public void createElectrifiedTiles(int numETsToCreate)
	{
		float time = Manager.sharedManager().GameLayer.DifficultyTime;

		// Starts a new tile array on every call.
		_electrifiedTiles = new NSMutableArray().init();

        float singleWidthMargin = GlobalVariables.sharedGlobalVariables().getGameValue("singleWidthMargin", time, true, false);
        float twinWidthMargin = GlobalVariables.sharedGlobalVariables().getGameValue("twinWidthMargin", time, true, false);

		float tileWidth;
		
		// Exactly one tile takes the single path, and any other count takes the twin path. Widths
		// are truncated to a multiple of GUTL: width 300 at margin 0.5 gives 150, and with GUTL 32
		// that becomes 128.
		if(numETsToCreate == 1)
		{
			tileWidth = this.ContentSize.width * singleWidthMargin;
            tileWidth = (int)(tileWidth / @global.GUTL());
            tileWidth *= @global.GUTL();
            this.createElectrifiedTileWithWidth(tileWidth);
		}
		else
		{
			tileWidth = this.ContentSize.width * twinWidthMargin * 0.33f;
            tileWidth = (int)(tileWidth / @global.GUTL());
            tileWidth *= @global.GUTL();
            for (int j = 0; j < numETsToCreate; j++)
			{
				this.createElectrifiedTileWithWidth(tileWidth);
			}
		}
		
		float distanceToEdges = GlobalVariables.sharedGlobalVariables().getGameValue("distanceToEdges", time);
		
		float posX;
		
		// Tiles sit 0.78 GUTL above the platform's top.
		float posY =  this.getUpBound() + @global.GUTL() * 0.78f;
		
		ElectrifiedTile firstTile = (ElectrifiedTile)_electrifiedTiles.objectAtIndex(0);
		
		// Keeps a tile's left edge at least `distanceToEdges` inside either end, using the first
		// tile's width.
		float minX = this.Position.x + distanceToEdges;
		float maxX = this.getRightBound() - distanceToEdges - firstTile.Width;
		
		if(numETsToCreate == 1)
		{
			// The single tile gets a random X in the allowed range, snapped down to the GUTL grid.
			float r = Utils.randomBetweenMin(minX, maxX);
			
			posX = r;
            posX = (int)(posX / @global.GUTL());
            posX *= @global.GUTL();
            firstTile.setupPosition(new CGPoint(posX, posY));
			firstTile.addVisualsToTower(_tower, 2001);

            if (firstTile.Active)
            {
                Manager.sharedManager().GameLayer.createETTutorial(firstTile);
            }
		}
		else
		{	
			// The gap between twins is rounded to the nearest GUTL multiple, while half the
			// platform width is truncated. Width 300, margin 0.6 and GUTL 32 give a gap of 64, a
			// half width of 128 and a tile width of 32.
			float widthForTwins = this.ContentSize.width * twinWidthMargin * 0.33f;
            widthForTwins = (int)((widthForTwins / @global.GUTL()) + 0.5f);
            widthForTwins *= @global.GUTL();

            float widthOfTower = this.ContentSize.width * 0.5f;
            widthOfTower = (int)(widthOfTower / @global.GUTL());
            widthOfTower *= @global.GUTL();

			float halfWidth = widthForTwins * 0.5f;
			// The first tile ends half a gap left of center, taking its X from the tower's
			// position. In the example above, with x 0 it starts at 128 - 32 - 32 = 64 and ends at
			// 96.
			posX = _tower.Position.x + widthOfTower - halfWidth - tileWidth;
            posX = StdC.clampf(posX, minX, maxX);
			firstTile = (ElectrifiedTile)_electrifiedTiles.objectAtIndex(0);
            firstTile.setupPosition(new CGPoint(posX, posY));
            firstTile.addVisualsToTower(_tower, 2001);

            if (firstTile.Active)
            {
                Manager.sharedManager().GameLayer.createETTutorial(firstTile);
            }
			
			// The second tile starts half a gap right of center, taking its X from the platform's
			// position; in the example it starts at 160, leaving the 64 gap. Both X values are
			// clamped to the allowed range.
			posX = this.Position.x + widthOfTower + halfWidth;
            posX = StdC.clampf(posX, minX, maxX);
            firstTile = (ElectrifiedTile)_electrifiedTiles.objectAtIndex(1);
            var pos = new CGPoint(posX, posY);
            firstTile.setupPosition(pos);
			firstTile.addVisualsToTower(_tower, 2001);

            // A tutorial is requested for every active tile, not just the first.
            if (firstTile.Active)
            {
                Manager.sharedManager().GameLayer.createETTutorial(firstTile);
            }
		}
	}

    public void debugDraw()
    {

        // Green arrows mark the perfect-landing window, drawn only for plugged towers, where
        // perfect landings are scored.
        if (_tower.Type == TowerType.kTowerTypePlugged)
        {           
            // perfect landing bounds
            float left = this.getLeftPerfectBound();
            float right = this.getRightPerfectBound();

            Utils.drawArrowAt(new CGPoint(left, this.Position.y), new CGPoint(left, this.Position.y + 50.0f), ccColor3B.ccGREEN);
            Utils.drawArrowAt(new CGPoint(right, this.Position.y), new CGPoint(right, this.Position.y + 50.0f), ccColor3B.ccGREEN);
        }
	
        if (_electrifiedTiles != null)
        {
            foreach (ElectrifiedTile et in _electrifiedTiles)
            {
                et.debugDraw();
            }
        }
        // Like the loop above, this checks _electrifiedTiles for null before use.
        if (_electrifiedTiles != null && _electrifiedTiles.count() > 0)
        {
            float left = _tower.getRedAreaLeftBound();
            float right = _tower.getRedAreaRightBound();

            Utils.drawArrowAt(new CGPoint(left, this.Position.y), new CGPoint(left, this.Position.y + 150.0f), ccColor3B.ccMAGENTA);
            Utils.drawArrowAt(new CGPoint(right, this.Position.y), new CGPoint(right, this.Position.y + 150.0f), ccColor3B.ccMAGENTA);
        }
    }

    public ElectrifiedTile getFirstET()
    {
        // Returns null for an empty array and expects `createElectrifiedTiles` to have run.
        if (_electrifiedTiles.count() > 0)
        {
            return (ElectrifiedTile)_electrifiedTiles.objectAtIndex(0);
        }

        return null;
    }

    public ElectrifiedTile getLastET()
    {
        int size = _electrifiedTiles.count();
        if (size > 0)
        {
            return (ElectrifiedTile)_electrifiedTiles.objectAtIndex(size - 1);
        }

        return null;
    }

    public bool isInsideScreen()
    {
        // Only the left edge is compared with the game layer's right bound, so a platform just
        // entering from the right counts as inside.
        return getLeftBound() < Manager.sharedManager().GameLayer.getRightBound();
    }
}
