/*
 * Extends a tower whose visuals grow rightward column by column and whose physics body can slide
 * along with the player. createVisuals builds the batch node and the first column and subscribes
 * to BREAK_DYNAMIC_TOWER. Each update then appends a column whenever the visuals end before the
 * game layer's right bound, culls sprites that are left of the screen and restretches the glow.
 * Landing the player turns on following, which moves the tower and platform bodies to the player's
 * x and caps lift height. breakTower stops growth, closes the tower with a final column and fixes
 * how far following may go.
 */
using System;

public class DynamicTower : Tower
{
    /// <summary>
    /// Set by breakTower; once true, update stops appending columns and the right-side hazard sign
    /// may show.
    /// </summary>
    protected bool _shouldStopCreating;
    protected bool _physicsFollowPlayer;
    /// <summary>
    /// Maximum x for the tower's right edge while following the player; starts at Int32.MaxValue,
    /// so following is unbounded until breakTower caps it at the visuals' right edge.
    /// </summary>
    protected float _rightBoundLimit;
    protected int _columnNumber;
    /// <summary>
    /// Local-space point where the next column's visuals begin; it is advanced past each area and
    /// terminator drawn.
    /// </summary>
    protected CGPoint _visualStartPos;
    protected PlatformDescriptor _platformDesc;
    protected VisualDescriptor _terminatorDesc;
    protected AreaDescriptor _areaDesc;
    
    public override object initWithWorld(Box2D.b2World w, CGPoint pos, float width, float height, object d, TowerType type) {
        object ret = base.initWithWorld(w, pos, width, height, d, type);
        _shouldStopCreating = false;
        _rightBoundLimit = Int32.MaxValue;
        _columnNumber = 0;
        _physicsFollowPlayer = false;
        
        return ret;
    }

    public override void dealloc() {
        NSNotificationCenter.defaultCenter().removeObserver(this);
        base.dealloc();
    }
    
    /// <summary>
    /// The right edge is taken from descendant 0 only: its position x plus anchor x times content
    /// width. Returns 0 when no batch exists.
    /// </summary>
    public float getVisualsRightBound() {
        if (Visuals == null) {
            return 0;
        }
        
        var firstSprite = Visuals.Descendants.objectAtIndex(0);
        return firstSprite.Position.x + firstSprite.AnchorPoint.x * firstSprite.ContentSize.width;
    }
    
    /// <summary>
    /// Z order of descendant 0, read as the lowest depth so that a new column can be placed beneath
    /// it; 0 when there is no batch.
    /// </summary>
    public float getVisualsLowestDepth()
    {
        if (Visuals == null) {
            return 0;
        }
        
        var firstSprite = Visuals.Descendants.objectAtIndex(0);
        return firstSprite.ZOrder;
    }
    
    public void makePhysicsFollowPlayer() {
        _physicsFollowPlayer = true;
    }
    
    public override void playerLanded() {
        base.playerLanded();
        makePhysicsFollowPlayer();
    }
    
    public override void update() {
        
        base.update();
        
        // Once the player has landed, slides the tower body and the platform body horizontally to
        // the player's x, keeping the tower's y and the platform's current meter y.
        if (_physicsFollowPlayer) {
            
            var playerPos = Manager.sharedManager().GameLayer.Player.Position;
            CGPoint pos = new CGPoint(playerPos.x, Position.y);

            var platformPos = _platform.Body.GetPosition();
            
            float calculatedRightBound = pos.x + ContentSize.width;
            // The bodies move only while the tower's right edge would stay left of
            // _rightBoundLimit, so after breakTower the tower stops at the broken end.
            if (calculatedRightBound < _rightBoundLimit) {
                body_.SetTransform(new Microsoft.Xna.Framework.Vector2(global.LOCAL_TO_METER(pos.x), global.LOCAL_TO_METER(pos.y)), 0);
                _platform.Body.SetTransform(new Microsoft.Xna.Framework.Vector2(global.LOCAL_TO_METER(pos.x), platformPos.Y), 0);
                _platform.updateMetersRestingPosX(pos.x);
            }
            
            GlobalVariables gv = GlobalVariables.sharedGlobalVariables();
            // Platform y is converted from meters to local units and then scaled by LTGU before it
            // is compared with the global cap. Passing the cap while lifting rests the platform
            // where it is and broadcasts MAX_LIFT_HEIGHT.
            float platformHeight = global.METER_TO_LOCAL(platformPos.Y) * global.LTGU();
            if (platformHeight > gv.PlatformMaxHeight)
            {
                if (_platform.Gravity == Gravity.kGravityUp) {
                    _platform.restToPosition(_platform.body().GetPosition());
                    NSNotificationCenter.defaultCenter().postNotificationName("MAX_LIFT_HEIGHT", null);
                }
            }
        }
        
        Player player = Manager.sharedManager().GameLayer.Player;
        // A reviving player always drops a lifting platform: gravity is flipped and the same
        // notification is posted, whether or not the tower follows the player.
        if (player.State == PlayerState.kPlayerReviving && _platform.Gravity == Gravity.kGravityUp)
        {
            _platform.forceChangeGravity();
            NSNotificationCenter.defaultCenter().postNotificationName("MAX_LIFT_HEIGHT", null);
        }

        float visualsRightBound = getVisualsRightBound();
        float rightBound = Manager.sharedManager().GameLayer.getRightBound();
        // Appends at most one column per frame while the visuals end left of the game layer's
        // right bound.
        if (!_shouldStopCreating && visualsRightBound < rightBound) {
            createOneMoreTowerColumnForceShow(false);
        }
    
        updateElectrocutionFieldVisuals();

        NSMutableArray<CCSprite> descendants = Visuals.Descendants;
        NSMutableArray deleteArray = NSMutableArray.array();
        float leftBound = Manager.sharedManager().GameLayer.getLeftBound();
        // Counts down and stops before index 0, so descendant 0, which the bound and depth getters
        // read, is never removed; the three glow sprites are kept too. Sprites are gathered first
        // and removed afterwards, so the loop does not change the array it walks.
        for (int i = descendants.count() - 1; i > 0; i--) 
        {
            CCSprite descendant = descendants.objectAtIndex((uint)i);
            if (descendant.Position.x + descendant.AnchorPoint.x * descendant.ContentSize.width < leftBound - global.SCREEN_COMPENSATION &&
                descendant != _leftGlow && descendant != _midGlow && descendant != _rightGlow)
            {
                deleteArray.addObject(descendant);
            }            
        }

        if (deleteArray != null)
        {
                foreach(CCSprite sprite in deleteArray)
                {
                Visuals.removeChild(sprite, true);
                }
        }
    }
    
    
    /// <summary>
    /// Handler for BREAK_DYNAMIC_TOWER, registered in createVisuals. Ends column creation and draws
    /// one final forced column. It then fixes _rightBoundLimit at the resulting edge and snaps the
    /// tower and platform bodies so the tower's right edge sits there.
    /// </summary>
    public void breakTower(NSNotification notification) {
        _shouldStopCreating = true;
        createOneMoreTowerColumnForceShow(true);
        _rightBoundLimit = getVisualsRightBound();
        CGPoint pos = new CGPoint(_rightBoundLimit - ContentSize.width, Position.y);
        if (_platform != null) {
            Microsoft.Xna.Framework.Vector2 platformPos = _platform.Body.GetPosition();
            body_.SetTransform(new Microsoft.Xna.Framework.Vector2(global.LOCAL_TO_METER(pos.x), global.LOCAL_TO_METER(pos.y)), 0);
            _platform.Body.SetTransform(new Microsoft.Xna.Framework.Vector2(global.LOCAL_TO_METER(pos.x), platformPos.Y), 0);            
            _platform.updateMetersRestingPosX(pos.x);
        }
    }
    
    /// <summary>
    /// Keeps the three descriptors and the returned start point because every later column is built
    /// from them.
    /// </summary>
    public override CGPoint createVisualsWithTerminatorDesc(VisualDescriptor terminatorDesc, AreaDescriptor areaDesc, PlatformDescriptor platformDesc) {
        _visualStartPos = base.createVisualsWithTerminatorDesc(terminatorDesc, areaDesc, platformDesc);
        _terminatorDesc = terminatorDesc;
        _areaDesc = areaDesc;
        _platformDesc = platformDesc;
        
        return _visualStartPos;
    }
    
    /// <summary>
    /// Extends the visual edge by SCREEN_COMPENSATION, the same margin update uses when culling
    /// sprites on the left.
    /// </summary>
    public override float getRightBound() {
        return getVisualsRightBound() + global.SCREEN_COMPENSATION;
    }

    /// <summary>
    /// Builds one platform plus its terminator at _visualStartPos.x, vertically centred between the
    /// platform's down and up bounds. Widths come back in art units and are scaled by AUTL into
    /// local units before advancing. The platform's depth is 1000 minus _visualDepth and the
    /// terminator's is one lower; _visualDepth then grows by 2.
    /// </summary>
    public void createOneMorePlatformWithPlatformDesc(PlatformDescriptor pDesc) {
        CGPoint pos = new CGPoint(_visualStartPos.x, _platform.getDownBound() + (_platform.getUpBound() - _platform.getDownBound()) * 0.5f);
        int iterations = 1;
        float platformHeightOffset = 0;
        for (int i = 0; i < iterations; i++)
        {
            float platformWidth = createPlatformFromDesc(pDesc, pos, (TowerDepth)(1000 - _visualDepth), platformHeightOffset);
            pos = ccpAdd(new CGPoint(platformWidth * global.AUTL(), 0), pos);
            
            float terminatorWidth = createPlatformTerminatorFromDesc(pDesc.TerminatorDesc, pos, (TowerDepth)((1000 - _visualDepth) - 1));
            pos = ccpAdd(new CGPoint(terminatorWidth * global.AUTL(), 0), pos);

            _visualDepth += 2;
        }
    }
    
    public void createOneMoreTowerColumnForceShow(bool forceShow) {
        // The new depth goes one below the current lowest. If descendant 0 has z 500, _visualDepth
        // becomes 400, the area gets z 499 and the terminator z 498.
        _visualDepth = (int) (899 - getVisualsLowestDepth() + 1);
        int oldDepth = _visualDepth;
        
        CGPoint oldPos = _visualStartPos;
        float terminatorWidth = _terminatorDesc.ArtUnitSize.width;
        CGSize areaSize = _areaDesc.ArtUnitSize;
        float columnWidth = areaSize.width + terminatorWidth;
        float areaWidth = 1 - columnWidth;
        float visualsRightBound = getVisualsRightBound();
        float areaOldWidth = areaWidth;
        // Number of whole columns between the tower's x and its visual right edge; a span of 1000
        // with columnWidth 300 gives 3. The pit rules compare _columnNumber against it.
        int movingPlatformNumber = (int) ((visualsRightBound - Position.x) / columnWidth);
        // A forced column never shows a pit. Otherwise the area gets one unless no column fits yet
        // or this is the column just before movingPlatformNumber.
        bool showPit = !forceShow ? (movingPlatformNumber != 0 && _columnNumber != movingPlatformNumber - 1) : false;
        
        // A forced column first draws a terminator one terminator width back, then returns the
        // start point to where it was.
        if (forceShow) {
            float backStep = terminatorWidth * global.AUTL();
            _visualStartPos = ccpAdd(new CGPoint(-backStep, 0), _visualStartPos);
            createTerminatorFromDesc(_terminatorDesc, _visualStartPos, (TowerDepth)(899 - _visualDepth), false);
            _visualStartPos = ccpAdd(_visualStartPos, new CGPoint(backStep, 0));
        }
        
        float areaWidthWithoutPit = createAreaFromDesc(_areaDesc, _visualStartPos, (TowerDepth)(899 - _visualDepth), areaOldWidth, showPit);
        _visualStartPos = ccpAdd(new CGPoint(areaWidthWithoutPit * global.AUTL(), 0), _visualStartPos);
        
        // The terminator's pit also needs the column to be neither two before movingPlatformNumber
        // nor a multiple of 4. With movingPlatformNumber 3, columns 0, 1 and 2 all lose it.
        showPit &= (_columnNumber != movingPlatformNumber - 2);
        if (showPit) {
            showPit &= (_columnNumber % 4 != 0);
        }
        
        showPit = !forceShow ? showPit : false;
        float terminatorWidthWithoutPit = createTerminatorFromDesc(_terminatorDesc, _visualStartPos, (TowerDepth)(899 - _visualDepth - 1), showPit);
        _visualStartPos = ccpAdd(new CGPoint(terminatorWidthWithoutPit * global.AUTL(), 0), _visualStartPos);
        
        _visualDepth += 2;
        
        // Saves where the column ended and rewinds to the column start so the platform is drawn
        // over it. Drawing then resumes from the saved end, and _columnNumber counts the finished
        // column.
        CGPoint oldPlatformPos = _visualStartPos;
        int oldPlatformDepth = _visualDepth;
        _visualStartPos = oldPos;
        _visualDepth = oldDepth;
        
        createOneMorePlatformWithPlatformDesc(_platformDesc);
        
        _visualStartPos = oldPlatformPos;
        _visualDepth = oldPlatformDepth;
        
        _columnNumber++;
    }

    /// <summary>
    /// Stretches the middle glow from its x to one GUTL past the visual edge. With x 100, edge 500,
    /// GUTL 20 and width 10, ScaleX is 42. The right glow then follows the stretched middle plus
    /// half a GUTL.
    /// </summary>
    public void updateElectrocutionFieldVisuals()
    {
        _midGlow.ScaleX = (getVisualsRightBound() + global.GUTL() - _midGlow.Position.x) / _midGlow.ContentSize.width;
        _rightGlow.Position = ccpAdd(new CGPoint(_midGlow.ContentSize.width * _midGlow.ScaleX + global.GUTL() * 0.5f, 0), _midGlow.Position);

        // The right hazard sign appears only after the tower breaks. It is placed near the right
        // glow above the top bound and shows while the platform is away from its initial position.
        if (_shouldStopCreating)
        {
            _liftHazardRight.Position = new CGPoint(_rightGlow.Position.x - 28 * global.IPTL(), getUpBound() + 10 * global.IPTL());
            _liftHazardRight.Visible = !_platform.isInInitPos();
        }
        else
        {
            _liftHazardRight.Visible = false;
        }

    }

    public override void createVisuals() {
        cleanupVisuals();
        
        // cleanupVisuals above removes this registration first, so rebuilding the visuals keeps a
        // single observer.
        NSNotificationCenter.defaultCenter().addObserver(this, new SEL("breakTower"), "BREAK_DYNAMIC_TOWER", null);
        
        FrameResource res = (FrameResource)ResourceManager.sharedResourceManager().getResource("towers");
        // All tower sprites share one batch node on the front layer, sized from an estimate based
        // on _unitSize.
        Visuals = CCSpriteBatchNode.batchNodeWithTexture(res.Texture, (uint)estimateCapaity(_unitSize));
        Manager.sharedManager().GameLayer.FrontLayer.addChild(Visuals, 0);
        
        TowerDescriptor towerDesc = ThemeManager.sharedThemeManager().getTowerDescForTheme(ThemeId.kThemeOne, (int) _unitSize.width, 1);

        // Reset before the base build so that depths count from zero.
        _visualDepth = 0;
        
        createVisualsWithTerminatorDesc(towerDesc.TerminatorDesc, towerDesc.AreaDesc, towerDesc.PlatformDesc);

        prepareTypeSpecificStuff();
    }
    
    public override void cleanupVisuals() {
        NSNotificationCenter.defaultCenter().removeObserver(this, "BREAK_DYNAMIC_TOWER", null);
        
        base.cleanupVisuals();
    }
}
