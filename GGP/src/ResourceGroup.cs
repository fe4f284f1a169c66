/// <summary>
/// Treats a list of named resources as one resource and loads them in order over repeated load
/// calls. readParameters resolves the names in "resources" through the shared ResourceManager,
/// drops unknown ones and resets _groupLoadState. Each load call advances at most one member by one
/// processStateChange step and returns true once the last member finishes. Reference counts are
/// passed down to every member. Progress is one unit for the group itself plus the portions of its
/// members.
/// </summary>
public class ResourceGroup : Resource
{
    protected NSArray _resources;
    protected int _groupLoadState;
    protected int _currentResourceIndex;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        // The member list is built later, in readParameters, which
        // ResourceManager.processResources calls once all resources exist, so that names can be
        // resolved.
        base.initWithResourceInfo(res);
        return this;
    }

    public override void readParameters()
    {
        NSArray resources = (NSArray)_info.Parameters.objectForKey("resources");
        NSMutableArray arrayToProcess = new NSMutableArray().initWithCapacity(resources != null ? resources.count() : 0);
        if (resources != null)
        {
            foreach (string resourceName in resources)
            {
                Resource resource = ResourceManager.sharedResourceManager().getResource(resourceName);
                if (resource != null)
                {
                    arrayToProcess.addObject(resource);
                }
            }
        }
        if (_resources != null)
        {
            @global.SAFE_RELEASE_VAR(ref _resources, false);
        }
        _resources = new NSArray().initWithArray(arrayToProcess);
        arrayToProcess.release();
        _groupLoadState = (int)ResourceLoadState.RLS_NotLoaded;
    }

    public override bool load()
    {
        // The first call only moves to RLS_BeforeLoad and resets the index, then returns false;
        // members are processed from the next call on.
        if (_groupLoadState == (int)ResourceLoadState.RLS_NotLoaded)
        {
            _groupLoadState = (int)ResourceLoadState.RLS_BeforeLoad;
            _currentResourceIndex = 0;
            return false;
        }
        else if (_currentResourceIndex == 0 && _resources.count() == 0)
        {
            _groupLoadState = (int)ResourceLoadState.RLS_Loaded;
            changeToState((int)ResourceState.RS_Ready);
            return true;      
        }
        else
        {
            Resource check = (Resource)_resources.objectAtIndex(_currentResourceIndex);
            // The index moves on only when processStateChange returns true for the current member.
            // With three members, the group becomes ready on the call that finishes the third one.
            if (check.processStateChange())
            {
                if (++_currentResourceIndex == _resources.count())
                {
                    _groupLoadState = (int)ResourceLoadState.RLS_Loaded;
                    changeToState((int)ResourceState.RS_Ready);
                    return true;
                }
            }
            return false;
        }
    }

    public override void unload()
    {
        if (_resources != null)
        {
            foreach (Resource res in _resources)
            {
                // Each member is stepped in turn until its state change completes, so unload
                // finishes before returning.
                while (!res.processStateChange())
                {
                }
            }
        }
        _groupLoadState = (int)ResourceLoadState.RLS_NotLoaded;
        changeToState((int)ResourceState.RS_NotLoaded);
    }

    public override void dump(int tabCount)
    {
        base.dump(tabCount);
        if (_resources != null)
        {
            foreach (Resource o in _resources)
            {
                o.dump(tabCount + 1);
            }
        }
    }

    public override void changeToState(int newState)
    {
        base.changeToState(newState);
    }

    public override void incRefCount()
    {
        base.incRefCount();
        if (_resources != null)
        {
            foreach (Resource res in _resources)
            {
                res.incRefCount();
            }
        }
    }

    public override void decRefCount()
    {
        base.decRefCount();
        if (_resources != null)
        {
            foreach (Resource res in _resources)
            {
                res.decRefCount();
            }
        }
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _resources, false);
        base.dealloc();
    }

    public override int estimateResourceCount()
    {
        // One unit for the group itself plus each member's estimate: two CompositeSoundResource
        // members with 2 and 3 sounds give 1+2+3 = 6.
        int count = 1;
        if (_resources != null)
        {
            foreach (Resource res in _resources)
            {
                count += res.estimateResourceCount();
            }
        }
        return count;
    }

    public override int loadedPortion()
    {
        int loaded = 0;
        // The group's own unit counts as done from the first load call, which matches the 1 added
        // in estimateResourceCount.
        switch (_groupLoadState)
        {
            case (int)ResourceLoadState.RLS_NotLoaded:
                loaded = 0;
                break;
            case (int)ResourceLoadState.RLS_BeforeLoad:
            case (int)ResourceLoadState.RLS_Loaded:
                loaded = 1;
                break;
            default:
                break;
        }
        if (_resources != null)
        {
            foreach (Resource res in _resources)
            {
                loaded += res.loadedPortion();
            }
        }
        return loaded;
    }

    public bool IsLoaded
    {
        get { return isLoaded(); }
    }
}
