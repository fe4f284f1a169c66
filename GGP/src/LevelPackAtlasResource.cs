/// <summary>
/// Resolves the atlas name from the info's RealName key, looking it up in the Level configuration
/// first and then in Character. An empty string becomes null, and a Level entry, even an empty one,
/// ends the search.
/// </summary>
public class LevelPackAtlasResource : FrameResource
{
    public override string realName()
    {
        string name = (string)Configuration.@global().Level.objectForKey(_info.RealName);
        if (name != null)
        {
            if(NSString.isEqualToString(name, ""))
            {
                name = null;
            }
            return name;
        }

        name = (string)Configuration.@global().Character.objectForKey(_info.RealName);
        if(NSString.isEqualToString(name, ""))
        {
            name = null;
        }
        
        return name;
    }
}
