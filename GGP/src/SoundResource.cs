/// <summary>
/// Base for sound resources. It reads the optional "minTime" and "duration" parameters and preloads
/// one effect named after the resource, found through findSound. Subclasses reuse findSound and
/// override getSoundName, load and unload to handle several files.
/// </summary>
public class SoundResource : Resource
{
    protected float _minTime;
    protected float _duration;

    public override object initWithResourceInfo(ResourceInfo res)
    {
        if (base.initWithResourceInfo(res) != null)
        {
            // A missing minTime defaults to 0.
            NSNumber nsn = (NSNumber)NSDictionary_Extentions.objectForKey<object>(res.Parameters, "minTime");
            
            if (nsn != null)
            {
                _minTime = nsn.floatValue();
            }
            else
            {
                _minTime = 0;
            }
            object durationObj = NSDictionary_Extentions.objectForKey<object>(res.Parameters, "duration");
            // duration may be stored as a number or as a string such as "1.5"; any other value
            // gives 0.
            if (durationObj is NSNumber)
            {
                _duration = ((NSNumber)durationObj).floatValue();
            }
            else if (durationObj is string)
            {
                _duration = ((string)durationObj).floatValue();
            }
            else
            {
                _duration = 0;
            }
        }
        return this;
    }

    public override bool load()
    {
        base.load();
        SimpleAudioEngine.sharedEngine().preloadEffect(getSoundName());
        // Returns true at once, so a single load call completes it.
        return true;
    }

    public override void unload()
    {
        base.unload();
        // Unloads the same name that load preloaded, found again through getSoundName.
        SimpleAudioEngine.sharedEngine().unloadEffect(getSoundName());
    }

    public string findSound(string sound)
    {
        string sSoundWav = sound + ".wav";
        string sSoundMp3 = sound + ".mp3";
        string sSoundXnb = sound + ".xnb";
        
        // Extensions are tried in the order .wav, .mp3, .xnb against the main bundle's resource
        // folder. For "click", click.wav wins if it exists, and if none of the three exists the
        // bare name is returned.
        if (NSFileManager.defaultManager().fileExistsAtPath(NSBundle.mainBundle().resourcePath().stringByAppendingPathComponent(sSoundWav)))
        {
            return sSoundWav;
        }
        if (NSFileManager.defaultManager().fileExistsAtPath(NSBundle.mainBundle().resourcePath().stringByAppendingPathComponent(sSoundMp3)))
        {
            return sSoundMp3; 
        }
        if (NSFileManager.defaultManager().fileExistsAtPath(NSBundle.mainBundle().resourcePath().stringByAppendingPathComponent(sSoundXnb)))
        {
            return sSoundXnb;
        }
        return sound;
    }

    public virtual string getSoundName()
    {
        return findSound(realName());
    }

    public float minTime()
    {
        return (_minTime);
    }

    public void setMinTime(float min)
    {
        _minTime = min;
    }

    public float duration()
    {
        return _duration;
    }

    public float MinTime
    {
        get { return minTime(); }
        set { setMinTime(value); }
    }
}
