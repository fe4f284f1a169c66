/// <summary>
/// Loads a texture atlas made of a PNG and its plist of sprite frames. It uses the device-suffixed
/// files when both exist and falls back to other names when they don't. checkSuffixValidity sets
/// both paths and the _isUsingSDResource flag. load calls it first, adds the texture to the shared
/// texture cache and registers the frames with the shared sprite frame cache, using a scale of 2
/// when an unsuffixed file stands in on a retina display. unload removes those frames using the
/// same plist path and releases the texture and both paths, so the next load resolves them again.
/// </summary>
public class FrameResource : ImageResource
{
    protected string _pathToPlist;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            _pathToPlist = null;
        }
        return this;
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _pathToPng, false);
        @global.SAFE_RELEASE_VAR(ref _pathToPlist, false);
        base.dealloc();
    }

    public override void checkSuffixValidity()
    {
        // Paths left from an earlier call are released so that each call retains fresh ones.
        @global.SAFE_RELEASE_VAR(ref _pathToPng, false);
        @global.SAFE_RELEASE_VAR(ref _pathToPlist, false);
        string name = realName();
        // With no name both paths stay null, and load treats that as nothing to load.
        if (name == null)
        {
            _isUsingSDResource = false;
            _pathToPng = null;
            _pathToPlist = null;
            return;
        }
        string pure = name.stringByDeletingPathExtension();
        string processedName = ResourceManager.sharedResourceManager().CustomBundle.processResourceName(pure);
        string pathToPng = Utils.sharedResourcePath(processedName.stringByAppendingString(".png"));
        string pathToPlist = Utils.sharedResourcePath(processedName.stringByAppendingString(".plist"));
        bool resourcesExist = NSFileManager.defaultManager().fileExistsAtPath(pathToPng) && NSFileManager.defaultManager().fileExistsAtPath(pathToPlist);
        // On a retina iPhone or iPad, if the suffixed pair is missing, the fixed "@2x" or
        // "@2x~ipad" names are used without a further existence check.
        if (Utils.detectDevice() == DeviceType_.IPhoneRetinaDisplay || Utils.detectDevice() == DeviceType_.IPadRetinaDisplay)
        {
            if (!resourcesExist)
            {
                if (Utils.detectDevice() == DeviceType_.IPadRetinaDisplay)
                {
                    pathToPng = Utils.sharedResourcePath(pure.stringByAppendingString("@2x~ipad.png"));
                    pathToPlist = Utils.sharedResourcePath(pure.stringByAppendingString("@2x~ipad.plist"));
                }
                else
                {
                    pathToPng = Utils.sharedResourcePath(pure.stringByAppendingString("@2x.png"));
                    pathToPlist = Utils.sharedResourcePath(pure.stringByAppendingString("@2x.plist"));
                }
            }
            else
            {
                _isUsingSDResource = false;
            }
        }
        else if (Utils.isRetinaDisplay())
        {
            // Other retina devices fall back to the plain name and set _isUsingSDResource, which
            // makes load register the frames at scale 2.
            if (!NSFileManager.defaultManager().fileExistsAtPath(pathToPng) || !NSFileManager.defaultManager().fileExistsAtPath(pathToPlist))
            {
                pathToPng = Utils.sharedResourcePath(pure.stringByAppendingString(".png"));
                pathToPlist = Utils.sharedResourcePath(pure.stringByAppendingString(".plist"));
                _isUsingSDResource = true;
            }
            else
            {
                _isUsingSDResource = false;
            }
        }
        else
        {
            _isUsingSDResource = false;
        }
        // The paths are retained because they outlive this call; the next check, unload or dealloc
        // releases them.
        _pathToPng = pathToPng.retain();
        _pathToPlist = pathToPlist.retain();
    }

    public override bool load()
    {
        checkSuffixValidity();
        // Returns true even when nothing was resolved, so the resource counts as done and does not
        // stall the caller's load loop.
        if (_pathToPng == null)
        {
            return true;
        }
        _tex = CCTextureCache.sharedTextureCache().addImage(_pathToPng).retain();
        NSDictionary dict = NSDictionary.dictionaryWithContentsOfFile(_pathToPlist);
        // A missing or unreadable plist also reports success, which leaves the texture loaded with
        // no frames.
        if (dict == null)
        {
            return true;
        }
        if (_isUsingSDResource)
        {
            CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFramesWithDictionary(dict, _tex, 2f);
            _tex.setScaleFactor(2f);
        }
        else
        {
            CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFramesWithDictionary(dict, _tex, 1f);
        }
        return true;
    }

    public override void unload()
    {
        base.unload();
        @global.SAFE_RELEASE_VAR(ref _tex, false);
        // The plist is read again to learn which frame names to remove, so this must run before
        // _pathToPlist is released below.
        CCSpriteFrameCache.sharedSpriteFrameCache().removeSpriteFramesFromDictionary(NSDictionary.dictionaryWithContentsOfFile(_pathToPlist));
        @global.SAFE_RELEASE_VAR(ref _pathToPng, false);
        @global.SAFE_RELEASE_VAR(ref _pathToPlist, false);
    }

    public override void dump(int tabCount)
    {
        base.dump(tabCount);
    }

    public string pathToPlist() 
    {
        // Returns the cached path when there is one. Otherwise it works the path out again without
        // caching it, applying only the retina fallback to the plain name.
        if (_pathToPlist != null)
        {
            return _pathToPlist;
        }
        string name = realName();
        if (name == null)
        {
            return (null);
        }
        string pure = name.stringByDeletingPathExtension();
        string processedName = ResourceManager.sharedResourceManager().CustomBundle.processResourceName(pure);
        string pathToPng = Utils.sharedResourcePath(processedName.stringByAppendingString(".png"));
        string pathToPlist = Utils.sharedResourcePath(processedName.stringByAppendingString(".plist"));
        if (Utils.isRetinaDisplay())
        {
            if (!NSFileManager.defaultManager().fileExistsAtPath(pathToPng) || !NSFileManager.defaultManager().fileExistsAtPath(pathToPlist))
            {
                pathToPlist = Utils.sharedResourcePath(pure.stringByAppendingString(".plist"));
            }
        }
        return (pathToPlist);
    }

    public string PathToPlist
    {
        get { return pathToPlist(); }
    }
}
