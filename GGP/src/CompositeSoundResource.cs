/// <summary>
/// Holds a list of sound files resolved at init from the "sounds" parameter, preloads one of them
/// per load() call so loading can be spread across frames, and plays a randomly chosen one. load()
/// advances _currentSoundIndex, which loadedPortion() reports as progress against
/// estimateResourceCount(). unload() releases every effect and resets the index, so a later load
/// starts over.
/// </summary>
public class CompositeSoundResource : SoundResource
{
    protected NSArray _sounds;
    protected int _currentSoundIndex;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            _currentSoundIndex = 0;
            NSArray rawSounds = (NSArray)NSDictionary_Extentions.objectForKey<object>(res.Parameters, "sounds");
            NSMutableArray nsa = NSMutableArray.arrayWithCapacity(rawSounds.count());
            if (rawSounds != null)
            {
                // Each name goes through findSound, so it is stored with the extension of the
                // first matching bundle file, or unchanged if no such file exists.
                foreach (string _key in rawSounds)
                {
                    nsa.addObject(findSound(_key));
                }
            }
            _sounds = new NSArray().initWithArray(nsa);
        }
        return this;
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _sounds, false);
        base.dealloc();
    }

    public override bool load()
    {
        SimpleAudioEngine.sharedEngine().preloadEffect((string)_sounds.objectAtIndex(_currentSoundIndex++));
        // Completion is reported only after the last sound is preloaded, so the caller keeps
        // calling load until then.
        if (_currentSoundIndex == _sounds.count())
        {
            base.load();
            return true;
        }
        return false;
    }

    public override void unload()
    {
        base.unload();
        if (_sounds != null)
        {
            foreach (string key in _sounds)
            {
                SimpleAudioEngine.sharedEngine().unloadEffect(key);
            }
        }
        _currentSoundIndex = 0;
    }

    public override string getSoundName()
    {
        // arc4random modulo the count gives an index from 0 to count-1: with three sounds, a draw
        // of 7 gives index 1.
        int randNo = (int)(StdC.arc4random() % (uint)_sounds.count());
        return (string)_sounds.objectAtIndex(randNo);
    }

    public override int estimateResourceCount()
    {
        return _sounds.count();
    }

    public override int loadedPortion()
    {
        return _currentSoundIndex;
    }
}
