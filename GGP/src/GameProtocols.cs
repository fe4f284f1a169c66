// The game's own protocols (ObjC delegates), with the members called through them.

/// <summary>
/// Told by a RENRETIXAnimationNode when its animation ends (sent by selector).
/// </summary>
public interface RENRETIXAnimationProtocol
{
    void renretixAnimationEnded(RENRETIXAnimationNode node);
}

public interface DefeatPopupDelegate
{
    void defeatPopupShown();
    void defeatPopupHiddenAndViewSolution(bool viewSolution);
}

public interface ReviewPopupDelegate
{
    void reviewPopupShown();
    /// <summary>
    /// reviewed is true when the player chose to review.
    /// </summary>
    void reviewPopupHidden(bool reviewed);
}

public interface GKGameCenterSubmitterDataSource
{
    bool areAchievementsEnabled();
}

public interface GKAchievementViewControllerDelegate
{
}

public interface GKLeaderboardViewControllerDelegate
{
}

/// <summary>
/// A CCTable cell that loads lazily, follows its distance from the centre and takes touches.
/// </summary>
public interface TableCellProtocol
{
    void loadData();
    void unloadData();
    void updateDistanceRatio(float ratio);
    bool ccTouchBegan(UITouch touch, UIEvent @event);
    void ccTouchMoved(UITouch touch, UIEvent @event);
    void ccTouchEnded(UITouch touch, UIEvent @event);
    void ccTouchCancelled(UITouch touch, UIEvent @event);
}

/// <summary>
/// Gets the bought content once a coin payment completes.
/// </summary>
public interface PurchaseDelegate
{
    void getContent();
}

public interface DelayedPurchaseDelegate
{
    bool canMakePayment();
    void getContent();
}

public interface TransactionDelegate
{
    void transactionComplete(string transaction);
    void transactionFailed(string transaction, string description, bool expected);
}

public interface PostmanDelegate
{
}

/// <summary>
/// Fills the formats of message-box text; tag picks the value.
/// </summary>
public interface ContentProviderProtocol
{
    string stringContentFormat(string format, int tag);
}

/// <summary>
/// Target of an Animation; its callbacks are sent by selector.
/// </summary>
public interface AnimationDelegate
{
}
