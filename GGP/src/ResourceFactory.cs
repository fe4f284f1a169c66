/// <summary>
/// A group whose members are defined inline. At init it creates every resource in its "resources"
/// dictionary through the shared ResourceManager. readParameters then collects those resources back
/// by key and orders them by their "index" parameter. Loading, unloading and progress reporting
/// come from ResourceGroup.
/// </summary>
public class ResourceFactory : ResourceGroup
{
    private static NSComparisonResult resourceCompare(object r1, object r2, object o)
    {
        // A resource with no "index" parameter sorts as 0, so index 1 goes after unindexed entries
        // and -1 goes before them.
        int i1 = 0, i2 = 0;
        NSNumber num = (NSNumber)((Resource)r1).Info.Parameters.objectForKey("index");
        if (num != null)
        {
            i1 = num.intValue();
        }
        num = (NSNumber)((Resource)r2).Info.Parameters.objectForKey("index");
        if (num != null)
        {
            i2 = num.intValue();
        }
        if (i1 < i2)
        {
            return NSComparisonResult.NSOrderedAscending;
        }
        else if (i1 > i2)
        {
            return NSComparisonResult.NSOrderedDescending;
        }
        return NSComparisonResult.NSOrderedSame;
    }

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            NSDictionary dict = (NSDictionary)res.Parameters.objectForKey("resources");
            ResourceManager.sharedResourceManager().createResourcesFromDictionary(dict);
        }
        return this;
    }

    public override void dealloc()
    {
        _resources.release();
        base.dealloc();
    }

    public override void readParameters()
    {
        NSDictionary resources = (NSDictionary)_info.Parameters.objectForKey("resources");
        // Null lookups are skipped, and a missing "resources"
        // entry fails.
        NSMutableArray arrayToSort = new NSMutableArray().initWithCapacity(resources.count());
        // The sort below, not this loop, sets the load order from the "index" values.
        foreach (string key in resources.Keys)
        {
            Resource res = ResourceManager.sharedResourceManager().getResource(key);
            if (res != null)
            {
                arrayToSort.addObject(res);
            }
        }
        arrayToSort.sortUsingFunction((obj1, obj2, ptrCtx) => resourceCompare(obj1, obj2, ptrCtx), null);
        if (_resources != null)
        {
            @global.SAFE_RELEASE_VAR(ref _resources, false);
        }
        _resources = new NSArray().initWithArray(arrayToSort);
        arrayToSort.release();
        // Resets the group so that its next load starts from the first step.
        _groupLoadState = (int)ResourceLoadState.RLS_NotLoaded;
    }
}
