/*
 * Base class for a loadable resource that tracks a reference count and a four-state load cycle:
 * not loaded, scheduled, loaded and unload scheduled. Reference-count changes only schedule work,
 * while processStateChange performs the actual load or unload. factoryAlloc builds the subclass
 * named by the resource info's Type, and subclasses override load, unload and the progress
 * methods.
 */
using System;

public class Resource : NSObject
{
    /// <summary>
    /// The public kResourceLoadState constants are aliases of these values.
    /// </summary>
    protected const int LSNotLoaded = 0;
    protected const int LSScheduled = 1;
    protected const int LSLoaded = 2;
    protected const int LSUnloadScheduled = 3;
    public const int kResourceLoadStateUnLoaded = LSNotLoaded, kResourceLoadStateLoading = LSScheduled;
    public const int kResourceLoadStateLoaded = LSLoaded, kResourceLoadStateIncludedInUnloadedMemoryFrame = LSUnloadScheduled;

    protected ResourceInfo _info;

    protected int _refCount;
    public int RefCount
    {
        get
        {
            return this.refCount();
        }
        set
        {
            this.setRefCount(value);
        }
    }

    public int refCount()
    {
        return _refCount;
    }

    public void setRefCount(int refCount)
    {
        _refCount = refCount;
    }

    protected int _loadState;

    public ResourceInfo Info
    {
        get
        {
            return this.info();
        }
    }

    public ResourceInfo info()
    {
        return _info;
    }

    public string name()
    {
        return _info.Name;
    }

    public string Name
    {
        get
        {
            return this.name();
        }
    }
    public virtual string realName()
    {
        return _info.RealName;
    }

    /// <summary>
    /// Unload-scheduled still counts as loaded because the unload runs only in processStateChange.
    /// </summary>
    public bool isLoaded()
    {
        return _loadState == LSLoaded || _loadState == LSUnloadScheduled;
    }

    /// <summary>
    /// Returns null when no class matches the Type name.
    /// </summary>
    public static Object factoryAlloc(ResourceInfo res)
    {
        Type resClass = NSObject.NSClassFromString(res.Type);
        if (resClass == null)
        {
            return null;
        }
        return ((Resource)ObjectRTTID.alloc(resClass)).initWithResourceInfo(res);
    }

    public virtual object initWithResourceInfo(ResourceInfo res)
    {
        if (base.init() != null)
        {
            _info = (ResourceInfo)(res).retain();
            _refCount = 0;
            _loadState = LSNotLoaded;
        }
        return this;
    }

    public virtual void readParameters()
    {
        // nothing to do
    }

    public virtual void dump(int tabCount)
    {
    }

    public virtual void changeToState(int newState)
    {
        _loadState = newState;
    }

    /// <summary>
    /// The base load succeeds at once; a subclass returning false leaves the state scheduled, so a
    /// later processStateChange retries it.
    /// </summary>
    public virtual bool load()
    {
        this.changeToState(LSLoaded);
        return true;
    }

    public virtual void unload()
    {
        this.changeToState(LSNotLoaded);
    }

    public int EstimateResourceCount
    {
        get
        {
            return this.estimateResourceCount();
        }
    }
    /// <summary>
    /// Runs the pending transition. Scheduled loads and moves to loaded on success, and
    /// unload-scheduled unloads and moves to not loaded. Returns false only when load fails.
    /// </summary>
    public bool processStateChange()
    {
        switch (_loadState)
        {
            case LSNotLoaded:
                return true;

            case LSScheduled:
                bool retVal = this.load();
                if (retVal)
                {
                    this.changeToState(LSLoaded);
                }
                return retVal;

            case LSUnloadScheduled:
                this.unload();
                this.changeToState(LSNotLoaded);
                return true;

            case LSLoaded:
                return true;
        }
        return true;
    }

    /// <summary>
    /// Only the step from 0 to 1 acts: not loaded becomes scheduled, and a pending unload is
    /// cancelled by going back to loaded without a reload.
    /// </summary>
    public virtual void incRefCount()
    {
        ++_refCount;
        if (_refCount == 1)
        {
            switch (_loadState)
            {
                case LSNotLoaded:
                    this.changeToState(LSScheduled);
                    break;

                case LSUnloadScheduled:
                    this.changeToState(LSLoaded);
                    break;
            }
        }
    }

    /// <summary>
    /// Only the step to 0 acts: loaded becomes unload-scheduled, and a load that has not yet run is
    /// cancelled.
    /// </summary>
    public virtual void decRefCount()
    {
        --_refCount;
        if (_refCount == 0)
        {
            switch (_loadState)
            {
                default:
                    break;

                case LSLoaded:
                    this.changeToState(LSUnloadScheduled);
                    break;

                case LSScheduled:
                    this.changeToState(LSNotLoaded);
                    break;
            }
        }
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _info);
        base.dealloc();
    }

    public virtual int estimateResourceCount()
    {
        // the default
        return 1;
    }

    // resource loading phase (progress)
    public virtual int loadedPortion()
    {
        // Reports 1 for a loaded resource and 0 otherwise, in the same units as
        // estimateResourceCount.
        switch (_loadState)
        {
            case LSLoaded:
            case LSUnloadScheduled:
                return 1;    // we assume all is already done

            case LSNotLoaded:
            case LSScheduled:
                return 0;    // we assume nothing is done
        }
        return 0;
    }

    /// <summary>
    /// Example with refCount 2 and loaded: two decrements schedule the unload, processStateChange
    /// unloads, and two increments schedule the load. The final loop then retries
    /// processStateChange until load succeeds. With refCount 0 only already pending work runs.
    /// </summary>
    public void forceReload()
    {
        int tmpRefCount = _refCount;
        while (_refCount != 0)
        {
            this.decRefCount();
        }
        this.processStateChange();
        for (int i = 0; i < tmpRefCount; ++i)
        {
            this.incRefCount();
        }
        // Loops with no limit for as long as load keeps returning false.
        while (!processStateChange())
        {
        }
    }

    public override string description()
    {
        // Appends the name and the integer "index" entry from the info parameters.
        return NSString.stringByAppendingFormat(base.description(), " n=%@ i= %d", Name, NSDictionary_Extentions.objectForKey(_info.Parameters, "index").intValue());
    }

}
