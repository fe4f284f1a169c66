/// <summary>
/// Atlas whose name is the Character configuration entry under the info's RealName key;
/// reloadResource unloads it and then loads it again.
/// </summary>
public class PlayerAtlasResource : FrameResource
{
    public override string realName()
    {
        string name = (string)Configuration.@global().Character.objectForKey(_info.RealName);
        return name;
    }
    
    public void reloadResource()
    {
        unload();
        load();
    }
}
