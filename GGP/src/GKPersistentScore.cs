
/// <summary>
/// Keeps the best score for one leaderboard and reports it through GKScore only when it is higher
/// than the last score the server accepted. The current score only rises, either through
/// setCurrentScore or through a notification named at init whose userInfo holds "value". saveState
/// and readState carry both scores through a dictionary so that unsent progress can be restored.
/// </summary>
public class GKPersistentScore : NSObject
{
	public string GkId
	{
		get
		{
			return gkId();
		}
	}

    public string gkId()
	{
		return _leaderboardId;
	}

	public long CurrentScore
	{
		get
		{
			return currentScore();
		}
		set
		{
			setCurrentScore(value);
		}
	}

    public long currentScore()
	{
		return _currentScore;
	}

	public bool IsValid
	{
		get
		{
			return isValid();
		}
	}

    public bool isValid()
	{
		return _isValid;
	}

	protected GKGameCenterSubmitter _submitter;

	protected string _leaderboardId;

	protected long _lastSubmitedScore;

	protected long _currentScore;

	protected bool _isValid;

    /// <summary>
    /// A value that is not strictly greater is ignored. For example, with a current score of 50, a
    /// new score of 40 leaves it at 50.
    /// </summary>
    public void setCurrentScore(long newScore)
	{
		if (_currentScore < newScore)
		{
			_currentScore = newScore;
		}
	}

    /// <summary>
    /// A fresh object has both scores at 0, so it counts as submitted until a higher score arrives.
    /// </summary>
    public bool isSubmitted()
	{
		return (_currentScore <= _lastSubmitedScore);
	}

    public static object gkPersistentScoreWithLeaderboard(string lbId, GKGameCenterSubmitter submitter)
    {
        return new GKPersistentScore().initWithLeaderboard(lbId, submitter, null).autorelease();
    }

    public static object gkPersistentScoreWithLeaderboard(string lbId, GKGameCenterSubmitter submitter, string @event)
    {
        return new GKPersistentScore().initWithLeaderboard(lbId, submitter, @event).autorelease();
    }

	/// <summary>
	/// Initializes a persistent score object. On notification of event, set current score to value in notification userInfo trgetted dictionary key value.
	/// </summary>
	public virtual object initWithLeaderboard(string lbId, GKGameCenterSubmitter submitter, string @event)
	{
		if (base.init() != null)
		{
			_leaderboardId = lbId;
			_submitter = submitter;
			_lastSubmitedScore = 0;
			_currentScore = _lastSubmitedScore;
			_isValid = true;

			// If the event name is null or empty, no observer is added, and the score changes only
			// through direct calls.
			if (@event != null && !NSString.isEqualToString(@event, ""))
			{
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("receivedNotification"), @event, null);
			}
		}

		return this;
	}

	public override void dealloc()
	{
		// Removes this object from every notification it observes before it is released.
		NSNotificationCenter.defaultCenter().removeObserver(this);

		base.dealloc();
	}

    public void readState(NSDictionary state)
	{
		_lastSubmitedScore = (long)state.objectForKey("lastSubmittedScore").intValue();
		_currentScore = (long)state.objectForKey("currentScore").intValue();
	}

    public void saveState(NSMutableDictionary state)
	{
		// Clears the dictionary first so that it holds only the three keys written below.
		state.removeAllObjects();

		state.setObject(NSNumber.numberWithInt((int)_lastSubmitedScore), "lastSubmittedScore");
		state.setObject(NSNumber.numberWithInt((int)_currentScore), "currentScore");
		state.setObject(_leaderboardId, "leaderboard");
	}

    public void receivedNotification(NSNotification notification)
	{
		setCurrentScore(notification.userInfo().objectForKey("value").intValue());
	}

    public void submitScore()
	{
		if (isSubmitted() == false)
		{
			GKScore gkScore = new GKScore().initWithCategory(_leaderboardId).autorelease<GKScore>();
			// Captures the score at send time. If the score rises before the callback runs, the
			// newer value is still treated as unsent.
			long reportedScore = _currentScore;
			gkScore.Value = reportedScore;

			gkScore.reportScoreWithCompletionHandler((error) =>
			{
				if (error != null)
				{
					// On error, the last submitted score is left unchanged, so isSubmitted stays
					// false and the next submitScore call sends the score again.
					return;
				}

				_lastSubmitedScore = reportedScore;
			});
		}
	}
}
