
/// <summary>
/// Holds three flags that gate the jump, double jump and lift controls, and init turns all of them
/// on. The single-control enable methods are exclusive: each first clears every flag through
/// disableAll, and enableDoubleJump also turns jump back on. One shared instance is created lazily
/// under a double-checked lock. allocWithZone, copyWithZone and the retain/release overrides hand
/// back that same instance rather than making or freeing another.
/// </summary>
public class GameControlsManager : NSObject
{
    protected bool _jumpEnabled;
    protected bool _doubleJumpEnabled;
    protected bool _liftEnabled;

    private static GameControlsManager sharedGameControlsManager_;

    public bool JumpEnabled
    {
        get { return jumpEnabled(); }
    }

    public bool jumpEnabled ()
    {
        return _jumpEnabled;
    }

    public bool DoubleJumpEnabled
    {
        get { return doubleJumpEnabled(); }
    }

    public bool doubleJumpEnabled ()
    {
        return _doubleJumpEnabled;
    }

    public bool LiftEnabled
    {
        get { return liftEnabled(); }
    }

    public bool liftEnabled ()
    {
        return _liftEnabled;
    }

    public override object init ()
    {
        if (base.init() != null)
        {
            _jumpEnabled = _doubleJumpEnabled = _liftEnabled = true;
        }
        return this;
    }

    public void enableAll ()
    {
        _jumpEnabled = _doubleJumpEnabled = _liftEnabled = true;
    }

    public void disableAll ()
    {
        _jumpEnabled = _doubleJumpEnabled = _liftEnabled = false;
    }

    public void enableJump ()
    {
        // Clearing first means enableJump leaves double jump and lift off, even if they were on
        // before.
        disableAll();
        _jumpEnabled = true;
    }

    public void enableDoubleJump ()
    {
        disableAll();
        _jumpEnabled = true;
        _doubleJumpEnabled = true;
    }

    public void enableLift ()
    {
        disableAll();
        _liftEnabled = true;
    }

    public static GameControlsManager sharedGameControlsManager ()
    {
        if (sharedGameControlsManager_ == null)
        {
            lock (typeof(GameControlsManager))
            {
                // The second null check inside the lock stops two threads that both passed the
                // outer check from each creating an instance.
                if (sharedGameControlsManager_ == null)
                    sharedGameControlsManager_ = (GameControlsManager)new GameControlsManager().init();
            }
        }
        return sharedGameControlsManager_;
    }

    public static object allocWithZone (NSZone zone)
    {
        lock (typeof(GameControlsManager))
        {
            if (sharedGameControlsManager_ == null)
            {
                sharedGameControlsManager_ = NSObject.allocWithZone<GameControlsManager>(zone);
                return sharedGameControlsManager_;
            }
        }
        // Once the shared instance exists this returns null, so a second allocation yields nothing
        // rather than a new object.
        return null;
    }

    public override object copyWithZone (NSZone zone)
    {
        return this;
    }

    public object retain ()
    {
        return this;
    }

    public override int retainCount ()
    {
        // Reports the largest int, so the count never appears to drop toward zero.
        return int.MaxValue;
    }

    public void release ()
    {
    }

    public object autorelease ()
    {
        return this;
    }
}
