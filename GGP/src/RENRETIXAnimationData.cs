using Cocos2D;

/// <summary>
/// One loaded RENRETIX animation, read with the IPTL ratio and run at a fixed frame duration of 1/fps.
/// </summary>
public class RENRETIXAnimationData : NSObject
{

    protected renretix_layout _layout;
    protected float _frameDuration;
    protected string _name;

    /* Accessor for C++ padlets to access to layout */
    public renretix_layout Layout
    {
        get
        {
            return layout();
        }
    }
    public renretix_layout layout()
    {
        return _layout;
    }
    /* Accessor for C++ padlets to access to frame duration */
    public float FrameDuration
    {
        get
        {
            return frameDuration();
        }
    }
    public float frameDuration()
    {
        return _frameDuration;
    }
    /* Accessor for C++ padlets to access to name */
    public string Name
    {
        get
        {
            return name();
        }
    }
    public string name()
    {
        return _name;
    }


    public static object renretixAnimationDataFromFile(string file, float fps)
    {
        return new RENRETIXAnimationData().initFromFile(file, fps).autorelease();
    }

    public virtual object initFromFile(string filename, float fps)
    {
        if ((base.init()) != null)
        {
            // A missing file releases the object and returns null, so callers must handle null.
            if (!NSFileManager.defaultManager().fileExistsAtPath(filename))
            {
                this.release();
                return null;
            }

            _layout = @global.readRENRETIXFileWithRatio(filename.UTF8String(), @global.IPTL());
            // fps of zero gives an infinite frame duration.
            _frameDuration = 1.0f / fps;
            _name = filename.retain();
        }
        return this;
    }

    public override void dealloc()
    {
        this._name.release();

        if (_layout != null)
        {
            @global.cleanupLayout(_layout);
            _layout = null;
        }
        base.dealloc();
    }

    /// <summary>
    /// Counts only the first animation's frames, so the layout must hold at least one animation.
    /// </summary>
    public int totalFrames()
    {
        return (int)_layout.anims[0].framesAmount;
    }

    public int TotalFrames
    {
        get
        {
            return totalFrames();
        }
    }
}
