/// <summary>
/// Singleton that owns every named resource and switches between a global resource and one state
/// resource at a time. Resources are built from plist dictionaries by Resource.factoryAlloc and
/// stored by name. processResources then lets each one resolve its references, and groups need that
/// step before they can load. loadGlobalResource and changeResource are polled until they return
/// true: the first call takes a reference on the target, and every call advances it by one
/// processStateChange step. When a new state resource is first taken, the previous one is
/// force-unloaded and unused textures are purged.
/// </summary>
public class ResourceManager : NSObject
{
    protected NSMutableDictionary _resources;
    protected Resource _globalResource;
    protected Resource _currentResource;
    protected Resource _prevResource;
    protected int _resourceNum;
    protected int _resourcesToLoad;
    protected bool _isChangingState;
    protected CustomBundle _customBundle;
    private static ResourceManager sharedResourceManager_;

    public int ResourceNum
    {
        get { return resourceNum(); }
    }

    public int resourceNum()
    {
        return _resourceNum;
    }

    public int ResourcesToLoad
    {
        get { return resourcesToLoad(); }
    }

    public int resourcesToLoad()
    {
        return _resourcesToLoad;
    }

    public Resource ActiveResource
    {
        get { return activeResource(); }
    }

    /// <summary>
    /// Returns the last resource that finished loading through changeResource, not the one still
    /// loading.
    /// </summary>
    public Resource activeResource()
    {
        return _prevResource;
    }

    public Resource GlobalResource
    {
        get { return globalResource(); }
    }

    public Resource globalResource()
    {
        return _globalResource;
    }

    public CustomBundle CustomBundle
    {
        get { return customBundle(); }
    }

    public CustomBundle customBundle()
    {
        return _customBundle;
    }

    public NSMutableDictionary Resources
    {
        get { return resources(); }
    }

    public NSMutableDictionary resources()
    {
        return _resources;
    }

    public static string sSharedResourcePath(string path)
    {
        return sharedResourceManager().sharedResourcePath(path);
    }

    public string sharedResourcePath(string path)
    {
        return _customBundle.sharedResourcePath(path);
    }

    public void createResourcesFromDictionary(NSDictionary resourceList)
    {
        // The table is created on first use, so several plists can add to the same table.
        if (_resources == null)
        {
            _resources = new NSMutableDictionary().initWithCapacity(1);
        }
        foreach (string key in resourceList.allKeys())
        {
            NSDictionary parameters = (NSDictionary)resourceList.objectForKey(key);
            ResourceInfo resInfo = (ResourceInfo)new ResourceInfo().initWithType((string)parameters.objectForKey("type"), key, parameters);
            Resource newRes = (Resource)Resource.factoryAlloc(resInfo);
            // Removing the key first means a later definition with the same name replaces the
            // earlier one.
            _resources.removeObjectForKey(key);
            _resources.setObject(newRes, key);
            // The table keeps its own reference, so the local references from init and
            // factoryAlloc are released here.
            resInfo.release();
            newRes.release();
        }
    }

    public bool createResources(string plist)
    {
        string filePath = null;
        // A name ending in ".plist" is used as a path as it is; otherwise the main bundle is
        // searched for name.plist.
        if (plist.hasSuffix(".plist"))
        {
            filePath = plist;
        }
        else
        {
            filePath = NSBundle.mainBundle().pathForResource(plist, "plist", null);
        }

        NSDictionary resourcesList = new NSDictionary().initWithContentsOfFile(filePath);
        // Returns false when the file is missing or isn't a readable dictionary, and the table is
        // then left unchanged.
        if (resourcesList == null)
        {
            return false;
        }
        createResourcesFromDictionary(resourcesList);
        resourcesList.release();
        return true;
    }

    public void addResource(Resource res, string name)
    {
        _resources.setObject(res, name);
    }

    public void processResources()
    {
        // Must run after all createResources calls, because groups resolve their member names
        // against the table here.
        foreach (object o in _resources.allValues())
        {
            if (o != null)
            {
                ((Resource)o).readParameters();
            }
        }
    }

    public override object init()
    {
        if (base.init()!=null)
        {
            _prevResource = _currentResource = _globalResource = null;
            _resourcesToLoad = _resourceNum = 0;
            _isChangingState = false;
            _resources = null;
            string sSufix = "";
            // Chooses the suffix that CustomBundle adds to resource names: "@2x~ipad" on a retina
            // iPad, "-ipad" on other iPads, "@2x" on a retina phone and an empty suffix otherwise.
            if (Utils.isIPad())
            {
                if (Utils.isRetinaDisplay())
                {
                    sSufix = "@2x~ipad";
                }
                else
                {
                    sSufix = "-ipad";
                }
            }
            else if (Utils.isRetinaDisplay())
            {
                sSufix = "@2x";
            }
            _customBundle = (CustomBundle)new CustomBundle().initWithCustomSufix(sSufix);
        }
        return this;
    }

    public void forceUnloadResource(Resource resource)
    {
        if (resource != null)
        {
            // Drops one reference, then steps the resource until its state change completes, so
            // the call returns only once it is done.
            resource.decRefCount();
            while (!resource.processStateChange())
            {
            }
        }
    }

    public override void dealloc()
    {
        // The in-progress and global resources are unloaded before the purge, so that their
        // textures are already unused.
        forceUnloadResource(_currentResource);
        forceUnloadResource(_globalResource);
        CCTextureCache.sharedTextureCache().removeUnusedTextures();
        _resources.release();
        @global.SAFE_RELEASE_VAR(ref _customBundle, false);
        base.dealloc();
    }

    public Resource getResource(string name)
    {
        Resource res = (Resource)_resources.objectForKey(name);
        if (res != null)
        {
            return (res);
        }
        return (null);
    }

    public void dumpResources()
    {
        NSArray resourcesArray = _resources.allValues();
        if (resourcesArray != null)
        {
            foreach (Resource o in resourcesArray)
            {
                o.dump(0);
            }
        }
    }

    public void dumpLoadedResources()
    {
        _globalResource.dump(0);
        if (_currentResource != null)
        {
            _currentResource.dump(0);
        }
        _prevResource.dump(0);
    }

    public bool loadGlobalResource()
    {
        if (_globalResource == null)
        {
            // The global resource is the entry named "GlobalState_IOS", and its reference is taken
            // only on the first call.
            _globalResource = (Resource)_resources.objectForKey("GlobalState_IOS");
            _globalResource.incRefCount();
        }
        bool ready = _globalResource.processStateChange();
        return ready;
    }

    public bool changeResource(string stateName)
    {
        if (_prevResource != null)
        {
            // Asking for the state that is already active returns true at once.
            if (_prevResource.Name.isEqualToString(stateName))
            {
                return true;
            }
        }
        // _currentResource is null between switches, so this block runs only on the first poll of
        // a new switch. It references the target, unloads the previous state and then purges the
        // textures that state left unused.
        if (_currentResource == null)
        {
            _currentResource = (Resource)_resources.objectForKey(stateName);
            _currentResource.incRefCount();
            forceUnloadResource(_prevResource);
            CCTextureCache.sharedTextureCache().removeUnusedTextures();
        }
        bool ready = _currentResource.processStateChange();
        // Once loading completes, the target becomes the active state and the slot is cleared for
        // the next switch.
        if (ready)
        {
            _prevResource = _currentResource;
            _currentResource = null;
        }
        return ready;
    }

    public int estimateTotalWorkForState(string stateName, bool useGlobal)
    {
        int total = 0;
        if (useGlobal)
        {
            Resource res = (Resource)_resources.objectForKey("GlobalState_IOS");
            total += res.EstimateResourceCount;
        }
        Resource res2 = (Resource)_resources.objectForKey(stateName);
        // An unknown state returns 0, even when the global estimate was already added.
        if (res2 == null)
        {
            return 0;
        }
        total += res2.EstimateResourceCount;
        return total;
    }

    public int estimateTotalWorkForState(string stateName)
    {
        return estimateTotalWorkForState(stateName, false);
    }

    public static ResourceManager sharedResourceManager()
    {
        if (sharedResourceManager_ == null)
        {
            // Double-checked locking, so that only one instance is created when this is called
            // from several threads.
            lock (typeof(ResourceManager))
            {
                if (sharedResourceManager_ == null)
                {
                    sharedResourceManager_ = (ResourceManager) new ResourceManager().init();
                }
            }
        }
        return sharedResourceManager_;
    }

    public static object allocWithZone(NSZone zone)
    {
        lock (typeof(ResourceManager))
        {
            // The instance is handed out only on the first allocation; any later call returns
            // null.
            if (sharedResourceManager_ == null)
            {
                sharedResourceManager_ = NSObject.allocWithZone<ResourceManager>(zone);
                return sharedResourceManager_;
            }
        }
        // can not alloc again
        return null;
    }

    public override object copyWithZone(NSZone zone)
    {
        return this; 
    }

    /// <summary>
    /// retain, release and autorelease do nothing and retainCount reports int.MaxValue, so
    /// reference counting never frees the singleton.
    /// </summary>
    public object retain()
    {
        return this;
    }

    public override int retainCount()
    {
        return int.MaxValue;
    }

    public void release()
    {
        //do nothing
    }

    public object autorelease()
    {
        return this;
    }
}
