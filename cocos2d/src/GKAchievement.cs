/*
 * Bridges GameKit-style achievement calls to Xbox LIVE gamer services, and gives local answers
 * when Xbox LIVE is disabled. Loading fetches the signed-in gamer's achievements asynchronously,
 * wraps each one, stores the raw list in the shared static cache and hands the wrapped array to
 * the caller on the main thread. Reporting first resolves the instance's achievement from that
 * cache by key, so loading must run before reporting on instances built with initWithIdentifier.
 * Only a report at 100 percent for an unearned achievement reaches the award call, whose result
 * also returns on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class GKAchievement : NSObject
{
    public static int AchievementCount = 0;
    public static int AchievementsUnlocked = 0;

    /// <summary>
    /// Null for instances made through initWithIdentifier until
    /// reportAchievementWithCompletionHandler finds a cached achievement with the same key; Name
    /// and Description fall back to placeholder text while it is null.
    /// </summary>
    private SharpDX.Xna.Framework.GamerServices.Achievement achievement;

    private string _identifier;

    public GKAchievement()
    {
    }

    /// <summary>
    /// Used by the load callback; the identifier is taken from the achievement's Key, so later
    /// reports match it directly.
    /// </summary>
    protected GKAchievement(SharpDX.Xna.Framework.GamerServices.Achievement achievement)
    {
        this.achievement = achievement;
        this._identifier = achievement.Key;
    }

    public GKAchievement initWithIdentifier(string identifier)
    {
        this._identifier = identifier;
    
        return this;
    }
    
    public string identifier { get { return _identifier; } }
    public string Identifier { get { return identifier; } }

    /// <summary>
    /// Always false; visibility is not read from the Xbox achievement.
    /// </summary>
    public bool hidden { get { return false; } }
    public bool Hidden { get { return hidden; } }

    public float percentComplete { get; set; }
    public float PercentComplete
    {
        get {
            return percentComplete;
        }
        set {
            percentComplete = value;
        }
    }

    public string Name{
        get {
            if (achievement == null)
                return "Unregistered achievement " + _identifier;

            return achievement.Name;
        }
    }

    public string Description {
        get {
            if (achievement == null)
                return "Unregistered achievement " + _identifier;
            
            return achievement.Description;
        }
    }

        // These are to keep code clean-ish and still compiling on OS X and Android
        public string name { get { return this.Name; } }

        public string description { get { return this.Description; } }

    /// <summary>
    /// With Xbox LIVE enabled but no signed-in gamer, it returns without calling the handler; when
    /// Xbox LIVE is disabled the handler runs at once with an empty array and no error.
    /// </summary>
    public static void loadAchievementsWithCompletionHandler(Action<NSArray, NSError> completionHandler)
    {
        if (XBoxLIVE.IsEnabled)
        {
            SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer = SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0 ? SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers[0] : null;
            if (gamer == null) return;
            
            gamer.BeginGetAchievements(GetAchievementsCallback, new LoadState() { gamer = gamer, handler = completionHandler });
        }
        else
        {
            completionHandler(NSMutableArray.array() as NSArray, null);
        }
    }

        /// <summary>
        /// Carries the gamer and handler through IAsyncResult.AsyncState to the static callback,
        /// which has no other access to them.
        /// </summary>
        struct LoadState
        {
                public SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer;
                public Action<NSArray, NSError> handler;
        }
        
    /// <summary>
    /// Runs on the thread that completes the async call, so only the handler invocation is queued
    /// to the main thread.
    /// </summary>
    protected static void GetAchievementsCallback(IAsyncResult result)
    {
        LoadState state = (LoadState)result.AsyncState;
        
        try
        {
            SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer = state.gamer;

            if (gamer == null) return;
                
            List<SharpDX.Xna.Framework.GamerServices.Achievement> achievements = gamer.EndGetAchievements(result);
                
            NSMutableArray achievementList = new NSMutableArray();
                
            for (int i=0; i<achievements.Count; i++)
            {
                SharpDX.Xna.Framework.GamerServices.Achievement achievement = achievements[i];
                    
                GKAchievement gkAchievement = new GKAchievement(achievement);
                
                achievementList.addObject(gkAchievement);
            }
            
            // Remember this version of the achievements.
            cachedAchievements = achievements;

            XnaTaskQueue.RunOnMainThread(delegate
                                                 {
                state.handler(achievementList, null);
            });
        }
        catch (Exception e)
        {
            // Outside a debugger the failure is reported and the handler still gets an empty array
            // with GKErrorUnknown; under a debugger the exception is rethrown instead.
            NSObject.NotifyUncaughtException(e);
            
            if (Debugger.IsAttached) throw;
            
            XnaTaskQueue.RunOnMainThread(delegate
                                         {
                state.handler(NSMutableArray.array() as  NSArray, NSError.errorWithDomain("GameKit", GKErrorUnknown, null));
            });
        }
    }
    
    public static List<SharpDX.Xna.Framework.GamerServices.Achievement> cachedAchievements;

    public void reportAchievementWithCompletionHandler(Action<NSError> completionHandler)
    {
        if (XBoxLIVE.IsEnabled)
        {
            // Keeps the first cached match on the instance, so later reports skip this scan.
            if (achievement == null && cachedAchievements != null)
            {
                // Scan for the Xbox LIVE achievement with the same Key as the current identifier.
                foreach (SharpDX.Xna.Framework.GamerServices.Achievement currentAchievement in cachedAchievements)
                {
                    if (currentAchievement.Key == this.Identifier)
                    {
                        achievement = currentAchievement;
                        break;
                    }
                }
            }

            if (achievement == null)
            {
                completionHandler(NSError.errorWithDomain("GameKit", GKErrorInvalidParameter, null));
                return;
            }

            // No partial progress is sent: a report at, say, 50 percent, or for an achievement
            // already earned, completes with no error and no award call.
            if (achievement.IsEarned || percentComplete < 100f)
            {
                completionHandler(null);
                return;
            }
            
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                completionHandler(NSError.errorWithDomain("GameKit", GKErrorNotSupported, null));
                return;
            }
            
            SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer = SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0 ? SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers[0] : null;
            if (gamer == null)
            {
                completionHandler(NSError.errorWithDomain("GameKit", GKErrorInvalidPlayer, null));
                return;
            }
            
            // The award result comes back through AwardAchievementCallback with the gamer and
            // handler packed in AwardState.
            gamer.BeginAwardAchievement(achievement.Key, AwardAchievementCallback, new AwardState() { gamer = gamer, handler = completionHandler });
        }
        else
        {
            // Without Xbox LIVE, only reports below 100 percent succeed; a completed one gets
            // GKErrorNotSupported.
            if (percentComplete < 100f)
            {
                // No need to report.
                completionHandler(null);
            }
            else
            {
                completionHandler(NSError.errorWithDomain("GKErrorNotSupported", GKErrorNotSupported, null));
            }
        }
    }
    
        struct AwardState
        {
                public SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer;
                public Action<NSError> handler;
        }
        
    /// <summary>
    /// Finishes the award and passes null to the handler on the main thread; failures mirror the
    /// load callback, giving GKErrorUnknown unless a debugger is attached.
    /// </summary>
    protected void AwardAchievementCallback(IAsyncResult result)
    {
        AwardState state = (AwardState) result.AsyncState;
        
        try
        {
            SharpDX.Xna.Framework.GamerServices.SignedInGamer gamer = state.gamer;
            if (gamer == null) return;
                
            gamer.EndAwardAchievement(result);
            
            XnaTaskQueue.RunOnMainThread(delegate
                                                 {
                state.handler(null);
            });
        }
        catch (Exception e)
        {
            NSObject.NotifyUncaughtException(e);

            if (Debugger.IsAttached)
                throw;

            XnaTaskQueue.RunOnMainThread(delegate
                                         {
                state.handler(NSError.errorWithDomain("GameKit", GKErrorUnknown, null));
            });
        }
    }
}
