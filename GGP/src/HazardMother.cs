/*
 * HazardMother is a hazard coin that anchors a vertical portal between itself and a second coin.
 * createBullseyeToYGU adds a tall sensor, swaps both coins' animations and creates the ray and
 * target nodes; changeMidCoin re-aims the targets at a middle coin. The first player contact with
 * that sensor opens the portal through bullseye. Animation-end callbacks and cleanup tear the
 * nodes down, and cleanup posts HAZARD_DESTROYED.
 */
using System;
using Microsoft.Xna.Framework;

public class HazardMother : Coin
{
    /// <summary>
    /// Stays null until createBullseyeToYGU runs.
    /// </summary>
    protected b2Fixture _bulseyeFixture;

    protected RENRETIXAnimationNode _rayAnim;
    protected RENRETIXAnimationNode _playerEffect;

    /// <summary>
    /// Idle and amplifier target nodes, each retained once when created and released in
    /// destroyTargetAnims.
    /// </summary>
    protected NSMutableArray _targetAnims;

    protected CGPoint _topCoinPosition;

    /// <summary>
    /// Makes bullseye fire only once per hazard.
    /// </summary>
    protected bool _isPortalOpen;
    /// <summary>
    /// One less than the requested height, in grid units; it scales the ray and places the targets.
    /// </summary>
    protected float _ygu;

    public override object init()
    {
        if (base.init() != null)
        {
            _bulseyeFixture = null;
            _rayAnim = null;
            _targetAnims = null;
            _playerEffect = null;
            _isPortalOpen = false;
        }

        return this;
    }

    public override void setAssetVisibility(bool visible)
    {
        // The ray node also follows visibility. Target nodes and the player effect are not toggled
        // here.
        base.setAssetVisibility(visible);

        if (_rayAnim != null)
        {
            _rayAnim.Visible = visible;
        }
    }

    public void destroyPlayerEffect()
    {
        if (_playerEffect == null)
        {
            return;
        }

        // Each destroy helper clears the delegate before stopping, so this object gets no further
        // end callbacks from the node. Each returns early when there is nothing to remove, so
        // repeated teardown is harmless.
        _playerEffect.Delegate = null;
        _playerEffect.stop();
        _playerEffect.removeFromParentAndCleanup(true);
        _playerEffect.release();
        _playerEffect = null;
    }

    public void destroyRayAnim()
    {
        if (_rayAnim == null)
        {
            return;
        }

        _rayAnim.Delegate = null;
        _rayAnim.stop();
        _rayAnim.removeFromParentAndCleanup(true);
        _rayAnim.release();
        _rayAnim = null;
    }

    public void destroyTargetAnims()
    {
        if (_targetAnims == null)
        {
            return;
        }

        if (_targetAnims != null)
        {
            foreach (RENRETIXAnimationNode anim in _targetAnims)
            {
                anim.Delegate = null;
                anim.stop();
                anim.removeFromParentAndCleanup(true);
                anim.release();
            }
        }

        _targetAnims.removeAllObjects();
        _targetAnims.release();
        _targetAnims = null;
    }

    public void positionRayAnim()
    {
        // Adds the ray as a child, so it runs once per ray node, from createBullseyeToYGU. ScaleY
        // is _ygu/4.1, for example yGU 5 gives _ygu 4 and a scale of about 0.98.
        Manager.sharedManager().GameLayer.FrontLayer.addChild(_rayAnim, 4);
        _rayAnim.ScaleY = _ygu / 4.1f;
        _rayAnim.Position = NSObject.ccpAdd(_hazardAnim.Position, new CGPoint(0, @global.GUTL() * 0.5f));
    }

    public void setAmplifierAnimPosition(float percentage, RENRETIXAnimationNode amplifierAnim)
    {
        // Places the node percentage·_ygu grid units above the hazard animation. With 0.55, _ygu 4
        // and GUTL 32 it sits 70.4 units up, rotated to vertical.
        amplifierAnim.Position = NSObject.ccpAdd(_hazardAnim.Position, new CGPoint(0, _ygu * percentage * @global.GUTL()));
        amplifierAnim.Rotation = -90;
    }

    public void setIdleAnimPosition(float percentage, RENRETIXAnimationNode idleAnim)
    {
        idleAnim.Position = NSObject.ccpAdd(_hazardAnim.Position, new CGPoint(0, _ygu * percentage * @global.GUTL()));
        idleAnim.Rotation = -90;
    }

    public override void cleanup()
    {
        // The base runs first, then every portal node is destroyed and the notification is posted
        // with this object.
        base.cleanup();

        destroyRayAnim();
        destroyTargetAnims();
        destroyPlayerEffect();

        NSNotificationCenter.defaultCenter().postNotificationName("HAZARD_DESTROYED", this);
    }

    public override void dealloc()
    {
        cleanup();
        base.dealloc();
    }

    public void createBullseyeToYGU(float yGU, Coin coin)
    {
        // The sensor box is 0.2 GU wide and yGU tall, centered 0.3 GU right and yGU/2 + 0.5 GU up.
        // For yGU 5 it spans 0.5 to 5.5 GU above the body origin.
        _ygu = yGU - 1;
        b2PolygonShape portalShape = new b2PolygonShape();
        b2FixtureDef portalDef = new b2FixtureDef();
        portalDef.isSensor = true;
        portalDef.shape = portalShape;

        float portalX = @global.LOCAL_TO_METER(yGU * @global.GUTL()) * 0.5f;
		portalShape.SetAsBox(@global.LOCAL_TO_METER(@global.GUTL()) * 0.1f, portalX, new Vector2(@global.LOCAL_TO_METER(@global.GUTL()) * 0.3f, portalX + @global.LOCAL_TO_METER(@global.GUTL()) * 0.5f), 0);

        // The filter is taken from the body's first fixture in the list, so the sensor collides
        // with the same categories as the existing fixtures.
        b2Filter filter = (b2Filter)body_.GetFixtureList().GetFilterData();
        _bulseyeFixture = body_.CreateFixture(portalDef);
        _bulseyeFixture.SetFilterData(filter);

        RENRETIXAnimationData animData1 = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName("APEconnect.renretix");
        _hazardAnim.playNewAnimationData(animData1);
		_hazardAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("APEconnect")).Texture;

        // Both hazards play the connect animation; flipping the second one vertically mirrors it,
        // and its position is kept as the portal's top.
        coin._hazardAnim.playNewAnimationData(animData1);
        coin._hazardAnim.Texture = _hazardAnim.Texture;
        coin._hazardAnim.ScaleY = -1;

        _topCoinPosition = coin._hazardAnim.Position;

        _rayAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("portalIdle.renretix")).retain();
        _rayAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("Portal")).Texture;
        _rayAnim.Delegate = this;
        positionRayAnim();

        _targetAnims = new NSMutableArray().init();
        // The first target sits at 55% of the height.
        createTargetAnimsWithPercentage(0.55f);
    }

    public void createTargetAnimsWithPercentage(float percentage)
    {
        // Retained here and released in destroyTargetAnims.
        RENRETIXAnimationNode idleAnim = createIdleAnimWithPercentage(percentage).retain();
        _targetAnims.addObject(idleAnim);
        Manager.sharedManager().GameLayer.FrontLayer.addChild(idleAnim, 4);

        // Amplifier particles are added only when the game layer reports the amplifier enabled.
        if (Manager.sharedManager().GameLayer.amplifierEnabled())
        {
            RENRETIXAnimationNode amplifierAnim = createAmplifierAnimWithPercentage(percentage).retain();
            _targetAnims.addObject(amplifierAnim);
            Manager.sharedManager().GameLayer.FrontLayer.addChild(amplifierAnim, 4);
        }
    }

    public RENRETIXAnimationNode createIdleAnimWithPercentage(float percentage)
    {
        AnimationTrack difficultyTrack = (AnimationTrack)GlobalVariables.sharedGlobalVariables().valueForKey("difficultyTrack");
        // The difficulty track at the current difficulty time gives an area, which the reward
        // track turns into a level. Level 0 loads portalIdleLv1.renretix.
        float area = difficultyTrack.valueForX(Manager.sharedManager().GameLayer.DifficultyTime);

        AnimationTrack levelTrack = (AnimationTrack)GlobalVariables.sharedGlobalVariables().valueForKey("perfectLandingReward");
        int level = levelTrack.areaNumberForX(area);

        string path = NSString.stringWithFormat("portalIdleLv%d.renretix", level + 1);
        RENRETIXAnimationNode anim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath(path));
        anim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("Portal")).Texture;
        anim.Delegate = null;
        setIdleAnimPosition(percentage, anim);

        return anim;
    }

    public RENRETIXAnimationNode createAmplifierAnimWithPercentage(float percentage)
    {
        RENRETIXAnimationNode anim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("targetParticles.renretix"));
        anim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("Portal")).Texture;
        anim.Delegate = null;
        setAmplifierAnimPosition(percentage, anim);

        return anim;
    }

    public void changeMidCoin(Coin midCoin)
    {
        RENRETIXAnimationData animData1 = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName("APEconnectMiddle.renretix");
        midCoin._hazardAnim.playNewAnimationData(animData1);
        midCoin._hazardAnim.Texture = this._hazardAnim.Texture;

        // Existing targets move to the midpoint between this hazard and the middle coin.
        float deltaYCoinOffset = (float)((_hazardAnim.Position.y - midCoin._hazardAnim.Position.y) * 0.5f);
        if (_targetAnims != null)
        {
            foreach (RENRETIXAnimationNode anim in _targetAnims)
            {
                anim.Position = NSObject.ccpAdd(midCoin._hazardAnim.Position, new CGPoint(0, deltaYCoinOffset));
            }
        }
		
		float offset = (float)((_topCoinPosition.y - midCoin._hazardAnim.Position.y) * 0.5f);
		float offset2 = offset + deltaYCoinOffset*-2;
		// The new target's height relative to this hazard, as a fraction of the portal. Example:
		// hazard y 100, middle y 300, top y 500 gives delta −100 and offset 100, so offset2 is
		// 300; with _ygu 4 and GUTL 100 that is 0.75, which puts the new target at y 400, midway
		// between the middle and top coins.
		float percentage = offset2/(_ygu*@global.GUTL());
        createTargetAnimsWithPercentage(percentage);
    }

    public bool isBullseyeFixture(b2Fixture fix)
    {
        return fix == _bulseyeFixture;
    }

    public void bullseye()
    {
        // The bonus, sound, notification and effects run only on the first call.
        if (_isPortalOpen)
        {
            return;
        }

        GameLayer gameLayer = Manager.sharedManager().GameLayer;
        Player player = gameLayer.Player;

        NSNotificationCenter.defaultCenter().postNotificationName("BULLSEYE", null);

        player.awardBonus(@global.GET_TEXT("inGame_bullseye"));
        SoundUtils.sharedSoundUtils().playEffect("bullseye");

        _isPortalOpen = true;

        RENRETIXAnimationData animData2 = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName("portalOpen.renretix");
        _rayAnim.playNewAnimationData(animData2);
        _rayAnim.Speed = 2;

        // The opening ray is drawn just above the player's animation, and the player effect one
        // level above the ray.
        _rayAnim.Parent.reorderChild(_rayAnim, player.animZOrder() + 1);

        _playerEffect = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("portalPlayer.renretix")).retain();
        _playerEffect.Texture = _rayAnim.Texture;
        _playerEffect.Delegate = this;
        gameLayer.FrontLayer.addChild(_playerEffect, _rayAnim.ZOrder + 1);
        _playerEffect.Position = player.Position;
        _playerEffect.Speed = _rayAnim.Speed;

        CGSize winSize = Utils.winSize();
        // A full-screen white layer starts transparent, fades in over 0.1 s and out over 0.3 s,
        // then removes itself; it sits above the front layer.
        CCColorLayer fullWhite = CCColorLayer.layerWithColor(new ccColor4B(255, 255, 255, 0), winSize.width, winSize.height);
        gameLayer.addChild(fullWhite, gameLayer.FrontLayer.ZOrder + 1);
        fullWhite.runAction(CCSequence.actions((CCFiniteTimeAction)CCFadeIn.actionWithDuration(0.1f), CCFadeOut.actionWithDuration(0.3f), RemoveFromParentAction.action(), null));
    }
	
	
    public override void addContact(RealB2Contact contact)
    {
        base.addContact(contact);

        // Coin contact handling runs first; the portal opens only for a player touching the
        // bullseye sensor while it is still closed.
        if (!_isPortalOpen && contact.TargetObj != null && ObjectRTTID.isKindOfClass(contact.TargetObj, typeof(Player)) && isBullseyeFixture(contact.SourceFixture))
        {
            bullseye();
        }
    }
	
	
    public override float getRightBound()
    {
        // Extends the reported right bound by 200·IPTL.
        return base.getRightBound() + 200 * @global.IPTL();
    }

    public override void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
        base.renretixAnimationEnded(node);

        // The player effect is destroyed when it ends.
        if (node == _playerEffect)
        {
            this.destroyPlayerEffect();
        }
        else if (node == _rayAnim)
        {
            // The ray is torn down, together with the targets, only when the portal-open animation
            // ends; the end of any other ray animation is ignored.
            if (NSString.isEqualToString(NSString.lastPathComponent(_rayAnim.CurrentRENRETIXAnimation.Name), "portalOpen.renretix"))
            {
                this.destroyRayAnim();
                this.destroyTargetAnims();
            }
        }
    }

    public override void update()
    {
        base.update();

        if (_playerEffect != null)
        {
            // The effect follows the player horizontally but keeps its own height.
            _playerEffect.Position = new CGPoint(Manager.sharedManager().GameLayer.Player.Position.x, _playerEffect.Position.y);
        }
    }

    public override bool isFixtureCollidableWithPlayer(b2Fixture fixture)
    {
        // Adding the bullseye lets player fixture queries report it alongside the catch sensor.
        return fixture == _coinFixture || fixture == _bulseyeFixture;
    }
}
