/// <summary>
/// Banner node that shows an achievement's name and optional icon inside a framed sprite.
/// initWithGKGameCenterSubmitter builds the frame, icon, glow and label and parks the node at the
/// top edge of the screen. setName replaces the label and lays out the pieces. animate slides the
/// banner down, holds it, slides it back, and then reports to the submitter through doneCallback.
/// </summary>
public class AchievementPopup : CCNode
{

    public virtual object initWithGKGameCenterSubmitter(GKGameCenterSubmitter @delegate)
    {
        if (init() != null)
        {
            _delegate = @delegate;
            CGSize winSize = Utils.winSize();
            _frame = FramedSpriteCache.sFramedSpriteWithName("FramedSprite2Desc");
            _frame.AnchorPoint = new CGPoint(0.5f, 0);
            _frame.Position = CGPoint.Zero;
            // The frame is requested at 70 percent of screen width and 150 scaled points tall. The
            // node's ContentSize takes the returned size, so the slide distance matches the real
            // frame height.
            CGSize frameSize = _frame.requestSize(new CGSize(winSize.width * 0.7f, 150 * @global.IPTL()), 2);
            ContentSize = frameSize;
            addChild(_frame, 0);

            _image = (CCSprite)new CCSprite().init();
            _image.AnchorPoint = new CGPoint(0, 0.5f);
            addChild(_image, 1);

            _shadow = CCSprite.spriteWithSpriteFrameName("GameCenterPopupGlow.png");
            _shadow.AnchorPoint = new CGPoint(0, 0.5f);
            addChild(_shadow, 0);

            _label = CCLabelTTF.labelWithString("Debug Launch", "BlairITC-Bold.ttf", 30 * @global.IPTL());
            _label.AnchorPoint = new CGPoint(0, 0.5f);
            _label.setColor(new ccColor3B(255, 255, 50));
            addChild(_label, 1);

            // The sequence moves down by the node height over 0.3 s, holds for 1.5 s, moves back
            // up over 0.3 s, then calls doneCallback. It is retained so every animate call can
            // reuse it, and dealloc releases it.
            _action = (CCActionInterval)CCSequence.actions((CCFiniteTimeAction)CCMoveBy.actionWithDuration(0.3f, new CGPoint(0, -ContentSize.height)),
                                                        CCDelayTime.actionWithDuration(1.5f),
                                                        CCMoveBy.actionWithDuration(0.3f, new CGPoint(0, ContentSize.height)),
                                                        CCCallFuncN.actionWithTarget(this, new SEL("doneCallback"))).retain();

            // The frame is anchored at its bottom centre on the node origin, so placing the origin
            // on the top edge keeps the banner just off screen until the first move brings it
            // down.
            this.Position = new CGPoint(winSize.width * 0.4f, winSize.height);
        }
        return this;
    }

    public override void dealloc()
    {
        _action.release();
        base.dealloc();
    }

    public void setName(string name, string image)
    {

        createLabel(name);
        if (image != null)
        {
            _image.Visible = true;
            CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(image);
            if (frame != null)
            {
                _image.setDisplayFrame(frame);
                _image.Visible = true;
            }
            else
            {
                _image.Visible = false;
            }
        }
        else
        {
            _image.Visible = false;
        }

        // The icon is given twice its width of room, so a 40-wide icon starts the label 80 to the
        // right of xPos; a hidden icon gives 0.
        float imageWidth = _image.Visible ? _image.ContentSize.width * 2 : 0;
        // Positions are relative to the node origin, which is the frame's bottom centre. With a
        // content width of 700 and IPTL 1, xPos is 40 - 350 = -310, that is, 40 points in from the
        // frame's left edge.
        float xPos = 40 * @global.IPTL() - ContentSize.width * 0.5f;
        float yPos = _frame.ContentSize.height * 0.5f;

        // On a non-retina iPad, the row is raised by FRAME_BORDER, which is 10 scaled points.
        if (Utils.isIPad() && !Utils.isRetinaDisplay())
        {
            yPos += FRAME_BORDER;
        }
        _image.Position = new CGPoint(xPos, yPos);
        // The glow sits one icon width to the left of the icon, at the same height.
        _shadow.Position = new CGPoint(_image.Position.x - _image.ContentSize.width, _image.Position.y);
        _label.Position = new CGPoint(xPos + imageWidth, yPos);
    }

    public  void createLabel(string name)
    {
        // The old label is removed, and a new word-wrapped, centred label of 60 percent screen
        // width replaces it, so each name gets a freshly sized label.
        _label.removeFromParentAndCleanup(true);
        _label = Utils.labelTTFWithString(name, new CGSize(Utils.winSize().width * 0.6f, 100 * @global.IPTL()),
                                           UILineBreakMode.kUILineBreakModeWordWrap,
                                           UITextAlignment.kUITextAlignmentCenter,
                                           "BlairITC-Bold.ttf",
                                           20 * @global.IPTL());

        _label.AnchorPoint = new CGPoint(0, 0.5f);
        _label.setColor(new ccColor3B(255, 255, 50));
        addChild(_label, 1);
        
    }


    public  void animate(int queueSize)
    { 
        
        // Stopping running actions makes a repeated call restart the slide instead of stacking.
        // The delay is queueSize slots of TOTAL_TIME, so a queue size of 2 waits two slots.
        stopAllActions();
        runAction((CCAction)CCSequence.actions(CCDelayTime.actionWithDuration(queueSize * @global.TOTAL_TIME), _action));
        SoundUtils.sharedSoundUtils().playEffect("achievement");
    }

    public  void doneCallback(CCNode node)
    {
        // Hands the finished banner back to the submitter.
        _delegate.popupAnimationComplete(this);
    }

    public AchievementPopup() { }

    protected  GKGameCenterSubmitter _delegate;

    protected FramedSprite _frame;
    protected CCSprite  _image;
    protected CCSprite  _shadow;
    protected CCLabelTTF _label;
    protected CCActionInterval _action;


    private static float FRAME_BORDER
    {
        get { return 10 * @global.IPTL(); }
    }
}
