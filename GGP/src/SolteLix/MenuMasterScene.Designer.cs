using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

using SharpDX;

namespace SolteLix
{
    public class MenuMasterScene : MonstersMenu
    {
        protected MenuScene _activeMenu;
        protected MenuScene _previousMenu;

        protected MenuScene _mainMenu;
        protected MenuScene _levelUpMenu;
        protected MenuScene _consumablesMenu;
        protected MenuScene _optionsMenu;
        protected MenuScene _shopMenu;
        protected MenuScene _shopListMenu;
        protected MenuScene _gameOverMenu;
        protected MenuScene _suitMenu;

        protected Parallax _parallax;

        protected CGPoint _startParallaxPos;
        protected CGPoint _endParallaxPos;
        protected float _currentTimer;
        
        public MenuScene ActiveMenu { get { return activeMenu(); } }

        public MenuScene activeMenu()
        {
            return _activeMenu;
        }

        public override object init()
        {
            if (base.init() != null)
            {
                _mainMenu = (MainMenu)MainMenu.node().retain();
                _levelUpMenu = (LevelUpMenu)LevelUpMenu.node().retain();
                _consumablesMenu = (ConsumablesMenu)ConsumablesMenu.node().retain();
                _optionsMenu = (OptionsMenu)OptionsMenu.node().retain();
                _gameOverMenu = (GameOverMenu)GameOverMenu.node().retain();
                _shopMenu = (ShopMenu)ShopMenu.node().retain();
                _shopListMenu = (ShopListMenu)ShopListMenu.node().retain();
                _suitMenu = (SuitMenu)SuitMenu.node().retain();

                _parallax = (Parallax)Parallax.parallaxFromFile("MenuParallax.plist");

                base.addChild(_parallax);
                _parallax.IsRightParallax = false;
                _parallax.setZoomPoint(CGPoint.Zero);
                _parallax.setSimulatedScale(1.0f);
                _parallax.cutToTheRightOfScreenX(Utils.winSize().width);

                base.scheduleUpdate();
                _startParallaxPos = _endParallaxPos = new CGPoint(0.0f, -Utils.winSize().height);
                _parallax.setSimulatedPosition(_startParallaxPos);
            }

            return this;
        }

        public override void dealloc()
        {
            _mainMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _mainMenu, true);

            _levelUpMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _levelUpMenu, true);

            _consumablesMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _consumablesMenu, true);

            _optionsMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _optionsMenu, true);

            _gameOverMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _gameOverMenu, true);

            _shopMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _shopMenu, true);

            _shopListMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _shopListMenu, true);

            _suitMenu.removeFromParentAndCleanup(true);
            @global.SAFE_RELEASE_VAR(ref _suitMenu, true);

            base.unscheduleAllSelectors();

            base.dealloc();
        }

        public override void onEnterTransitionDidFinish()
        {
            CDAudioManager.sharedManager().SoundEngine.stopAllSounds();

            base.onEnterTransitionDidFinish();
        }

        public void activateMenu(MenuScene menu)
        {
            activateMenu(menu, 0.0f);
        }

        public void activateMenu(MenuScene menu, float delay)
        {
            _activeMenu?.removeFromParentAndCleanup(false);
            _activeMenu = menu;
            base.addChild(_activeMenu);
            
            CCDelayTime delayAux = CCDelayTime.actionWithDuration(delay);
            CCSequence seq = CCSequence.actions(delayAux, CCCallFunc.actionWithTarget(_activeMenu, new SEL("doTransitionEnded")));
            base.runAction(seq);
        }

        public void switchToMenu(MenuScene menu, MenuMovementOrientation orientation)
        {
            switchToMenu(menu, orientation, 0.0f);
        }

        public void switchToMenu(MenuScene menu, MenuMovementOrientation orientation, float delay)
        {
            _previousMenu = _activeMenu;
            _activeMenu = menu;
            base.addChild(_activeMenu);

            _previousMenu.hideWithOrientation(orientation, delay);
            _activeMenu.showWithOrientation(orientation, delay);

            moveParallax(orientation, delay);
        }

        public void switchToMainMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToMainMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToMainMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_mainMenu, orientation, delay);
        }

        public void switchToMainMenu()
        {
            activateMenu(_mainMenu);
        }

        public void switchToConsumablesMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToConsumablesMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToConsumablesMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_consumablesMenu, orientation, delay);
        }

        public void switchToOptionsMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToOptionsMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToOptionsMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_optionsMenu, orientation, delay);
        }

        public void switchToLevelUpMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToLevelUpMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToLevelUpMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_levelUpMenu, orientation, delay);
        }

        public void switchToShopMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToShopMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToShopMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_shopMenu, orientation, delay);
        }

        public void switchToShopListMenuWithOrientation(MenuMovementOrientation orientation, ShopMenuState listType, float delay)
        {
            ((ShopListMenu)_shopListMenu).setupShopWithShopState(listType);
            switchToMenu(_shopListMenu, orientation, delay);
        }

        public void switchToShopListMenuWithOrientation(MenuMovementOrientation orientation, ShopMenuState listType)
        {
            switchToShopListMenuWithOrientation(orientation, listType, 0.0f);
        }

        public void switchToSuitMenuWithOrientation(MenuMovementOrientation orientation)
        {
            switchToSuitMenuWithOrientation(orientation, 0.0f);
        }

        public void switchToSuitMenuWithOrientation(MenuMovementOrientation orientation, float delay)
        {
            switchToMenu(_suitMenu, orientation, delay);
        }

        public void switchToGameOverMenu()
        {
            switchToGameOverMenuWithDelay(0.0f);
        }

        public void switchToGameOverMenuWithDelay(float delay)
        {
            activateMenu(_gameOverMenu, delay);
        }

        public void hideComplete(MenuScene menu)
        {
            if (_previousMenu == menu)
            {
                _previousMenu.removeFromParentAndCleanup(false);
            }
        }

        public void moveParallax(MenuMovementOrientation orientation, float delay)
        {
            _startParallaxPos = _endParallaxPos;

            _currentTimer = -delay;

            switch (orientation)
            {
                case MenuMovementOrientation.MovementOrientationRight:
                    _endParallaxPos.x += Utils.winSize().width;
                    break;

                case MenuMovementOrientation.MovementOrientationLeft:
                    _endParallaxPos.x -= Utils.winSize().width;
                    break;

                case MenuMovementOrientation.MovementOrientationBottom:
                    _endParallaxPos.y -= Utils.winSize().height;
                    break;

                case MenuMovementOrientation.MovementOrientationTop:
                    _endParallaxPos.y += Utils.winSize().height;
                    break;

                default:
                    break;
            }
        }

        public void setParallaxPos(CGPoint pos)
        {
            _parallax.setSimulatedPosition(pos);
        }

        public new void update(float dt)
        {
            _currentTimer += dt;
            float t = StdC.clampf(_currentTimer / 0.5f, 0.0f, 1.0f);
            CGPoint parallaxPos = NSObject.ccpLerp(_startParallaxPos, _endParallaxPos, t);
            _parallax.setSimulatedPosition(parallaxPos);
            _parallax.cutToTheRightOfScreenX(Utils.winSize().width);
        }

        public void notifyEndingGameInfo(NSDictionary info)
        {
            if (_gameOverMenu != null)
            {
                ((GameOverMenu)_gameOverMenu).notifyGameEndingStatsWithInfo(info);
            }
        }
        
        new public static MenuMasterScene node()
        {
            return (MenuMasterScene)new MenuMasterScene().init();
        }
    }
}
