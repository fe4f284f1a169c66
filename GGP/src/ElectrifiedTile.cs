/*
 * Models a hazard strip that is either powered, with randomly placed zap animations and a looping
 * sound, or unpowered, with a warning sign. The caller inits it with a width, calls setupPosition
 * to lay out the stretched frame and record bounds, then calls addVisualsToTower to hand sprites
 * and nodes to a tower and take its platform. Each update ramps the loop sound as the player
 * approaches. isElectrifiedOnX tests an x against the bounds minus forgiveness margins. Teardown
 * paths fade the sound and detach the animation nodes.
 */
using System;
public class ElectrifiedTile : CCNode, RENRETIXAnimationProtocol {

    protected float _leftBound;
    public float LeftBound {get{return leftBound();}set { setLeftBound(value); }}
    public float leftBound() { return _leftBound; }
    public void setLeftBound(float leftBound) { _leftBound = leftBound; }
    protected float _rightBound;
    public float RightBound {get{return rightBound();}set { setRightBound(value); }}
    public float rightBound() { return _rightBound; }
    public void setRightBound(float rightBound) { _rightBound = rightBound; }
    protected float _width;
    public float Width {get{return width();}set { setWidth(value); }}
    public float width() { return _width; }
    public void setWidth(float width) { _width = width; }
    /// <summary>
    /// Width left for animations after both forgiveness margins, truncated to whole units.
    /// </summary>
    protected int _availableWidth;
    protected bool _active;
    public bool Active { get { return active(); } }
    public bool active() { return _active; }
    
#region ElectrifiedTile
    protected HorizontalStrechFrame _frame;
    
    protected CCSprite _warning;
    
    /// <summary>
    /// Zap animation nodes, filled only for a powered tile.
    /// </summary>
    protected NSMutableArray _etAnims;
    
    protected float _animWidth;
    
    /// <summary>
    /// Id of the looping hazard sound; 0 means none has started yet.
    /// </summary>
    protected int _etSoundId;
    
    /// <summary>
    /// Fade-in length and the game time it began; update uses them to know when to fade out.
    /// </summary>
    protected float _fadeDuration;
    
    protected float _fadeTime;
    
    /// <summary>
    /// Margins inside each end where the player is not yet counted as electrified; the left one is
    /// wider.
    /// </summary>
    static float LEFT_FORGIVENESS_SPACE { get { return global.GUTL() * 1.7f; } }
    static float RIGHT_FORGIVENESS_SPACE { get { return global.GUTL() * 1.3f ; } }
    
    /// <summary>
    /// A powered tile gets one stopped groundZap node per full animation slot; an unpowered one
    /// gets only the warning sprite. The frame prefix is the file name without .png.
    /// </summary>
    public virtual object initWithWidth(float width, bool powerOn)
    {
        string prefix = powerOn ? "LiftHazardON.png" : "LiftHazardOFF.png";

        if (init() != null) {
            _frame = (HorizontalStrechFrame)new HorizontalStrechFrame().initWithPrefix(prefix.stringByDeletingPathExtension());
            _width = width;
            _active = powerOn;
            _etAnims = new NSMutableArray().init();
            _etSoundId = 0;
            _fadeDuration = 0;
            _fadeTime = 0;

            if (_active) {
                
                _animWidth = 130 * global.IPTL();
                _availableWidth = (int)(_width - LEFT_FORGIVENESS_SPACE - RIGHT_FORGIVENESS_SPACE);
                // If IPTL is 1 and the margins leave 600 units, 600 / 130 gives 4 nodes. A width
                // at or below the two margins gives none.
                int nodesCount = (int)(_availableWidth / _animWidth);
        
                for (int i = 0; i < nodesCount; i++) {
                    RENRETIXAnimationNode node = (RENRETIXAnimationNode) RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName(Utils.sharedResourcePath("groundZap.renretix"));
                    node.Texture = ((ImageResource) ResourceManager.sharedResourceManager().getResource("SFX")).Texture;
                    // Nodes stay stopped until addVisualsToTower schedules play.
                    node.Delegate = null;
                    node.stop();
        
                    _etAnims.addObject(node);
                }
            }
            else
            {
                _warning = CCSprite.spriteWithSpriteFrameName("LiftHazardOFFSprite.png");
            }
            
            return this;
        }

        return null;
    }

    public override void dealloc()
    {
        // Announces destruction with this tile as the object, then fades any sound over 0.2 s and
        // detaches every animation node before releasing.
        NSNotificationCenter.defaultCenter().postNotificationName("ET_DESTROYED", this);
        if (_etSoundId != 0) {
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _etSoundId, 0.2f);
        }

        if (_etAnims != null) {
            foreach (RENRETIXAnimationNode node in _etAnims) {
                node.stop();
                node.stopAllActions();
                node.removeFromParentAndCleanup(true);
                node.Delegate = null;
            }
        }
        
        global.SAFE_RELEASE_VAR(ref _frame, false);
        
        if(_warning != null)
            _warning.removeFromParentAndCleanup(true);
        
        global.SAFE_RELEASE_VAR(ref _etAnims, false);
        
        base.dealloc();
    }
    
    /// <summary>
    /// Also silences the loop and detaches the zap nodes, so cleanup, which calls this, ends both
    /// the sound and the animations.
    /// </summary>
    public override void stopAllActions()
    {
        base.stopAllActions();
        if (_etSoundId != 0) {
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _etSoundId, 0.2f);
        }

        if (_etAnims != null) {
            foreach (RENRETIXAnimationNode node in _etAnims) {
                node.stop();
                node.stopAllActions();
                node.removeFromParentAndCleanup(true);
                node.Delegate = null;
            }
        }
    }

    /// <summary>
    /// Fades the sound and detaches the zap nodes, which live on the front layer rather than under
    /// this node. The cast calls CCNode's version instead of this method.
    /// </summary>
    public void removeFromParentAndCleanup(bool cleanup)
    {
        if (_etSoundId != 0) {
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _etSoundId, 0.2f);
        }

        if (_etAnims != null) {
            foreach (RENRETIXAnimationNode node in _etAnims) {
                node.removeFromParentAndCleanup(true);
            }
        }

        (this as CCNode).removeFromParentAndCleanup(true);
    }
    
    public override void cleanup()
    {
        stopAllActions();

        if (_etSoundId != 0) {
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _etSoundId, 0.2f);
        }
        
        base.cleanup();
    }

    /// <summary>
    /// True only for a powered tile and an x inside the bounds shrunk by both margins. Bounds 100
    /// to 500 with GUTL 10 give the electrified span 117 to 487.
    /// </summary>
    public bool isElectrifiedOnX(float xValue)
    {
        return (xValue >= _leftBound + LEFT_FORGIVENESS_SPACE && xValue <= _rightBound - RIGHT_FORGIVENESS_SPACE) && _active;
    }

    public void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
    }

    /// <summary>
    /// Takes a random value in -1..1 and pushes it one unit away from zero. Magnitudes fall between
    /// 1 and 2, and the sign decides mirroring: 0.3 gives 1.3 and -0.4 gives -1.4.
    /// </summary>
    public float calculateScaleX()
    {
        float scaleX = global.CCRANDOM_MINUS1_1();
        if (scaleX > 0) {
            scaleX++;
        } else {
            scaleX--;
        }
        
        return scaleX;
    }

    /// <summary>
    /// Vertical scale is 0.5 to 1.5. If the scaled animation would be wider than the available
    /// width, scaleX becomes availableWidth divided by _animWidth so it fits exactly. The leftover
    /// space then sets a random offset, which is 0 when none remains.
    /// </summary>
    public void setRandomPositionAndScale(RENRETIXAnimationNode node)
    {
        float scaleX = calculateScaleX();
        float scaleY = global.CCRANDOM_0_1();
        scaleY += 0.5f;
        
        int speparationReserver = (int)(_animWidth * Math.Abs(scaleX));

        if (_availableWidth < speparationReserver) {
            scaleX = _availableWidth / _animWidth;
        }

        int availableSpace = (int)(_availableWidth - _animWidth * Math.Abs(scaleX));
        
        float posX = availableSpace > 0 ? (float)(StdC.arc4random() % (uint)availableSpace) : 0;
        // A negative scale mirrors the node, so its x is moved right by the scaled width to keep
        // the flipped animation over the same strip.
        if (scaleX < 0)
        {
            node.Position = new CGPoint(_frame.Position.x + LEFT_FORGIVENESS_SPACE + _animWidth * Math.Abs(scaleX) + posX,
                                         _frame.Position.y + 24 * global.IPTL());
        }
        else
        {
            node.Position = new CGPoint(_frame.Position.x + LEFT_FORGIVENESS_SPACE + posX,
                                         _frame.Position.y + 24 * global.IPTL());
        }
        node.ScaleX = scaleX;
        node.ScaleY = scaleY;
    }

    /// <summary>
    /// Lays the frame out anchored top-left at full width with the left cap's height. It records
    /// the bounds from that x before lowering the frame by 1.75 GUTL, then places each animation
    /// and the warning relative to the lowered frame.
    /// </summary>
    public void setupPosition(CGPoint position)
    {
        CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(_frame.prefix().stringByAppendingString("Left.png"));
        _frame.setupPosition(position, new CGPoint(0, 1.0f), Parent, new CGSize(_width, frame.OriginalSizeInPixels.height), 0);
        
        _leftBound = _frame.Position.x;
        _rightBound = _frame.Position.x + _width;
        _frame.Position = new CGPoint(_frame.Position.x, _frame.Position.y - global.GUTL() * 1.75f);

        for (int i = 0; i < _etAnims.count(); i++)
        {
            RENRETIXAnimationNode node = (RENRETIXAnimationNode) _etAnims.objectAtIndex(i);
            setRandomPositionAndScale(node);
            
            // Nodes past the middle index are raised by 7 IPTL. With 5 nodes, 5 / 2 is 2, so
            // indices 3 and 4 move.
            if (i > (_etAnims.count() / 2))
            {
                node.Position = new CGPoint(node.Position.x, node.Position.y + 7 * global.IPTL());
            }
        }

        if (_warning != null) {
                _warning.AnchorPoint = new CGPoint(0, 1.0f);
        }
        
        if (_warning != null) {
                // The warning sits on top of the frame, its left edge at the frame's centre minus
                // the left margin.
                _warning.Position = new CGPoint(_frame.Position.x + _frame.ContentSize.width * 0.5f - LEFT_FORGIVENESS_SPACE, _frame.Position.y + _frame.ContentSize.height);
        }
    }

    /// <summary>
    /// Red arrows mark the tile's raw bounds and, shorter, the edges of the electrified span.
    /// </summary>
    public void debugDraw()
    {
        float leftBound = _leftBound;
        float rightBound = _rightBound;

        // elctrify area
        Utils.drawArrowAt(new CGPoint(leftBound, _frame.Position.y + 150), new CGPoint(leftBound, _frame.Position.y - 50), ccColor3B.ccRED);
        Utils.drawArrowAt(new CGPoint(rightBound, _frame.Position.y + 150), new CGPoint(rightBound, _frame.Position.y - 50), ccColor3B.ccRED);

        // safe area
        Utils.drawArrowAt(new CGPoint(leftBound + LEFT_FORGIVENESS_SPACE ,_frame.Position.y + 50), new CGPoint(leftBound + LEFT_FORGIVENESS_SPACE, _frame.Position.y - 50), ccColor3B.ccRED);
        Utils.drawArrowAt(new CGPoint(rightBound - RIGHT_FORGIVENESS_SPACE, _frame.Position.y + 50), new CGPoint(rightBound - RIGHT_FORGIVENESS_SPACE, _frame.Position.y - 50), ccColor3B.ccRED);
    }

    /// <summary>
    /// Moves the frame's three sprites out of the frame into the tower, adding the frame position
    /// so they keep their place in the tower's space. Zap nodes start playing after a random 0 to 2
    /// s delay so they do not sync, and they go to both the tower and the front layer. Ends by
    /// taking the tower's platform, which yPosition reads.
    /// </summary>
    public void addVisualsToTower(Tower tower, int depth)
    {
        CCSprite leftSprite = _frame.leftSprite();
        leftSprite.removeFromParentAndCleanup(true);
        leftSprite.Position = ccpAdd(leftSprite.Position, _frame.Position);
        tower.addPlatformVisual(leftSprite, depth);
        
        CCSprite middleSprite = _frame.centerSprite();
        middleSprite.removeFromParentAndCleanup(true);
        middleSprite.Position = ccpAdd(middleSprite.Position, _frame.Position);
        tower.addPlatformVisual(middleSprite, depth);

        CCSprite rightSprite = _frame.rightSprite();
        rightSprite.removeFromParentAndCleanup(true);
        rightSprite.Position = ccpAdd(rightSprite.Position, _frame.Position);
        tower.addPlatformVisual(rightSprite, depth);
        
        if (_active)
        {
            if (_etAnims != null) {
                foreach (RENRETIXAnimationNode node in _etAnims) {
                    node.runAction(CCSequence.actions(CCDelayTime.actionWithDuration(global.CCRANDOM_0_1() * 2), CCCallFunc.actionWithTarget(node, new SEL("play")), null));
                    tower.addPlatformNode(node);
                    Manager.sharedManager().GameLayer.FrontLayer.addChild(node);
                }
            }
        }
        else
        {
            tower.addPlatformVisual(_warning, depth);
        }     
        
        _platform = tower.Platform;
    }

    /// <summary>
    /// For a powered tile, time is how long the player needs at its current horizontal speed to
    /// reach the tile's right end. Since RightBound minus Width is the left bound, the loop starts
    /// once the player is within 1024 IPTL of the left edge or past it. The sound fades in over
    /// that time.
    /// </summary>
    public void update()
    {
        if (_active)
        {
            float currentTime = Manager.sharedManager().GameLayer.CurrentTime;

            Player player = Manager.sharedManager().GameLayer.Player;
            CGPoint pos = player.visualPosition();
            float distanceToETExit = RightBound - pos.x;
            Microsoft.Xna.Framework.Vector2 vel = player.body().GetLinearVelocity();
            float time = distanceToETExit / global.METER_TO_LOCAL(vel.X);

            if (_etSoundId == 0 && distanceToETExit - Width <= 1024 * global.IPTL())
            {
                _etSoundId = SoundUtils.sharedSoundUtils().playEffect("grazeETLoop", 0, true);
                SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(1f, _etSoundId, time);
                _fadeDuration = time;
                _fadeTime = currentTime;
            }
            else if (currentTime - _fadeTime >= _fadeDuration)
            {
                SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _etSoundId, 0.2f);
            }
        }
    }

    /// <summary>
    /// Y of the platform stored by addVisualsToTower, so that call must come first.
    /// </summary>
    public float yPosition()
    {
        return _platform.Position.y;
    }
    
    protected Platform _platform;
    public Platform Platform {get{return platform();}set { setPlatform(value); }}
    public Platform platform() { return _platform; }
    public void setPlatform(Platform platform) { _platform = platform; }
#endregion
}
