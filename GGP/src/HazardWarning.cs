/*
 * Shows an on-screen warning for an approaching hazard and follows the hazard's height every
 * frame. It starts as a sign that fades in and then pulses. When the hazard's left edge comes
 * within 19 global.GUTL() units of the game layer's right bound, it switches to a second sign with
 * a stripe effect, a warning sound and a pulse that speeds up. Within one unit it fades out and
 * removes itself, also from the HUD's warning list. Color and opacity changes reach its sprites
 * through DelegateToChildrenNode.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D;
using SolteLix;

public class HazardWarning : DelegateToChildrenNode, CCSchedulerUpdatable
    {
        
        protected  Coin _hazard;
        protected  CCLabelTTF _metersLeft;
        protected  CCSprite _warningSprite;
        protected  CCSprite _warningFx;
        protected float _intenseWarningDuration;
        protected  HazardWarningState _state;
        protected int _timeToUpdateScale;
        protected int _warningSoundId;
    
        public Coin Hazard
{
    get{return hazard();}
    set{setHazard(value);}
}
    
    public   Coin hazard () 
    {
        return _hazard;
    }
    
    public   void setHazard (Coin hazard) 
    {
        _hazard = hazard;
    }
    
    /// <summary>
    /// The hazard must be set before setupFirstWarning, which reads its position right away; the
    /// per-frame update starts here as well.
    /// </summary>
    public virtual object initWithHazard (Coin hazard) 
    {
        if (init() != null)
        {
            this.Hazard = hazard;
            
            setupFirstWarning();
            
            scheduleUpdate();
            
            _timeToUpdateScale = 0;
            
            _warningSoundId = 0;
        }
        
        return this;
    }
    
    public  override void dealloc () 
    {
        Hazard = null;
        
        cleanup ();
        base.dealloc ();
    }
    
    public  override  void stopAllActions () 
    {
        base.stopAllActions ();
    }
    
    public   void setupWarningWithImageName (String imgName) 
    {
        _warningSprite = CCSprite.spriteWithSpriteFrameName(imgName);
        CGSize winSize = Utils.winSize();
        // Placed near the right screen edge, three quarters of its width inward, at the hazard's
        // vertical center.
        _warningSprite.Position = new CGPoint(winSize.width - _warningSprite.ContentSize.width* 0.75f,Hazard.Position.y+0.5f*Hazard.ContentSize.height);
        addChild(_warningSprite);
    }
    
    public   void setupFirstWarningLoop () 
    {
        var action = CCRepeatForever.actionWithAction( CCSequence.actions(CCScaleTo.actionWithDuration(0.35f, 1.5f), CCScaleTo.actionWithDuration(0.35f, 1.0f), null));
        
        _warningSprite.runAction(action);
    }
    
    public   void setupFirstWarning () 
    {
        _state = HazardWarningState.kHazardWarningFirstWarning;
        setupWarningWithImageName("WarningSign.png");
        _warningSprite.Opacity = 0;
        _warningSprite.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.5f), CCCallFunc.actionWithTarget(this, new SEL("setupFirstWarningLoop")), null));
    }
    
    public   void setupIntenseWarningLoop () 
    {
        _warningSprite.stopAllActions();
        // Each pass re-queues itself through the CCCallFunc, so the pulse repeats. The first three
        // passes take 0.21 s per scale step, and later passes take 0.0875 s, because the counter
        // reaches 3 only after the third action is built.
        var action = CCSequence.actions(   CCScaleTo.actionWithDuration(_intenseWarningDuration, 1.5f), CCScaleTo.actionWithDuration(_intenseWarningDuration, 1.0f), CCCallFunc.actionWithTarget(this, new SEL("setupIntenseWarningLoop")), null);
        _warningSprite.runAction(action);
        // The stripe gets its own one-shot sequence, because an action instance runs on only one
        // node.
        action = CCSequence.actions(   CCScaleTo.actionWithDuration(_intenseWarningDuration, 1.5f), CCScaleTo.actionWithDuration(_intenseWarningDuration, 1.0f), null);
        if (_warningFx != null)
            _warningFx.runAction(action);
        
        _timeToUpdateScale++;
        if (_timeToUpdateScale >= 3)
        {
            _intenseWarningDuration = 0.0875f;
        }
    }
    
    public   void setupIntenseWarning () 
    {
        _state = HazardWarningState.kHazardWarningIntenseWarning;
        
        _intenseWarningDuration = 0.21000001f;
        
        _warningFx = CCSprite.spriteWithSpriteFrameName("WarningStripe.png");
        _warningFx.Position = _warningSprite.Position;
        // The stripe starts flattened to 5% height; the pulse's uniform scale to 1.5 and back to
        // 1.0 then stretches it to full size.
        _warningFx.ScaleY = 0.5f * 0.1f;
        addChild(_warningFx);
        // The first sign is removed and replaced by the second image at the same computed
        // position.
        _warningSprite.removeFromParentAndCleanup (true);
        setupWarningWithImageName("WarningSign2.png");
        playWarningLoop();
        setupIntenseWarningLoop();
    }
    
    public   void removeWarning () 
    {
        Manager.sharedManager().GameLayer.GameHud.removeWarning(this);
        
        Hazard = null;
        
        this.removeFromParentAndCleanup(true);
    }
    
    public   void update (float dt) 
    {
        var zoomFactor = Manager.sharedManager().GameLayer.ZoomFactor;
        // Only y follows the hazard, scaled by the game layer's zoom factor; x stays at the screen
        // edge.
        _warningSprite.Position = new CGPoint(_warningSprite.Position.x, Hazard.Position.y*zoomFactor);
        if (_warningFx != null)
            _warningFx.Position = new CGPoint(_warningFx.Position.x, Hazard.Position.y*zoomFactor);
        
        // The state check makes the switch happen once, and returning skips the removal test for
        // this frame.
        if (Hazard.getLeftBound ()- 19*global.GUTL() < Manager.sharedManager().GameLayer.getRightBound () && _state != HazardWarningState.kHazardWarningIntenseWarning)
        {
            setupIntenseWarning ();
            return;
        }
        
        if (Hazard.getLeftBound ()- global.GUTL()  < Manager.sharedManager().GameLayer.getRightBound ())
        {
            var seq = CCSequence.actions (CCFadeOut.actionWithDuration (0.3f), CCCallFunc.actionWithTarget (this,new SEL("removeWarning") ));
            runAction (seq);
            // Unscheduling right after queuing the fade stops later frames from queuing another
            // fade-and-remove.
            unscheduleUpdate ();
        }
    }
    
    public   void playWarningLoop () 
    {
        
        _warningSoundId = SoundUtils.sharedSoundUtils().playEffect ("warningLoop", 1.0f, false);
    }
}
