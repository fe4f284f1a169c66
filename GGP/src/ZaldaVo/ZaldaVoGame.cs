/*
 * On construction, this game class sets a size-based font mapping for the Chinese culture,
 * registers the twenty achievement keys, and fixes the internal screen size. It then installs the
 * uncaught exception handler, loads localized strings from the assembly, and constructs the DLC
 * layer through the app delegate. Initialize finishes DLC setup once and wires the phone lifecycle
 * events to the game's activate, deactivate and exit handlers. Update turns off touch reading
 * while the DLC user interface is active.
 */
using System;
using System.Linq;

using DLCFramework;
using System.Reflection;
using Microsoft.Phone.Shell;
using SharpDX.Toolkit;
using Microsoft.Xna.Framework.GamerServices;

namespace ZaldaVo
{
    public class ZaldaVoGame : Cocos2DGame
    {
        private const Boolean XboxLIVEEnabled = true;

        public ZaldaVoGame() : base(new GameIOSAppDelegate(), true)
        {

            if (NSObject.CurrentCultureName == "zh-cn")
            {

                #region Chinese Font Adjustment
                UIFont.FontFileNameOverride = (name,size) => {

                    // Fonts whose name starts with the SegoeUI file name map to one fixed face;
                    // all others use the fallback face, chosen by size.
                    if (name.StartsWith("SegoeUI.ttf"))
                    {
                        return "SegoeUI30pt";
                    }
                    String ret = "Droid Sans Fallback";
                    if (size > 0)
                    {

                        // The size is scaled by 3/4, rounded, and placed into four buckets. For
                        // example, 40 gives 30, which falls in the 28 to 42 band and becomes 37pt;
                        // 20 gives 15, which is below 18 and becomes 25pt. Sizes of 0 or less get
                        // the bare fallback name.
                        int dpt = (int)Math.Round(3.0f * size / 4.0f);
                        if (dpt >= 43)
                        {
                            dpt = 45;
                        }
                        else if (dpt >= 28)
                        {
                            dpt = 37;
                        }
                        else if (dpt >= 18)
                        {
                            dpt = 30;
                        }
                        else
                        {
                            dpt = 25;
                        }
                        ret = ret + dpt + "pt";
                    }
                    return ret;
                };
                #endregion

            }

            #region Register Achievements
            // Maps keys 1 to 20 to achievement ids; the list matches windowsAchievementIds in
            // GKGameCenterSubmitter.
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(1, "travel_total_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(2, "use_consumable_01");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(3, "lift_raise_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(4, "die_true_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(5, "free_sample_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(6, "level_up_01");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(7, "restart_01");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(8, "use_consumable_04");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(9, "use_skip_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(10, "collect_coin_01");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(11, "land_perfect_02");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(12, "collect_reward_05");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(13, "travel_total_05");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(14, "travel_total_06");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(15, "collect_coin_06");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(16, "travel_total_07");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(17, "mission_complete_01");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(18, "land_perfect_03");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(19, "bullseye_03");
            SharpDX.Xna.Framework.GamerServices.Achievement.DefineAchievementKey(20, "buy_beautybeast_01");
            #endregion


            XNAGlue.ScreenSizeInternal = new CGSize(1280f, 768f);

            NSObject.NSSetUncaughtExceptionHandler(GameIOSAppDelegate.uncaughtExceptionHandler);

            Utils.startFlurrySession();
            //load the localized strings from the assembly resources
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Localized strings come from the executing assembly's resources.
            NSObject.LoadLocalizedResources("ZaldaVoWP7.Resources.Strings", assembly);
            ((GameIOSAppDelegate)AppDelegate).ConstructDLC(TitleId, LaunchParameters);
        }

        private Boolean doneInitialize = false;

        // store title id
        public static int TitleId = 0;

        protected override void Initialize()
        {
            // Later Initialize calls only run the base method. The first call also finishes DLC
            // setup, raises activation once and subscribes to the phone lifecycle events.
            if (doneInitialize)
            {
                base.Initialize();
                return;
            }
            doneInitialize = true;

            ((GameIOSAppDelegate)AppDelegate).InitDLC(this);
            base.Initialize();

            OnActivated(this, new EventArgs());
            PhoneApplicationService.Current.Activated += (o, e) => { OnActivated(o, e); };
            // Launching is handled as an activation, and Closing is handled as an exit.
            PhoneApplicationService.Current.Launching += (o, e) => { OnActivated(o, e); };
            PhoneApplicationService.Current.Deactivated += (o, e) => { OnDeactivated(o, e); };
            PhoneApplicationService.Current.Closing += (o, e) => { OnExiting(o, e); };
        }

        protected override void Update(GameTime gameTime)
        {
            // Touch input is not read while the DLC user interface is active.
            XNAGlue.DisableReadingTouchpad = DLCManager.Instance != null && DLCManager.Instance.DLCUIIsActive;
            base.Update(gameTime);
        }
    }
}
