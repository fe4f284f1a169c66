/// <summary>
/// Preloads its sound as background music and marks itself ready in a single load call.
/// </summary>
public class MusicResource : SoundResource
{
    public override bool load()
    {
        SimpleAudioEngine.sharedEngine().preloadBackgroundMusic(getSoundName());
        changeToState((int)ResourceState.RS_Ready);
        return true;
    }

    public override void unload()
    {
        base.unload();
    }
}
