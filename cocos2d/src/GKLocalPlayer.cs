using System;

/*
 * Description:
 * GKLocalPlayer class.
 * 
 * Section: Authentication
 * http://developer.apple.com/library/ios/#documentation/uikit/reference/GKLocalPlayer_Class/Reference/Reference.html
 * 
 * Availability
     * Available in iOS 4.1 and later.
 */
public class GKLocalPlayer : NSObject
{
    /*
     *  @property (class, getter=localPlayer, readonly, retain) GKLocalPlayer *localPlayer
     *  Type: GKLocalPlayer -  The singleton representing the authenticated local player.
     */
    public static GKLocalPlayer localPlayer()
    {
        // Every call returns the same shared instance created at type load, so authentication
        // state is shared by all callers.
        return _localPlayer;

    }
    static public GKLocalPlayer _localPlayer = new GKLocalPlayer();
    /// <summary>
    /// Set only by authenticateWithCompletionHandler; stays false until that method finds sign-in
    /// finished without a blocking error.
    /// </summary>
    bool _authenticated = false;
    /// <summary>
    /// Public static flags are written outside this class; authenticateWithCompletionHandler keeps
    /// re-queuing itself until _DidSignInComplete becomes true.
    /// </summary>
    static public bool _DidSignInComplete = false;
    /// <summary>
    /// Null means sign-in ended with no error and is treated as success below.
    /// </summary>
    static public Exception _SignInErrorCode = null;
    /*
     * @property (readonly) BOOL isAuthenticated
     * Type: BOOL - This property describes whether the player is authenticated or not. YES if the user is authenticated, NO otherwise. This property is KVO compliant.
     */
    public bool isAuthenticated { get { return _authenticated; } }

    public bool Authenticated { get { return _authenticated; } }
    public bool IsAuthenticated { get { return _authenticated; } }

    /*
    * @property (readonly) NSString *playerID
    * Type: NSString - This property returns the NSString that represents an encrypted string for a unique player. Use this ID as the key to save your player's progress.
    * You should only retrieve this value for local players. When an unauthenticated player is being saved, this property has a value of nil.
   */
    public string playerID
    {
        get
        {
            // With no signed-in gamers the getter returns a fixed marker string instead of
            // throwing on index 0.
            if (SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count < 1)
            {
                  return "NoPlayersSignedIn";
            }
            // Only the first signed-in gamer is used as the local player.
            var gamer1 = SharpDX.Xna.Framework.GamerServices.Gamer.SignedInGamers[0];
            return gamer1.Gamertag;
        }
    }

    public string PlayerID { get { return playerID; } }

    /// <summary>
    /// The description is the player ID, so it follows the same no-gamer fallback.
    /// </summary>
    public override string description()
    {
        return this.PlayerID;
    }

    /*
     * Method: Async Trigger SignInAsync which automatically launches SignIn dialog if not already signed in.
     */
    public async System.Threading.Tasks.Task<Microsoft.Xbox.Foundation.UserIdentity> TriggerSigninAsync()
    {
        try
        {
            var userIdentity = await Microsoft.Xbox.XboxLIVEService.SignInAsync();
            return userIdentity;
        }
        catch (Exception ex)
        {
            // The error is shown to the user, then rethrown so the awaiting caller still sees the
            // failure.
            XBoxLIVE.DisplayErrorMessage(ex);
            throw;
        }
    }

    /*
     * @method: (void) authenticateWithCompletionHandler	completionHandler	The completion handler called when authentication is complete.	void	Discussion
		This method initializes the GKLocalPlayer object. This method also establishes communication with Game Center and starts authentication, if authentication has not already been done. You should call this method on a real device as early as possible — usually as soon as your game launches. This allows you to get important information from the player, such as:

		Whether the player has Game Center.
		Whether the player restricts multiplayer games.
		Whether the player is under13 and is not allowed to use multiplayer games.
		The handler may be called multiple times. Each time should call authenticateWithCompletionHandler: to ensure you have the latest authentication status. Do not store a reference to GKLocalPlayer.localPlayer between calls!

		Make sure you authenticate the local player before using Game Center classes.

		If the player’s device is updated to have access, Game Center calls the function again. This scenario may occur if the player’s device is updated to no longer restrict access to multiplayer games, or if the player is 13 years or older.

		Game Center does not call the function if any error occurs, or if the player cancels the login or is not authorized on a different device.

		Note: This method was introduced in iOS 6.0. In previous versions you must use -[GKLocalPlayer authenticate:].
     */
    public void authenticateWithCompletionHandler(Action<NSError> completionHandler)
    {
        // When the service is disabled or the game runs in trial mode, the handler gets
        // GKErrorNotSupported and authentication is cleared.
        if (!XBoxLIVE.IsEnabled || Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
        {
            _authenticated = false;
            XnaTaskQueue.RunOnMainThread(() => {
                completionHandler(NSError.errorWithDomain("GameKit", GKErrorNotSupported, null)); 
            });
            return;
        }
        // Until sign-in completes, the whole check is re-posted to the main thread, so the handler
        // is only called after _DidSignInComplete is set; if that never happens, it keeps
        // re-queuing.
        if (!_DidSignInComplete)
        { 
            XnaTaskQueue.RunOnMainThread(() => {
                authenticateWithCompletionHandler(completionHandler);
            });
            return;
        }
        bool testPassed = false;
        if (_SignInErrorCode == null) // No Sign In attempted is OK.
        {
            testPassed = true;
        }
        else if ((_SignInErrorCode.HResult == unchecked(( int )0x82BC0012))
               ||(_SignInErrorCode.HResult == unchecked(( int )0x82BC000B))
               ||(_SignInErrorCode.HResult == unchecked(( int )0x82BC000D)))
            testPassed = true;

        if (testPassed)
        {
            _authenticated = true;
            // The handler runs before the authentication-changed notification, both on the main
            // thread.
            XnaTaskQueue.RunOnMainThread(() => {
                completionHandler(null);
                NSNotificationCenter.defaultCenter().postNotificationName(GKPlayerAuthenticationDidChangeNotificationName, null); 
            });
            return;
        }
        else
            completionHandler(NSError.errorWithDomain("GameKit", GKErrorInvalidPlayer, null));

    }
} // ===================================== End GKLocalPlayer ================================

/*
 * Description:
 * GKAchievementViewController class.
 * 
 * Section: Authentication
 * http://developer.apple.com/library/ios/#documentation/GameKit/Reference/GKAchievementViewController_Ref/GKAchievementViewController_Ref.pdf
 * 
 * Availability
     * Available in iOS 4.1 and later.
 */
public class GKAchievementViewController : UIViewController
{
}

/*
 * Description:
 * GKLeaderboardViewController class.
 * 
 * Section: Authentication
 * http://developer.apple.com/library/ios/#documentation/GameKit/Reference/GKLeaderboardViewController_Ref/GKLeaderboardViewController_Ref.pdf
 * 
 * Availability
     * Available in iOS 4.1 and later.
 */
public class GKLeaderboardViewController : UIViewController
{
}
