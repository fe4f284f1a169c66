using Microsoft.Xna.Framework;

/// <summary>
/// A tower: a static sensor from its bottom up to its lift, the lift itself (a Platform it owns) and
/// its art in one batch node, built from the theme's tower descriptor. Electrified towers place
/// their tiles on the lift and keep a red area around them; normal (plugged) towers show the
/// perfect landing window.
/// </summary>
public class Tower : PhysicsObject
{
	protected TowerType _type;
	protected Platform _platform;
	protected CGSize _unitSize;
	protected CCSpriteBatchNode _visuals;
	protected int _visualDepth;
	protected CCSprite _leftGlow;
	protected CCSprite _midGlow;
	protected CCSprite _rightGlow;
	protected CCSprite _liftHazardRight;
	protected HorizontalStrechFrame _perfectMark;
	protected float _redAreaLeftBound;
	protected float _redAreaRightBound;

	public TowerType Type { get { return type(); } }
	public TowerType type() { return _type; }
	public Platform Platform { get { return platform(); } }
	public Platform platform() { return _platform; }
	public CGSize UnitSize { get { return unitSize(); } }
	public CGSize unitSize() { return _unitSize; }
	public CCSpriteBatchNode Visuals { get { return visuals(); } set { setVisuals(value); } }
	public CCSpriteBatchNode visuals() { return _visuals; }
	public void setVisuals(CCSpriteBatchNode visuals) { _visuals = visuals; }

	public object initWithWorld(b2World w, CGPoint pos, float width, float height, object d)
	{
		return initWithWorld(w, pos, width, height, d, TowerType.kTowerTypeNormal);
	}

	/// <summary>
	/// pos is the bottom-left corner; the lift rests on the top, width by PLATFORM_HEIGHT.
	/// </summary>
	public virtual object initWithWorld(b2World w, CGPoint pos, float width, float height, object d, TowerType type)
	{
		if (base.init() != null)
		{
			world = w;
			@delegate = d;
			_type = type;

			b2BodyDef bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_staticBody;
			bodyDef.position = new Vector2(@global.LOCAL_TO_METER(pos.x), @global.LOCAL_TO_METER(pos.y));

			// A sensor filling the tower below the lift; the body origin is the bottom-left corner,
			// as DynamicTower moves it. Only the lift carries the player: one who misses it falls
			// through, below the screen.
			float hx = @global.LOCAL_TO_METER(width * 0.5f);
			float hy = @global.LOCAL_TO_METER((height - @global.PLATFORM_HEIGHT) * 0.5f);
			b2PolygonShape shape = new b2PolygonShape();
			shape.SetAsBox(hx, hy, new Vector2(hx, hy), 0.0f);
			b2FixtureDef fixtureDef = new b2FixtureDef();
			fixtureDef.shape = shape;
			fixtureDef.isSensor = true;

			body_ = world.CreateBody(bodyDef);
			body_.CreateFixture(fixtureDef);
			body_.SetUserData(this);
			this.setCategory(CollisionCategory.Category_Tower, CollisionCategory.Category_Everything);
			this.Position = pos;

			_platform = (Platform)new Platform().initWithWorld(w, pos, width, height, d);
			_platform.setOwner(this);

			setDimensions(new CGSize(width, height));
		}
		return this;
	}

	/// <summary>
	/// The lift goes with its tower: its body is destroyed here too.
	/// </summary>
	public override void dealloc()
	{
		doingDealloc = true;
		prepareDeletion();
		if (_platform != null)
		{
			world.DestroyBody(_platform.Body);
			@global.SAFE_RELEASE_VAR(ref _platform, true);
		}
		base.dealloc();
	}

	public override void prepareDeletion()
	{
		cleanupVisuals();
		if (_platform != null)
		{
			_platform.prepareDeletion();
		}
		base.prepareDeletion();
	}

	/// <summary>
	/// A copy is a new tower of the same class, size and type, built in the given world.
	/// </summary>
	public override object copyWithZone(NSZone zone, b2World toWorld)
	{
		Tower copy = (Tower)((Tower)ObjectRTTID.alloc(GetType())).initWithWorld(toWorld, Position, ContentSize.width, ContentSize.height, @delegate, _type);
		copy.copyParametersFrom(this);
		return copy;
	}

	public override void setEditorPosition(CGPoint position, float rotation)
	{
		base.setEditorPosition(position, rotation);
		_platform.setEditorPosition(position, rotation);
	}

	public void setDimensions(CGSize size)
	{
		ContentSize = size;
		_unitSize = new CGSize(size.width * @global.LTGU(), size.height * @global.LTGU());
		createVisuals();
	}

	public void registerPlatform()
	{
		_platform.registerOnGameScene();
	}

	public void unregisterPlatform()
	{
		_platform.unregisterOnGameScene();
	}

	public override float getLeftBound()
	{
		return Position.x;
	}

	public override float getRightBound()
	{
		return Position.x + ContentSize.width;
	}

	public override float getUpBound()
	{
		return Position.y + ContentSize.height;
	}

	public override void update()
	{
		base.update();

		// The field under the lift shows while the lift is off its rest position.
		bool raised = !_platform.isInInitPos();
		if (_midGlow != null)
		{
			_leftGlow.Visible = _midGlow.Visible = _rightGlow.Visible = _liftHazardRight.Visible = raised;
		}
	}

	public virtual void playerLanded()
	{
		NSNotificationCenter.defaultCenter().postNotificationName("LANDED_ON_TOWER", null, NSDictionary.dictionaryWithObject(this, "tower"));
	}

	/// <summary>
	/// The perfect landing window is used up by the first landing: it fades on a perfect one and
	/// goes at once otherwise.
	/// </summary>
	public void notifyPerfectLanding()
	{
		if (_perfectMark != null)
		{
			_perfectMark.runAction(CCFadeOut.actionWithDuration(@global.FADEOUT_TIME));
		}
	}

	public void notifyUnperfectLanding()
	{
		if (_perfectMark != null)
		{
			_perfectMark.Visible = false;
		}
	}

	#region red area

	public bool isXInsideRedArea(float x)
	{
		return _type == TowerType.kTowerTypeET && x >= _redAreaLeftBound && x <= _redAreaRightBound;
	}

	public float getRedAreaLeftBound()
	{
		return _redAreaLeftBound;
	}

	public float getRedAreaRightBound()
	{
		return _redAreaRightBound;
	}

	#endregion

	#region visuals

	public virtual void createVisuals()
	{
		cleanupVisuals();

		FrameResource res = (FrameResource)ResourceManager.sharedResourceManager().getResource("towers");
		Visuals = CCSpriteBatchNode.batchNodeWithTexture(res.Texture, (uint)estimateCapaity(_unitSize));
		Manager.sharedManager().GameLayer.FrontLayer.addChild(Visuals, 0);

		TowerDescriptor towerDesc = ThemeManager.sharedThemeManager().getTowerDescForTheme(Manager.sharedManager().GameLayer.CurrTheme, (int)_unitSize.width);

		_visualDepth = 0;

		createVisualsWithTerminatorDesc(towerDesc.TerminatorDesc, towerDesc.AreaDesc, towerDesc.PlatformDesc);

		prepareTypeSpecificStuff();
	}

	public virtual void cleanupVisuals()
	{
		if (_visuals != null)
		{
			_visuals.removeFromParentAndCleanup(true);
			_visuals = null;
		}
		if (_perfectMark != null)
		{
			_perfectMark.removeFromParentAndCleanup(true);
			_perfectMark = null;
		}
		_leftGlow = _midGlow = _rightGlow = _liftHazardRight = null;
		if (_platform != null)
		{
			_platform.Visuals.removeAllObjects();
			_platform.VisualsOffset.removeAllObjects();
		}
	}

	/// <summary>
	/// Sprites for a size in grid units: columns of area plus terminator (4 art units) over the
	/// rows, and the lift's pieces.
	/// </summary>
	public int estimateCapaity(CGSize unitSize)
	{
		int columns = (int)(unitSize.width * @global.GUTL() / (4 * @global.AUTL())) + 2;
		int rows = (int)(unitSize.height * @global.GUTL() / @global.AUTL()) + 1;
		return columns * (rows + 1) * 4 + 8;
	}

	/// <summary>
	/// A terminator caps the left end, then columns of area, terminator and lift follow to the
	/// right edge; the last column ends flush with it, over the one before. Returns where a next
	/// column would start.
	/// </summary>
	public virtual CGPoint createVisualsWithTerminatorDesc(VisualDescriptor terminatorDesc, AreaDescriptor areaDesc, PlatformDescriptor platformDesc)
	{
		// The size, not getRightBound: a DynamicTower's right bound comes from these visuals.
		float right = Position.x + ContentSize.width;
		CGPoint pos = new CGPoint(Position.x, getUpBound());
		pos.x += createTerminatorFromDesc(terminatorDesc, pos, (TowerDepth)899, false) * @global.AUTL();

		float columnWidth = (areaDesc.ArtUnitSize.width + terminatorDesc.ArtUnitSize.width) * @global.AUTL();
		do
		{
			pos.x = System.Math.Min(pos.x, right - columnWidth);
			CGPoint platformPos = pos;
			pos.x += createAreaFromDesc(areaDesc, pos, (TowerDepth)(899 - _visualDepth), 0, false) * @global.AUTL();
			pos.x += createTerminatorFromDesc(terminatorDesc, pos, (TowerDepth)(899 - _visualDepth - 1), false) * @global.AUTL();

			platformPos.x += createPlatformFromDesc(platformDesc, platformPos, (TowerDepth)(1000 - _visualDepth), 0) * @global.AUTL();
			createPlatformTerminatorFromDesc(platformDesc.TerminatorDesc, platformPos, (TowerDepth)(1000 - _visualDepth - 1));

			_visualDepth += 2;
		}
		while (pos.x < right);

		return pos;
	}

	/// <summary>
	/// pos is the top-left corner of a piece; the tower's pieces repeat down to its bottom. Widths
	/// come back in art units. The theme has no pit art, so showPit draws nothing more.
	/// </summary>
	public float createTerminatorFromDesc(VisualDescriptor desc, CGPoint pos, TowerDepth depth, bool showPit)
	{
		float width = desc.ArtUnitSize.width * @global.AUTL();
		float rowHeight = desc.ArtUnitSize.height * @global.AUTL();
		for (float y = pos.y; y > Position.y; y -= rowHeight)
		{
			addVisual(desc.ImgName + ".png", new CGPoint(pos.x + width * 0.5f, y - rowHeight * 0.5f), (int)depth);
		}
		return desc.ArtUnitSize.width;
	}

	/// <summary>
	/// width in art units; one not above zero takes the art's own width.
	/// </summary>
	public float createAreaFromDesc(AreaDescriptor desc, CGPoint pos, TowerDepth depth, float width, bool showPit)
	{
		float units = width > 0 ? width : desc.ArtUnitSize.width;
		float rowHeight = desc.ArtUnitSize.height * @global.AUTL();
		for (float y = pos.y; y > Position.y; y -= rowHeight)
		{
			addStretchedVisual(desc.ImgName, pos.x, units * @global.AUTL(), y - rowHeight * 0.5f, (int)depth, false);
		}
		return units;
	}

	/// <summary>
	/// The lift's pieces hang from pos.y (plus heightOffset) and move with the lift.
	/// </summary>
	public float createPlatformFromDesc(PlatformDescriptor desc, CGPoint pos, TowerDepth depth, float heightOffset)
	{
		float y = pos.y - desc.ArtUnitSize.height * @global.AUTL() * 0.5f + heightOffset;
		addStretchedVisual(desc.ImgName, pos.x, desc.ArtUnitSize.width * @global.AUTL(), y, (int)depth, true);
		return desc.ArtUnitSize.width;
	}

	public float createPlatformTerminatorFromDesc(VisualDescriptor desc, CGPoint pos, TowerDepth depth)
	{
		float width = desc.ArtUnitSize.width * @global.AUTL();
		CCSprite sprite = CCSprite.spriteWithSpriteFrameName(desc.ImgName + ".png");
		sprite.Position = new CGPoint(pos.x + width * 0.5f, pos.y - desc.ArtUnitSize.height * @global.AUTL() * 0.5f);
		addPlatformVisual(sprite, (int)depth);
		return desc.ArtUnitSize.width;
	}

	/// <summary>
	/// Left and right cuts at their size, the centre cut stretched between them (the frames the
	/// area and platform descriptors cache).
	/// </summary>
	protected void addStretchedVisual(string name, float x, float width, float y, int depth, bool onPlatform)
	{
		CCSprite left = CCSprite.spriteWithSpriteFrameName(name + "_left.png");
		CCSprite center = CCSprite.spriteWithSpriteFrameName(name + "_center.png");
		CCSprite right = CCSprite.spriteWithSpriteFrameName(name + "_right.png");
		left.Position = new CGPoint(x + left.ContentSize.width * 0.5f, y);
		right.Position = new CGPoint(x + width - right.ContentSize.width * 0.5f, y);
		center.AnchorPoint = new CGPoint(0, 0.5f);
		center.Position = new CGPoint(x + left.ContentSize.width, y);
		center.ScaleX = (width - left.ContentSize.width - right.ContentSize.width) / center.ContentSize.width;
		foreach (CCSprite sprite in new CCSprite[] { left, center, right })
		{
			if (onPlatform)
			{
				addPlatformVisual(sprite, depth);
			}
			else
			{
				Visuals.addChild(sprite, depth);
			}
		}
	}

	protected CCSprite addVisual(string frameName, CGPoint pos, int depth)
	{
		CCSprite sprite = CCSprite.spriteWithSpriteFrameName(frameName);
		sprite.Position = pos;
		Visuals.addChild(sprite, depth);
		return sprite;
	}

	/// <summary>
	/// The sprite joins the batch and follows the lift at its current height above it.
	/// </summary>
	public void addPlatformVisual(CCSprite sprite, int depth)
	{
		Visuals.addChild(sprite, depth);
		addPlatformNode(sprite);
	}

	public void addPlatformNode(CCNode node)
	{
		_platform.Visuals.addObject(node);
		_platform.VisualsOffset.addObject(NSNumber.numberWithFloat(node.Position.y - _platform.getUpBound()));
	}

	/// <summary>
	/// Every tower gets the field under its lift (glows one grid unit past each side, and a hazard
	/// sign); electrified towers get their tiles and red area, plugged ones the perfect window.
	/// </summary>
	public void prepareTypeSpecificStuff()
	{
		float y = getUpBound();
		_midGlow = addVisual("EletrocutionBaseCenter.png", new CGPoint(Position.x - @global.GUTL(), y), 1500);
		_midGlow.AnchorPoint = new CGPoint(0, 0.5f);
		_midGlow.ScaleX = (ContentSize.width + 2 * @global.GUTL()) / _midGlow.ContentSize.width;
		_leftGlow = addVisual("EletrocutionBaseLeft.png", new CGPoint(_midGlow.Position.x - @global.GUTL() * 0.5f, y), 1500);
		_rightGlow = addVisual("EletrocutionBaseRight.png", new CGPoint(Position.x + ContentSize.width + @global.GUTL() * 1.5f, y), 1500);
		_liftHazardRight = addVisual("LiftHazardOFFSprite.png", new CGPoint(_rightGlow.Position.x - 28 * @global.IPTL(), y + 10 * @global.IPTL()), 1501);
		_leftGlow.Visible = _midGlow.Visible = _rightGlow.Visible = _liftHazardRight.Visible = false;

		float time = Manager.sharedManager().GameLayer.DifficultyTime;
		if (_type == TowerType.kTowerTypeET)
		{
			float chanceToTwin = GlobalVariables.sharedGlobalVariables().getGameValue("chanceToTwin", time, true, false);
			_platform.createElectrifiedTiles(chanceToTwin > @global.CCRANDOM_0_1() ? 2 : 1);

			// No hazard is placed over the tiles or within redAreaExtraWidth of them.
			float extraWidth = GlobalVariables.sharedGlobalVariables().getGameValue("redAreaExtraWidth", time);
			_redAreaLeftBound = _platform.getFirstET().LeftBound - extraWidth;
			_redAreaRightBound = _platform.getLastET().RightBound + extraWidth;
		}
		else if (_type == TowerType.kTowerTypePlugged)
		{
			float left = _platform.getLeftPerfectBound();
			CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName("PerfectLandingBaseLeft.png");
			_perfectMark = (HorizontalStrechFrame)new HorizontalStrechFrame().initWithPrefix("PerfectLandingBase");
			_perfectMark.setupPosition(new CGPoint(left, y), new CGPoint(0, 0), Manager.sharedManager().GameLayer.FrontLayer, new CGSize(_platform.getRightPerfectBound() - left, frame.OriginalSizeInPixels.height));
			addPlatformNode(_perfectMark);
		}
	}

	#endregion
}
