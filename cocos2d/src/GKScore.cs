/*
 * Posts a score for a category to an Xbox LIVE leaderboard, mapping the category to a numeric id
 * through a static registry or by parsing it as an integer. initWithCategory resolves the id once,
 * so SetLeaderboardId must be called for a category before a score for it is initialized.
 */
using System;
using System.Collections.Generic;
using SharpDX.Xna.Framework.GamerServices;
using System.Globalization;
using Windows.Foundation;

public class GKScore : NSObject
{
    /// <summary>
    /// Shared by all scores; entries from SetLeaderboardId take priority over parsing the category
    /// text.
    /// </summary>
    static Dictionary<string, int> leaderboardXboxLiveIds = new Dictionary<string, int>();
    string category;
    int gameMode;

    public GKScore()
    {
    }

    public GKScore initWithCategory(string category)
    {
        this.category = category;

        // -1 means the category could not be resolved, which reportScoreWithCompletionHandler
        // turns into GKErrorInvalidParameter.
        this.gameMode = GetLeaderboardId(category);

        return this;
    }

    public long value { get; set; }
    public long Value {
        get { return value; }
        set { this.value = value; }
    }

    public void reportScoreWithCompletionHandler(Action<NSError> completionHandler)
    {
        if (gameMode == -1)
        {
            // We do not know this id number or category.
            completionHandler(NSError.errorWithDomain("GameKit", GKErrorInvalidParameter, null));
            return;
        }
        else
        {
            if (XBoxLIVE.IsEnabled && !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                var gamer = Gamer.SignedInGamers.Count > 0 ? Gamer.SignedInGamers[0] : null;
                if (gamer == null)
                {
                    completionHandler(NSError.errorWithDomain("GameKit", GKErrorInvalidPlayer, null));
                    return;
                }


                var leaderboard = new Microsoft.Xbox.Leaderboards.LeaderboardService();
                // The posted id is one above the resolved id, e.g. category "3" with no registry
                // entry posts to leaderboard 4, and Minimum aggregation is requested.
                IAsyncAction pAsyncOp =
                    leaderboard.PostResultAsync((uint)(gameMode + 1),
                                                Microsoft.Xbox.Leaderboards.LeaderboardAggregation.Minimum, value);
                // The handler is called from the Completed callback directly, not queued to the
                // main thread.
                pAsyncOp.Completed = new AsyncActionCompletedHandler(
                    delegate(IAsyncAction pAsyncPostOp, AsyncStatus status)
                    {
                        if (pAsyncPostOp.ErrorCode != null)
                        {
                            completionHandler(NSError.errorWithDomain("GameKit", GKErrorUnknown, null));
                            return;
                        }
                        
                        completionHandler(null);
                    }
                 );
                
            }
            else
            {
                completionHandler(NSError.errorWithDomain("GKErrorNotSupported", GKErrorNotSupported, null));
            }
        }
    }
    
    public static void SetLeaderboardId(int xboxLiveId, string category)
    {
        leaderboardXboxLiveIds[category] = xboxLiveId;
    }

    /// <summary>
    /// A registered id wins; otherwise invariant integer parsing is used, so "12" gives 12 and
    /// "abc" gives -1.
    /// </summary>
    public static int GetLeaderboardId(string category)
    {
        if (leaderboardXboxLiveIds.ContainsKey(category))
        {
            return leaderboardXboxLiveIds[category];
        }
        else
        {
            int integerCategory;

            if (!int.TryParse(category, NumberStyles.Integer, CultureInfo.InvariantCulture, out integerCategory))
            {
                // We have an invalid integer.
                integerCategory = -1;
            }

            return integerCategory;
        }
    }
    
}
