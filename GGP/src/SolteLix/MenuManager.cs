
/*
 * Keeps the one top-level menu layer that is on screen, retaining it and releasing the one it
 * replaces. Public switch methods wrap one of the init methods below in an NSInvocation and hand
 * it to the shared ScreenTransition. Each init method builds its layer, updates the Manager
 * singleton and ends in switchToMenu. startMenus must run first, because it creates the transition
 * object and starts the director with the splash scene. A callback registered with runAfterLoad
 * runs once, after the next switch.
 */
namespace SolteLix
{
    public class MenuManager : NSObject
    {
        protected ScreenTransition _screenTransition;
        
        protected MonstersMenu _currentMenu;
        
        /// <summary>
        /// Set by runAfterLoad and cleared at the end of the next switchToMenu, so it fires at most
        /// once per registration.
        /// </summary>
        protected NSInvocation _afterLoadInvocation;

        public MonstersMenu CurrentMenu { get { return currentMenu(); } }

        public MonstersMenu currentMenu()
        {
            return _currentMenu;
        }

        public override object init()
        {
            base.init();

            return this;
        }

        public override void dealloc()
        {
            @global.SAFE_RELEASE_VAR(ref _afterLoadInvocation, false);
            base.dealloc();
        }

        public void switchToMenu(MonstersMenu menu)
        {
            // The outgoing layer gets prepareDestruction before its release, while it can still
            // reach its own state.
            if (_currentMenu != null)
            {
                _currentMenu.prepareDestruction();
            }
            @global.SAFE_RELEASE_VAR(ref _currentMenu, true);
            _currentMenu = menu.retain();
            // The pending callback runs only after _currentMenu already points at the new layer.
            if (_afterLoadInvocation != null)
            {
                _afterLoadInvocation.invoke();
            }
            @global.SAFE_RELEASE_VAR(ref _afterLoadInvocation, false);
        }

        public void startMenus()
        {
            // Every switch method relies on this object, so calling one before startMenus would
            // dereference null.
            _screenTransition = (ScreenTransition)new ScreenTransition().init();

            switchToMenu(MonstersMenu.scene(SplashLoader.node()));

            // MonstersMenu.scene wraps the layer in a new CCScene, and this hands that parent
            // scene to the director.
            CCDirector.sharedDirector().runWithScene(_currentMenu.parentScene());
        }

        public void switchToMainMenu()
        {
            NSInvocation invocation = Utils.createInvocationforSelector(new SEL("initMainMenu"), this);
            _screenTransition.invoke(invocation);
        }

        public void switchToGameOverMenuWithInfo(NSDictionary info)
        {
            NSInvocation invocation = Utils.createInvocationforSelector(new SEL("initGameOverMenuWithInfo"), this);
            // retainArguments keeps info alive until the transition invokes the call. Index 2 is
            // the first real argument, since 0 and 1 hold the target and selector.
            invocation.retainArguments();
            invocation.setArgument(ref info, 2);
            _screenTransition.invoke(invocation);
        }

        public void switchToStoreMenu()
        {
            NSInvocation invocation = Utils.createInvocationforSelector(new SEL("initStoreMenu"), this);
            _screenTransition.invoke(invocation, "StoreState");
        }

        public void switchToStoreMenuInSection(int section)
        {
            NSInvocation invocation = Utils.createInvocationforSelector(new SEL("initStoreMenuInSection"), this);
            // The int is copied into a local because setArgument takes its value by ref.
            int aux = section;
            invocation.setArgument(ref aux, 2);
            _screenTransition.invoke(invocation, "StoreState");
        }

        public void switchToPlayMenuFromURL(string str)
        {
            NSNotificationCenter.defaultCenter().postNotificationName("START_RUN", null);

            // levelDictionary starts null, so the level file at str is always loaded and
            // inInitMenu becomes true.
            NSDictionary levelDictionary = null;
            bool inInitMenu = false;
            string filePath = null;
            if (levelDictionary == null)
            {
                filePath = CCFileUtils.fullPathFromRelativePath(str);
                levelDictionary = NSDictionary.dictionaryWithContentsOfFile(filePath);

                inInitMenu = true;
            }

            // This stays set only until initLevel runs, which clears it.
            Manager.sharedManager().LevelToLoadInTransition = str;

            Utils.loadLevelResourcesFromDictionary(levelDictionary);

            NSInvocation invocation = null;
            if (inInitMenu)
            {
                invocation = Utils.createInvocationforSelector(new SEL("initLevel"), this);
                invocation.retainArguments();
                invocation.setArgument(ref filePath, 2);
                _screenTransition.invoke(invocation);
            }
        }

        public virtual object initMainMenu()
        {
            MonstersMenu menu = MonstersMenu.scene(MenuMasterScene.node());

            // The cast works because MonstersMenu.scene returns the node it was given, here a
            // MenuMasterScene.
            Manager.sharedManager().MenuMaster = (MenuMasterScene)menu;
            Manager.sharedManager().MenuMaster.switchToMainMenu();
            switchToMenu(menu);

            return menu;
        }

        public virtual object initGameOverMenuWithInfo(NSDictionary info)
        {
            MonstersMenu menu = MonstersMenu.scene(MenuMasterScene.node());

            MenuMasterScene menuMaster = (MenuMasterScene)menu;
            Manager.sharedManager().MenuMaster = menuMaster;

            menuMaster.notifyEndingGameInfo(info);
            menuMaster.switchToGameOverMenu();

            switchToMenu(menu);

            return menu;
        }

        public virtual object initLevel(string levelName)
        {
            Manager.sharedManager().LevelToLoadInTransition = null;

            GameLayer gameLayer = (GameLayer)GameLayer.sceneFromFile(CCFileUtils.fullPathFromRelativePath(levelName), null);

            // A level layer is not a menu master, so the shared reference is dropped.
            Manager.sharedManager().MenuMaster = null;

            switchToMenu(gameLayer);

            GlobalVariables.sharedGlobalVariables().readConfigurationForLevelFile();

            return gameLayer;
        }

        public void releasePreviousMenu()
        {
            // There is no null check here, so _currentMenu must be set before this is called.
            _currentMenu.prepareDestruction();
            @global.SAFE_RELEASE_VAR(ref _currentMenu, true);
        }

        public void directMenuSwitch(MonstersMenu newMenu)
        {
            switchToMenu(newMenu);
        }

        public void runAfterLoad(NSInvocation invocation)
        {
            // Any earlier pending callback is dropped unrun, so only the latest registration
            // fires.
            @global.SAFE_RELEASE_VAR(ref _afterLoadInvocation, false);
            _afterLoadInvocation = invocation.retain();
        }
    }
}
