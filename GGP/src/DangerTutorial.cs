/*
 * Shows a red arrow and the "inGame_danger" label next to a hazard entity, with a dark frame
 * behind the label. initWithEntityToFollow picks the arrow point from the entity's type, then
 * places the label and frame relative to that point and fades both in. It also listens for the
 * entity's destroyed notifications, and entityRemoved clears the followed reference. update runs
 * each frame and moves the arrow, label and frame vertically with an ElectrifiedTile. dealloc
 * unregisters the observer and releases the retained children.
 */
using System;
using cocos2d;

public class DangerTutorial : CCNode, CCSchedulerUpdatable
{
	protected CCNode _entityToFollow;
	protected RENRETIXAnimationNode _arrow;
	protected CCLabelTTF _text;
	protected CCSprite _textBackground;
	protected float _arrowYOffset;
	protected float _textYOffset;

	/// <summary>
	/// Like every pixel amount here it is scaled by global.IPTL(). At a factor of 1 the 0.35 offset
	/// is 87.85 points, so a mother at (500, 300) gets its arrow at (412.15, 387.85).
	/// </summary>
	private static float CIRCLE_WIDTH
	{
		get { return 251f * global.IPTL(); }
	}

	public virtual object initWithEntityToFollow(CCNode entity)
	{
		if ((init() != null))
		{
			_entityToFollow = entity;
			// The arrow and label are retained explicitly here, and dealloc releases them through
			// SAFE_RELEASE_VAR.
			_arrow = (RENRETIXAnimationNode)RENRETIXAnimationNode.node().retain();
			addChild(_arrow, 100001);
			CGPoint pos = entity.Position;
			// A HazardMother is pointed at up and to the left of its centre, 0.35 of the circle
			// width off on each axis; an ElectrifiedTile at its left edge, 40 points above its y.
			if (entity is HazardMother)
			{
				HazardMother mother = (HazardMother)entity;
				pos = new CGPoint(mother.Position.x - CIRCLE_WIDTH * 0.35f, mother.Position.y + CIRCLE_WIDTH * 0.35f);
			}
			else if (entity is ElectrifiedTile)
			{
				ElectrifiedTile tile = (ElectrifiedTile)entity;
				pos = new CGPoint(tile.LeftBound, tile.yPosition() + 40 * global.IPTL());
			}
			_arrow.Texture = (((ImageResource)(ResourceManager.sharedResourceManager().getResource("tutorialArrowsRed")))).Texture;
			_arrow.Position = pos;
			RENRETIXAnimationData data = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName("tutorialArrows.renretix");
			_arrow.playNewAnimationData(data);
			_arrow.Delegate = null;
			_arrow.Visible = true;
			_arrow.Rotation = -135f;

			_text = (CCLabelTTF)CCLabelTTF.labelWithString(global.GET_TEXT("inGame_danger"), new CGSize(600 * global.IPTL(), 70 * global.IPTL()), UITextAlignment.Center, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf", 45 * global.IPTL()).retain();
			// With a right-middle anchor the label's right edge sits 35 points right of the arrow
			// point and the text extends leftward from there.
			_text.AnchorPoint = new CGPoint(1.0f, 0.5f);
			_text.Position = NSObject.ccpAdd(pos, new CGPoint(35 * global.IPTL(), 47 * global.IPTL()));
			_text.Opacity = 0;
			addChild(_text, 100000);
			_text.runAction(CCFadeIn.actionWithDuration(0.3f));

			// Create the background sprite
			_textBackground = (CCSprite)new CCSprite().initWithSpriteFrameName("darkFrame.png");
			// Stretches the frame to exactly the label's box. Sharing the label's anchor and
			// position keeps the two aligned, and its z-order is one below the label.
			_textBackground.ScaleX = _text.ContentSize.width / _textBackground.ContentSize.width;
			_textBackground.ScaleY = _text.ContentSize.height / _textBackground.ContentSize.height;
			_textBackground.AnchorPoint = new CGPoint(1.0f, 0.5f);
			_textBackground.Position = _text.Position;
			addChild(_textBackground, _text.ZOrder - 1);
			_textBackground.runAction(CCFadeIn.actionWithDuration(0.3f));

			// Passing the entity as the sender limits both observers to that one entity, and
			// either notification nulls _entityToFollow, which stops update from tracking it.
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("entityRemoved"), "ET_DESTROYED", _entityToFollow);
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("entityRemoved"), "HAZARD_DESTROYED", _entityToFollow);

		}

		scheduleUpdate();
		return this;
	}

	public override void dealloc()
	{
		// Unregistering first means the notification center no longer refers to this node once it
		// is freed.
		NSNotificationCenter.defaultCenter().removeObserver(this);
		global.SAFE_RELEASE_VAR(ref _arrow);
		global.SAFE_RELEASE_VAR(ref _text);
		global.SAFE_RELEASE_VAR(ref _textBackground);
		base.dealloc();
	}

	public void entityRemoved(NSNotification notification)
	{
		_entityToFollow = null;
	}

	public void update(float dt)
	{
		// Tracking only happens while the arrow is right of the game layer's left bound and the
		// entity is a live ElectrifiedTile. The label and frame are placed 60 points above the
		// arrow, whereas creation used 47, so they shift on the first tracked frame.
		if (_arrow.Position.x > Manager.sharedManager().GameLayer.getLeftBound() && _entityToFollow != null && _entityToFollow is ElectrifiedTile)
		{
			ElectrifiedTile tile = (ElectrifiedTile)_entityToFollow;
			_arrow.Position = new CGPoint(_arrow.Position.x, tile.yPosition() + 40 * global.IPTL());
			_text.Position = new CGPoint(_text.Position.x, _arrow.Position.y + 60 * global.IPTL());
			_textBackground.Position = new CGPoint(_textBackground.Position.x, _arrow.Position.y + 60 * global.IPTL());
		}
	}
}
