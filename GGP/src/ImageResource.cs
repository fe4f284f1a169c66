/*
 * Loads an image resource as a texture. findResourceWithName searches the shared resource path for
 * a PNG or JPG under the bundle-processed name, with fallbacks that depend on the device. load
 * stores the path it finds and retains the texture from the shared texture cache, and unload
 * releases both. The SD flag set by the search makes load give the texture a scale factor of 2. A
 * resource whose file is absent still loads, with a null texture.
 */
using cocos2d;

public class ImageResource : Resource
{
    private const uint Dev_iPad = 10;
    private const uint Dev_iPhoneRetinaDisplay = 2;

    protected bool _isUsingSDResource;
    protected string _pathToPng;
    protected CCTexture2D _tex;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            _pathToPng = null;
        }
        return this;
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _pathToPng);
        base.dealloc();
    }

    public virtual void checkSuffixValidity()
    {
        // The previous path is released before the new search, so each load holds exactly one
        // retained path until unload or dealloc.
        @global.SAFE_RELEASE_VAR(ref _pathToPng);
        _pathToPng = (string)computeResourceName().retain();
    }

    /// <summary>
    /// A missing image file still counts as loaded, just with no texture.
    /// </summary>
    public override bool load()
    {
        base.load();
        this.checkSuffixValidity();
        if (_pathToPng == null)
        { // then there is no such file
            return true;
        }
        // The texture comes from the shared cache and is retained here; unload releases it.
        _tex = (CCTexture2D)CCTextureCache.sharedTextureCache().addImage(_pathToPng).retain();
        // Lower-resolution art used on a retina display is given scale factor 2, so it keeps its
        // on-screen size.
        if (_isUsingSDResource == true)
        {
            _tex.setScaleFactor(2.0f);
        }
        return true;
    }

    public override void unload()
    {
        base.unload();
        @global.SAFE_RELEASE_VAR(ref _tex);
        @global.SAFE_RELEASE_VAR(ref _pathToPng);
    }


    public static bool findResourceWithName(string realName, ref string outName, ref bool isSD)
    {
        return findResourceWithName(realName, ".png", ref outName, ref isSD);
    }

    public static bool findResourceWithName(string realName, string extension, ref string outName, ref bool isSD)
    {
        // Example: realName "bg.png" gives toDel "bg"; the first probe uses the bundle-processed
        // form of "bg" plus the extension, while both fallbacks use the unprocessed "bg".
        string toDel = NSString.stringByDeletingPathExtension(realName);
        string catOriginal = ResourceManager.sharedResourceManager().CustomBundle.processResourceName(toDel);
        string path = Utils.sharedResourcePath(NSString.stringByAppendingString(catOriginal, extension));
        bool fileExists = NSFileManager.defaultManager().fileExistsAtPath(path);
        bool isSD_ = false;
        if (Utils.detectDevice() == Dev_iPad || Utils.detectDevice() == Dev_iPhoneRetinaDisplay)
        {
            if (fileExists == false)
            {
                path = Utils.sharedResourcePath(NSString.stringByAppendingString(toDel, NSString.stringWithFormat("@2x%@", extension)));
                fileExists = NSFileManager.defaultManager().fileExistsAtPath(path);
            }
        }
        else
        {
            if (Utils.isRetinaDisplay() == true)
            {
                if (fileExists == false)
                {
                    path = Utils.sharedResourcePath(NSString.stringByAppendingString(toDel, extension));
                    // On other retina displays the plain unprocessed name is taken as
                    // lower-resolution art, which load scales by 2.
                    isSD_ = true;
                    fileExists = NSFileManager.defaultManager().fileExistsAtPath(path);
                }
            }
        }
        if (fileExists == true)
        {
            // On failure outName and isSD are left untouched, so callers keep whatever values they
            // passed in.
            outName = (string)path;
            isSD = isSD_;
        }
        return fileExists;
    }

    public string computeResourceName()
    {
        string rn = realName();
        string path = null;
        // PNG is tried before JPG; the SD flag comes from whichever lookup ran last.
        if (findResourceWithName(rn, ".png", ref path, ref _isUsingSDResource) == false && findResourceWithName(rn, ".jpg", ref path, ref _isUsingSDResource) == false)
        {
            // When neither extension is found, _isUsingSDResource keeps its earlier value.
            return null;
        }
        return path;
    }

    /// <summary>
    /// Without a cached path it searches again on every call and does not store the result.
    /// </summary>
    public string pathToPng()
    {
        if (_pathToPng != null || realName() == null)
        {
            return _pathToPng;
        }
        string retVal = this.computeResourceName();
        return retVal;
    }

    public CCTexture2D Texture
    {
        get
        {
            return this.texture();
        }
    }
    public CCTexture2D texture()
    {
        return _tex;
    }
    public string PathToPng
    {
        get
        {
            return this.pathToPng();
        }
    }
}
