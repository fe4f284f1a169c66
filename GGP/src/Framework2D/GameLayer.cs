/*
 * Runs one endless side-scrolling level on a Box2D world. Loading goes initFromFile,
 * initGameScene, readFile, levelLoadComplete; the first start then calls resetGame, which swaps in
 * a fresh world and runs endGame before startGame again. Each play-mode tick advances the clocks,
 * zooms and scrolls the camera after the player, builds towers and coin or hazard clusters ahead
 * of the right edge, steps the world, and culls what has left the view. Towers extend a coin line,
 * _coinPointsSequence, that coinYForX interpolates to place coins and hazards. Touches go to the
 * GameControls and tap areas, while consumables, missions and tutorials call the notify methods.
 */
using System;
using System.Collections.Generic;
using cocos2d;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Framework2D
{
    /// <summary>
    /// Instances are built through sceneFromFile or initFromFile. Each instance registers itself as
    /// Manager.sharedManager().GameLayer, which is how towers, coins and HUD code reach it.
    /// </summary>
    public class GameLayer : MonstersMenu
    {
        // world is instantiate here
        protected b2World world_;
        public b2World World {
            get
            {
                return world();
            }
        }
        public b2World world()
        {
            {
                return world_;
            }
        }

        /// <summary>
        /// Second world, built with the same gravity and sleep flag the first time createBox2dWorld
        /// runs after initGameScene. Later calls, including the one in resetGame, keep it.
        /// destroyData deletes it together with world_.
        /// </summary>
        protected b2World worldCopy_;
        public b2World WorldCopy {
            get
            {
                return worldCopy();
            }
        }
        public b2World worldCopy()
        {
            return worldCopy_;
        }

        // debug drawing of box2d objects
        protected GLESDebugDraw m_debugDraw;

        protected PickingGroup _mainPickingGroup;
        public PickingGroup MainPickingGroup {
            get
            {
                return mainPickingGroup();
            }
        }
        public PickingGroup mainPickingGroup()
        {
            return _mainPickingGroup;
        }

        protected WorldNode _worldNode;
        public WorldNode WorldNode {
            get
            {
                return worldNode();
            }
        }
        public WorldNode worldNode()
        {
            {
                /**
                 * All children of the 'world' are added to this node
                 *
                 * @sa WorldNode
                 */
                return _worldNode;
            }
        }

        // mouse touch position
        protected CGPoint _mousePos;

        /**
         * The group of layers this game uses.
         *
         * Needs to be set with the method `createDefaultLayers` or `readFromFile`.
         *
         * @sa ChildLayerGroup
         */
        protected ParallaxController _parallax;

        /**
         * Layer that holds all graphical components that are part of the background.
         *
         * Background, parallax, distant mountains, etc.
         *
         * @sa ChildLayer
         */
        protected ChildLayerForTextures _backLayer;
        public ChildLayerForTextures BackLayer {
            get
            {
                return backLayer();
            }
        }
        public ChildLayerForTextures backLayer()
        {
            {
            return _backLayer;
            }
        }

        /**
         * Layer that holds all logic graphical components that are part of the game.
         *
         * @sa ChildLayer
         */
        protected ChildLayerForColliders _logicLayer;
        public ChildLayer LogicLayer {
            get
            {
                return logicLayer();
            }
        }
        public ChildLayer logicLayer()
        {
            {
                return _logicLayer;
            }
        }

        /**
         * Layer that holds all graphical components that are in front of everything (front view)
         *
         * @sa ChildLayer
         */
        protected ChildLayerForTextures _frontLayer;
        public ChildLayerForTextures FrontLayer {
            get
            {
                return frontLayer();
            }
        }
        public ChildLayerForTextures frontLayer()
        {
            {
                return _frontLayer;
            }
        }

        /**
         * Layer that holds all debugging graphical components.
         *
         * @sa ChildLayer
         */
        protected ChildLayer _debugLayer;
        public ChildLayer DebugLayer {
            get
            {
                return debugLayer();
            }
        }
        public ChildLayer debugLayer()
        {
            {
                return _debugLayer;
            }
        }

        /**
         * Dictionary of `ChildLayer`'s with their name as key.
         *
         * @sa ChildLayer
         */
        protected NSDictionary _childLayers;
        public NSDictionary ChildLayers {
            get
            {
                return childLayers();
            }
        }
        public NSDictionary childLayers()
        {
            {
                return _childLayers;
            }
        }

        // groups sprites that are in the game
        protected CCSpriteBatchNode _gameObjectBatchNode;
        public CCSpriteBatchNode GameObjectBatchNode {
            get
            {
                return gameObjectBatchNode();
            }
        }
        public CCSpriteBatchNode gameObjectBatchNode()
        {
            {
                return _gameObjectBatchNode;
            }
        }

        // groups sprites that are in front of other gameObjects
        protected CCSpriteBatchNode _gameObjectFrontBatchNode;
        public CCSpriteBatchNode GameObjectFrontBatchNode {
            get
            {
                return gameObjectFrontBatchNode();
            }
        }
        public CCSpriteBatchNode gameObjectFrontBatchNode()
        {
            {
                return _gameObjectFrontBatchNode;
            }
        }

        // array of physic objects registered [Entity]
        protected NSMutableArray _physicsObjects;

        // dictionary of picking objects registered [NSString: PickingObject]
        protected NSMutableDictionary _pickingObjectsById;

        // array of Entities that are created
        protected NSMutableArray _createdEntities;

        /**
         * Reference to the AppDelegate,
         *
         * so that the object can play sounds, change between orientations etc.
         */
        protected object _appDelegate;

        protected bool tutorial;
        /// <summary>
        /// Countdown used by checkIfLevelFailed. It is refilled to 7 whenever some physics object
        /// can still change the outcome, and otherwise drops by one per check down to 0. startGame
        /// clears it.
        /// </summary>
        protected int lastChanceTime;
        protected GameControls _controls;
        public GameControls Controls {
            get
            {
                return controls();
            }
            set
            {
                setControls(value);
            }
        }
        public GameControls controls()
        {
            {
                return _controls;
            }
        }
        public void setControls(GameControls controls)
        {
            _controls = controls;
        }

        protected string _filename;
        public string Filename {
            get
            {
                return filename();
            }
        }
        public string filename()
        {
            {
                return _filename;
            }
        }

        protected string _backgroundImage;

        // ground body to connect the mouse joint to
        protected b2Body _groundBody;

        protected int _objectThrownTimer;

        /**
         * HUD overlaid in game
         *
         @sa GameHUD
         */
        protected GameHUD _gameHud;
        public GameHUD GameHud {
            get
            {
                return gameHud();
            }
        }
        public GameHUD gameHud()
        {
            {
                return _gameHud;
            }
        }

        public bool WonLevel {
            get
            {
                return wonLevel();
            }
        }
        public bool wonLevel()
        {
            {
                return _wonLevel;
            }
        }

        public bool FailedLevel {
            get
            {
                return failedLevel();
            }
            set
            {
                setFailedLevel(value);
            }
        }
        public bool failedLevel()
        {
            {
                return _failedLevel;
            }
        }
        public void setFailedLevel(bool failedLevel)
        {
            _failedLevel = failedLevel;
        }

        protected PauseSystem _pauseSystem;
        public PauseSystem PauseSystem {
            get
            {
                return pauseSystem();
            }
        }
        public PauseSystem pauseSystem()
        {
            {
                return _pauseSystem;
            }
        }

        protected Player _player;
        public Player Player {
            get
            {
                return player();
            }
        }
        public Player player()
        {
            {
                return _player;
            }
        }
        /// <summary>
        /// Seconds of unpaused play since the last endGame. tick advances it by dt only while
        /// _delta is non-zero.
        /// </summary>
        public float CurrentTime {
            get
            {
                return currentTime();
            }
        }
        public float currentTime()
        {
            {
                return _time;
            }
        }

        /// <summary>
        /// Clock at which every difficulty curve is read. During a boost it runs 3.5 times faster
        /// than CurrentTime.
        /// </summary>
        public float DifficultyTime {
            get
            {
                return difficultyTime();
            }
        }
        public float difficultyTime()
        {
            {
                return _difficultyTime;
            }
        }

        /// <summary>
        /// The contact manager is created once and kept across resetGame, so each new world gets
        /// the same listener. tick calls tickContacts after every Step, and endGame clears its
        /// contacts.
        /// </summary>
        protected ContactManager _contactManager;

        // clock related
        protected uint _tickCount;

        /// <summary>
        /// Like the contact manager, it is created only when null and is re-attached to every world
        /// that createBox2dWorld builds.
        /// </summary>
        protected b2DestructionListener _destructionListener;
        /// <summary>
        /// Fixed physics step length, or 0 outside play mode or while paused. tick only advances
        /// game time and spawns or culls content when it is non-zero, so the first active tick
        /// after a start or pause only steps the world.
        /// </summary>
        protected float _delta;
        /// <summary>
        /// True only inside resetGame, from before the new world is built until just before the
        /// final startGame. isPlayMode reports its negation.
        /// </summary>
        protected bool _resetting;
        /// <summary>
        /// Set by the first afterStartGame call, so only the first level start triggers the extra
        /// resetGame. init sets it false.
        /// </summary>
        protected bool _hasEverPlayed;

        /**
         * Flag indicating if box2d rendering is enabled or not.
         */
        protected bool _renderBox2d;
        public bool RenderBox2d {
            get
            {
                return renderBox2d();
            }
            set
            {
                setRenderBox2d(value);
            }
        }
        public bool renderBox2d()
        {
            {
                return _renderBox2d;
            }
        }
        protected bool _wonLevel;
        protected bool _failedLevel;
        protected int _resultDeterminedTimer;
        /// <summary>
        /// Set by levelFailed and levelComplete and cleared by startGame. canPauseGame returns its
        /// negation, so the game can't be paused over an end screen.
        /// </summary>
        protected bool _shownEndScreen;
        public float Delta {
            get
            {
                return delta();
            }
        }
        public float delta()
        {
            {
                return _delta;
            }
        }
        public uint TickCount {
            get
            {
                return tickCount();
            }
        }
        public uint tickCount()
        {
            {
                return _tickCount;
            }
        }

        protected int _numberOfEnemies;

        public void logGameplayEvent(string @event, NSMutableDictionary @params)
        {
        }

        /// <summary>
        /// Forwards with a fresh empty dictionary, so callers without parameters take the same path
        /// as the two-argument form.
        /// </summary>
        public void logGameplayEvent(string @event)
        {
            logGameplayEvent(@event, NSMutableDictionary.dictionary());
        }

        /// <summary>
        /// Mirrors the flag into Configuration's SecretMode and posts SecretModeChanged so other
        /// listeners follow the change. The Configuration value is written before the field.
        /// </summary>
        public void setRenderBox2d(bool render)
        {
            Configuration.global().SecretMode = render;
            _renderBox2d = render;

            NSNotificationCenter.defaultCenter().postNotificationName("SecretModeChanged", null, null);
        }
        //
        // shared functions
        //
        public NSArray allocSortedLayers()
        {
            // Copies every value of _childLayers into a new mutable array and sorts it in place
            // with each layer's compareChildLayer. The caller gets the layers in that comparison's
            // order, since the dictionary itself keeps none.
            NSMutableArray sortedLayers = new NSMutableArray().initWithArray(_childLayers.allValues());
            Func<object, object, object, NSComparisonResult> cmp = ((object o1, object o2, object context) =>
            {
                ChildLayer l1 = (ChildLayer)o1;
                ChildLayer l2 = (ChildLayer)o2;

                return l1.compareChildLayer(l2);
            });
            sortedLayers.sortUsingFunction(cmp, null);


            return sortedLayers;
        }

        public static MonstersMenu sceneFromFile(string filename, LevelProgression progression)
        {

            // Creates a scene, attaches a freshly loaded GameLayer to it and returns the layer
            // rather than the scene. The scene is reachable as the layer's parent.
            CCScene scene = CustomCCScene.node();
            // initFromFile runs the full load: initGameScene, readFile and levelLoadComplete, and
            // the last of these also starts the game.
            GameLayer layer = (GameLayer)new GameLayer().initFromFile(filename, progression).autorelease();
            scene.addChild(layer);
            return layer;
        }
        //
        // Creates the default layers from an empty file
        //
        public void createDefaultLayers()
        {
            // Background
            _backLayer = (ChildLayerForTextures)new ChildLayerForTextures().initWithName("Back");
            // The back layer hangs directly off _worldNode at z 0, outside _zoomNode, so changing
            // the zoom scale does not scale it. The logic and front layers below sit under
            // _zoomNode and are scaled.
            _worldNode.addChild(_backLayer, 0);

            // commonNode groups the logic and front layers. It needs _zoomNode, which
            // initGameScene creates before readFile reaches this method.
            CCNode commonNode = CCNode.node();
            _zoomNode.addChild(commonNode);

            // Logic
            _logicLayer = (ChildLayerForColliders)new ChildLayerForColliders().initWithName("Logic");
            commonNode.addChild(_logicLayer, 1);

            // Front
            _frontLayer = (ChildLayerForTextures)new ChildLayerForTextures().initWithName("Front");
            commonNode.addChild(_frontLayer, 3);

            // With _zoomNode at x = CAM_POINT and commonNode at -CAM_POINT, the offsets cancel at
            // scale 1. Scaling _zoomNode then pivots around screen x = CAM_POINT, the same point
            // used by getLeftBound and by the parallax zoom point set in readFromDictionary.
            _zoomNode.Position = new CGPoint(global.CAM_POINT, 0);
            commonNode.Position = new CGPoint(-global.CAM_POINT, 0);

            // Debug
            _debugLayer = (ChildLayer)(new ChildLayer().initWithName("Debug"));
            // The debug layer sits at z 9 on _worldNode, above the batch nodes at 2 and 4.
            // endGame, levelFailed and showLevelFailedScreen look here for children tagged
            // DebugTag.kTagRayLine.
            _worldNode.addChild(_debugLayer, 9);

            // The layers are registered under the same names that readFromDictionary looks up from
            // the level's Layers keys. A layer name in a file that is not one of these four finds
            // no layer.
            NSMutableDictionary dictionary = new NSMutableDictionary().initWithCapacity(4);

            dictionary.setObject(_backLayer, "Back");
            dictionary.setObject(_logicLayer, "Logic");
            dictionary.setObject(_frontLayer, "Front");
            dictionary.setObject(_debugLayer, "Debug");

            _backLayer.release();
            _logicLayer.release();
            _frontLayer.release();
            _debugLayer.release();

            _childLayers = new NSDictionary().initWithDictionary(dictionary);

            dictionary.release();
        }
        protected ThemeId _currTheme;
        public ThemeId CurrTheme {
            get
            {
                return currTheme();
            }
            set
            {
                setCurrTheme(value);
            }
        }
        public ThemeId currTheme()
        {
            {
                return _currTheme;
            }
        }
        public void setCurrTheme(ThemeId currTheme)
        {
            _currTheme = currTheme;
        }

        public bool AmplifierEnabled {
            get
            {
                return amplifierEnabled();
            }
        }
        public bool amplifierEnabled()
        {
            return _amplifierEnabled;
        }

        public float AmplifierPercentage {
            get
            {
                return amplifierPercentage();
            }
        }
        public float amplifierPercentage()
        {
            {
                return _amplifierPercentage;
            }
        }
        //
        // Creates the box2d world
        //
        public void createBox2dWorld(CGSize screenSize)
        {
            // Each call builds a brand-new world_ and leaves the previous one to the caller;
            // resetGame keeps the old pointer and deletes it later. The debug draw, contact
            // manager and destruction listener are created only when their fields are null, so
            // after a reset the existing ones are bound to the new world.
            Microsoft.Xna.Framework.Vector2 gravity;
            bool doSleep;



            gravity = new Microsoft.Xna.Framework.Vector2(0.0f, GlobalVariables.sharedGlobalVariables().WorldGravity);
            // In Box2D, doSleep lets bodies at rest sleep and drop out of the solver until a
            // contact or force wakes them.
            doSleep = true;

            world_ = new b2World(gravity, doSleep);
            if (worldCopy_ == null)
            {
                worldCopy_ = new b2World(gravity, doSleep);
            }
            // Continuous collision detection keeps fast-moving bodies from passing through thin
            // shapes between two steps.
            world_.SetContinuousPhysics(true);

            //
            // Debug Draw functions
            //
            if (m_debugDraw == null)
            {
                // The debug draw renders into _worldNode, so initGameScene must create _worldNode
                // before it calls createBox2dWorld.
                m_debugDraw = new GLESDebugDraw(_worldNode, global.GAME_IPTL(global.IPAD_TO_METER_RATIO));
            }

            world_.SetDebugDraw(m_debugDraw);

            // The two bits are distinct, so adding them equals OR-ing them. Only joints and
            // broad-phase pairs are drawn, and shape drawing is left off.
            uint flags = 0;

            flags += (uint)DrawFlags.e_jointBit;
            flags += (uint)DrawFlags.e_pairBit;
            m_debugDraw.SetFlags(flags);

            // Define the ground body.
            b2BodyDef groundBodyDef = new b2BodyDef();
            // A static 0.1 by 0.1 box is placed at y = 10000 / IPAD_TO_METER_RATIO. It gives the
            // mouse joint named at _groundBody a fixed body to attach to.
            groundBodyDef.type = b2BodyType.b2_staticBody;
            groundBodyDef.position = new Microsoft.Xna.Framework.Vector2(0.0f / global.IPAD_TO_METER_RATIO, 10000.0f / global.IPAD_TO_METER_RATIO); // bottom-left corner

            // Call the body factory which allocates memory for the ground body
            // from a pool and creates the ground box shape (also from a pool).
            // The body is also added to the world.
            _groundBody = world_.CreateBody(groundBodyDef);

            // Define the ground box shape.
            b2PolygonShape groundBox = new b2PolygonShape();

            // bottom
            groundBox.SetAsBox(0.1f, 0.1f);
            b2FixtureDef fixtureDef = new b2FixtureDef();
            fixtureDef.shape = groundBox;
            fixtureDef.density = 1.0f;

            _groundBody.CreateFixture(fixtureDef);

            // Create contact listener manager
            if (_contactManager == null)
            {
                _contactManager = (ContactManager)new ContactManager().init();
            }
            world_.SetContactListener(_contactManager.listener());

            if (_destructionListener == null)
            {
                _destructionListener = new MyDestructionListener();
            }
            world_.SetDestructionListener(_destructionListener);
        }

        public float Distance {
            get
            {
                return distance();
            }
        }
        public float distance()
        {
            {
                return _distance;
            }
        }

        public float ZoomFactor {
            get
            {
                return zoomFactor();
            }
        }
        public float zoomFactor()
        {
            // The zoom exists only as _zoomNode's scale, so every bound and spawn calculation
            // reads it live.
            return _zoomNode.Scale;
        }
        public float ZoomFactorY {
            get
            {
                return zoomFactorY();
            }
        }
        public float zoomFactorY()
        {
            return _zoomNode.ScaleY;
        }
        public override object init()
        {
            // Sets up the state that belongs to one run: tower, platform and coin lists,
            // travel-distance markers, theme, hazard queue, controls, coin patterns, observers,
            // music and animation paths. initGameScene calls this first and then builds the node
            // tree and the physics world.
            if (base.init() != null)
            {

                _hasEverPlayed = false;

                _renderBox2d = true;


                _platforms = new NSMutableArray().initWithCapacity(30);
                _towers = new NSMutableArray().initWithCapacity(30);
                _lastTower = null;
                _coins = new NSMutableArray().initWithCapacity(30);
                _lastDJDistance = 0;
                _lastLRDistance = 0;
                _lastTravelTypeDistance = 0;

                _tapAreas = null;

                _currTheme = ThemeId.kThemeOne;

                _hazardsToWarn = new NSMutableArray().init();
                resetCoinVariables();

                GameControls c = null;
                // The control scheme follows the saved setting. The button type gets
                // SplitScreenGameControls, any other value gets SwipeGameControls, and the layer
                // passes itself as their delegate.
                if (Savegame.sharedSavegame().ControlType == ControlTypes.kControlTypeButtons)
                {
                    c = (GameControls)new SplitScreenGameControls().initWithDelegate(this);
                }
                else
                {
                    c = (GameControls)new SwipeGameControls().initWithDelegate(this);
                }

                // The property setter only stores the reference in _controls, and dealloc releases
                // it.
                Controls = c;

                c.release();

                // The patterns must be loaded here because createCoins and
                // createCoinsWithPatternIndex index into _coinPatterns.
                loadCoinPatterns();

                // Observers are matched by selector name. valuesChanged, occurredDoubleJump,
                // occurredLiftRaise and landedOnTower receive these four notifications, and both
                // dealloc and destroyData remove the layer as an observer.
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("valuesChanged"), "DefaultVariablesChanged", null);

                // TravelMission related.
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("occurredDoubleJump"), "DOUBLE_JUMP", null);
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("occurredLiftRaise"), "LIFT_RAISE", null);

                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("landedOnTower"), "LANDED_ON_TOWER", null);

                _previousLandedTower = null;

                SoundUtils.sharedSoundUtils().playMusic("musicGame", 0.5f, true, false);

                _cantCreateMoreTowersBeforeLandingDock = false;

                CoinAnimationPath = Utils.sharedResourcePath("slashLight.renretix");
                CoinAnimationDiamondPath = Utils.sharedResourcePath("slashLight_diamond.renretix");
                DiamondAnimationPath = Utils.sharedResourcePath("circleLight.renretix");

            }

            return this;
        }

        /// <summary>
        /// The coin line: points appended left to right as towers are built, already raised by the
        /// coin-line offset. coinYForX interpolates between neighbouring points, and
        /// resetCoinVariables empties the list.
        /// </summary>
        private List<CGPoint> _coinPointsSequence = new List<CGPoint>();

        /// <summary>
        /// Rebuilds _coinPatterns from coinPatterns.plist, making one CoinPattern per dictionary in
        /// file order. If the file can't be read the list stays empty. createCoinsWithPatternIndex
        /// picks by index into this same order.
        /// </summary>
        public void loadCoinPatterns()
        {
            _coinPatterns = new NSMutableArray().init();

            NSArray patternsPlist = NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("coinPatterns.plist"));

            int i = 0;
            if (patternsPlist != null)
            {
                foreach (NSDictionary dict in patternsPlist)
                {
                    CoinPattern pattern = (CoinPattern)new CoinPattern().initWithDictionary(dict);
                    _coinPatterns.addObject(pattern);
                    pattern.release();
                    i++;
                }
            }
        }

        /// <summary>
        /// Turns on touch handling for the layer and multi-touch on the OpenGL view.
        /// </summary>
        public void setEnableInput(bool enable)
        {
            IsTouchEnabled = true;

            CCDirector.sharedDirector().openGLView().setMultipleTouchEnabled(true);
        }

        /// <summary>
        /// Builds the scene graph and physics for a level: notification cleanup, init, input,
        /// registration with Manager, the _worldNode and _zoomNode pair, the Box2D world, sprite
        /// batch nodes, the tick schedule and the object registries. It loads no level content;
        /// readFile does that afterwards.
        /// </summary>
        public virtual object initGameScene()
        {
            // Asks the notification center to drop registrations for these two names before this
            // layer starts posting them.
            NSNotificationCenter.defaultCenter().removeObserver(null, "playModeChanged", null);
            NSNotificationCenter.defaultCenter().removeObserver(null, "levelUnloadStarted", null);

            if (this.init() != null)
            {
                _resetting = false;
                // Clearing these makes createBox2dWorld build a new world copy, debug draw,
                // contact manager and destruction listener for this init instead of reusing
                // earlier ones.
                worldCopy_ = null;
                m_debugDraw = null;
                _contactManager = null;
                _destructionListener = null;
                _mainPickingGroup = null;

                setEnableInput(true);

                // From here on the manager's GameLayer is this layer. createTower and other
                // methods call back through it.
                Manager.sharedManager().GameLayer = this;

                _worldNode = (WorldNode)new WorldNode().init();
                addChild(_worldNode);

                // _zoomNode must exist before readFile, because createDefaultLayers attaches the
                // logic and front layers beneath it.
                _zoomNode = (CCNode)new CCNode().init();
                _worldNode.addChild(_zoomNode);
                _zoomNode.release();

                _targetZoom = 1.0f;

                // Create default box2d world
                CGSize screenSize = Utils.winSize();
                createBox2dWorld(screenSize);



                // Both batch nodes share the common level atlas with capacity 30. When the
                // resource is missing they are not created and stay null, which endGame checks for
                // the front one.
                FrameResource cacheInfo = (FrameResource)ResourceManager.sharedResourceManager().getResource("common-level-atlas");

                string pngCachePath = (cacheInfo == null ? null : cacheInfo.PathToPng);
                if (pngCachePath != null)
                {
                    _gameObjectBatchNode = CCSpriteBatchNode.batchNodeWithFile(pngCachePath, 30);
                    _worldNode.addChild(_gameObjectBatchNode, 2);

                    _gameObjectFrontBatchNode = CCSpriteBatchNode.batchNodeWithFile(pngCachePath, 30);
                    _worldNode.addChild(_gameObjectFrontBatchNode, 4);
                }
                // tick runs every frame from here on, but it only does game work while the manager
                // is in play mode and time is not paused.
                schedule(new SEL("tick"));

                // physic logic
                _physicsObjects = new NSMutableArray().initWithCapacity(30);

                // dictionary of picking objects [NSString: PickingObject]
                _pickingObjectsById = new NSMutableDictionary().initWithCapacity(30);

                _appDelegate = null;

                _pauseSystem = (PauseSystem)new PauseSystem().init();
            }
            return this;
        }
        /// <summary>
        /// A null filename yields only the four default layers. Otherwise the dictionary read from
        /// the file builds layers, entities and the parallax.
        /// </summary>
        public void readFile(string filename)
        {
            _filename = filename.retain();

            if (filename != null)
            {
                readFromDictionary(Utils.dictionaryWithContentsOfFile(filename));
            }
            else
            {
                createDefaultLayers();
            }
        }

        public void showLitePromoScreen()
        {
            // Shows the lite promo once more than 15 plays have been counted, then wraps the
            // count. For example, 16 becomes 1, so the next screen needs another 15 plays.
            if (Manager.sharedManager().LevelPlayCount > 15)
            {
                LitePromotinalScreen screen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreen();
                addChild(screen);

                Manager.sharedManager().LevelPlayCount %= (15);
            }
        }

        public void checkForActiveConsumablesAndActivateThem()
        {
            // Activates each consumable that the ConsumablesManager reports as active. resetGame
            // calls this only after the tutorial has been shown.
            NSMutableArray consumables = Manager.sharedManager().ConsumablesManager.getActiveConsumables();
            foreach (Consumable c in consumables)
            {
                c.activate();
            }
        }

        public void processActiveMissions()
        {
            MissionManager.sharedMissionManager().processActiveMissionsForGameStart();
        }

        /// <summary>
        /// Only the first call after load runs resetGame, which rebuilds the world and restarts the
        /// run. Later calls do nothing because _hasEverPlayed stays true.
        /// </summary>
        public void afterStartGame()
        {
            if (!_hasEverPlayed)
            {
                _hasEverPlayed = true;
                resetGame();
            }
        }

        /// <summary>
        /// The order of steps matters. The HUD must exist before startGame calls bindToLevel and
        /// setCoins, and playModeChanged is posted before startGame so listeners see the mode
        /// switch first. _numberOfEnemies is cleared only after levelAfterLoadComplete has gone
        /// out.
        /// </summary>
        public void levelLoadComplete()
        {
            NSNotificationCenter.defaultCenter().postNotificationName("levelLoadComplete", this, null);
            // Delete saved entities from level load as they are already processed
            global.SAFE_RELEASE_VAR(ref _createdEntities);

            _gameHud = GameHUD.node();
            // The HUD sits on _worldNode at z 100000, above every other world child added in this
            // class.
            _worldNode.addChild(_gameHud, 100000);


            NSNotificationCenter.defaultCenter().postNotificationName("playModeChanged", this, null);
            startGame();
            afterStartGame();

            NSNotificationCenter.defaultCenter().postNotificationName("levelAfterLoadComplete", this, null);

            _numberOfEnemies = 0;
        }

        /// <summary>
        /// Each later step runs only if initGameScene returned non-null. readFile must come before
        /// levelLoadComplete, because startGame needs the parallax and layers that readFile
        /// creates.
        /// </summary>
        public virtual object initFromFile(string filename, LevelProgression progression)
        {
            if (initGameScene() != null)
            {
                readFile(filename);
                levelLoadComplete();
            }
            return this;
        }

        /// <summary>
        /// Tears down the level: posts levelUnloadStarted, detaches from Manager, releases
        /// registries, layers and nodes, removes observers and deletes both physics worlds. It
        /// returns false without doing anything when _pickingObjectsById is null, which is the case
        /// before initGameScene has run. dealloc and prepareDestruction both call it.
        /// </summary>
        public bool destroyData()
        {
            if (_pickingObjectsById != null)
            {
                NSNotificationCenter.defaultCenter().postNotificationName("levelUnloadStarted", this, null);
            }
            else
            {
                return false;
            }

            this.cleanup();

            Manager.sharedManager().GameLayer = null;

            global.SAFE_RELEASE_VAR(ref _contactManager);

            // The contact listener is detached before the worlds are deleted further down.
            if (world_ != null)
            {
                world_.SetContactListener(null);
            }

            global.SAFE_RELEASE_VAR(ref _pickingObjectsById);
            global.SAFE_RELEASE_VAR(ref _createdEntities);
            _backgroundImage.release();

            global.SAFE_RELEASE_VAR(ref _worldNode);

            global.SAFE_RELEASE_VAR(ref _childLayers);
            global.SAFE_RELEASE_VAR(ref _physicsObjects);

            removeAllChildrenWithCleanup(true);

            global.SAFE_RELEASE_VAR(ref _filename);

            global.SAFE_RELEASE_VAR(ref _pauseSystem);

            NSNotificationCenter.defaultCenter().removeObserver(this);

            // The destruction listener and both worlds are deleted only when world_ exists.
            // Nulling world_ and worldCopy_ afterwards means a later pass through this block finds
            // nothing to delete.
            if (world_ != null)
            {
                global.delete(_destructionListener);
                global.delete(world_);
                world_ = null;

                global.delete(worldCopy_);
                worldCopy_ = null;
            }
            return true;
        }

        /// <summary>
        /// Removes every tower whose left edge is at or beyond xVal, together with its platform.
        /// Matches are gathered first and then removed from _towers and _platforms in separate
        /// loops, because an array can't change while it is being enumerated.
        /// </summary>
        public void clearTowersAfterX(float xVal)
        {
            NSMutableArray towersToDelete = NSMutableArray.array();
            NSMutableArray platformsToDelete = NSMutableArray.array();
            foreach (Tower t in _towers)
            {
                if (t.getLeftBound() >= xVal)
                {
                    towersToDelete.addObject(t);
                    unregisterPhysicsObject(t);

                    Platform p = t.Platform;
                    unregisterPhysicsObject(p);
                    platformsToDelete.addObject(p);
                }
            }
            foreach (Platform p in platformsToDelete)
            {
                _platforms.removeObject(p);
            }
            foreach (Tower t in towersToDelete)
            {
                _towers.removeObject(t);
            }
        }

        /// <summary>
        /// Unregisters every platform and tower from the world node and the physics list, then
        /// empties both arrays. Unlike tick, it does not dealloc the towers.
        /// </summary>
        public void clearTowers()
        {
            if (_platforms != null)
            {
                foreach (Platform p in _platforms) {
                    unregisterPhysicsObject(p);
                }
            }

            if (_towers != null)
            {
                foreach (Tower t in _towers)
                {
                    unregisterPhysicsObject(t);
                }
            }
            _platforms.removeAllObjects();
            _towers.removeAllObjects();
        }


        /// <summary>
        /// Uses the same two-pass removal as clearTowersAfterX for coins at or past xVal. Each
        /// removed coin is also released and dealloc'd at once.
        /// </summary>
        public void clearCoinsAfterX(float xVal)
        {
            NSMutableArray coinsToDelete = NSMutableArray.array();
            foreach (Coin c in _coins)
            {
                if (c.getLeftBound() >= xVal)
                {
                    unregisterPhysicsObject(c);
                    coinsToDelete.addObject(c);
                    c.release();
                    c.dealloc();
                }
            }

            foreach (Coin c in coinsToDelete)
            {
                _coins.removeObject(c);
            }
        }

        /// <summary>
        /// Unregisters, releases and deallocs every coin, then empties _coins.
        /// </summary>
        public void clearCoins()
        {
            if (_coins != null)
            {
                foreach (Coin c in _coins)
                {
                    unregisterPhysicsObject(c);
                    c.release();
                    c.dealloc();
                }
            }
            _coins.removeAllObjects();
        }

        /// <summary>
        /// Before teardown, marks the tutorial as shown and saves if it was finished or is being
        /// replayed. Coins are cleared and the per-run lists released before destroyData runs,
        /// because clearCoins still uses _physicsObjects and the world node that destroyData
        /// releases.
        /// </summary>
        public override void dealloc()
        {
            if (!Savegame.sharedSavegame().ShowedTutorial)
            {
                if (TutorialManager.sharedTutorialManager().FinishedTutorial || TutorialManager.sharedTutorialManager().IsReplaying)
                {
                    Savegame.sharedSavegame().ShowedTutorial = true;
                    Savegame.sharedSavegame().writeSavegameInfo();
                }
            }
            NSNotificationCenter.defaultCenter().removeObserver(this);

            clearCoins();
            global.SAFE_RELEASE_VAR(ref _travelMissionsToUpdate);

            global.SAFE_RELEASE_VAR(ref _hazardsToWarn);

            global.SAFE_RELEASE_VAR(ref _platforms);
            global.SAFE_RELEASE_VAR(ref _towers);
            global.SAFE_RELEASE_VAR(ref _coins);
            global.SAFE_RELEASE_VAR(ref _coinPatterns);
            global.SAFE_RELEASE_VAR(ref _tapAreas);

            global.SAFE_RELEASE_VAR(ref _controls);

            global.SAFE_RELEASE_VAR(ref _coinAnimationPath);
            global.SAFE_RELEASE_VAR(ref _coinAnimationDiamondPath);
            global.SAFE_RELEASE_VAR(ref _diamondAnimationPath);

            destroyData();

            global.delete(m_debugDraw);

            base.dealloc();
        }

        /// <summary>
        /// Runs the same level teardown as dealloc before the base class's own preparation.
        /// </summary>
        public override void prepareDestruction()
        {
            destroyData();
            base.prepareDestruction();
        }

        /// <summary>
        /// Creates the default layers, selects the world from SelectedMission (kMission1 when
        /// absent), then builds each entity listed under Layers in the child layer of the same
        /// name. Entities for a layer are all allocated before any is placed with createInLayer.
        /// The full list is kept in _createdEntities until levelLoadComplete releases it.
        /// </summary>
        public void readFromDictionary(NSDictionary dictionary)
        {
            createDefaultLayers();

            NSNumber mission = (NSNumber)dictionary.objectForKey("SelectedMission");
            World_ world = World_.kMission1;
            if (mission != null)
            {
                // The stored integer is cast straight to World_, so it has to match that enum's
                // values.
                world = (World_)mission.intValue();
            }

            Configuration.global().Level.setCurrentWorld(world);

            _createdEntities = new NSMutableArray().init();

            NSDictionary layers = (NSDictionary)dictionary.objectForKey("Layers");

            NSArray keys = layers.allKeys();


            if (keys != null)
            {
                // layers
                foreach (string layerName in keys)
                {
                    // layer is null when the file names something other than Back, Logic, Front or
                    // Debug, and it is passed to createInLayer as it is.
                    ChildLayer layer = (ChildLayer)_childLayers.objectForKey(layerName);
                    NSArray layerInfo = (NSArray)layers.objectForKey(layerName);
                    NSMutableArray entities = NSMutableArray.arrayWithCapacity(layerInfo.count());


                    if (layerInfo != null)
                    {
                        // Should create the objects inside the layers
                        foreach (NSDictionary entityInfo in layerInfo)
                        {
                            // Null results from factoryAlloc are skipped.
                            Entity entity = (Entity)Entity.factoryAlloc(entityInfo).autorelease();
                            if (entity != null)
                            {
                                entities.addObject(entity);
                            }
                        }
                    }
                    if (entities != null)
                    {
                        foreach (Entity entity in entities)
                        {
                            entity.createInLayer(layer);
                        }
                    }
                    _createdEntities.addObjectsFromArray(entities);
                }
            }

            // parallax

            _parallax = ParallaxController.node();
            // The parallax zooms around (CAM_POINT, 0), the same pivot that createDefaultLayers
            // gives _zoomNode, and is drawn one z step under the back layer.
            _parallax.setZoomPoint(new CGPoint(global.CAM_POINT, 0f));
            _worldNode.addChild(_parallax, _backLayer.ZOrder - 1);

            // Box2D debug rendering starts off for loaded levels even though init turned it on.
            // Only the field changes here, not Configuration's SecretMode.
            _renderBox2d = false;
        }

        public void registerGameObject(GameObject obj)
        {
            // until initWith is refactored, we should not delete it on cleanup, bad things can happen.
            obj.hackDisableDeallocOnCleanup = true;
            // Objects become direct children of _worldNode. tick later treats a registered physics
            // object whose Parent is null as deleted.
            _worldNode.addChild(obj);
        }

        public void unregisterGameObject(GameObject obj)
        {
            obj.removeFromParentAndCleanup(true);
        }

        protected NSMutableArray _tapAreas;
        public NSMutableArray TapAreas {
            get
            {
                return tapAreas();
            }
            set
            {
                setTapAreas(value);
            }
        }
        public NSMutableArray tapAreas()
        {
            return _tapAreas;
        }
        public void setTapAreas(NSMutableArray tapAreas)
        {
            _tapAreas = tapAreas;
        }

        /// <summary>
        /// Adds the object to _physicsObjects, so tick calls update on it every frame and
        /// checkIfLevelFailed polls it, and adds it under the world node. Registering the same
        /// object twice lists it twice.
        /// </summary>
        public void registerPhysicsObject(PhysicsObject obj)
        {
            _physicsObjects.addObject(obj);
            registerGameObject(obj);
        }

        /// <summary>
        /// The null-conditional lets this run even when _physicsObjects is null.
        /// </summary>
        public void unregisterPhysicsObject(PhysicsObject obj)
        {
            _physicsObjects?.removeObject(obj);
            unregisterGameObject(obj);
        }

        /// <summary>
        /// A null body is ignored. Any other body is destroyed in the current world_, so it must
        /// belong to that world.
        /// </summary>
        public void removeBody(b2Body body)
        {
            if (body == null)
            {
                return;
            }

            world_.DestroyBody(body);
        }

        /// <summary>
        /// Eases _zoomNode's scale toward scale by one Utils.lerp step per call. The factor is 0.15
        /// normally and 0.04 when useSmallerFactor is set, so the slow path takes more ticks to
        /// converge.
        /// </summary>
        public void applyScale(float scale, bool useSmallerFactor)
        {
            float smoothFactor = 0.15f;

            if (useSmallerFactor)
            {
                smoothFactor = 0.04f;
            }

            float smoothScale = Utils.lerp(_zoomNode.Scale, scale, smoothFactor);
            _zoomNode.Scale = smoothScale;
        }

        /// <summary>
        /// Limits zooming in to 0.035 per call and leaves zooming out untouched. At scale 1.0 a
        /// target of 1.1 becomes 1.035, while a target of 0.8 is returned as is.
        /// </summary>
        public float decayTargetZoom(float targetZoom)
        {
            float change = targetZoom - _zoomNode.Scale;
            float decayChange = 0.035f;
            if (change > 0.0f && change > decayChange)
            {
                targetZoom = _zoomNode.Scale + decayChange;
            }

            return targetZoom;
        }

        /// <summary>
        /// The speed is read from the playerXSpeed curve at _difficultyTime, so it rises faster
        /// while a boost speeds up that clock.
        /// </summary>
        public float getCurrentIntendedPlayerSpeed()
        {
            float zoomTime = _difficultyTime;

            return GlobalVariables.sharedGlobalVariables().getGameValue(@"playerXSpeed", zoomTime, true, true);
        }

        /// <summary>
        /// Picks a zoom that fits the player's padded top on screen, caps it by the PlayerZoom
        /// curve for the current speed, limits zoom-in speed, and eases toward it. For example, a
        /// 768-high window with a padded top at 1536 targets 0.5; if PlayerZoom gives 0.7 the 0.5
        /// stays, and zooming out uses the fast 0.15 factor.
        /// </summary>
        public void scaleView_rev1(float dt)
        {
            CGSize winSize = Utils.winSize();

            float currPlayerSpeed = getCurrentIntendedPlayerSpeed();
            // This adds more lenience so that ET towers can be actually seen.
            float playerUpBound = _player.getUpBound() + 200 * global.IPTL();
            float highestCoinUpBound = _highestCoin != null ? _highestCoin.getUpBound() + 100.0f * global.IPTL() : 0;

            highestCoinUpBound = 0;

            // This is the world height visible at the current scale; for example, 768 / 0.8 = 960.
            float currentZoomableHeight = winSize.height / _zoomNode.Scale;
            float viewableHeight = global.MAX(playerUpBound, highestCoinUpBound);

            float targetZoom = _zoomNode.Scale;

            // Refits when the player's top no longer fits or the view is already zoomed out below
            // 1. Once below 1 the fit is recomputed every tick, which can also raise the target
            // back toward the cap.
            if (viewableHeight > currentZoomableHeight || targetZoom < 1)
            {
                targetZoom = winSize.height / viewableHeight;
            }

            if (currPlayerSpeed < 0)
            {
                currPlayerSpeed = 0;
            }

            // PlayerZoom maps the speed, clamped to 0 or more, to a zoom cap. The smaller of the
            // fit and this cap is kept.
            float velocityZoom = GlobalVariables.sharedGlobalVariables().PlayerZoom.valueForX(currPlayerSpeed);

            targetZoom = global.MIN(targetZoom, velocityZoom);

            targetZoom = decayTargetZoom(targetZoom);

            bool isPlayerHigherUp = playerUpBound == viewableHeight;
            bool smallChange = !isPlayerHigherUp || (_player.Body.GetLinearVelocity().Y < 0 && (targetZoom - _zoomNode.Scale) < 0);
            // As computed here, the slow 0.04 factor applies whenever the target is not below the
            // current scale or the player is not the highest point, so zooming out goes faster
            // than zooming in.
            smallChange = !isPlayerHigherUp || !((targetZoom - _zoomNode.Scale) < 0);

            applyScale(targetZoom, smallChange);
        }

        protected Platform _movingPlatfrom;

        /// <summary>
        /// Gives the world x at the view's left edge, counting the zoom pivot at CAM_POINT. At
        /// scale 1 with the logic layer at x -500 it is 500; at lower scales more is visible to the
        /// left of the pivot.
        /// </summary>
        public float getLeftBound()
        {
            return (float)(-_logicLayer.Position.x + global.CAM_POINT - global.CAM_POINT / _zoomNode.Scale);
        }

        /// <summary>
        /// Gives the world x at the view's right edge. With a 1024-wide window and the logic layer
        /// at -500, scale 1 gives 1524. Scale 0.5 gives 500 + 102.4 - 204.8 + 2048 = 2445.6.
        /// </summary>
        public float getRightBound()
        {
            CGSize size = Utils.winSize();
            return (float)(-_logicLayer.Position.x
                + size.width * 0.1f
                - size.width * 0.1f / _zoomNode.Scale + size.width / _zoomNode.Scale);
        }

        /// <summary>
        /// Gives the top of the visible world: the logic layer y plus window height over scale,
        /// e.g. 0 + 768 / 0.5 = 1536. getDownBound is the logic layer y itself.
        /// </summary>
        public float getUpBound()
        {
            CGSize size = Utils.winSize();

            return _logicLayer.Position.y + size.height / _zoomNode.Scale;
        }

        public float getDownBound()
        {
            return _logicLayer.Position.y;
        }

        /// <summary>
        /// Scrolls by moving the logic layer to pos + CAM_POINT and copying that to the front
        /// layer; the parallax gets the same position and the current scale. tick passes -player.x,
        /// which at scale 1 keeps the player CAM_POINT from the left edge.
        /// </summary>
        public void setCameraPos(float pos)
        {
            float worldX = (float)global.CAM_POINT;
            _logicLayer.Position = new CGPoint(pos + worldX, _logicLayer.Position.y);
            _frontLayer.Position = _logicLayer.Position;

            _parallax.SimulatedPosition = _logicLayer.Position;
            _parallax.SimulatedScale = _zoomNode.Scale;
        }

        /// <summary>
        /// Runs every frame. In play mode with time running it advances clocks, spawns and culls
        /// level content, steps the world at a fixed rate, updates and prunes physics objects,
        /// moves the camera, checks for failure, warns about hazards and reports distance.
        /// Otherwise it only zeroes _delta.
        /// </summary>
        public void tick(float dt)
        {
            CGSize winSize = Utils.winSize();
            if (Manager.sharedManager().IsPlayMode && !_pauseSystem.IsTimePaused)
            {
                // _delta is zero on the first tick after a start or a pause. That tick skips time,
                // spawning and culling and only steps the world, which sets _delta for the next
                // tick.
                if (_delta != 0)
                {
                    _time += dt;
                    // _boostModifier is 3.5 during a boost, so 0.1 s of frame time then adds 0.35
                    // s to _difficultyTime.
                    _difficultyTime += dt * _boostModifier;

                    Savegame.sharedSavegame().LevelPlayTime += dt;

                    if (Utils.isLite())
                    {
                        // After 15 * 60 = 900 seconds of saved play time, a lite build saves,
                        // plays a sound, adds the final promo and returns before the physics step.
                        // The same branch runs again on each later tick while the condition holds.
                        if (Savegame.sharedSavegame().LevelPlayTime > 15 * 60)
                        {
                            Savegame.sharedSavegame().writeSavegameInfo();
                            SoundUtils.sharedSoundUtils().playEffect("levelUp");

                            LitePromotinalScreen promotinalScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenFinal();
                            addChild(promotinalScreen, 99999);
                            return;
                        }
                    }


                    if (_player != null && !_player.IsDead)
                    {
                        scaleView_rev1(dt);
                    }

                    if (_player != null)
                    {
                        if (Savegame.sharedSavegame().ShowedTutorial)
                        {
                            // This is the right edge of the view in logic-layer x, without
                            // getRightBound's 10 percent term, plus 40 GUTL so content is
                            // generated before it scrolls into sight.
                            int logicLayerRightBound = (int)(-_logicLayer.Position.x + winSize.width / _zoomNode.Scale);

                            logicLayerRightBound += (int)(40.0f * global.GUTL());

                            // Keeps spawning until the spawn point passes the padded edge. Each
                            // pass either calls createCoins, which sets a new
                            // _distanceToSpawnNewCoins, or skips one GUTL of space when the
                            // coinChanceToSpawn roll fails. At least two coin-line points are
                            // required because coinYForX interpolates between neighbours.
                            while ((logicLayerRightBound > _distanceToSpawnNewCoins - global.GUTL()) && _coinPointsSequence.Count >= 2)
                            {
                                float r = global.CCRANDOM_0_1();
                                float v = GlobalVariables.sharedGlobalVariables().getGameValue(@"coinChanceToSpawn", _difficultyTime, true, false);
                                if (v >= r)
                                {
                                    createCoins();
                                }
                                else
                                {
                                    _distanceToSpawnNewCoins += global.GUTL();
                                }
                            }
                            // Generates towers until the last one's left edge passes the padded
                            // edge. While the player waits for a landing dock, createTower returns
                            // null near the boost target and sets
                            // _cantCreateMoreTowersBeforeLandingDock, so the next pass creates the
                            // landing tower instead.
                            for (float lastX = _lastTower.getLeftBound(); lastX < logicLayerRightBound; lastX = _lastTower.getLeftBound())
                            {
                                float rightBound = _lastTower.getRightBound();

                                if (_player.State == PlayerState.kPlayerBoostingWaitingForLandingDock)
                                {

                                    // The landing tower is created once the next gap would reach
                                    // past _boostTargetX or createTower has refused.
                                    if (rightBound + global.TOWER_SPACE_TO_LANDING_DOCK > _boostTargetX ||
                                        _cantCreateMoreTowersBeforeLandingDock == true)
                                    {
                                        // ok let's force some towers so we can reach the boost target.
                                        // Lets always push it forwards in case our player is boosting :)
                                        if (rightBound > _boostTargetX)
                                        {
                                            _boostTargetX = rightBound + global.TOWER_SPACE_TO_LANDING_DOCK;
                                            _player.updateBoostEndingX(_boostTargetX);
                                        }

                                        // The landing tower becomes _lastTower and the flag
                                        // resets, so normal towers resume after it. continue
                                        // re-tests the loop bound against the new tower.
                                        _lastTower = createLandingTower();
                                        _player.notifyLandingTowerCreated(_lastTower);
                                        _cantCreateMoreTowersBeforeLandingDock = false;
                                        continue;
                                    }

                                }
                                // A null result leaves _lastTower unchanged and the loop runs
                                // again. That second pass relies on createTower having set the
                                // landing-dock flag.
                                Tower normalTower = createTower();
                                if (normalTower != null)
                                {
                                    _lastTower = normalTower;
                                }
                            }
                        }
                        else
                        {
                            // During the tutorial, towers come only from
                            // signalDynamicTowerCreationAfterXUnits. A positive gap creates one
                            // dynamic tower, and setting the gap to -1 makes it fire once.
                            if (_xGapToCreateNextDynamicTower > 0)
                            {
                                createDynamicTowerAfterXUnits();
                                _xGapToCreateNextDynamicTower = -1.0f;
                            }
                        }
                    }

                    {
                        // At most the leftmost tower is culled per tick, once its right edge is
                        // behind the view's left edge. _towers is in creation order, so index 0 is
                        // the oldest.
                        if (((NSArray)_towers).count() != 0)
                        {
                            Tower leftMostTower = (Tower)_towers.objectAtIndex(0);
                            if (leftMostTower.getRightBound() < getLeftBound())
                            {
                                // TOWER_LEFT_SCREEN fires only when the platform has left its
                                // initial state or position and its gravity is not down.
                                bool platformPosHasChanged = (leftMostTower.platform().state() != PlatformState.kPlatformStateInitial || !leftMostTower.platform().isInInitPos());

                                bool notDynamicGravity = (leftMostTower.platform().gravity() != Gravity.kGravityDown);

                                // Do NOT notify if this tower is of type DynamicTower with gravity DOWN
                                if (platformPosHasChanged && notDynamicGravity)
                                {
                                    NSNotificationCenter.defaultCenter().postNotificationName("TOWER_LEFT_SCREEN", null);
                                }

                                // The platform, the tower registration and the list entry are all
                                // removed before the tower is dealloc'd. unregisterPlatform also
                                // clears _movingPlatfrom if it pointed at this platform.
                                unregisterPlatform(leftMostTower.Platform);
                                unregisterPhysicsObject(leftMostTower);
                                _towers.removeObject(leftMostTower);
                                leftMostTower.dealloc();
                            }
                        }
                    }

                    // Coins are culled the same way, one per tick from the front of _coins. A
                    // hazard coin has its actions stopped before it is released and dealloc'd.
                    if (_coins.count() != 0)
                    {
                        Coin leftMostCoin = (Coin)_coins.objectAtIndex((uint)0);

                        if (leftMostCoin.getRightBound() < getLeftBound())
                        {
                            unregisterPhysicsObject(leftMostCoin);
                            _coins.removeObject(leftMostCoin);

                            if (leftMostCoin.Value == CoinValue.kCoinValueHazard)
                            {
                                leftMostCoin.stopAllActions();
                            }

                            leftMostCoin.release();
                            leftMostCoin.dealloc();
                        }

                    }
                }

                ++_tickCount;
                // The world steps a fixed 1 / WORLD_STEP_RATIO seconds per tick, independent of
                // dt, with 10 velocity and 5 position iterations. Simulated speed therefore
                // follows the tick rate.
                _delta = 1f / global.WORLD_STEP_RATIO; // if you change the speed up, you will have to change impulse values in CoinHazard.
                world_.Step(_delta, 10, 5);
                // Contacts gathered during Step are handled right after it, before any object
                // updates.
                _contactManager.tickContacts();


                // delete old objects
                NSMutableArray objectsToDelete = null;
                if (_physicsObjects != null)
                {
                    // Each object updates once. Objects with no Parent are gathered into tempArray
                    // and removed from _physicsObjects after the loop, because the array can't
                    // change while it is enumerated.
                    foreach (PhysicsObject obj in _physicsObjects)
                    {
                        obj.update();
                        if (obj.Parent == null)
                        {
                            if (objectsToDelete == null)
                            {
                                objectsToDelete = tempArray;
                                tempArray.removeAllObjects();
                            }
                            objectsToDelete.addObject(obj);
                        }
                    }
                }

                if (objectsToDelete != null)
                {
                    if (objectsToDelete != null)
                    {
                        foreach (PhysicsObject pObj in objectsToDelete)
                        {
                            _physicsObjects.removeObject(pObj);
                        }
                    }
                    // tempArray is shared scratch space, so it is emptied before the hazard pass
                    // below reuses it.
                    tempArray.removeAllObjects();
                }

                {
                    float worldX = (float)global.CAM_POINT;
                    // The camera follows only once the player passes x = CAM_POINT; before that,
                    // only the parallax scale is refreshed.
                    if (_player != null && _player.Position.x > worldX)
                    {
                        setCameraPos(-_player.Position.x);
                    }
                    else
                    {
                        _parallax.SimulatedScale = _zoomNode.Scale;
                    }

                    if (_player != null && !_failedLevel)
                    {
                        checkIfLevelFailed(dt);
                    }
                    m_debugDraw.UpdateRays(dt);

                    {
                        // Queued hazards are announced on the HUD once their x comes within
                        // distanceToWarnHazards of the right edge. With a trigger of 300 and the
                        // edge at 2000, a hazard at 2250 is warned about. Warned hazards leave the
                        // queue in a second pass.
                        float hazardsTrigger = GlobalVariables.sharedGlobalVariables().getGameValue(@"distanceToWarnHazards", _difficultyTime);
                        NSMutableArray hazardsToDelete = tempArray;
                        tempArray.removeAllObjects();
                        foreach (Coin o in _hazardsToWarn)
                        {
                            // ALL OF THESE BEING OF THE CLASS HAZARD; MUST BE IN "_hazardsToWarn";
                            if (o.Position.x - hazardsTrigger < getRightBound())
                            {
                                GameHud.warnAboutHazard(o);
                                hazardsToDelete.addObject(o);
                            }
                        }

                        if (hazardsToDelete != null)
                        {
                            foreach (Coin obj in hazardsToDelete)
                            {
                                _hazardsToWarn.removeObject(obj);
                            }
                        }
                        tempArray.removeAllObjects();

                        //Code to track the total distance you've travelled.
                        _distance = -_logicLayer.Position.x / global.GUTL();
                        // _distance is the scroll in GUTL units. The static distCount refreshes
                        // the HUD text only when it exceeds 5, which after the first refresh is
                        // every sixth tick.
                        if (distCount > 5)
                        {
                            GameHud.setDistance(_distance);
                            distCount = 0;
                        }
                        distCount++;

                        // TravelMission related.
                        if (Savegame.sharedSavegame().ShowedTutorial)
                        {
                            // Posts TRAVEL_NOTDJ each time 500 distance passes since
                            // _lastDJDistance, which occurredDoubleJump resets. A jump at 1200
                            // means the next post comes at 1700. TRAVEL_NOTLIFT works the same way
                            // for lift raises, and each difference is truncated to int first.
                            if (StdC.abs((int)(_lastDJDistance - _distance)) >= 500)
                            {
                                _lastDJDistance = _distance;

                                NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_NOTDJ", null, NSDictionary.dictionaryWithObject(
                                    NSNumber.numberWithInt(500), "value"));
                            }
                            if (StdC.abs((int)(_lastLRDistance - _distance)) >= 500)
                            {
                                _lastLRDistance = _distance;

                                NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_NOTLIFT", null, NSDictionary.dictionaryWithObject(
                                    NSNumber.numberWithInt(500), "value"));
                            }
                            // TRAVEL_5000 is posted on every tick once _distance reaches 5000.
                            if (_distance >= 5000)
                            {
                                NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_5000", null);
                            }
                        }
                        // Registered travel missions get the distance every tick while the player
                        // is alive.
                        if (_travelMissionsToUpdate != null && _travelMissionsToUpdate.count() > 0 && _player != null && !_player.IsDead)
                        {
                            foreach (TravelMission mission in _travelMissionsToUpdate)
                            {
                                mission.updateDistanceTravelled(_distance);
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside play mode or while paused, _delta is zeroed, so the next active tick
                // skips game-time updates.
                _delta = 0;
            }
        }

        /// <summary>
        /// Tells each travel mission about the change, then posts the distance covered since the
        /// previous change: TRAVEL_LIFT for kTravelTypeInSurface and TRAVEL_AIR for any other type.
        /// A change at 930 after one at 850 posts 80.
        /// </summary>
        public void playerTravelTypeChangedTo(TravelType type)
        {
            if (_travelMissionsToUpdate != null)
            {
                foreach (TravelMission mission in _travelMissionsToUpdate)
                {
                    mission.travelTypeChangedTo(type, _distance);
                }
            }
            // TravelMission related.
            int delta = (int)(_distance - _lastTravelTypeDistance);
            _lastTravelTypeDistance = _distance;

            if (TravelType.kTravelTypeInSurface == type)
            {
                NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_LIFT", null, NSDictionary.dictionaryWithObject(
                    NSNumber.numberWithInt(delta), "value"));
            }
            else
            {
                NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_AIR", null, NSDictionary.dictionaryWithObject(
                    NSNumber.numberWithInt(delta), "value"));
            }
        }

        public void debugRayFiredFrom(Vector2 start, Vector2 end)
        {
            m_debugDraw.AddRay(start, end);
        }

        public void debugRayFiredFrom(Vector2 start, Vector2 end, Vector2 point, Vector2 normal)
        {
            m_debugDraw.AddRay(start, end, point, normal);
        }

        public bool hasRemainingAmmo()
        {
            return false;
        }

        public void drawCollisionLayer()
        {
        }

        /// <summary>
        /// Marks the level failed without going through notifyLevelFailed, so no travel mission is
        /// stopped and no end screen is requested.
        /// </summary>
        public void markLevelAsFailed()
        {
            unschedule(new SEL("checkIfLevelFailed"));
            _failedLevel = true;
            _wonLevel = false;
            _resultDeterminedTimer = 100;
        }

        /// <summary>
        /// Stops every travel mission from counting before marking the failure and starting the
        /// end-screen flow in levelFailed.
        /// </summary>
        public void notifyLevelFailed()
        {

            if (_travelMissionsToUpdate != null)
            {
                foreach (TravelMission mission in _travelMissionsToUpdate)
                {
                    mission.stopCounting();
                }
            }

            _failedLevel = true;
            levelFailed();
        }
        /// <summary>
        /// Runs from tick. When the player is below minus its own height (40 high at y -45 counts)
        /// or is dead, and is not reviving, a spare life or an unfinished tutorial triggers a
        /// revive. Otherwise the player dies by falling, and once dead the level fails.
        /// </summary>
        public void checkIfLevelFailed(float dt)
        {
            if (_player.Position.y <= -_player.ContentSize.height || _player.State == PlayerState.kPlayerDead)
            {
                if (_player.State != PlayerState.kPlayerReviving)
                {
                    if (_player.NumLives > 0 || !Savegame.sharedSavegame().ShowedTutorial)
                    {
                        _player.revive();
                        NSNotificationCenter.defaultCenter().postNotificationName("DIE_ANY", null);
                    }
                    else if (!_failedLevel)
                    {
                        _player.dieByFalling();
                        if (_player.IsDead == true)
                        {
                            notifyLevelFailed();
                        }
                    }
                }
            }

            // Every physics object is then polled. anyActive records whether any isActive, and
            // canChangeFate whether any could still change the outcome.
            bool anyActive = false;
            bool canChangeFate = false;
            if (_physicsObjects != null && _physicsObjects.count() != 0)
            {
                foreach (PhysicsObject physicsObject in _physicsObjects)
                {
                    anyActive = anyActive || physicsObject.isActive();
                    bool objectCanChangeFate = physicsObject.canChangeFate();
                    canChangeFate = canChangeFate ? true : objectCanChangeFate;
                }
            }

            // Any object able to change the outcome refills lastChanceTime to 7. When some objects
            // are active but none can change it, the count drops by one per call and reaches 0
            // seven calls later.
            if (canChangeFate == true)
            {
                lastChanceTime = 7;
            }
            if (anyActive == true && canChangeFate == false)
            {
                if (lastChanceTime > 0)
                {
                    lastChanceTime--;
                    if (lastChanceTime == 0)
                    {
                        anyActive = false;
                    }
                }
                else if (lastChanceTime <= 0)
                {
                    anyActive = false;
                }
            }
        }

        public void notifyPlayerJump()
        {
            _player.jump();
        }

        /// <summary>
        /// Scans platforms in order and takes the first one where whereIsXValueLocated reports the
        /// player's left edge as before or inside it and that willCollideWithPlayer. That platform
        /// is remembered in _movingPlatfrom and flips gravity, and break stops after one.
        /// </summary>
        public void notifyPlatformsGravityChanged()
        {
            float playerLeftBound = _player.getLeftBound();
            LocationCue result;
            foreach (Platform platform in _platforms)
            {
                result = platform.whereIsXValueLocated(playerLeftBound);
                if (result == LocationCue.kLocationBefore || result == LocationCue.kLocationInside)
                {
                    if (platform.willCollideWithPlayer(_player) || (platform.isInsideScreen() && result == LocationCue.kLocationAfter))
                    {
                        _movingPlatfrom = platform;
                        _movingPlatfrom.changeGravity();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Input is dropped while there is no player or it refuses input. The controls always see
        /// the touch, but the tap areas only do when time isn't paused.
        /// </summary>
        public override void ccTouchesBegan(NSSet touches, UIEvent @event)
        {
            if (_player == null || !_player.canAcceptInput())
            {
                return;
            }

            _controls.ccTouchesBegan(touches, @event);

            if (!this.PauseSystem.IsTimePaused)
            {
                if (_tapAreas != null)
                {
                    foreach (AutoTapArea tapArea in _tapAreas)
                    {
                        tapArea.notifyTouchesBegan(touches, @event);
                    }
                }
            }
        }

        /// <summary>
        /// Moves go to the controls only; tap areas react to begin and end alone.
        /// </summary>
        public override void ccTouchesMoved(NSSet touches, UIEvent @event)
        {
            if (_player == null || !_player.canAcceptInput())
            {
                return;
            }

            _controls.ccTouchesMoved(touches, @event);
        }

        public override void ccTouchesEnded(NSSet touches, UIEvent @event)
        {
            if (_player == null || !_player.canAcceptInput())
            {
                return;
            }

            _controls.ccTouchesEnded(touches, @event);

            if (!this.PauseSystem.IsTimePaused)
            {
                if (_tapAreas != null)
                {
                    foreach (AutoTapArea tapArea in _tapAreas)
                    {
                        tapArea.notifyTouchesEnd(touches, @event);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the remembered platform's gravity is up.
        /// </summary>
        public void changeGravityOfMovingPlatform()
        {
            if (_movingPlatfrom != null && _movingPlatfrom.Gravity == Gravity.kGravityUp)
            {
                _movingPlatfrom.changeGravity();
            }
        }

        /// <summary>
        /// Spawns the player just left of the origin at half window height. The World property
        /// reads world_, so after resetGame the player is created in the new world.
        /// </summary>
        public void createPlayer()
        {
            CGSize size = Utils.winSize();
            _player = (Player)new Player().initWithWorld(World, new CGPoint(-10, size.height * 0.5f), this);
            registerPhysicsObject(_player);
        }

        /// <summary>
        /// Removes the player from the registries before prepareDeletion, then releases the field.
        /// </summary>
        public void deletePlayer()
        {
            unregisterPhysicsObject(_player);
            _player.prepareDeletion();
            global.SAFE_RELEASE_VAR(ref _player, true);
        }

        public void showLevelCompleteScreen()
        {
        }

        /// <summary>
        /// Prepares a fresh run: creates the player if needed, clears timers and result flags,
        /// binds the HUD, resets the coin display and parallax, and rebuilds the two tap areas. It
        /// needs _gameHud and _parallax, so it can only run after levelLoadComplete has made the
        /// HUD and readFromDictionary has made the parallax.
        /// </summary>
        public void startGame()
        {
            unschedule(new SEL("checkIfLevelFailed"));
            setIsTouchEnabled(true);

            if (_player == null)
            {
                createPlayer();
            }

            lastChanceTime = 0;

            _objectThrownTimer = 0;
            _boostModifier = 1.0f;
            _gameHud.bindToLevel();
            _tickCount = 0;
            _wonLevel = false;
            _failedLevel = false;
            _shownEndScreen = false;

            GameHud.setCoins(0);

            _parallax.reset();

            _tapAreas.release();
            // Tutorial runs get hidden TutorialTapArea pairs and later runs get AutoTapArea pairs.
            // Both kinds sit under _worldNode at z 1001 and are retained in _tapAreas.
            if (!Savegame.sharedSavegame().ShowedTutorial)
            {
                TutorialTapArea tapLeft = (TutorialTapArea)new TutorialTapArea().initWithParent(_worldNode, TapAreaType.kTapAreaLeft, 1001).autorelease();
                tapLeft.hide();
                TutorialTapArea tapRight = (TutorialTapArea)new TutorialTapArea().initWithParent(_worldNode, TapAreaType.kTapAreaRight, 1001).autorelease();
                tapRight.hide();

                _tapAreas = NSMutableArray.arrayWithObjects(tapLeft, tapRight, null).retain();
            }
            else
            {
                _tapAreas = NSMutableArray.arrayWithObjects(
                     new AutoTapArea().initWithParent(_worldNode, TapAreaType.kTapAreaLeft, 1001).autorelease(),
                     new AutoTapArea().initWithParent(_worldNode, TapAreaType.kTapAreaRight, 1001).autorelease(),
                     null).retain();
            }
        }

        /// <summary>
        /// Empties the coin line and puts the first coin spawn 25 GUTL and the first hazard 200
        /// GUTL from x 0. It also clears the jewel override and the highest-coin tracker.
        /// </summary>
        public void resetCoinVariables()
        {
            _coinPointsSequence.Clear();
            _lastCoinPos = CGPoint.Zero;
            _distanceToSpawnNewCoins = 25.0f * global.GUTL();
            _distanceToSpawnNewHazards = 200.0f * global.GUTL();
            _lastCoinPointFixed = false;
            _overrideCoinValue = false;
            _highestCoin = null;
        }

        /// <summary>
        /// Ends the run, then resets the camera: setCameraPos(-CAM_POINT) puts the logic layer at x
        /// 0, with no scroll.
        /// </summary>
        public void endGameReset()
        {
            endGame();
            setCameraPos((float)-global.CAM_POINT);
            _parallax.reset();
        }

        /// <summary>
        /// Removes everything a run created: front batch sprites, debug ray lines, towers,
        /// platforms, coins, contacts, HUD binding, player and tap areas. It also zeroes the
        /// clocks, boost and zoom.
        /// </summary>
        public void endGame()
        {
            _amplifierEnabled = false;
            if (_gameObjectFrontBatchNode != null)
            {
                _gameObjectFrontBatchNode.removeAllChildrenWithCleanup(true);
            }

            unschedule(new SEL("checkIfLevelFailed"));
            setIsTouchEnabled(true);
            stopAllActions();

            CCNode visitionLine = null;
            // Keeps removing the first child tagged as a ray line until none is left.
            while ((visitionLine = _debugLayer.getChildByTag((int)DebugTag.kTagRayLine)) != null)
            {
                visitionLine.removeFromParentAndCleanup(true);
            }

            /**
             * Remove all platforms.
             */
            clearTowers();
            clearCoins();
            _contactManager.clearAllContacts();

            _gameHud.unbind();

            deletePlayer();
            _movingPlatfrom = null;

            _time = 0f;
            _difficultyTime = 0f;
            _boostModifier = 1.0f;
            _zoomNode.Scale = 1.0f;

            resetCoinVariables();

            // Tap areas are walked through a copy so that removing them from the scene does not
            // touch the array being enumerated. _tapAreas is emptied at the end.
            NSArray tapAreasCopy = NSArray.arrayWithArray(_tapAreas);

            if (_tapAreas != null)
            {
                foreach (AutoTapArea tapArea in tapAreasCopy)
                {
                    // retained so it stays in scope a little longer
                    tapArea.retain().autorelease();
                    tapArea.removeFromParentAndCleanup(true);
                    tapArea.dealloc();
                }
            }

            _tapAreas.removeAllObjects();
        }

        public bool isPlayMode()
        {
            /*
             * RESETTING:
             *  picking: NO
             *
             * !RESETTING:
             *  picking: YES
             */
            return !_resetting;
        }

        /// <summary>
        /// Restarts the run in a new physics world. The new world_ is built first, endGameReset
        /// clears the old run, and playModeChanged goes out while _resetting is true, so listeners
        /// see isPlayMode false; only then is the old world deleted. startGame and a second
        /// playModeChanged follow with _resetting false.
        /// </summary>
        public void resetGame()
        {
            _resetting = true;
            b2World oldWorld = world_;
            CGSize screenSize = Utils.winSize();

            // createBox2dWorld replaces world_ but reuses the debug draw, contact manager and
            // destruction listener, so these move to the new world.
            createBox2dWorld(screenSize);

            // recreate player and reset all references.
            endGameReset();

            // set all objects isPicking = NO
            NSNotificationCenter.defaultCenter().postNotificationName("playModeChanged", this, null);

            // stop and delete old box2dworld
            global.delete(oldWorld);

            // resume the game and set all objects isPicking = YES
            _resetting = false;


            startGame();

            NSNotificationCenter.defaultCenter().postNotificationName("playModeChanged", this, null);

            if (Utils.isLite())
            {
                Manager.sharedManager().LevelPlayCount += 1;
                showLitePromoScreen();
            }
            // initialCoinLineSetup seeds the coin line only if _towers is non-empty at this point.
            initialCoinLineSetup();

            // After the tutorial, consumables, missions and all controls are switched on. Before
            // it, the tutorial manager takes over instead.
            if (Savegame.sharedSavegame().ShowedTutorial)
            {
                checkForActiveConsumablesAndActivateThem();
                processActiveMissions();
                global.CONTROL_MGR.enableAll();
            }

            if (!Savegame.sharedSavegame().ShowedTutorial)
            {
                TutorialManager.sharedTutorialManager().startTutorialOnDelegate(this);
            }
        }

        public void levelComplete()
        {
            _shownEndScreen = true;
        }

        /// <summary>
        /// While a debug ray line is still present, this reschedules itself every 0.5 s. Otherwise
        /// it opens the game-over menu with distance and coins, updates the tutorial counters,
        /// saves and ends the run.
        /// </summary>
        public void showLevelFailedScreen()
        {
            if (_debugLayer.getChildByTag((int)DebugTag.kTagRayLine) == null)
            {
                NSMutableDictionary dict = NSMutableDictionary.dictionary();
                dict.setObject(NSNumber.numberWithFloat(_distance), "distance");
                dict.setObject(NSNumber.numberWithInt(_player.NumCoins), "coins");

                Manager.sharedManager().MenuManager.switchToGameOverMenuWithInfo(dict);

                // Counters at 1 or below go to 0, and higher ones reset to
                // NUMBER_OF_TIMES_TO_SHOW_TUTORIAL. So 3 left becomes the full count again, while
                // 1 left becomes 0.
                if (Savegame.sharedSavegame().NumberOfTimesLeftToExplainHazard <= 1)
                {
                    Savegame.sharedSavegame().NumberOfTimesLeftToExplainHazard = 0;
                }
                else
                {
                    Savegame.sharedSavegame().NumberOfTimesLeftToExplainHazard = global.NUMBER_OF_TIMES_TO_SHOW_TUTORIAL;
                }

                if (Savegame.sharedSavegame().NumberOfTimesLeftToExplainET <= 1)
                {
                    Savegame.sharedSavegame().NumberOfTimesLeftToExplainET = 0;
                }
                else
                {
                    Savegame.sharedSavegame().NumberOfTimesLeftToExplainET = global.NUMBER_OF_TIMES_TO_SHOW_TUTORIAL;
                }

                if (!Savegame.sharedSavegame().ShowedTutorial)
                {
                    Savegame.sharedSavegame().ShowedTutorial = true;
                }
                Savegame.sharedSavegame().writeSavegameInfo();
                endGame();
            }
            else
            {
                CCDelayTime delay = CCDelayTime.actionWithDuration(0.5f);
                runAction(CCSequence.actions(
                    delay,
                    CCCallFunc.actionWithTarget(this, new SEL("showLevelFailedScreen")),
                    null
                    ));
            }
        }

        /// <summary>
        /// Waits 1 s first when a ray line is showing, after which showLevelFailedScreen keeps
        /// polling until the line is gone. _shownEndScreen is set right away in both cases, which
        /// blocks pausing.
        /// </summary>
        public void levelFailed()
        {
            if (_debugLayer.getChildByTag((int)DebugTag.kTagRayLine) != null)
            {
                CCDelayTime delay = CCDelayTime.actionWithDuration(1.0f);
                runAction(CCSequence.actions(
                    delay,
                    CCCallFunc.actionWithTarget(this, new SEL("showLevelFailedScreen")),
                    null
                ));
            }
            else
            {
                showLevelFailedScreen();
            }

            _shownEndScreen = true;
        }

        /// <summary>
        /// Entries are keyed by Uid, so registering a second object with the same Uid replaces the
        /// first.
        /// </summary>
        public void registerPickingObject(PickingObject obj)
        {
            _pickingObjectsById.setObject(obj, obj.Uid);
        }

        public void unregisterPickingObject(PickingObject obj)
        {
            _pickingObjectsById.removeObjectForKey(obj.Uid);
        }

        public PickingObject getPickingObjectWithId(string id)
        {
            return (PickingObject)_pickingObjectsById.objectForKey(id);
        }

        /// <summary>
        /// Places the cloud at factor times the window width plus the cloud width, then moves it to
        /// that full width at a speed tied to the cloud's size. With a 1024 window and a 256 cloud
        /// the area is 1280: factor 0 takes 5 * 14 = 70 s, and factor 0.5 starts at 640 and takes
        /// 35 s. The move ends by calling recycleCloudSprite again, which restarts at factor 0.
        /// </summary>
        public void recycleCloudSprite(CCSprite cloud, float factor)
        {
            CGSize winSize = Utils.winSize();

            float backgroundAreaWidth = winSize.width + cloud.ContentSize.width;

            cloud.Position = new CGPoint(backgroundAreaWidth * factor, cloud.Position.y);

            cloud.runAction(CCSequence.actions(
                CCMoveTo.actionWithDuration((backgroundAreaWidth / cloud.ContentSize.width) * 14.0f * (1.0f - factor), new  CGPoint(backgroundAreaWidth, cloud.Position.y)),
                                                      CCCallFuncN.actionWithTarget(this, new SEL("recycleCloudSprite")),
                                                      null
                                              ));
        }

        public void recycleCloudSprite(CCSprite cloud)
        {
            recycleCloudSprite(cloud, 0.0f);
        }

        /// <summary>
        /// Appends the platform and its tower, and the tower becomes _lastTower, which createTower
        /// and the tick loop build from. _towers stays in creation order, which the getClosestTower
        /// methods scan in.
        /// </summary>
        public void registerPlatform(Platform platform)
        {
            _platforms.addObject(platform);
            _towers.addObject(platform.Tower);
            _lastTower = platform.Tower;

            registerPhysicsObject(platform);
        }

        /// <summary>
        /// Clears _movingPlatfrom first so that changeGravityOfMovingPlatform never reaches a
        /// platform that has left.
        /// </summary>
        public void unregisterPlatform(Platform platform)
        {
            if (platform == _movingPlatfrom)
            {
                _movingPlatfrom = null;
            }
            unregisterPhysicsObject(platform);
            _platforms.removeObject(platform);
        }

        /// <summary>
        /// Touch input is enabled exactly when pause is false, on whatever layer the manager
        /// currently holds.
        /// </summary>
        public void setInputPause(bool pause)
        {
            Manager.sharedManager().GameLayer.setIsTouchEnabled(true ? !pause : false);
        }

        public int coinsForLevelWithScore(int points)
        {
            int starsObtained = 1;

            switch (starsObtained) {
                case 1:
                    return GlobalVariables.sharedGlobalVariables().getSystemValue("CoinConversion.1Star");
                case 2:
                    return GlobalVariables.sharedGlobalVariables().getSystemValue("CoinConversion.2Star");
                case 3:
                    return GlobalVariables.sharedGlobalVariables().getSystemValue("CoinConversion.3Star");
            }

            return 0;
        }

        public bool canPauseGame()
        {
            return !_shownEndScreen;
        }

        //
        // Creation of towers & coins
        //
        public Tower createTower()
        {
            // Builds the next tower after _lastTower from the curves at _difficultyTime: width, a
            // height that steps down or up by a random towerDiff, spacing, and a type rolled from
            // chanceToSpecial and chanceToSpawnET. It extends the coin line over the new tower and
            // registers it. It returns null when a landing dock is pending and fewer than 6 GUTL
            // steps remain.
            float time = _difficultyTime;
            float width = GlobalVariables.sharedGlobalVariables().getGameValue("towerWidth", time);
            float height = 0f;
            float minHeight = GlobalVariables.sharedGlobalVariables().getGameValueMin("towerHeight", time);
            float maxHeight = GlobalVariables.sharedGlobalVariables().getGameValueMax("towerHeight", time);
            float minDiff = GlobalVariables.sharedGlobalVariables().getGameValueMin("towerDiff", time);
            float maxDiff = GlobalVariables.sharedGlobalVariables().getGameValueMax("towerDiff", time);
            float lastHeight = _lastTower.ContentSize.height;
            float diff = Utils.randomBetweenMin(minDiff, maxDiff);

            // The height steps down if that stays above minHeight, and otherwise steps up capped
            // at maxHeight. Last 300, diff 80, min 100 gives 220; last 150 gives 230, or maxHeight
            // if that is lower.
            if (lastHeight - diff > minHeight)
            {
                height = lastHeight - diff;
            }
            else
            {
                height = StdC.fminf(lastHeight + diff, maxHeight);
            }

            // snap the height to the grid
            int heightInUnits = (int)(height * global.LTGU());
            height = heightInUnits * global.GUTL();

            float spacing = GlobalVariables.sharedGlobalVariables().getGameValue("towerSpacing", time);
            float random = global.CCRANDOM_0_1();
            float chanceToSpecial = GlobalVariables.sharedGlobalVariables().getGameValue("chanceToSpecial", time, true, false);

            TowerType type;
            // Two rolls are made: chanceToSpecial picks a special tower, then chanceToSpawnET
            // chooses ET over moving. ET towers take ETtowerWidth instead of towerWidth.
            if (chanceToSpecial > random)
            {
                random = global.CCRANDOM_0_1();
                float chanceToSpawnET = GlobalVariables.sharedGlobalVariables().getGameValue("chanceToSpawnET", time, true, false);
                type = chanceToSpawnET > random ? TowerType.kTowerTypeET : TowerType.kTowerTypeMoving;
                if (type == TowerType.kTowerTypeET)
                {
                    width = GlobalVariables.sharedGlobalVariables().getGameValue("ETtowerWidth", time);
                }
            }
            else
            {
                type = TowerType.kTowerTypeNormal;
            }

            // While the player waits for a landing dock, the gap from this tower's end to
            // _boostTargetX is measured in whole GUTL steps; 4.5 truncates to 4. Under 6, the
            // landing flag is set and null returned, and a negative gap pulls the target back to
            // this end. Otherwise the tower is forced to normal type.
            if (_player.State == PlayerState.kPlayerBoostingWaitingForLandingDock)
            {
                float towerEndX = _lastTower.getRightBound() + spacing + width;
                float gapToTarget = _boostTargetX - towerEndX;
                int gapInUnits = (int)(gapToTarget / global.GUTL());
                if (gapInUnits < 6)
                {
                    _cantCreateMoreTowersBeforeLandingDock = true;
                    if (gapInUnits < 0)
                    {
                        _boostTargetX = towerEndX;
                        _player.updateBoostEndingX(_boostTargetX);
                    }
                    return null;
                }
                type = TowerType.kTowerTypeNormal;
            }

            // The tower starts spacing past the previous tower's right edge, at y = 0.
            Tower tower = (Tower)new Tower().initWithWorld(World, new CGPoint(_lastTower.getRightBound() + spacing, 0f), width, height, this, type);

            // On a step down, the coin line drops after this tower's top right corner and is left
            // unfixed; ET towers first add a point distanceToEdges inside the left edge. On a step
            // up or equal height, the previous point is fixed against this tower's top left before
            // its top right is added.
            if (lastHeight > height)
            {
                if (type == TowerType.kTowerTypeET)
                {
                    float distanceToEdges = GlobalVariables.sharedGlobalVariables().getGameValue("distanceToEdges", time);
                    addCoinPointToSequence(new CGPoint(tower.getLeftBound() + distanceToEdges, tower.getUpBound()));
                }
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
                _lastCoinPointFixed = false;
            }
            else
            {
                if (_lastTower != null && _lastTower.Type == TowerType.kTowerTypeET)
                {
                    fixLastPointOfCoinLineForETTowerWithPoint(new CGPoint(tower.getLeftBound(), tower.getUpBound()));
                }
                else
                {
                    fixLastPointOfCoinLineWithPoint(new CGPoint(tower.getLeftBound(), tower.getUpBound()));
                }
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
            }

            tower.registerPlatform();
            // Registration goes through the manager's GameLayer, which initGameScene set to this
            // layer.
            Manager.sharedManager().GameLayer.registerPhysicsObject(tower);
            tower.release();

            return tower;
        }

        /// <summary>
        /// Builds a landing dock 48 by 8 units at _boostTargetX truncated to a whole GUTL step;
        /// with GUTL 10, a target of 1234 gives x 1230. It joins the coin line the same way
        /// createTower does for a normal tower.
        /// </summary>
        public Tower createLandingTower()
        {
            float width = 48.0f * global.GUTL();
            float height = 8.0f * global.GUTL();
            int targetInUnits = (int)(_boostTargetX / global.GUTL());
            float x = targetInUnits * global.GUTL();

            Tower tower = (Tower)new Tower().initWithWorld(World, new CGPoint(x, 0f), width, height, this);

            float lastHeight = _lastTower.ContentSize.height;
            if (lastHeight > height)
            {
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
                _lastCoinPointFixed = false;
            }
            else
            {
                fixLastPointOfCoinLineWithPoint(new CGPoint(tower.getLeftBound(), tower.getUpBound()));
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
            }

            tower.registerPlatform();
            Manager.sharedManager().GameLayer.registerPhysicsObject(tower);
            tower.release();

            return tower;
        }

        /// <summary>
        /// Allocates through ObjectRTTID so a subclass such as HazardMother can be created. The
        /// coin is added to _coins and the physics registry, and its position is kept as
        /// _lastCoinPos.
        /// </summary>
        public Coin createCoinAt(CGPoint pos, CoinValue value, Type cl)
        {
            Coin coin = (Coin)((Coin)ObjectRTTID.alloc(cl)).initWithWorld(world_, pos, value, this);
            _coins.addObject(coin);
            _lastCoinPos = coin.Position;
            registerPhysicsObject(coin);
            return coin;
        }

        public Coin createCoinAt(CGPoint pos, CoinValue value)
        {
            return createCoinAt(pos, value, typeof(Coin));
        }

        /// <summary>
        /// The coin line floats coinLineHeight above tower tops, and this value is read at the
        /// current _difficultyTime on every call.
        /// </summary>
        public CGPoint calcCoinPointOffset()
        {
            float coinLineHeight = GlobalVariables.sharedGlobalVariables().getGameValue("coinLineHeight", _difficultyTime);
            return new CGPoint(0f, coinLineHeight);
        }

        /// <summary>
        /// Starts the coin line at the first tower's top left corner, raised by the coin-line
        /// offset. With no towers the line stays empty.
        /// </summary>
        public virtual void initialCoinLineSetup()
        {
            if (_towers.count() > 0)
            {
                Tower firstTower = (Tower)_towers.objectAtIndex(0);
                CGPoint startPoint = new CGPoint(firstTower.getLeftBound(), firstTower.getUpBound());
                addCoinPointToSequence(startPoint);
            }
        }

        public CGPoint applyCoinPointOffset(CGPoint point)
        {
            return NSObject.ccpAdd(point, calcCoinPointOffset());
        }

        /// <summary>
        /// Joins the coin line onto a tower that is level with or higher than the last. With fewer
        /// than two points it just appends. After a previous join it replaces the last point;
        /// otherwise it tries to cut the line at an intersection. It leaves _lastCoinPointFixed
        /// true either way.
        /// </summary>
        public void fixLastPointOfCoinLineWithPoint(CGPoint point)
        {
            int size = _coinPointsSequence.Count;
            if (size < 2)
            {
                addCoinPointToSequence(point);
                return;
            }

            if (_lastCoinPointFixed)
            {
                _coinPointsSequence.RemoveAt(_coinPointsSequence.Count - 1);
                addCoinPointToSequence(point);
            }
            else
            {
                CGPoint intersection = default(CGPoint);
                CGPoint lastPoint = _coinPointsSequence[_coinPointsSequence.Count - 1];
                CGPoint previousPoint = _coinPointsSequence[_coinPointsSequence.Count - 2];
                CGPoint towerStart = applyCoinPointOffset(new CGPoint(_lastTower.getLeftBound(), _lastTower.getUpBound()));
                CGPoint newPoint = applyCoinPointOffset(point);

                // When the segment from previousPoint to lastPoint crosses the segment from
                // _lastTower's raised top left to the raised new point, the last point is replaced
                // by the crossing. The crossing is already offset, so it is added unchanged.
                if (Utils.intersects(lastPoint, previousPoint, towerStart, newPoint, ref intersection))
                {
                    _coinPointsSequence.RemoveAt(_coinPointsSequence.Count - 1);
                    addOffsetedCoinPointToSequence(intersection);
                    addCoinPointToSequence(point);
                }
                else
                {
                    addCoinPointToSequence(point);
                }
            }

            _lastCoinPointFixed = true;
        }

        /// <summary>
        /// For a tower after an ET tower, the point is just appended with no intersection test, and
        /// _lastCoinPointFixed keeps its value.
        /// </summary>
        public void fixLastPointOfCoinLineForETTowerWithPoint(CGPoint point)
        {
            addCoinPointToSequence(point);
        }

        /// <summary>
        /// Adds a point that already carries the coin-line offset, such as an intersection computed
        /// from offset points.
        /// </summary>
        public void addOffsetedCoinPointToSequence(CGPoint point)
        {
            _coinPointsSequence.Add(point);
        }

        /// <summary>
        /// Raises a tower-space point by calcCoinPointOffset before storing it; a top at y 200 with
        /// coinLineHeight 40 is stored at 240.
        /// </summary>
        public void addCoinPointToSequence(CGPoint point)
        {
            point = applyCoinPointOffset(point);
            _coinPointsSequence.Add(point);
        }

        public float calculateYOffsetFromCoinLine()
        {
            return global.GUTL();
        }

        /// <summary>
        /// Finds the first segment whose x range holds xVal and interpolates linearly. For points
        /// (100,240) and (300,340) at x 200: dx 100, rise 10000, run 200, giving y 290. One GUTL is
        /// added on top before the grid snap.
        /// </summary>
        public float coinYForX(float xVal)
        {
            int index = 0;
            uint count = (uint)_coinPointsSequence.Count;
            uint i = 0;
            float y = 0f;

            while (i < count - 1)
            {
                CGPoint start = _coinPointsSequence[index];
                CGPoint end = _coinPointsSequence[index + 1];

                if (start.x <= xVal && end.x >= xVal)
                {
                    float dx = xVal - start.x;
                    float rise = dx * end.y - dx * start.y;
                    float run = end.x - start.x;
                    y = start.y + rise / run;
                    y += calculateYOffsetFromCoinLine();

                    // snap to the grid
                    y *= global.LTGU();
                    // The y is multiplied by LTGU, raised by 0.5 when its remainder modulo GUTL
                    // exceeds 1, truncated, then multiplied by GUTL.
                    if (StdC.fmodf(y, global.GUTL()) > 1.0f)
                    {
                        y += 0.5f;
                    }
                    y = (int)y;
                    y *= global.GUTL();
                    return y;
                }

                i++;
                index++;
            }

            // y stays 0 when no segment covers xVal.
            return y;
        }

        /// <summary>
        /// A position is valid when it is on or above the coin line at its own x.
        /// </summary>
        public bool isCoinPosValid(CGPoint pos)
        {
            float lineY = coinYForX(pos.x);
            return pos.y >= lineY;
        }

        /// <summary>
        /// Hazards queued here are warned about and dropped by tick once they near the right edge.
        /// </summary>
        public void notifyHazardCreation(Coin c)
        {
            _hazardsToWarn.addObject(c);
        }

        /// <summary>
        /// The marker follows the entity and is drawn in the front layer one z step under the
        /// player.
        /// </summary>
        public void createDangerTutorialForEntity(object entity)
        {
            DangerTutorial dangerTutorial = (DangerTutorial)new DangerTutorial().initWithEntityToFollow((CCNode)entity);
            FrontLayer.addChild(dangerTutorial, Manager.sharedManager().GameLayer.Player.ZOrder - 1);
            dangerTutorial.release();
        }

        /// <summary>
        /// Each explanation uses up one of NumberOfTimesLeftToExplainHazard, and none are shown at
        /// 0. showLevelFailedScreen refills the counter.
        /// </summary>
        public void createHazardTutorial(HazardMother hazard)
        {
            if (Savegame.sharedSavegame().NumberOfTimesLeftToExplainHazard != 0)
            {
                Savegame.sharedSavegame().NumberOfTimesLeftToExplainHazard -= 1;
                createDangerTutorialForEntity(hazard);
            }
        }

        public void createETTutorial(ElectrifiedTile et)
        {
            if (Savegame.sharedSavegame().NumberOfTimesLeftToExplainET != 0)
            {
                Savegame.sharedSavegame().NumberOfTimesLeftToExplainET -= 1;
                createDangerTutorialForEntity(et);
            }
        }

        /// <summary>
        /// Builds a vertical hazard cluster at the coin spawn point: a mother coin, then optionally
        /// a bullseye and a middle coin, up to three in all. It queues a HUD warning at their
        /// average height and pushes both spawn distances past the cluster.
        /// </summary>
        public void createHazard()
        {
            CoinValue hazardValue = CoinValue.kCoinValueHazard;
            float x = _distanceToSpawnNewCoins;
            float lineY = coinYForX(x);
            float halfUnit = global.GUTL() * 0.5f;

            // Adding 0.5 before the cast rounds to nearest, so 2.6 becomes 3. The count is then
            // clamped to 0..3.
            float numHazardsValue = (float)(GlobalVariables.sharedGlobalVariables().getGameValue("numHazards", _difficultyTime, true, false) + 0.5f);
            int numHazards = (int)numHazardsValue;
            int minGapSpace = (int)GlobalVariables.sharedGlobalVariables().getGameValue("hazardMinGapSpace", _difficultyTime, true, false);
            float heightValue = (float)(GlobalVariables.sharedGlobalVariables().getGameValue("gridUnitsHeight", _difficultyTime, true, false) + 0.5f);
            int heightInUnits = (int)heightValue;
            float motherOffsetValue = GlobalVariables.sharedGlobalVariables().getGameValue("clusterMotherOffsetY", _difficultyTime, true, false);
            int motherOffsetY = (int)motherOffsetValue;

            numHazards = (int)StdC.clampf((float)numHazards, 0f, 3f);

            int ySum = 0;
            int totalHazards = numHazards;

            // The mother is created even when the count rounds to 0. It sits half a unit plus
            // motherOffsetY units above the coin line.
            HazardMother mother = (HazardMother)createCoinAt(new CGPoint(x + halfUnit, lineY + halfUnit + motherOffsetY * global.GUTL()), hazardValue, typeof(HazardMother));
            mother.setIsMother(true);
            ySum += (int)(lineY + halfUnit + motherOffsetY * global.GUTL());
            numHazards--;

            if (numHazards > 0)
            {
                // the bullseye must not be considered as the highest coin
                Coin previousHighestCoin = _highestCoin;
                Coin bullseye = createCoinAt(new CGPoint(x + halfUnit, lineY + halfUnit + heightInUnits * global.GUTL()), hazardValue);
                _highestCoin = previousHighestCoin;
                ySum += (int)(lineY + halfUnit + heightInUnits * global.GUTL());
                numHazards--;
                mother.createBullseyeToYGU(heightInUnits, bullseye);
            }

            if (numHazards > 0)
            {
                int midOffset = 0;
                // midOffset picks the middle coin's row. With heightInUnits 10 and minGapSpace 2
                // the range is 10 - 2 - 4 = 4, giving rows 4 to 7. Shorter clusters use any row
                // from 1 to heightInUnits - 2.
                if (heightInUnits >= 3 + minGapSpace * 2)
                {
                    int range = heightInUnits - 2 - minGapSpace * 2;
                    midOffset = 1 + minGapSpace + (int)(StdC.arc4random() % (uint)range) + 1;
                }
                else
                {
                    int range = heightInUnits - 2;
                    midOffset = 1 + (int)(StdC.arc4random() % (uint)range);
                }

                Coin midCoin = createCoinAt(new CGPoint(x + halfUnit, lineY + halfUnit + (motherOffsetY + midOffset) * global.GUTL()), hazardValue);
                mother.changeMidCoin(midCoin);
                ySum += (int)(lineY + halfUnit + heightInUnits * global.GUTL());
                numHazards--;
            }

            float warningY;
            // The warning sits at the average y of the counted hazards, using integer division of
            // the truncated sum, or at the mother's y when the count is 0.
            if (totalHazards != 0)
            {
                warningY = ySum / totalHazards;
            }
            else
            {
                warningY = mother.Position.y;
            }

            // The warning coin is only a position marker. It goes to the warning queue, not to
            // _coins or the physics registry.
            Coin warningCoin = (Coin)new Coin().initWithPosition(new CGPoint(x, warningY), hazardValue).autorelease();
            notifyHazardCreation(warningCoin);

            // Both spawn distances restart one unit past the cluster, plus the noCoinsArea or
            // noHazardsArea gap.
            float noCoinsArea = GlobalVariables.sharedGlobalVariables().getGameValue("noCoinsArea", _difficultyTime);
            _distanceToSpawnNewCoins = x + global.GUTL() + noCoinsArea;

            float noHazardsArea = GlobalVariables.sharedGlobalVariables().getGameValue("noHazardsArea", _difficultyTime);
            _distanceToSpawnNewHazards = x + global.GUTL() + noHazardsArea;

            createHazardTutorial(mother);
        }

        /// <summary>
        /// Looks up the tower nearest the coin spawn point and reports false when xPos lies in its
        /// red area. With no tower at all it reports true.
        /// </summary>
        public bool isXPositionElectrifiedTileSafe(float xPos)
        {
            Tower tower = getClosestTowerToX(_distanceToSpawnNewCoins);
            bool insideRedArea = tower != null && tower.isXInsideRedArea(xPos);
            return !insideRedArea;
        }

        /// <summary>
        /// A hazard replaces the next coin group only when four conditions hold: the view's right
        /// edge has reached the hazard spawn distance; the tower left of the coin spawn point is at
        /// least minWidthForHazard wide; that point is clear of red areas; and the player accepts
        /// input.
        /// </summary>
        public bool canCreateHazard()
        {
            CGSize winSize = Utils.winSize();
            float time = _difficultyTime;
            int logicLayerRightBound = (int)(-_logicLayer.Position.x + winSize.width / _zoomNode.Scale);
            float minWidthForHazard = GlobalVariables.sharedGlobalVariables().getGameValue("minWidthForHazard", time);

            return logicLayerRightBound > _distanceToSpawnNewHazards - global.GUTL()
                && getWidthOfNearestTowerToTheLeftOfX(_distanceToSpawnNewCoins) >= minWidthForHazard
                && isXPositionElectrifiedTileSafe(_distanceToSpawnNewCoins)
                && (_player != null && _player.canAcceptInput());
        }

        /// <summary>
        /// Places each coin of one pattern copy relative to startPos, in GUTL steps, with the start
        /// truncated to whole numbers.
        /// </summary>
        public int fillWithCoinPattern(CoinPattern p, CoinValue coinValue, CGPoint startPos, int maxX)
        {
            // Returns -1 without placing anything when the copy would end past maxX. With GUTL 10,
            // a 12-unit pattern starting at 900 ends at 1020, which is past 1000.
            if (startPos.x + p.Size.width * global.GUTL() > maxX)
            {
                return -1;
            }

            std.vector<CGPoint> coins = p.coins();
            uint count = (uint)coins.size();
            int x = 0;
            CoinValue value = coinValue;

            for (int i = 0; i < count; i++)
            {
                CGPoint coinPos = coins[i];
                int startX = (int)startPos.x;
                int startY = (int)startPos.y;
                x = (int)(startX + coinPos.x * global.GUTL());

                // With the jewel box open, every coin rolls separately: below
                // _jewelChanceOfSpawing it becomes a jewel, otherwise it keeps coinValue.
                if (_overrideCoinValue)
                {
                    float random = global.CCRANDOM_0_1();
                    if (random < _jewelChanceOfSpawing)
                    {
                        value = CoinValue.kCoinValueJewel;
                    }
                    else
                    {
                        value = coinValue;
                    }
                }

                createCoinAt(new CGPoint((float)x, startY + coinPos.y * global.GUTL()), value);
            }

            // Returns the x of the last coin placed, or 0 for a pattern with no coins.
            return x;
        }

        /// <summary>
        /// Places one copy of the indexed pattern at the spawn point, shifted right by the
        /// pattern's width and up to height plus its height in units. It does nothing when the
        /// spawn point is already at or past the right edge. coinValue is read at time 0, and the
        /// next spawn goes 8 GUTL past the last coin.
        /// </summary>
        public void createCoinsWithPatternIndex(int index, int height)
        {
            float startX = _distanceToSpawnNewCoins;
            float rightBound = Manager.sharedManager().GameLayer.getRightBound();
            if (rightBound <= startX)
            {
                return;
            }

            float startY = height * global.GUTL();
            CoinPattern pattern = (CoinPattern)_coinPatterns.objectAtIndex((uint)index);
            int coinValue = (int)GlobalVariables.sharedGlobalVariables().getGameValue("coinValue", 0f, true, false);
            CGPoint startPos = new CGPoint(startX + pattern.Size.width * global.GUTL(), startY + pattern.Size.height * global.GUTL());

            // maxX near int.MaxValue keeps the width check from stopping the copy.
            int lastX = fillWithCoinPattern(pattern, (CoinValue)coinValue, startPos, int.MaxValue - 1);
            float gap = 8.0f * global.GUTL();
            _distanceToSpawnNewCoins = lastX + gap;
        }

        /// <summary>
        /// Spawns the next group at _distanceToSpawnNewCoins: a hazard cluster when canCreateHazard
        /// allows, otherwise a repeated coin pattern that fits the free stretch above the coin
        /// line. Both paths set a new _distanceToSpawnNewCoins for tick's spawn loop.
        /// </summary>
        public void createCoins()
        {
            float time = _difficultyTime;

            if (canCreateHazard())
            {
                createHazard();
                return;
            }

            float startX = _distanceToSpawnNewCoins;
            float lineY = coinYForX(startX);
            float endX = startX;
            int maxPatternWidth = (int)(GlobalVariables.sharedGlobalVariables().MaxPatternWidth * global.GUTL());

            // find how much room there is above the coin line
            CGPoint pos = new CGPoint(endX, lineY);
            // Walks right one GUTL at a time while the line stays no higher than at startX, capped
            // at MaxPatternWidth, to measure room for a pattern. pos is updated before endX
            // advances, so each test lags one step behind endX.
            while (isCoinPosValid(pos))
            {
                pos = new CGPoint(endX, lineY);
                endX += global.GUTL();
                if (endX - startX > maxPatternWidth)
                {
                    break;
                }
            }

            float availableWidth = endX - startX;
            NSMutableArray patterns = getCompatibleCoinPatternsForWidth(availableWidth);
            int count = patterns.count();
            // A pattern is drawn uniformly from those whose minimum horizontal repeat fits the
            // measured width.
            int patternIndex = (int)(StdC.arc4random() % (uint)count);
            CoinPattern pattern = (CoinPattern)patterns.objectAtIndex((uint)patternIndex);

            int coinValue = (int)GlobalVariables.sharedGlobalVariables().getGameValue("coinValue", time, true, false);
            // Repeat counts are random between the pattern's min and max, and the + 0.5 rounds
            // them to nearest.
            int repeatX = (int)(Utils.randomBetweenMin(pattern.MinRepeat.x, pattern.MaxRepeat.x) + 0.5f);
            int repeatY = (int)(Utils.randomBetweenMin(pattern.MinRepeat.y, pattern.MaxRepeat.y) + 0.5f);

            int lastX = 0;
            for (int row = 0; row < repeatY; row++)
            {
                for (int column = 0; column < repeatX; column++)
                {
                    CGPoint patternPos = new CGPoint(startX + column * pattern.Size.width * global.GUTL(), lineY + row * pattern.Size.height * global.GUTL());
                    lastX = fillWithCoinPattern(pattern, (CoinValue)coinValue, patternPos, (int)endX);
                    // When a copy would pass endX, that row stops and lastX becomes the copy's
                    // start x. The next row still runs.
                    if (lastX == -1)
                    {
                        lastX = (int)patternPos.x;
                        break;
                    }
                }
            }

            // The next spawn starts noCoinsArea past the lastX from the final placement attempt.
            float noCoinsArea = GlobalVariables.sharedGlobalVariables().getGameValue("noCoinsArea", time);
            _distanceToSpawnNewCoins = lastX + noCoinsArea;
        }

        /// <summary>
        /// Returns the zoom-relevant coin with the highest top edge, with later coins winning ties.
        /// Coins whose top is below 0 are never picked, and null comes back when none qualify.
        /// </summary>
        public Coin getHighestNextVisibleCoin()
        {
            Coin highestCoin = null;
            float highestY = 0f;
            foreach (Coin coin in _coins)
            {
                if (coin.ConsiderForZoom)
                {
                    float upBound = coin.getUpBound();
                    if (upBound >= highestY)
                    {
                        highestY = upBound;
                        highestCoin = coin;
                    }
                }
            }
            return highestCoin;
        }

        /// <summary>
        /// Returns the first tower in _towers order whose left edge is past xVal, or the last tower
        /// when none is.
        /// </summary>
        public Tower getClosestTowerToTheRightOfX(float xVal)
        {
            Tower closest = null;
            foreach (Tower tower in _towers)
            {
                if (tower.getLeftBound() > xVal)
                {
                    closest = tower;
                    break;
                }
            }
            if (closest == null)
            {
                closest = (Tower)_towers.lastObject();
            }
            return closest;
        }

        /// <summary>
        /// Returns the last tower before the first one whose right edge passes xVal, so the last
        /// tower ending at or before xVal. When even the first tower ends past xVal, it falls back
        /// to lastObject.
        /// </summary>
        public Tower getClosestTowerToTheLeftOfX(float xVal)
        {
            Tower closest = null;
            foreach (Tower tower in _towers)
            {
                if (tower.getRightBound() > xVal)
                {
                    break;
                }
                closest = tower;
            }
            if (closest == null)
            {
                closest = (Tower)_towers.lastObject();
            }
            return closest;
        }

        /// <summary>
        /// Returns the last tower whose left edge is at or before xVal: the tower holding xVal, or
        /// the one before a gap. When the first tower already starts past xVal, it falls back to
        /// the last tower.
        /// </summary>
        public Tower getClosestTowerToX(float xVal)
        {
            Tower closest = null;
            foreach (Tower tower in _towers)
            {
                if (tower.getLeftBound() > xVal)
                {
                    break;
                }
                closest = tower;
            }
            if (closest == null)
            {
                closest = (Tower)_towers.lastObject();
            }
            return closest;
        }

        /// <summary>
        /// Width is the tower's UnitSize in units scaled by GUTL, or 0 when no tower is found.
        /// </summary>
        public float getWidthOfNearestTowerToTheLeftOfX(float xVal)
        {
            Tower tower = getClosestTowerToTheLeftOfX(xVal);
            if (tower == null)
            {
                return 0f;
            }
            return tower.UnitSize.width * global.GUTL();
        }

        /// <summary>
        /// Shows the reward text 100 IPTL above the player and refreshes the coin count.
        /// </summary>
        public void notifyPerfectLanding(string rewardMessage)
        {
            GameHud.displayText(rewardMessage, new CGPoint(this.Player.Position.x, this.Player.Position.y + 100.0f * global.IPTL()));
            GameHud.setCoins(_player.NumCoins);
        }

        public void notifyCaughtCoin(Coin coin)
        {
            GameHud.setCoins(_player.NumCoins);
        }

        /// <summary>
        /// Turns on per-coin jewel rolls in fillWithCoinPattern until resetCoinVariables clears
        /// them.
        /// </summary>
        public void openTheBankSafe()
        {
            _overrideCoinValue = true;
        }

        public void activateAmplifierWithValue(float val)
        {
            _amplifierEnabled = true;
            _amplifierPercentage = val;
        }

        /// <summary>
        /// Puts the boost target boostUnits GUTL ahead of the player; 50 units at GUTL 10 from x
        /// 3000 gives 3500. It starts the boost and makes _difficultyTime run 3.5 times faster
        /// until notifyBoostEnd.
        /// </summary>
        public void notifyBoostActivation(Consumable c)
        {
            float boostUnits = c.valueForCurrentLevel();
            float boostDistance = boostUnits * global.GUTL();
            _boostTargetX = _player.Position.x + boostDistance;
            _player.startBoostingTillXIs(_boostTargetX);
            _boostModifier = 3.5f;
        }

        public void notifyBoostEnd()
        {
            _boostModifier = 1.0f;
        }

        public void notifyMagnetActivation(Consumable c)
        {
            float reach = c.valueForCurrentLevel();
            _player.activateMagnetWithReach(reach);
        }

        /// <summary>
        /// The consumable's level value becomes the per-coin jewel probability.
        /// </summary>
        public void notifyJewelBoxActivation(Consumable c)
        {
            _jewelChanceOfSpawing = c.valueForCurrentLevel();
            openTheBankSafe();
        }

        public void notifyAmplifierActivation(Consumable c)
        {
            float amplifierValue = c.valueForCurrentLevel();
            activateAmplifierWithValue(amplifierValue);
        }

        public void notifyReviveActivation(Consumable c)
        {
            int extraLives = 1;
            _player.grantExtraLives(extraLives);
        }

        /// <summary>
        /// While a revive is allowed, the landed-tower memory is cleared, so the next landing
        /// counts as a first one. If a Revive consumable exists, the player boosts forward by its
        /// value in GUTL, or to its own x during the tutorial.
        /// </summary>
        public void notifyPlayerRevive()
        {
            if (_player.NumLives > 0 || !Savegame.sharedSavegame().ShowedTutorial)
            {
                _previousLandedTower = null;
                Consumable revive = Manager.sharedManager().ConsumablesManager.getConsumableWithName("Revive");
                if (revive != null)
                {
                    _boostTargetX = Savegame.sharedSavegame().ShowedTutorial ? _player.Position.x + revive.valueForCurrentLevel() * global.GUTL() : _player.Position.x;
                    _player.startBoostingTillXIs(_boostTargetX);
                }
            }
        }

        /// <summary>
        /// Restarts the 500-unit TRAVEL_NOTDJ count from the current distance.
        /// </summary>
        public void occurredDoubleJump(NSNotification notification)
        {
            _lastDJDistance = _distance;
        }

        /// <summary>
        /// Restarts the 500-unit TRAVEL_NOTLIFT count from the current distance.
        /// </summary>
        public void occurredLiftRaise(NSNotification notification)
        {
            _lastLRDistance = _distance;
        }

        public void valuesChanged(NSNotification notification)
        {
        }

        /// <summary>
        /// The list is created on first use. tick, playerTravelTypeChangedTo and notifyLevelFailed
        /// walk it.
        /// </summary>
        public void registerTravelMission(TravelMission tm)
        {
            if (_travelMissionsToUpdate == null)
            {
                _travelMissionsToUpdate = new NSMutableArray().init();
            }
            _travelMissionsToUpdate.addObject(tm);
        }

        /// <summary>
        /// A pattern fits when its width in GUTL times its minimum horizontal repeat is within
        /// width. For example, 6 units with MinRepeat.x 2 at GUTL 10 needs 120.
        /// </summary>
        public NSMutableArray getCompatibleCoinPatternsForWidth(float width)
        {
            NSMutableArray compatiblePatterns = NSMutableArray.array();
            foreach (CoinPattern pattern in _coinPatterns)
            {
                if (pattern.Size.width * global.GUTL() * pattern.MinRepeat.x <= width)
                {
                    compatiblePatterns.addObject(pattern);
                }
            }
            return compatiblePatterns;
        }

        /// <summary>
        /// Moves the coin spawn point to the current right edge of the view.
        /// </summary>
        public void forceDistanceToSpawnNewCoinsTutorial()
        {
            _distanceToSpawnNewCoins = getRightBound();
        }

        /// <summary>
        /// tick consumes this once during the tutorial and then resets it to -1.
        /// </summary>
        public void signalDynamicTowerCreationAfterXUnits(float xGap)
        {
            _xGapToCreateNextDynamicTower = xGap;
        }

        /// <summary>
        /// Places a 36 by 5 unit DynamicTower the signalled gap past _lastTower, with x truncated
        /// to a whole GUTL step, and joins it to the coin line. The height comparison uses a
        /// constant 5.0 as the previous height.
        /// </summary>
        public void createDynamicTowerAfterXUnits()
        {
            float width = 36.0f * global.GUTL();
            float height = 5.0f * global.GUTL();
            float x = _lastTower.getRightBound() + _xGapToCreateNextDynamicTower;
            int xInUnits = (int)(x / global.GUTL());
            x = xInUnits * global.GUTL();

            Tower tower = (Tower)new DynamicTower().initWithWorld(World, new CGPoint(x, 0f), width, height, this);

            float lastHeight = 5.0f;
            if (lastHeight > height)
            {
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
                _lastCoinPointFixed = false;
            }
            else
            {
                fixLastPointOfCoinLineWithPoint(new CGPoint(tower.getLeftBound(), tower.getUpBound()));
                addCoinPointToSequence(new CGPoint(tower.getRightBound(), tower.getUpBound()));
            }

            tower.registerPlatform();
            Manager.sharedManager().GameLayer.registerPhysicsObject(tower);
        }

        /// <summary>
        /// Unschedules itself, so each scheduling acts once. The player is handed _lastTower as its
        /// landing tower, and a dynamic tower is told to make its physics follow the player.
        /// </summary>
        public void notifyReviveEndTutorial()
        {
            _player.notifyLandingTowerCreated(_lastTower);
            unschedule(new SEL("notifyReviveEndTutorial"));

            if (_lastTower is DynamicTower)
            {
                ((DynamicTower)_lastTower).makePhysicsFollowPlayer();
            }
        }

        /// <summary>
        /// Posts LANDED_ON_DIFFERENT_TOWER when the notified tower differs from the previous
        /// landing. The first landing after init or a revive only records the tower.
        /// </summary>
        public void landedOnTower(NSNotification notification)
        {
            Tower tower = (Tower)notification.UserInfo.objectForKey("tower");
            if (_previousLandedTower != null && tower != _previousLandedTower)
            {
                NSNotificationCenter.defaultCenter().postNotificationName("LANDED_ON_DIFFERENT_TOWER", null);
            }
            _previousLandedTower = tower;
        }

        protected Pair _activePathSprites;
        protected Grid _grid;
        protected float _time;
        protected float _difficultyTime;
        /// <summary>
        /// Both lists are filled by registerPlatform in creation order. Culling reads from index 0,
        /// while spawning builds from _lastTower at the end.
        /// </summary>
        protected NSMutableArray _platforms;
        protected NSMutableArray _towers;
        protected NSMutableArray _coins;
        /// <summary>
        /// These are the logic-layer x values where the next coin group and the next hazard may
        /// start. tick and canCreateHazard compare them with the view's right edge.
        /// </summary>
        protected float _distanceToSpawnNewCoins;
        protected float _distanceToSpawnNewHazards;
        protected CGPoint _lastCoinPos;
        /// <summary>
        /// Set by fixLastPointOfCoinLineWithPoint, so the next join replaces the last point instead
        /// of intersecting. A step down clears it.
        /// </summary>
        protected bool _lastCoinPointFixed;
        /// <summary>
        /// Its scale is the camera zoom. It is the parent, through commonNode, of the logic and
        /// front layers.
        /// </summary>
        protected CCNode _zoomNode;
        protected float _targetZoom;
        protected float _zoomInTimer;
        protected bool _overrideCoinValue;
        protected float _jewelChanceOfSpawing;
        protected bool _amplifierEnabled;
        protected float _amplifierPercentage;
        /// <summary>
        /// 1 normally and 3.5 during a boost; it multiplies dt when advancing _difficultyTime.
        /// </summary>
        protected float _boostModifier;
        /// <summary>
        /// World x the current boost or revive runs to. Tower generation may push it forward or
        /// pull it back to fit a landing dock.
        /// </summary>
        protected float _boostTargetX;
        protected Coin _highestCoin;

        protected float _distance;
        protected float _lastTravelTypeDistance;
        protected float _lastDJDistance;
        protected float _lastLRDistance;

        /// <summary>
        /// Warning-position coins from createHazard that are waiting for their HUD warning.
        /// </summary>
        protected NSMutableArray _hazardsToWarn;

        /// <summary>
        /// The most recently registered tower. createTower, createLandingTower and the tick loop
        /// all build from it, so it must be set before tick spawns towers.
        /// </summary>
        protected Tower _lastTower;
        protected NSMutableArray _travelMissionsToUpdate;

        protected NSMutableArray _coinPatterns;

        /// <summary>
        /// Gap for the one pending tutorial dynamic tower; any value of 0 or below means none is
        /// pending.
        /// </summary>
        protected float _xGapToCreateNextDynamicTower;

        protected Tower _previousLandedTower;

        /// <summary>
        /// Set by createTower when no normal tower fits before the boost target. The tick loop then
        /// builds the landing tower and clears it.
        /// </summary>
        protected bool _cantCreateMoreTowersBeforeLandingDock;

        protected string _coinAnimationPath;
        public string CoinAnimationPath {
            get
            {
                return coinAnimationPath();
            }
            set
            {
                setCoinAnimationPath(value);
            }
        }
        public string coinAnimationPath()
        {
            {
                return _coinAnimationPath;
            }
        }
        public void setCoinAnimationPath(string coinAnimationPath)
        {
            _coinAnimationPath = coinAnimationPath;
        }
        protected string _coinAnimationDiamondPath;
        public string CoinAnimationDiamondPath {
            get
            {
                return coinAnimationDiamondPath();
            }
            set
            {
                setCoinAnimationDiamondPath(value);
            }
        }
        public string coinAnimationDiamondPath()
        {
            {
                return _coinAnimationDiamondPath;
            }
        }
        public void setCoinAnimationDiamondPath(string coinAnimationDiamondPath)
        {
            _coinAnimationDiamondPath = coinAnimationDiamondPath;
        }
        protected string _diamondAnimationPath;
        public string DiamondAnimationPath {
            get
            {
                return diamondAnimationPath();
            }
            set
            {
                setDiamondAnimationPath(value);
            }
        }
        public string diamondAnimationPath()
        {
            {
                return _diamondAnimationPath;
            }
        }
        public void setDiamondAnimationPath(string diamondAnimationPath)
        {
            _diamondAnimationPath = diamondAnimationPath;
        }

        /// <summary>
        /// Static, so the HUD refresh counter is shared by every GameLayer instance and carries
        /// over between levels.
        /// </summary>
        private static int distCount;

        public bool IsPlayMode
        {
            get
            {
                return isPlayMode();
            }
        }

        /// <summary>
        /// Scratch array that tick reuses for dead physics objects and for warned hazards. Each use
        /// clears it, so the two uses must not overlap.
        /// </summary>
        private NSMutableArray tempArray = NSMutableArray.array();
    }
}
