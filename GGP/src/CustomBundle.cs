/// <summary>
/// Maps resource names to device-specific variants by putting a suffix before the extension and
/// resolving the result through Utils.sharedResourcePath. The suffix is set once in
/// initWithCustomSufix and read by the name-processing methods. The documents folder path is
/// retained there and released in dealloc.
/// </summary>
public class CustomBundle : NSObject
{
    protected string _customSufix;
    protected string _documentsFolderPath;

    public string CustomSufix
    {
        get { return customSufix(); }
        set { setCustomSufix(value); }
    }
    public string customSufix() 
    {
        return _customSufix;
    }

    public void setCustomSufix(string customSufix) 
    {
        _customSufix = customSufix;
    }

    public virtual object initWithCustomSufix(string sufix) 
    {
        if (base.init()!=null)
        {
            // set a default values
            _customSufix = sufix;
            _documentsFolderPath = Utils.documentsFolderPath().retain();
        }
        return this;
    }

    public override void dealloc()
    {
        _documentsFolderPath.release();
        base.dealloc();
    }

    public string sharedResourcePath(string path) 
    {
        string ext = path.pathExtension();
        if (!ext.isEqualToString(""))
        {
            ext = ".".stringByAppendingString(ext);
        }
        else
        {
            ext = null;
        }
        string pure = processResourceName(path.stringByDeletingPathExtension());
        if (ext != null)
        {
            pure = pure.stringByAppendingString(ext);
        }
        return Utils.sharedResourcePath(pure);
    }

    public string processResourceName(string name) 
    {
        // Names that already end in the suffix are returned as they are, so the suffix is never
        // added twice.
        if (name.hasSuffix(_customSufix))
        {
            return name;
        }
        return name.stringByAppendingString(_customSufix);
    }

    public string processResourceName(string name, string type)
    {
        // Unlike the one-argument form, this adds the suffix without checking whether the name
        // already ends in it.
        return NSString.stringWithFormat("%@%@.%@", name, _customSufix, type);
    }
}
