/// <summary>
/// Builds a background from separately loaded image parts named after this resource's real name
/// plus "Top" and "Bottom", and in widescreen also "TopRight" and "BottomRight". readParameters
/// looks each part up in the shared ResourceManager and creates and registers any that are missing,
/// so it must run before load, unload or the ref-count calls touch the part fields. load is called
/// repeatedly and advances one stage at a time until it returns true. loadedPortion reports that
/// progress against estimateResourceCount. Ref counts and unloading are passed on to every part, so
/// the parts live and die with the background.
/// </summary>
public class BackgroundResource : Resource
{
    public ImageResource TopResource { get { return topResource(); } }
    protected ImageResource _topResource;
    public ImageResource topResource()
    {
        return _topResource;
    }
    public ImageResource BottomResource { get { return bottomResource(); } }
    protected ImageResource _bottomResource;
    public ImageResource bottomResource()
    {
        return _bottomResource;
    }
    public ImageResource TopRightResource { get { return topRightResource(); } }
    protected ImageResource _topRightResource;
    public ImageResource topRightResource()
    {
        return _topRightResource;
    }
    public ImageResource BottomRightResource { get { return bottomRightResource(); } }
    protected ImageResource _bottomRightResource;
    public ImageResource bottomRightResource()
    {
        return _bottomRightResource;
    }

    public override void dealloc()
    {
        base.dealloc();
    }
    public override void readParameters()
    {
        string name = realName();
        string topRes = NSString.stringByAppendingString(name, "Top");
        string bottomRes = NSString.stringByAppendingString(name, "Bottom");

        // Parts are looked up first so that a part already registered under the same name is
        // shared instead of being created twice.
        _topResource = (ImageResource)ResourceManager.sharedResourceManager().getResource(topRes);
        _bottomResource = (ImageResource)ResourceManager.sharedResourceManager().getResource(bottomRes);

        // A missing part is built from an ImageResource info whose name is the part name, with an
        // empty parameter dictionary.
        if (_topResource == null)
        {
            ResourceInfo info = (ResourceInfo)new ResourceInfo().initWithType(typeof(ImageResource).description(), topRes, NSDictionary.dictionary());
            _topResource = (ImageResource)Resource.factoryAlloc(info);
            ResourceManager.sharedResourceManager().addResource(_topResource, topRes);
            info.release();
            // factoryAlloc's reference is released once the part is handed to addResource, so this
            // field does not own the part.
            _topResource.release();
        }

        if (_bottomResource == null)
        {
            ResourceInfo info = (ResourceInfo)new ResourceInfo().initWithType(typeof(ImageResource).description(), bottomRes, NSDictionary.dictionary());
            _bottomResource = (ImageResource)Resource.factoryAlloc(info);
            ResourceManager.sharedResourceManager().addResource(_bottomResource, bottomRes);
            info.release();
            _bottomResource.release();
        }

        // The right-hand parts exist only in widescreen; otherwise their fields stay null, and
        // every later use of them is guarded by the same flag.
        if (@global.IS_WIDESCREEN)
        {
            string topRightRes = NSString.stringByAppendingString(name, "TopRight");
            string bottomRightRes = NSString.stringByAppendingString(name, "BottomRight");

            _topRightResource = (ImageResource)ResourceManager.sharedResourceManager().getResource(topRightRes);
            _bottomRightResource = (ImageResource)ResourceManager.sharedResourceManager().getResource(bottomRightRes);

            if (_topRightResource == null)
            {
                ResourceInfo info = (ResourceInfo)new ResourceInfo().initWithType(typeof(ImageResource).description(), topRightRes, NSDictionary.dictionary());
                _topRightResource = (ImageResource)Resource.factoryAlloc(info);
                ResourceManager.sharedResourceManager().addResource(_topRightResource, topRightRes);
                info.release();
                _topRightResource.release();
            }

            if (_bottomRightResource == null)
            {
                ResourceInfo info = (ResourceInfo)new ResourceInfo().initWithType(typeof(ImageResource).description(), bottomRightRes, NSDictionary.dictionary());
                _bottomRightResource = (ImageResource)Resource.factoryAlloc(info);
                ResourceManager.sharedResourceManager().addResource(_bottomRightResource, bottomRightRes);
                info.release();
                _bottomRightResource.release();
            }
        }
    }

    /// <summary>
    /// Staged loading: a call where Top is not yet loaded only starts Top and returns false. Once
    /// Top reports loaded, Bottom is loaded and, outside widescreen, the base image too, and true
    /// is returned. In widescreen the result is reset to false until TopRight reports loaded, and
    /// only then are BottomRight and the base loaded. How many calls this takes depends on when
    /// each part's isLoaded turns true. Every loaded part gets alias (non-smoothed) texture
    /// parameters.
    /// </summary>
    public override bool load()
    {
        bool loaded = false;
        if (_topResource.isLoaded())
        {
            _bottomResource.load();
            if(_bottomResource.Texture != null)
            {
                _bottomResource.Texture.setAliasTexParameters();
            }

            // In widescreen the base load is held back until the right-hand parts are reached
            // below.
            if (!@global.IS_WIDESCREEN)
            {
                base.load();
            }

            loaded = true;
        }
        else
        {
            _topResource.load();
            if (_topResource.Texture != null)
            {
                _topResource.Texture.setAliasTexParameters();
            }

            loaded = false;
        }

        if (@global.IS_WIDESCREEN)
        {
            if (_bottomResource.isLoaded())
            {
                _topRightResource.load();
                if (_topRightResource.Texture != null)
                {
                    _topRightResource.Texture.setAliasTexParameters();
                }
                
                // Overrides the true set above so the caller keeps calling until the right half is
                // loaded too.
                loaded = false;
            }

            if (_topRightResource.isLoaded())
            {
                _bottomRightResource.load();
                if (_bottomRightResource.Texture != null)
                {
                    _bottomRightResource.Texture.setAliasTexParameters();
                }
                base.load();
                loaded = true;
            }
        }

        return loaded;
    }

    public override void unload()
    {
        base.unload();
        _topResource.unload();
        _bottomResource.unload();

        if (@global.IS_WIDESCREEN)
        {
            _topRightResource.unload();
            _bottomRightResource.unload();
        }
    }

    public override int estimateResourceCount()
    {
        // The count is 2 normally and 6 in widescreen; loadedPortion measures its progress against
        // this number.
        if (!@global.IS_WIDESCREEN)
        {
            return 2;
        }
        return 6;
    }

    /// <summary>
    /// Fully loaded states report the whole estimate. While loading in widescreen, each of the four
    /// loaded parts counts as one, for example Top and Bottom loaded gives 2 of 6. Outside
    /// widescreen only Top is checked, giving 0 or 1 of 2.
    /// </summary>
    public override int loadedPortion()
    {
        switch (_loadState)
        {
            case Resource.kResourceLoadStateLoaded:
            case Resource.kResourceLoadStateIncludedInUnloadedMemoryFrame:
                return estimateResourceCount();
                
            case Resource.kResourceLoadStateLoading:
                if (@global.IS_WIDESCREEN)
                {
                    int result = 0;
                    if (_topResource.isLoaded())
                    {
                        result++;
                    }
                    if (_bottomResource.isLoaded())
                    {
                        result++;
                    }
                    if (_bottomRightResource.isLoaded())
                    {
                        result++;
                    }
                    if (_topRightResource.isLoaded())
                    {
                        result++;
                    }

                    return result;
                }
                else
                {
                    if (!_topResource.isLoaded())
                    {
                        return 0;
                    }
                    return 1;
                }
                
            case Resource.kResourceLoadStateUnLoaded:
                return 0;
        }
        return 0;
    }

    /// <summary>
    /// Each part gets the same increment as the background, so they stay referenced for as long as
    /// it is.
    /// </summary>
    public override void incRefCount()
    {
        base.incRefCount();
        _topResource.incRefCount();
        _bottomResource.incRefCount();
        if (@global.IS_WIDESCREEN)
        {
            _topRightResource.incRefCount();
            _bottomRightResource.incRefCount();
        }
    }

    /// <summary>
    /// Must mirror incRefCount part for part, or the parts' counts drift.
    /// </summary>
    public override void decRefCount()
    {
        base.decRefCount();
        _topResource.decRefCount();
        _bottomResource.decRefCount();
        if (@global.IS_WIDESCREEN)
        {
            _topRightResource.decRefCount();
            _bottomRightResource.decRefCount();
        }
    }
}
