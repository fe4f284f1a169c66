/// <summary>
/// Resource holding a last file name and a resource group.
/// </summary>
public class LevelResource : Resource
{
    protected string _lastFile;
    protected ResourceGroup _resourceGroup;
}
