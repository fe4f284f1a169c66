/*-------------------------------------------------------------------------
 * Description:
 * GKGamer stubs.
 * 
 *  Section: GameKit+ GamerServices
 *  http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.gamerservices.gamer.aspx
 *  
 *  Availability
 *      [ Xbox LIVE Persistent.Achievements + Guide ]    
 *......................................................................*/

using System;
using System.Collections.Generic;

namespace SharpDX.Xna.Framework.GamerServices
{
    /* Description:
     * Gamer class.
     * 
     * Section: GamerServices+GameKit+Achievements
     * http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.gamerservices.gamer.aspx
     * 
     * Availability [ Xbox LIVE Persistent.Achievements + Guide + Gamer ] :
     */
    public class Gamer
    {
        /* Method 
         * Description:
         * Starts the Xbox LIVE sign-in and shows an error message if it fails.
         *  
         *  Availability [ Xbox LIVE Persistent.Achievements + Guide + Gamer ] :
         */
        public static void ShowSignIn(int player, bool b)
        {
            // Neither argument is read; sign-in runs asynchronously and this method returns before
            // it finishes.
            var signin = global::Microsoft.Xbox.XboxLIVEService.SignInAsync();
            // The handler only acts on failure: a null ErrorCode means success and returns
            // silently, anything else goes to XBoxLIVE.DisplayErrorMessage, which picks the alert
            // text from the HResult.
            signin.Completed = (pAsyncOperation,status) =>
                    {   // Async Callback Code
                        if (pAsyncOperation.ErrorCode == null)
                            return;
                        global::XBoxLIVE.DisplayErrorMessage(pAsyncOperation.ErrorCode );
                    };
        }
        /// <summary>
        /// The list is built once at type initialization with a single SignedInGamer, so index 0
        /// exists unless a caller removes it; the same mutable list is returned on every call.
        /// </summary>
        public static List<SignedInGamer> SignedInGamers
        {
            get
            {
                return gamers;
            }
        }
        static List<SignedInGamer> gamers = new List<SignedInGamer> { new SignedInGamer() };
    } // ================================= end Class Gamer ==============================


    /// <summary>
    /// Minimal IAsyncResult passed to the Begin/End callbacks in this file; AsyncState carries the
    /// caller's context or a result, and Error carries a failure for EndGetAchievements to rethrow.
    /// No code here sets AsyncWaitHandle or IsCompleted, so callers must continue from the callback
    /// rather than by waiting.
    /// </summary>
    class DummyIAsyncResult : IAsyncResult
    {
        public object AsyncState { get; set; }

        public Exception Error { get; set; }

        public System.Threading.WaitHandle AsyncWaitHandle { get; set; }

        public bool CompletedSynchronously { get; set; }

        public bool IsCompleted { get; set; }
    }

    /* Description:
     * SignedInGamer class.
     * 
     * Section: GamerServices+GameKit+Achievements
     * http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.gamerservices.signedingamer.aspx
     * 
     * Availability [ Xbox LIVE Persistent.Achievements + Guide + Gamer ] :
     */
    public class SignedInGamer : Gamer
    {
        /// <summary>
        /// Every instance reports the same fixed gamertag, which GKLocalPlayer.playerID also
        /// returns.
        /// </summary>
        public string Gamertag
        {
            get { return "Windows8Player"; }
        }
        public bool IsSignedInToLive
        {
            // True exactly when pUser has a non-null Identity.
            get { return ( this.pUser.Identity == null) ? false : true; }
        }
        public void BeginGetAchievements(Action<IAsyncResult> callback, object context)
        {
            // The result arrives only through the Completed handler below; BeginGetAchievements
            // itself returns at once.
            var GetAchieveOp = this.pUser.GetAchievementsAsync(0, 100, false, null);
            GetAchieveOp.Completed = (pAsyncOp, status) =>
            {
                if (pAsyncOp.ErrorCode == null)
                {
                    var results = pAsyncOp.GetResults();
                    // Kept on the instance so that EndGetAchievements can build its list from it;
                    // End therefore depends on a successful Begin on the same SignedInGamer.
                    cachedCollection = results;

                    // Both counters are reset before the recount so repeated fetches don't
                    // accumulate; for example, 10 items with 3 earned leave AchievementCount at 10
                    // and AchievementsUnlocked at 3.
                    GKAchievement.AchievementCount = 0;
                    GKAchievement.AchievementsUnlocked = 0;
                    foreach (Microsoft.Xbox.Achievement pAchievement in cachedCollection.Items)
                    {
                        GKAchievement.AchievementCount++;
                        if( pAchievement.IsEarned )
                            GKAchievement.AchievementsUnlocked++;
                    }

                    // The caller's context comes back as AsyncState.
                    callback(new DummyIAsyncResult() { AsyncState = context });
                    return;
                }
                // On failure the callback is called with the exception as Error, and
                // EndGetAchievements rethrows it.
                callback(new DummyIAsyncResult() { AsyncState = context, Error = pAsyncOp.ErrorCode });
            };
        }
        /// <summary>
        /// Rethrows the error stored by the Begin callback; otherwise wraps each item of the cached
        /// collection in an Achievement, whose Key comes from the DefineAchievementKey table.
        /// </summary>
        public List<Achievement> EndGetAchievements(IAsyncResult result)
        {
            if (((DummyIAsyncResult)result).Error != null)
                throw ((DummyIAsyncResult)result).Error;
            List<Achievement> achievements = new List<Achievement>();
            foreach (Microsoft.Xbox.Achievement pAchievement in cachedCollection.Items)
            {
                var new_achievement = new Achievement(pAchievement);
                achievements.Add(new_achievement);
            }
            return achievements;
        }
        public void BeginAwardAchievement(string key, Action<IAsyncResult> callback, object state)
        {
            // A key never registered through Achievement.DefineAchievementKey ends the call here,
            // before any request and without calling back.
            if (!Achievement.AchievementIds.ContainsKey(key))
                return;
            int achievementId = Achievement.AchievementIds[key];
            // The registered int id is cast to uint for the unlock request.
            var ar = this.pUser.UnlockAchievementAsync((uint)achievementId);
            ar.Completed = (pAsyncOp, status) =>
            {
                if (pAsyncOp.ErrorCode == null)
                {
                    // The unlocked count is bumped locally rather than by fetching again; the
                    // callback runs only when the unlock reports no error.
                    GKAchievement.AchievementsUnlocked++;
                    callback(new DummyIAsyncResult() { AsyncState = state });
                }
            };            
        }
        
        public void EndAwardAchievement(IAsyncResult result)
        {
        }
        /// <summary>
        /// Each SignedInGamer owns its own user object; IsSignedInToLive, BeginGetAchievements and
        /// BeginAwardAchievement all go through it.
        /// </summary>
        public Microsoft.Xbox.User pUser = new Microsoft.Xbox.User();
        Microsoft.Xbox.AchievementCollection cachedCollection = null;
    }

    /// <summary>
    /// Pages through one leaderboard: BeginRead makes a reader and fetches the first page, and the
    /// page methods move SkipItems and fetch again. Each callback gets a result whose AsyncState is
    /// either the reader itself or the Exception from the request.
    /// </summary>
    public class LeaderboardReader
    {
        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            // The matching End methods all check AsyncState the same way, rethrowing an Exception
            // or returning the page.
            if (result.AsyncState is Exception)
                throw (Exception)result.AsyncState;
            return (LeaderboardReader)result.AsyncState;
        }
        public LeaderboardIdentity LeaderboardIdentity;
        public List<LeaderboardEntry> Entries = new List<LeaderboardEntry>();
        /// <summary>
        /// Example with PageSize 10: SkipItems 0 gives false; SkipItems 10 gives true.
        /// </summary>
        public bool CanPageUp
        {
            get { return SkipItems > 0; }
        }
        /// <summary>
        /// Example with PageSize 10 and TotalItems 25: SkipItems 10 gives 20 &lt; 25, true;
        /// SkipItems 20 gives 30 &lt; 25, false.
        /// </summary>
        public bool CanPageDown
        {
            get { return SkipItems + PageSize < TotalItems; }
        }
        /// <summary>
        /// A new reader starts with SkipItems and TotalItems at zero, so the first read fetches
        /// from the top of the board.
        /// </summary>
        public static void BeginRead(LeaderboardIdentity id, SignedInGamer gamer, int pageSize, Action<IAsyncResult> callback, SignedInGamer centeredGamer)
        {
            LeaderboardReader reader = new LeaderboardReader()
            {
                LeaderboardIdentity = id,
                Gamer = gamer,
                PageSize = pageSize,
                Callback = callback,
                CenteredGamer = centeredGamer
            };
            reader.Read(callback, false);
        }
        public void BeginPageUp(Action<IAsyncResult> callback, SignedInGamer gamer)
        {
            // Example with PageSize 10: SkipItems 24 becomes 14; SkipItems 5 would go to -5 and is
            // clamped to 0.
            SkipItems -= PageSize;
            if (SkipItems < 0)
                SkipItems = 0;

            Read(callback, true);
        }
        public void BeginPageDown(Action<IAsyncResult> callback, SignedInGamer gamer)
        {
            // Example with PageSize 10 and TotalItems 25: 20 becomes 30, which exceeds 24 and is
            // clamped to 24, so the last page starts at the final entry.
            SkipItems += PageSize;
            if (SkipItems > TotalItems - 1)
                SkipItems = TotalItems - 1;
            // Needed when TotalItems is 0: the clamp above sets SkipItems to -1, and this brings
            // it back to 0.
            if (SkipItems < 0)
                SkipItems = 0;

            Read(callback, true);
        }
        public void EndPageDown(IAsyncResult result)
        {
            if (result.AsyncState is Exception)
                throw (Exception)result.AsyncState;
        }
        public void EndPageUp(IAsyncResult result)
        {
            if (result.AsyncState is Exception)
                throw (Exception)result.AsyncState;
        }


        int TotalItems;
        int SkipItems;
        int PageSize;
        Action<IAsyncResult> Callback;

        SignedInGamer Gamer;
        SignedInGamer CenteredGamer;

        /// <summary>
        /// The request is started from a delegate posted to the UI dispatcher, so this method
        /// returns before anything is fetched; the page arrives later through the Completed handler
        /// in real_Read.
        /// </summary>
        void Read(Action<IAsyncResult> callback, bool stateIsGamer)
        {
            XNAGlue.UIDispatcher.BeginInvoke(() =>
            {
                real_Read(callback, stateIsGamer);
            });
        }
        void real_Read(Action<IAsyncResult> callback, bool stateIsGamer)
        {
            var service = new Microsoft.Xbox.Leaderboards.LeaderboardService();
            // The leaderboard number sent is GameMode plus one, so GameMode 0 asks for leaderboard
            // 1.
            var awaiter = service.GetLeaderboardAsync(
                (uint)SkipItems,
                (uint)PageSize,
                (uint)(LeaderboardIdentity.GameMode + 1),
                true,
                new uint[0],
                null);
            awaiter.Completed = (pAsyncOp, status) =>
            {
                if (pAsyncOp.ErrorCode == null)
                {
                    var lb = pAsyncOp.GetResults();
                    // Refreshed on every successful read, so CanPageDown and the page-down clamp
                    // use the latest total.
                    TotalItems = (int)lb.TotalRecords;
                    var md = lb.Metadata;

                    // The same list is cleared and refilled, so it holds only the current page and
                    // anyone holding a reference to it sees the new rows.
                    Entries.Clear();


                    for (int i = 0; i < lb.UserList.Count; i++)
                    {
                        var row = lb.UserList[i];
                        try
                        {
                            // A rating that doesn't parse as an Int32 throws into the empty catch,
                            // and that row is left out, so Entries can be shorter than UserList.
                            var rating = Int32.Parse(row.Rating);
                            // The timestamp is the local time of this read, not a value from the
                            // leaderboard row.
                            var dateTime = DateTime.Now;
                            // A row is marked as the player's own when its gamertag matches the
                            // returned user row; with no user row every entry is false.
                            bool _IsPlayer = (lb.UserRow != null) && (row.Gamertag == lb.UserRow.Gamertag);
                            this.Entries.Add( new LeaderboardEntry()
                                       {
                                           Gamer = new _LeaderboardGamer()
                                           {
                                               Gamertag = row.Gamertag
                                           },

                                           Columns = new _LeaderboardColumn()
                                           {
                                               int32 = rating,
                                               dateTime = dateTime
                                           },
                                           
                                           _IsPlayer = _IsPlayer  
                                       }
                                     );
                        }
                        catch (Exception)
                        {
                            
                        }
                    }

                    // On success the reader itself is the AsyncState, which EndRead returns.
                    if (callback != null)
                        callback(new DummyIAsyncResult() { AsyncState = this });
                }
                else
                {
                    // On failure the error object becomes the AsyncState, and EndRead, EndPageUp
                    // and EndPageDown rethrow it.
                    if(callback != null)
                    callback(new DummyIAsyncResult() { AsyncState = pAsyncOp.ErrorCode });
                }
            };
        }
    } // ==================== End Class LeaderboardReader ================


    /*
     * Description:
     * LeaderboardIdentity Struct.
     * 
     * Section: GamerServices+GameKit+Achievements
     * 
     */
    public struct LeaderboardIdentity
    {
        /// <summary>
        /// The key is stored but only GameMode is read when a page is fetched.
        /// </summary>
        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            return new LeaderboardIdentity()
            {
                GameMode = gameMode,
                leaderboardKey = key
            };
        }
        public int GameMode;
        internal LeaderboardKey leaderboardKey;
    } // ==================  end struct LeaderboardIdentity ==================


    public class LeaderboardEntry
    {
        public _LeaderboardGamer Gamer;
        public _LeaderboardColumn Columns;
        public bool _IsPlayer;
    }
    /// <summary>
    /// Holds one rating and one timestamp; both getters return them whatever column name they are
    /// given.
    /// </summary>
    public struct _LeaderboardColumn
    {
        internal int int32;
        internal DateTime dateTime;
        public int GetValueInt32(string name)
        {
            return this.int32;
        }
        public DateTime GetValueDateTime(string name)
        {
            return this.dateTime;
        }
    }

    /*
     * Description:
     * +Cocos.SharpKit Achievement wrapper class.
     * 
     * Section: GamerServices+GameKit+Achievements
     * http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.gamerservices.achievement.aspx
     */
    public class Achievement
    {
        /// <summary>
        /// The two maps give id-to-key and key-to-id lookups, and DefineAchievementKey writes both
        /// at once; AchievementIds is what lets BeginAwardAchievement turn a key into an id.
        /// </summary>
        internal static Dictionary<int, string> AchievementKeys = new Dictionary<int, string>();
        internal static Dictionary<string, int> AchievementIds = new Dictionary<string, int>();

        public static void DefineAchievementKey(int id, string key)
        {
            AchievementKeys[id] = key;
            AchievementIds[key] = id;
        }

        Microsoft.Xbox.Achievement achievement;

        internal Achievement(Microsoft.Xbox.Achievement achievement)
        {
            this.achievement = achievement;
            // An id with no defined key falls back to its number as text; for example, id 7 gets
            // the Key "7".
            this.Key = AchievementKeys.ContainsKey((int)achievement.Id)
                ? AchievementKeys[(int)achievement.Id]
                : achievement.Id.ToString();
        }

        public bool IsEarned { get { return this.achievement.IsEarned; } }
        /// <summary>
        /// Secret achievements report false here, so DisplayBeforeEarned is the inverse of
        /// IsSecret.
        /// </summary>
        public bool DisplayBeforeEarned { get { return !this.achievement.IsSecret; } }
        public int GamerScore { get { return this.achievement.Gamerscore; } }
        public string Name { get { return this.achievement.Name; } }
        public string Description { get { return this.achievement.Description; } }
        /// <summary>
        /// Taken from the locked description shown before the achievement is earned.
        /// </summary>
        public string HowToEarn { get { return this.achievement.LockedDescription; } }
        public string Key { get; private set; }
        public string GetPictureUrl()
        {
            return achievement.PictureUrl;
        }
        public uint Id
        {
            get { return this.achievement.Id;  }
        }
    } // ==================== End Class Achievement ======================


} // ===========================++++++++ End Namespace +++====================================


/*
 * Description:
 * Xbox LIVE utility class.
 * 
 * Section: GamerServices+GameKit+Achievements
 * 
 * Availability : [ Xbox LIVE Persistent.Achievements + Guide ]   
 *  
 */
public class XBoxLIVE
{
    /// <summary>
    /// False until an instance's Initialize runs; GKLocalPlayer reports GameKit not-supported while
    /// it is false.
    /// </summary>
    static bool isEnabled;

    protected static bool titleUpdateNeeded;
    protected static bool displayTitleUpdateMessage;

    /// <summary>
    /// Chooses an alert text from the exception's HResult, falling back to a generic message for
    /// unlisted codes. The codes that need a title update call HandleGameUpdateRequired and return
    /// without an alert; every other code is shown in an alert on the main thread.
    /// </summary>
    public static void DisplayErrorMessage(Exception ex)
    {
        // Cancelled operations show no message.
        if (ex.HResult == unchecked((Int32)0x800704C7))
            return;
       
        string errorMessage = String.Empty;
        switch (ex.HResult)
        {
            case unchecked((Int32)0x80860003):
            case unchecked((Int32)0x82BC0002):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.NotConnectedToLiveRelogin);
                break;
            case unchecked((Int32)0x82BC0003):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.SignInToUnlockNeed);
                break;
            case unchecked((Int32)0x82BC0004):
            case unchecked((Int32)0x82BC0005):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.NotConnectedToLiveRelogin);
                break;
            case unchecked((Int32)0x82BC0006):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.ExceededSessionQuota);
                break;
            case unchecked((Int32)0x82BC0007):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.SignInToUnlockNeed);
                break;
            case unchecked((Int32)0x82BC0008):
            case unchecked((Int32)0x82BC0009):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.NotConnectedToLiveRelogin);
                break;
            case unchecked((Int32)0x82BC000A):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.MissingAccountInformationFix);
                break;
            case unchecked((Int32)0x82BC000B):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.TitleUpdateRequired);
                // Returns before the alert; the update prompt is left to
                // DisplayTitleUpdateMessageIfRequired, which sees the flags set by
                // HandleGameUpdateRequired.
                XBoxLIVE.HandleGameUpdateRequired(null);
                return;
            case unchecked((Int32)0x82BC000C):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.MissingAccountInformationFix);
                break;
            case unchecked((Int32)0x82BC000D):
            case unchecked((Int32)0x82BC0012):
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.TitleUpdateRequired);
                XBoxLIVE.HandleGameUpdateRequired(null);
                return;
            default:
                errorMessage = Microsoft.Xbox.ResourceLoader.GetStringById(Microsoft.Xbox.StringId.GenericError);
                break;
        }
        
        // The alert is built on the main thread, capturing the message chosen above.
        XnaTaskQueue.RunOnMainThread(() => {
                 UIAlertView alertView = new UIAlertView();
                 alertView = alertView.initWithTitle("Xbox", errorMessage, null, NSObject.NSLocalizedString("OK",""), new string[0]);
                 alertView.show();
        });
    }

    public static void LaunchXboxLIVEApp()
    {
        // Nothing runs when the launch completes, so a failed launch shows no message.
        var appLaunched = global::Microsoft.Xbox.XboxLIVEService.ShowGamesApplicationAsync(Microsoft.Xbox.LaunchAction.GameItemDetails);
        appLaunched.Completed = (o, r) =>
           {
 
           }; // Async Callback Code
    }

    public static bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
    }
    public static bool IsUpdateNeeded
    {
        get { return titleUpdateNeeded; }
    }

    public static void DisplayTitleUpdateMessage()
    {
        displayTitleUpdateMessage = true;
    }

    public void Initialize(Microsoft.Xna.Framework.Game game)
    {
        // Only sets the enabled flag; nothing else is prepared here.
        isEnabled = true;
    }

    internal static void HandleGameUpdateRequired(Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException e)
    {
        // Sets both flags: titleUpdateNeeded stays true once set, while displayTitleUpdateMessage
        // is cleared when the prompt is actually shown.
        titleUpdateNeeded = true; 
        displayTitleUpdateMessage = true;
    }

    internal static void DisplayTitleUpdateMessageIfRequired()
    {
        // While the Guide is visible the flag stays set and nothing is shown, so a later call can
        // try again.
        if (displayTitleUpdateMessage)
        {
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                // The flag is cleared before the message box opens, so one request produces a
                // single prompt.
                displayTitleUpdateMessage = false;
                // do translation method call - read localised strings ...
                string[] buttons = new string[] { NSObject.NSLocalizedString("Yes", "Message box button"), NSObject.NSLocalizedString("No", "Message box button") };
                Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(
                     NSObject.NSLocalizedString("Title Update Available", "Xbox Title Update dialog"), 
                     NSObject.NSLocalizedString("An update is available! This update is required to connect to Xbox. Update now?", "Xbox Title Update dialog"),
                     buttons, 
                     0, 
                     Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert,
                     new AsyncCallback(UpdateDialogGetMBResult), 
                     null);
            }
        }
    }
    protected static void UpdateDialogGetMBResult(IAsyncResult userResult)
    {
        // Button index 0 is Yes, since it comes first in the buttons array; a null result, as when
        // the box is dismissed, does nothing.
        int? result = Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox(userResult);
        if (result.HasValue && result.Value == 0) //Clicked Yes
        {
            // Trial mode opens the Marketplace through the Guide; otherwise a Marketplace detail
            // task for applications is shown.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.One);
            }
            else
            {
                var task = new Microsoft.Phone.Tasks.MarketplaceDetailTask()
                {
                    ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications
                };

                task.Show();

            }
        }
    }
} // ================================= End Class XBoxLIVE ============================
