/// <summary>
/// Hands loading and unloading to methods on the shared Manager, named by the "loadFunc" and
/// "unloadFunc" parameters. The names become selectors at init. load reports completion when the
/// load selector returns a non-null result, and unload calls the unload selector only if one was
/// given.
/// </summary>
public class HybridResource : Resource
{
    protected SEL _loadFunc;
    protected SEL _unloadFunc;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            string loadFuncName = (string)NSDictionary_Extentions.objectForKey<object>(res.Parameters, "loadFunc");
            if (!loadFuncName.isEqualToString(""))
            {
                _loadFunc = NSObject.NSSelectorFromString(loadFuncName);
            }
            else
            {
                _loadFunc = null;
            }
            loadFuncName = (string)NSDictionary_Extentions.objectForKey<object>(res.Parameters, "unloadFunc");
            if (!loadFuncName.isEqualToString(""))
            {
                _unloadFunc = NSObject.NSSelectorFromString(loadFuncName);
            }
            else
            {
                _unloadFunc = null;
            }
        }
        return this;
    }

    public override bool load()
    {
        // A null return counts as not finished, so the resource is asked to load again.
        return ObjectRTTID.performSelector(Manager.sharedManager(), _loadFunc) != null;
    }

    public override void unload()
    {
        base.unload();
        if (_unloadFunc != null)
        {
            ObjectRTTID.performSelector(Manager.sharedManager(), _unloadFunc);
        }
    }

    public override void dump(int tabCount)
    {
        base.dump(tabCount);
    }
}
