/*
 * Metadata fixed once by initWithType: Resource.factoryAlloc uses Type to choose the subclass to
 * build, and ImageResource looks up files by RealName.
 */
using System;

/// <summary>
/// Describes one resource: its type name, logical name, parameters, and the name used on disk.
/// </summary>
public class ResourceInfo : NSObject
{
    /// <summary>
    /// Matched against class names by Resource.factoryAlloc; a name with no matching class makes
    /// the factory return null.
    /// </summary>
    protected string _type;
    public string Type
    {
        get
        {
            return this.type();
        }
    }

    public string type()
    {
        return _type;
    }

    protected string _name;
    public string Name
    {
        get
        {
            return this.name();
        }
    }

    public string name()
    {
        return _name;
    }

    protected NSDictionary _parameters;
    public NSDictionary Parameters
    {
        get
        {
            return this.parameters();
        }
    }

    public NSDictionary parameters()
    {
        return _parameters;
    }

    protected string _realName;
    public string RealName
    {
        get
        {
            return _realName;
        }
    }

    public virtual object initWithType(string type, string name, NSDictionary parameters)
    {
        if (base.init() != null)
        {
            _type = type;
            _name = name;
            // "realName" in the parameters overrides the file name; otherwise the logical name is
            // used.
            _realName = (string)(NSDictionary_Extentions.objectForKey(parameters, "realName")).retain();
            if (_realName == null)
            {
                _realName = (string)(name).retain();
            }
            // The stored parameters are a new dictionary built from the caller's dictionary, not
            // the caller's object itself; Resource.description reads its "index" entry.
            _parameters = (NSDictionary)((new NSDictionary()).initWithDictionary(parameters));
        }
        return this;
    }

    public override void dealloc()
    {
        _type.release();
        _name.release();
        _parameters.release();
        _realName.release();
        base.dealloc();
    }

}
