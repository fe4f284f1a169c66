/*
 * Shared cache of RENRETIXAnimationData, keyed by file name with the directory and extension
 * removed. Animations are loaded in bulk from a plist array of name/fps dictionaries, or on demand
 * by getAnimationDataForName at a fixed 30 fps when a key is missing. The cache retains each item
 * it stores and releases every item in unloadAnimations. The shared instance overrides retain,
 * release and autorelease to do nothing and reports the largest retain count, so reference
 * counting never frees it. ConversionRatio starts at 1.0 and is only stored and read here.
 */
using Cocos2D;

public class RENRETIXAnimationCache : NSObject
{
    protected NSMutableDictionary _animations = null;
    protected float _ratio;
    private static RENRETIXAnimationCache sharedRENRETIXAnimationCache_ = null;

    public float ConversionRatio
    {
        get
        {
            return conversionRatio();
        }
        set
        {
            setConversionRatio(value);
        }
    }
    public float conversionRatio()
    {
        return _ratio;
    }
    public void setConversionRatio(float conversionRatio)
    {
        _ratio = conversionRatio;
    }

    public override object init()
    {
        if ((base.init()) != null)
        {
            _animations = new NSMutableDictionary().init();
            _ratio = 1.0f;
        }
        return this;
    }
    public override void dealloc()
    {
        unloadAnimations();
        this._animations.release();
        base.dealloc();
    }

    public void loadAnimationFromDictionary(NSDictionary dic)
    {
        // Each dictionary needs "name" and "fps"; the name is resolved through
        // Utils.sharedResourcePath before loading.
        string fileName = (string)dic.objectForKey("name");
        float fps = dic.objectForKey("fps").floatValue();
        string file = Utils.sharedResourcePath(fileName);

        // The extra retain is the cache's own ownership and is balanced by the release in
        // unloadAnimations.
        RENRETIXAnimationData animationData = (RENRETIXAnimationData)RENRETIXAnimationData.renretixAnimationDataFromFile(file, fps).retain();
        addAnimationData(animationData, file);
    }

    public void loadAnimationsFromFile(string filename)
    {
        string path = Utils.sharedResourcePath(filename);
        NSArray all = NSArray.arrayWithContentsOfFile(path);
        if (all != null)
        {
            foreach (NSDictionary dic in all)
            {
                loadAnimationFromDictionary(dic);
            }
        }
    }
    public void unloadAnimations()
    {
        NSArray keys = this._animations.allKeys();
        if (keys != null)
        {
            // Each stored value is released once, then the dictionary is emptied.
            foreach (string key in keys)
            {
                this._animations.objectForKey(key).release();
            }
        }
        this._animations.removeAllObjects();
    }

    public void addAnimationData(RENRETIXAnimationData data, string name)
    {
        // The data is null when its file does not exist, so nothing is stored and a later lookup
        // tries the load again.
        if (data == null)
        {
            return;
        }
        // The key drops the directory and the extension, so "dir/run.ext" is stored as "run", and
        // a new item under the same key replaces the old one.
        this._animations.setObject(data, name.lastPathComponent().stringByDeletingPathExtension());
    }

    public RENRETIXAnimationData getAnimationDataForName(string name)
    {
        // The lookup strips the extension and the directory in the other order, which gives the
        // same key for ordinary paths.
        string key = name.stringByDeletingPathExtension().lastPathComponent();

        RENRETIXAnimationData data = (RENRETIXAnimationData)_animations.objectForKey(key);

        if (data != null)
        {
            return data;
        }
        // On a miss, the data loads from the resource path of the given name at a fixed 30 fps; a
        // failed load returns null and caches nothing.
        data = (RENRETIXAnimationData)RENRETIXAnimationData.renretixAnimationDataFromFile(Utils.sharedResourcePath(name), 30.0f).retain();
        addAnimationData(data, key);

        return data;
    }

    public void dump()
    {

    }

    public static RENRETIXAnimationCache sharedRENRETIXAnimationCache()
    {
        // Double-checked lock: only the first caller builds the instance, and later calls skip the
        // lock.
        if (sharedRENRETIXAnimationCache_ == null)
        {
            lock (typeof(RENRETIXAnimationCache))
            {
                if (sharedRENRETIXAnimationCache_ == null)
                {
                    sharedRENRETIXAnimationCache_ = (RENRETIXAnimationCache)new RENRETIXAnimationCache().init();
                }
            }
        }
        return sharedRENRETIXAnimationCache_;
    }

    public static object allocWithZone(NSZone zone)
    {
        // Only the first allocation creates the instance; every later call returns null.
        lock (typeof(RENRETIXAnimationCache))
        {
            if (sharedRENRETIXAnimationCache_ == null)
            {
                sharedRENRETIXAnimationCache_ = NSObject.allocWithZone<RENRETIXAnimationCache>(zone);
                return sharedRENRETIXAnimationCache_;  // assignment occurs here
            }
        }

        return null;  // on subsequent calls, return nil
    }

    public override object copyWithZone(NSZone zone)
    {
        return this;
    }

    public object retain()
    {
        return this;
    }

    public override int retainCount()
    {
        // Reports the largest int so that retain-count checks never treat the singleton as
        // releasable.
        return int.MaxValue;  // denotes an object that cannot be released
    }

    public void release()
    {
        // never release
    }

    public object autorelease()
    {
        return this;
    }
}
