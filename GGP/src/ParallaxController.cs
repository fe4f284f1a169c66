using Cocos2D;

/// <summary>
/// Keeps two backgrounds on screen around a moving boundary: the left one is cut at the portal's
/// MinX and the right one starts at its MaxX.
/// </summary>
public class ParallaxController : CCNode, CCSchedulerUpdatable
{
	private const float COVER_PARALLAX = (0.5f);

	protected float _simulatedScale;
	protected CGPoint _simulatedPosition;
	protected CGPoint _zoomPoint;
	protected Parallax _leftParallax;
	protected Parallax _rightParallax;
	protected NSDictionary<int, Parallax> _parallaxes;
	protected float _nextAntiportalLeft;
	protected int _lastNonGenericParallax;
	protected CCNode _coverSpriteNode;
	protected ParallaxCoverSprite _coverSprite;

	public float SimulatedScale { get { return simulatedScale(); } set { setSimulatedScale(value); } }
	public float simulatedScale()
	{
		return _simulatedScale;
	}

	public CGPoint SimulatedPosition { get { return simulatedPosition(); } set { setSimulatedPosition(value); } }
	public CGPoint simulatedPosition()
	{
		return _simulatedPosition;
	}

	/// <summary>
	/// Forwards the scale to the cover node and to every background so all layers zoom together.
	/// </summary>
	public void setSimulatedScale(float scale)
	{
		_simulatedScale = scale;

		if (_coverSpriteNode != null)
			_coverSpriteNode.Scale = scale;

		Parallax parallax;
		foreach (int i in _parallaxes)
		{
			parallax = _parallaxes.objectForKey(i);
			parallax.setSimulatedScale(scale);
		}
	}

	public void setSimulatedPosition(CGPoint position)
	{
		_simulatedPosition = position;

		Parallax parallax;
		foreach (int i in _parallaxes)
		{
			parallax = _parallaxes.objectForKey(i);
			parallax.setSimulatedPosition(position);
		}
	}

	public override object init()
	{
		if (base.init() != null)
		{
			this.reset();

			//-- LOAD PARALLAXES

			Parallax pthemePinkParallax = Parallax.parallaxFromFile("Theme0Parallax.plist") as Parallax;
			Parallax pthemeYellowParallax = Parallax.parallaxFromFile("Theme4Parallax.plist") as Parallax;
			Parallax pthemeGreenParallax = Parallax.parallaxFromFile("Theme5Parallax.plist") as Parallax;
			Parallax pgenericParallax = Parallax.parallaxFromFile("GenericParallax.plist") as Parallax;

			_parallaxes = this.retain<NSDictionary<int, Parallax>>(
				NSDictionary<int, Parallax>.dictionaryWithObjects(
					NSArray.arrayWithObjects(
						pthemePinkParallax,
						pthemeYellowParallax,
						pthemeGreenParallax,
						pgenericParallax
						),
					NSArray.arrayWithObjects(
						(int)ThemeId.THEMEPINK,
						(int)ThemeId.THEMEYELLOW,
						(int)ThemeId.THEMEGREEN,
						(int)ThemeId.THEMENONE
						)
					)
				);

			this.addChild(pthemePinkParallax);
			this.addChild(pthemeYellowParallax);
			this.addChild(pthemeGreenParallax);
			this.addChild(pgenericParallax);
			pthemePinkParallax.Visible = pgenericParallax.Visible = pthemeYellowParallax.Visible = pthemeGreenParallax.Visible = false;

			_leftParallax = pgenericParallax;
			_leftParallax.Visible = true;

			if (_rightParallax != null)
				_rightParallax.Visible = true;

			_leftParallax.IsRightParallax = false;
			if (_rightParallax != null)
				_rightParallax.IsRightParallax = true;

			this.scheduleUpdate();

			/**
			 * COVER.
			 */

			var pResource = ResourceManager.sharedResourceManager().getResource("t0_cover") as FrameResource;
			_coverSprite = ParallaxCoverSprite.batchNodeWithTexture(pResource.Texture);
			_coverSprite.Visible = false;
			this.addChild(_coverSprite);
		}

		return this;
	}


	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _parallaxes);

		base.dealloc();
	}

	public void setZoomPoint(CGPoint zoomPoint)
	{
		_zoomPoint = zoomPoint;

		if (_coverSpriteNode != null)
			_coverSpriteNode.Position = _zoomPoint;

		foreach (var parallax in _parallaxes.allValues())
			parallax.setZoomPoint(zoomPoint);

		// Re-runs update immediately so the cut positions and cover match the new zoom point
		// without waiting a frame.
		this.update(0.0f);
	}


	/// <summary>
	/// The spacing between portals is divided by COVER_PARALLAX, so the world distance is twice the
	/// on-screen value of 4000 * IPTL.
	/// </summary>
	static float ANTIPTL_X { get { return (4000.0f * @global.IPTL()) / COVER_PARALLAX; } }

	/// <summary>
	/// Order matters: pick the incoming background, place the portal, then either swap backgrounds
	/// or scroll and cut them, then place the cover.
	/// </summary>
	public void update(float dt)
	{
		//-- We convert the actual level world coordinates to screen coordinates in the parallaxes view. That's useful because parallaxesView can have an scale (zoom) value.
		float antiPortalX = 100.0f * @global.IPTL();

		// Converts the next portal position from level space into background space so zoom on the
		// world node is taken into account.
		var level_antiPortalX = Manager.sharedManager().GameLayer.LogicLayer.convertToWorldSpaceAR(new CGPoint(_nextAntiportalLeft, 0));
		var parallax_antiPortalX = Manager.sharedManager().GameLayer.WorldNode.convertToNodeSpaceAR(level_antiPortalX);

		// Halving the position makes the boundary move at the cover's slower parallax rate.
		antiPortalX = parallax_antiPortalX.x * COVER_PARALLAX;

		//-- The latest parallax is a generic parallax, which changes (with a transition) when a new zone is reached.
		if (antiPortalX < Utils.winSize().width && _rightParallax == null)
		{
			if (_rightParallax == null)
			{
				var genericParallax = _parallaxes.objectForKey((int)ThemeId.THEMENONE);

				//-- If the left one is the generic parallax we set the _rightParallax to be the next not generic parallax.
				if (_leftParallax == genericParallax)
				{
					// Steps to the next coloured theme id and wraps back to THEMEPINK once the id
					// exceeds count - 1; with four backgrounds that is past 3.
					_lastNonGenericParallax++;
					if (_lastNonGenericParallax > _parallaxes.allValues().count() - 1)
						_lastNonGenericParallax = (int)ThemeId.THEMEPINK;

					_rightParallax = _parallaxes.objectForKey(_lastNonGenericParallax);
				}
				else
				{
					_rightParallax = genericParallax;
				}

				//-- set the right parallax to be the "right parallax".
				_rightParallax.IsRightParallax = true;
				_rightParallax.Visible = true;
			}
		}

		/**
		 * The cover (entering ladybug side). 
		 * 
		 * Cover sprite (the one which enters the left margin of the screen) moves faster than the parallax layers.
		 * THe scale is calculated to place the effect mantaining the 3D illusion.
		 */
		float scaleNumber = Utils.lerp(1.0f, _simulatedScale, COVER_PARALLAX);

		//-- Logical antiportal.
		float logicalOffset = ((350.0f * @global.IPTL()) * scaleNumber) * 1.0f;
		// The portal width scales with the cover so the gap between the two cuts stays covered at
		// any zoom.
		AntiPortal.createAntiPortalFrom(antiPortalX, antiPortalX + logicalOffset);

		//-- Update active parallax.
		if (AntiPortal.getActivePortal() != null)
		{
			// The swap waits until MaxX is 200 * IPTL past the left screen edge, because sprites
			// are centred and would otherwise still show.
			if (AntiPortal.getActivePortal().MaxX < -200.0f * @global.IPTL() && _rightParallax != null) //-- Sprites are centered in its center.
			{
				//-- Hide the leftParallax (it's left current portals's current max x)
				_leftParallax.Visible = false;

				//-- Left Parallax becomes right parallax
				_leftParallax = _rightParallax;
				_rightParallax = null;
				_leftParallax.IsRightParallax = false;
				// Moves the trigger one portal spacing ahead so the next change happens further
				// into the level.
				_nextAntiportalLeft += ANTIPTL_X;

				//-- Set Next Level Theme
				int arg = _lastNonGenericParallax + 1;

				// Theme ids run 1 to 3 here, so 4 wraps back to 1, which mirrors the wrap in the
				// selection step.
				if (arg == 4) arg = 1; //-- After the last non generic theme, wrap around to the first one.

				Manager.sharedManager().GameLayer.setCurrTheme((ThemeId)arg);

				//-- Update again - so no problems appear due to rightParallax being NULL.
				this.update(dt);
				return;
			}
			else
			{
				//-- Update parallaxes (sprites scroll).
				_leftParallax.update(dt);
				if (_rightParallax != null)
					_rightParallax.update(dt);

				//-- Hide the left parallax
				_leftParallax.cutToTheRightOfScreenX(AntiPortal.getActivePortal().MinX);

				//-- Partially show the right one.
				if (_rightParallax != null)
					_rightParallax.cutToTheLeftOfScreenX(AntiPortal.getActivePortal().MaxX);
			}
		}

		/**
		 * Cover. IMPORTANT! Cover is parallax too! Calculate the offset of the cover in the render and move it the same amount.
		 */
		
		_coverSprite.Position = new CGPoint
			(((AntiPortal.getActivePortal().MaxX + AntiPortal.getActivePortal().MinX) * COVER_PARALLAX) - (_coverSpriteNode == null ? 0.0f : _coverSpriteNode.Position.x), 0);
		_coverSprite.Visible = true;

		_coverSprite.Scale = scaleNumber;
	}
	/// <summary>
	/// Shows only the generic background, drops any incoming one and restores the first portal
	/// distance; when called from init, _parallaxes is still null so only the counters reset.
	/// </summary>
	public void reset()
	{
		if (_parallaxes != null)
		{
			//-- Hide All Parallaxes
			foreach (var parallax in _parallaxes.allValues())
				parallax.Visible = false;

			_leftParallax = _parallaxes.objectForKey((int)ThemeId.THEMENONE);
			_leftParallax.Visible = true;
			_leftParallax.IsRightParallax = false;
		}

		if (_rightParallax != null)
			_rightParallax.Visible = false;

		_rightParallax = null;

		_nextAntiportalLeft = ANTIPTL_X;
		_lastNonGenericParallax = (int)ThemeId.THEMENONE;
	}

	public static ParallaxController node()
	{
		return (new ParallaxController().init()) as ParallaxController;
	}
}
