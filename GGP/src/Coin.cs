/*
 * Coin is a collectible, or a hazard, with a kinematic sensor body in a Box2D world and separate
 * sprite or animation nodes on the game layer's front layer. initWithWorld builds the body and
 * visuals and leaves them hidden and inactive. update reveals the coin near the screen's right
 * edge and runs its state machine. A player contact on the magnet fixture starts kCoinFollowing,
 * where the body flies to the player for 0.5 s; other player contacts catch it at once. Hazards
 * never change state; they run a graze sound and a graze notification instead.
 */
using System;
using Microsoft.Xna.Framework;

public class Coin : PhysicsObject, RENRETIXAnimationProtocol
{
    /// <summary>
    /// Chooses the sprite frame, whether a graze fixture is created, and the hazard branch taken
    /// throughout update, contacts and teardown.
    /// </summary>
    protected CoinValue _value;

    /// <summary>
    /// The catch sensor; it is the only fixture that isFixtureCollidableWithPlayer accepts in this
    /// class.
    /// </summary>
    protected b2Fixture _coinFixture;
    /// <summary>
    /// Created only for hazard coins, with five times the catch radius; for any other value it
    /// stays unset.
    /// </summary>
    protected b2Fixture _grazeFixture;

    /// <summary>
    /// Moves kCoinNormal → kCoinFollowing → kCoinCaught → kCoinWaitingToDie, or jumps straight from
    /// normal to caught; hazards stay in their initial state because changeCoinStateTo ignores
    /// them.
    /// </summary>
    protected CoinState _state;

    protected CCSprite _visual;
    protected CCSprite _visualFx;

    /// <summary>
    /// Body position in meters when following began; the start point of the lerp toward the player.
    /// </summary>
    protected Vector2 _initialPos;

    /// <summary>
    /// Game-layer time at which following began; update measures the 0.5 s flight from it.
    /// </summary>
    protected float _timeToBeSucked;

    /// <summary>
    /// Set when the graze fixture first touches the player; removeContact requires it before
    /// posting the graze notification.
    /// </summary>
    protected bool _grazed;

    /// <summary>
    /// Internal rather than protected so that HazardMother can swap the animation data and texture
    /// on other Coin instances.
    /// </summary>
    internal RENRETIXAnimationNode _hazardAnim;

    protected RENRETIXAnimationNode _coinAnimation;
    protected RENRETIXAnimationNode _diamondAnimation;

    /// <summary>
    /// Zero means the looping graze sound has not been started; update starts it only once per
    /// coin.
    /// </summary>
    protected int _grazeSoundId;
    /// <summary>
    /// Length in seconds of the graze fade-in, and the game time it began; once that time has
    /// passed, update fades the loop out.
    /// </summary>
    protected float _fadeDuration;
    protected float _fadeTime;

    /// <summary>
    /// Only a hazard flagged as mother drives the graze sound in update.
    /// </summary>
    protected bool _isMother;
    protected bool _considerForZoom;

    /* =========================================================== */
    /* properties */
    /* =========================================================== */

    public CoinValue Value { get { return value(); } set { setValue(value); } }

    /* =========================================================== */
    /* primitive getters and setters */
    /* =========================================================== */

    public CoinValue value()
    {
        return _value;
    }

    public void setValue(CoinValue value)
    {
        _value = value;
    }

    public bool IsMother { get { return isMother(); } set { setIsMother(value); } }

    public bool isMother()
    {
        return _isMother;
    }

    public void setIsMother(bool isMother)
    {
        _isMother = isMother;
    }

    public bool ConsiderForZoom { get { return considerForZoom(); } set { setConsiderForZoom(value); } }

    public bool considerForZoom()
    {
        return _considerForZoom;
    }

    public void setConsiderForZoom(bool considerForZoom)
    {
        _considerForZoom = considerForZoom;
    }

    /* =========================================================== */
    /* custom */
    /* =========================================================== */

    public void createCoinBodyAt(CGPoint pos)
    {
        b2BodyDef bodyDef = new b2BodyDef();
        bodyDef.type = b2BodyType.b2_kinematicBody;
		// The body sits 2 iPad units above the requested point, converted to meters. Being
		// kinematic, it moves only through SetTransform in the following state.
		bodyDef.position = new Vector2(@global.LOCAL_TO_METER(pos.x), @global.LOCAL_TO_METER(pos.y) + @global.IPAD_TO_METER(2.0f));

        b2CircleShape circleShape = new b2CircleShape();
        b2FixtureDef fixtureDef = new b2FixtureDef();
        fixtureDef.shape = circleShape;
        fixtureDef.isSensor = true;
        // Catch radius is 90% of the configured coin size scaled by IPTL; the graze radius is five
        // times that. For example, coin size 20 with IPTL 1 gives 18 and 90 local units before
        // conversion to meters.
        float coinSize = GlobalVariables.sharedGlobalVariables().CoinSize * @global.IPTL() * 0.9f;
        circleShape.m_radius = @global.LOCAL_TO_METER(coinSize);
        fixtureDef.density = _density;
        fixtureDef.friction = _friction;

        b2CircleShape circleShape2 = new b2CircleShape();
        b2FixtureDef fixtureDef2 = new b2FixtureDef();
        fixtureDef2.shape = circleShape2;
        fixtureDef2.isSensor = true;
        float grazeSize = coinSize * 5f;
        circleShape2.m_radius = @global.LOCAL_TO_METER(grazeSize);
        fixtureDef2.density = _density;
        fixtureDef2.friction = _friction;

        body_ = world.CreateBody(bodyDef);
        _coinFixture = body_.CreateFixture(fixtureDef);
        // _value must already be set here, since it decides whether the graze fixture exists.
        if (_value == CoinValue.kCoinValueHazard)
        {
            _grazeFixture = body_.CreateFixture(fixtureDef2);
        }

        // Both fixtures are sensors, so the mass data only matters to Box2D bookkeeping; user data
        // lets query callbacks and contacts map the body back to this coin.
        body_.ResetMassData();
        body_.SetUserData(this);
        body_.SetAngularDamping(0.0f);
        this.setCategory(CollisionCategory.Category_Coin, CollisionCategory.Category_Everything);
    }

    public string coinValueToSpriteFrameName(CoinValue val)
    {
        switch (val)
        {
            case CoinValue.kCoinValueBronze: return "bronzeCoin.png";
            case CoinValue.kCoinValueSilver: return "silverCoin.png";
            case CoinValue.kCoinValueGold: return "goldCoin.png";
            case CoinValue.kCoinValuePlatinum: return "platinumCoin.png";
            case CoinValue.kCoinValueJewel: return "Diamond.png";
            case CoinValue.kCoinValueHazard: return "hazard.png";
        }
        // Any value not listed, including one with no sprite, yields this literal frame name.
        return "failed!";
    }

    public virtual object initWithPosition(CGPoint pos, CoinValue value)
    {
        // Lightweight initializer: it creates no body and no visuals and only resets fields,
        // sizing the node to the configured coin size.
        base.init();
        if (this != null)
        {
            _value = value;
            this.ContentSize = new CGSize(GlobalVariables.sharedGlobalVariables().CoinSize, GlobalVariables.sharedGlobalVariables().CoinSize);
            this.Position = pos;
            _coinFixture = null;
            _visual = null;
            _visualFx = null;
            _timeToBeSucked = 0;
            _hazardAnim = null;
            _coinAnimation = null;
            _diamondAnimation = null;
            _considerForZoom = true;
        }

        return this;
    }

    public void createCoinAnim()
    {
        // Runs every visible frame, so this guard keeps it idempotent. It also keeps the shine
        // nodes from coming back once following has removed them, and it never creates them for
        // hazards.
        if (_coinAnimation != null || _diamondAnimation != null || _state != CoinState.kCoinNormal || _value == CoinValue.kCoinValueHazard)
        {
            return;
        }

        // Jewels get two nodes built from the diamond animation path, one per texture; every other
        // coin value gets a single node from the regular coin path.
        if (_value == CoinValue.kCoinValueJewel)
        {
            // retain balances the release done by changeCoinStateTo or prepareDeletion when the
            // node is removed.
            _coinAnimation = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Manager.sharedManager().GameLayer.coinAnimationDiamondPath()).retain();
            _coinAnimation.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("slashLight")).Texture;
            Manager.sharedManager().GameLayer.FrontLayer.addChild(_coinAnimation, 5);
            _coinAnimation.Position = this.position_;

            _diamondAnimation = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Manager.sharedManager().GameLayer.coinAnimationDiamondPath()).retain();
            _diamondAnimation.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("circleLight")).Texture;
            Manager.sharedManager().GameLayer.FrontLayer.addChild(_diamondAnimation, 5);
            _diamondAnimation.Position = this.position_;
        }
        else
        {
            _coinAnimation = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Manager.sharedManager().GameLayer.coinAnimationPath()).retain();
            _coinAnimation.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("slashLight")).Texture;
            Manager.sharedManager().GameLayer.FrontLayer.addChild(_coinAnimation, 5);
            _coinAnimation.Position = this.position_;
        }
    }

    public virtual object initWithWorld(b2World w, CGPoint pos, CoinValue value, object d)
    {
        if (base.init() != null)
        {
            // world, delegate and value must be set before createCoinBodyAt, which builds the body
            // in world and reads _value.
            world = w;
            @delegate = d;
            _value = value;
            createCoinBodyAt(pos);
            this.Position = pos;
            // The node's content size becomes one GUTL square, which the bound checks in update
            // rely on.
            this.ContentSize = new CGSize(@global.GUTL(), @global.GUTL());
	
            if (value == CoinValue.kCoinValueHazard)
            {
                _hazardAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("flyingHazard.renretix")).retain();

                _hazardAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("flyingHazard")).Texture;

                // With no delegate, renretixAnimationEnded is not invoked for the hazard
                // animation.
                _hazardAnim.Delegate = null;

                Manager.sharedManager().GameLayer.FrontLayer.addChild(_hazardAnim, 5);
                _hazardAnim.Position = new CGPoint(pos.x, pos.y);

                _grazeSoundId = 0;
                _fadeDuration = 0;
                _coinAnimation = null;
                _diamondAnimation = null;
            }
            else
            {
                // Non-hazard coins use a static sprite in the front batch node; the shine
                // animations are added later by createCoinAnim.
                string spriteFrameName = coinValueToSpriteFrameName(value);

                _visual = CCSprite.spriteWithSpriteFrameName(spriteFrameName);
                _visual.Position = new CGPoint(pos.x, pos.y);
                Manager.sharedManager().GameLayer.FrontLayer.FrontBatchNode.addChild(_visual);
                _visualFx = null;
                _hazardAnim = null;
                _coinAnimation = null;
                _diamondAnimation = null;
            }

            this.AnchorPoint = new CGPoint(0.5f, 0.5f);
            _considerForZoom = true;
            _state = CoinState.kCoinNormal;
            _timeToBeSucked = 0;
            // The coin starts hidden with its body inactive, so it takes part in no contacts until
            // update brings it on screen.
            this.Visible = false;
			setAssetVisibility(false);
        }

        return this;
    }

    public virtual object initWithWorld(b2World w, CGPoint pos, object d)
    {
        // Coins created without a value default to bronze.
        return initWithWorld(w, pos, CoinValue.kCoinValueBronze, d);
    }

	
	public override void dealloc ()
	{
		doingDealloc = true;
        // Visual nodes are detached and released before the base class tears down the node itself.
        prepareDeletion();
		base.dealloc();
	}

    /// <summary>
    /// Besides the node's own actions, this halts the sprites' actions and the animation nodes; for
    /// a hazard it also fades the graze loop to silence over 0.6 s.
    /// </summary>
    public override void stopAllActions()
    {
        base.stopAllActions();
        if (_visualFx != null)
        {
            _visualFx.stopAllActions();
        }

        if (_visual != null)
        {
            _visual.stopAllActions();
        }

        if (_value == CoinValue.kCoinValueHazard)
        {
            if (_hazardAnim != null)
            {
                _hazardAnim.stop();
            }

            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0, _grazeSoundId, 0.6f);
        }
        else
        {
            if (_coinAnimation != null)
            {
                _coinAnimation.stop();
            }

            if (_diamondAnimation != null)
            {
                _diamondAnimation.stop();
            }
        }
    }

    /// <summary>
    /// Each visual node is removed from its parent, released and nulled, so a second call finds
    /// nothing left to remove. For normal coins it runs from the caught state and again from
    /// dealloc.
    /// </summary>
    public override void prepareDeletion()
    {
        if (_visualFx != null)
        {
            _visualFx.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _visualFx, true);
        }

        if (_visual != null)
        {
            _visual.removeFromParentAndCleanup(true);
        }

        @global.SAFE_RELEASE_VAR(ref _visual, true);	

        if (_value == CoinValue.kCoinValueHazard)
        {
            if (_hazardAnim != null)
            {
                _hazardAnim.stop();
                _hazardAnim.Delegate = null;
                _hazardAnim.removeFromParentAndCleanup(true);
                _hazardAnim.release();
                _hazardAnim = null;
            }

            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0, _grazeSoundId, 0.6f);
        }
        else
        {
            if (_coinAnimation != null)
            {
                _coinAnimation.stop();
                _coinAnimation.Delegate = null;
                _coinAnimation.removeFromParentAndCleanup(true);
                _coinAnimation.release();
                _coinAnimation = null;
            }

            if (_diamondAnimation != null)
            {
                _diamondAnimation.stop();
                _diamondAnimation.Delegate = null;
                _diamondAnimation.removeFromParentAndCleanup(true);
                _diamondAnimation.release();
                _diamondAnimation = null;
            }
        }
        // cleanup runs last, after every node this coin owns has been detached.
        cleanup();
    }

    public override object copyWithZone(NSZone zone, b2World toWorld)
    {
        // The copy is built in the new world with this coin's value, so its body and visuals
        // match it; copyParametersFrom then copies the remaining parameters.
        Coin copiedObject = (Coin)(((Coin)ObjectRTTID.alloc(this.GetType())).initWithWorld(toWorld, base.Position, _value, @delegate));
        copiedObject.copyParametersFrom(this);
        return copiedObject;
    }

    public override void copyParametersFrom(PhysicsObject obj)
    {
        Coin copiedObject = (Coin)obj;

        base.copyParametersFrom(obj);

        // The value is copied after the base parameters. The copy's body and visuals were already
        // built for this value in copyWithZone.
        this.Value = copiedObject.Value;
    }

    /// <summary>
    /// Empty hook; coin nodes are created with no delegate here, and HazardMother overrides it for
    /// its portal nodes.
    /// </summary>
    public virtual void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
    }

    public override bool isListenningToContacts()
    {
        return true;
    }

    public void resetVisualFxScale()
    {
        if (_visualFx != null)
        {
            _visualFx.Scale = 1;
        }
    }

    /// <summary>
    /// Hazards return before anything changes, so their state is fixed.
    /// </summary>
    public void changeCoinStateTo(CoinState state)
    {
        if (_value == CoinValue.kCoinValueHazard)
        {
            return;
        }

        switch (state)
        {
            case CoinState.kCoinFollowing:
                // The body position becomes the lerp start; without a body the flight starts from
                // the origin.
                _initialPos = (body_ == null) ? new Vector2(0, 0) : body_.GetPosition();
                _timeToBeSucked = Manager.sharedManager().GameLayer.CurrentTime;

                // The shine nodes are destroyed when flight starts, so only the plain sprite
                // travels to the player.
                if (_coinAnimation != null)
                {
                    _coinAnimation.stop();
                    _coinAnimation.Delegate = null;
                    _coinAnimation.removeFromParentAndCleanup(true);
                    _coinAnimation.release();
                    _coinAnimation = null;
                }

                if (_value == CoinValue.kCoinValueJewel && _diamondAnimation != null)
                {
                    _diamondAnimation.stop();
                    _diamondAnimation.Delegate = null;
                    _diamondAnimation.removeFromParentAndCleanup(true);
                    _diamondAnimation.release();
                    _diamondAnimation = null;
                }
                break;
            default:
                break;
        }

        // Any state other than following is stored with no side effects.
        _state = state;
    }

    public override void setAnchorPoint(CGPoint anchorPoint)
    {
        base.setAnchorPoint(anchorPoint);
    }

    /// <summary>
    /// Shows or hides every node the coin owns and activates or deactivates the body. Box2D bodies
    /// that are inactive produce no contacts, so off-screen coins cannot be caught.
    /// </summary>
    public virtual void setAssetVisibility(bool visible)
    {
        if (_coinAnimation != null)
        {
            _coinAnimation.Visible = visible;
        }

        if (_diamondAnimation != null)
        {
            _diamondAnimation.Visible = visible;
        }

        if (_visual != null)
        {
            _visual.Visible = visible;
        }

        if (_hazardAnim != null)
        {
            _hazardAnim.Visible = visible;
        }

        if (body_ != null)
        {
            body_.SetActive(visible);
        }
    }

    public override void update()
    {

        // Only a following coin runs the base update; every other state just processes pending
        // contacts.
        if (_state == CoinState.kCoinFollowing)
        {
            base.update();
        }
        else
        {
            this.processContacts();
        }

        GameLayer gameLayer = Manager.sharedManager().GameLayer;

        bool wasVisible = this.Visible;
        // Visible while the left bound is at most 60·IPTL past the game layer's right bound. With
        // IPTL 1 and a right bound of 1000, the coin shows once its left bound is at or below
        // 1060. Assets are toggled only when this changes.
        this.Visible = (this.getLeftBound() <= gameLayer.getRightBound() + 60 * @global.IPTL());
        if (wasVisible != this.Visible)
        {
            setAssetVisibility(visible_);
        }

        // Hidden coins skip animations, sounds and state handling.
        if (!visible_)
        {
            return;
        }

        createCoinAnim();

        float time = gameLayer.CurrentTime;
        Player player = gameLayer.Player;
        CGPoint playerVisualPosition = player.visualPosition();

        if (_value == CoinValue.kCoinValueHazard)
        {
            if (_isMother)
            {
                float distX = this.Position.x - playerVisualPosition.x;
                Vector2 velocity = player.body().GetLinearVelocity();
                // Approximate seconds until the player reaches the hazard: horizontal gap over
                // player speed in local units. For example, a 600-unit gap at 300 units/s gives a
                // 2 s fade-in.
                float time2 = distX / @global.METER_TO_LOCAL(velocity.X);
                // The loop starts once, within 1024·IPTL, fading up to full volume over time2.
                // After that period, each later frame fades it back to 0 over 0.6 s.
                if (_grazeSoundId == 0 && distX <= 1024 * @global.IPTL())
                {
                    _grazeSoundId = SoundUtils.sharedSoundUtils().playEffect("grazeHazardLoop", 0, true);
                    SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(1, _grazeSoundId, time2);
                    _fadeDuration = time2;
                    _fadeTime = time;
                }
                else if (time - _fadeTime >= _fadeDuration)
                {
                    SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0, _grazeSoundId, 0.6f);
                }
            }
            return;
        }

        switch (_state)
        {
            case CoinState.kCoinFollowing:
                Vector2 playerPos = new Vector2(@global.LOCAL_TO_METER(playerVisualPosition.x), @global.LOCAL_TO_METER(playerVisualPosition.y));
                // Flight progress over a fixed 0.5 s; for example, 0.25 s after the start gives
                // 0.5, which places the body halfway.
                float percentage = (time - _timeToBeSucked) / 0.5f;
                // The target is the player's visual position raised by half the player's height.
                float playerYup = @global.LOCAL_TO_METER(player.ContentSize.height * 0.5f);

                float newX = Utils.lerp(_initialPos.X, playerPos.X, percentage);
                float newY = Utils.lerp(_initialPos.Y, playerPos.Y + playerYup, percentage);
                if (body_ != null)
                {
                    body_.SetTransform(new Vector2(newX, newY), 0);
                }

                // The catch is handled on the next update, through the kCoinCaught branch.
                if (percentage >= 1)
                {
                    this.changeCoinStateTo(CoinState.kCoinCaught);
                }

                break;
            case CoinState.kCoinCaught:
                if (_value == CoinValue.kCoinValueJewel)
                {
                    SoundUtils.sharedSoundUtils().playEffect("jewel");
                }
                else
                {
                    Player _player = Manager.sharedManager().GameLayer.Player;
                    SoundResource coinSound = (SoundResource)ResourceManager.sharedResourceManager().getResource("coin");
                    // While the player boosts, the coin resource's MinTime is lowered to 0.1 for
                    // this one playEffect. The previous value is restored right after.
                    float coinOldMinTime = coinSound.MinTime;
                    if (_player.isBoosting())
                    {
                        coinSound.MinTime = 0.1f;
                    }

                    SoundUtils.sharedSoundUtils().playEffect("coin");
                    coinSound.MinTime = coinOldMinTime;
                }

                CCSprite diamond = CCSprite.spriteWithSpriteFrameName("glowEffect.png");
                Manager.sharedManager().GameLayer.FrontLayer.FrontBatchNode.addChild(diamond);
                diamond.Position = this.Position;
                // The glow grows to scale 4 in 0.2 s, then to 6 while fading out over 0.2 s, then
                // removes itself. It belongs to the batch node, so it outlives the coin's teardown
                // below.
                diamond.runAction(CCSequence.actions((CCFiniteTimeAction)CCScaleTo.actionWithDuration(0.2f, 4f), CCSpawn.actions((CCFiniteTimeAction)CCScaleTo.actionWithDuration(0.2f, 6f), CCFadeOut.actionWithDuration(0.2f), null), RemoveFromParentAction.actionWithCleanup(true), null));

                // Visuals are released before the final state is set; update does nothing more for
                // kCoinWaitingToDie.
                this.prepareDeletion();

                this.changeCoinStateTo(CoinState.kCoinWaitingToDie);

                break;
            default:
                break;
        }

        if (_visual != null)
        {
            // Keeps the sprite on the node's position every visible frame.
            _visual.Position = position_;
        }
    }

    public override void contact(RealB2Contact contact)
    {
    }

    public override void addContact(RealB2Contact contact)
    {
        base.addContact(contact);

        // Only contacts whose target is the Player are handled.
        if (contact.TargetObj != null && ObjectRTTID.isKindOfClass(contact.TargetObj, typeof(Player)))
        {
            Player player = (Player)contact.TargetObj;

            if (contact.SourceFixture == _coinFixture)
            {
                // A magnet contact in the normal state starts following, but only for non-hazards.
                if (contact.TargetFixture == player.Magnet && _state == CoinState.kCoinNormal)
                {
                    if (_value != CoinValue.kCoinValueHazard)
                    {
                        player.catchCoin(this);
                        this.changeCoinStateTo(CoinState.kCoinFollowing);
                    }
                }
                else
                {
                    // Any other player contact on the catch sensor catches the coin unless it is
                    // already flying. Hazards also reach catchCoin here, though their state does
                    // not change.
                    if (_state != CoinState.kCoinFollowing)
                    {
                        player.catchCoin(this);
                        this.changeCoinStateTo(CoinState.kCoinCaught);
                    }
                }
            }
            else if (contact.SourceFixture == _grazeFixture)
            {
                // Entering the graze radius only records the graze; the notification waits for
                // separation.
                _grazed = true;
            }
        }
    }

    public override void removeContact(RealB2Contact contact)
    {
        base.removeContact(contact);

        if (contact.TargetObj != null && ObjectRTTID.isKindOfClass(contact.TargetObj, typeof(Player)))
        {
            Player player = (Player)contact.TargetObj;

            // Leaving the graze radius after a graze posts GRAZE_APE. The player must be alive and
            // jumping, double jumping, falling or landing.
            if (contact.SourceFixture == _grazeFixture && _grazed && !player.IsDead)
            {
                if (player.State == PlayerState.kPlayerJumping || player.State == PlayerState.kPlayerDoubleJumping || player.State == PlayerState.kPlayerFalling || player.State == PlayerState.kPlayerLanding)
                {
                    NSNotificationCenter.defaultCenter().postNotificationName("GRAZE_APE", null);
                }
            }
        }
    }

    /// <summary>
    /// Catches without any contact and regardless of the current state: magnet true starts the
    /// flight, false catches at once.
    /// </summary>
    public void forcedCatchMeWithMagnet(bool magnet)
    {
        Player player = Manager.sharedManager().GameLayer.Player;
        player.catchCoin(this);

        if (magnet)
        {
            this.changeCoinStateTo(CoinState.kCoinFollowing);
        }
        else
        {
            this.changeCoinStateTo(CoinState.kCoinCaught);
        }
    }

    public void catchMe()
    {
        // Hands this coin to the game layer's caught-coin handling.
        Manager.sharedManager().GameLayer.notifyCaughtCoin(this);
    }

    public virtual bool isFixtureCollidableWithPlayer(b2Fixture fixture)
    {
        // Only the catch sensor counts, so the larger graze fixture is excluded from player
        // queries.
        return fixture == _coinFixture;
    }
}
