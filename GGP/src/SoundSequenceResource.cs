/// <summary>
/// Like CompositeSoundResource, it holds a list of sounds found through findSound at init, preloads
/// one per load call and reports the index as progress. Instead of a random pick, getSoundName
/// follows _currentSoundIndex, so loading and playback share the same position. unload resets that
/// position to 0.
/// </summary>
public class SoundSequenceResource : SoundResource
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
                foreach (string _key in rawSounds)
                {
                    // Each entry keeps the extension of the first matching bundle file, or stays
                    // unchanged if none exists.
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
        // Returns true only after the last entry is preloaded: with two sounds, the second call
        // completes loading.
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
        // Resetting the index lets the next load preload the list from the start.
        _currentSoundIndex = 0;
    }

    /// <summary>
    /// Returns the sound at the current index; after a full load that index equals the count, so the last sound is returned.
    /// </summary>
    public override string getSoundName()
    {
        return (string)_sounds.objectAtIndex(_currentSoundIndex < _sounds.count() ? _currentSoundIndex : _sounds.count() - 1);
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
