/*
 * Sound helpers built on the shared audio engine and the action manager. The instant and interval
 * action classes wrap single sound calls so they can be sequenced and delayed. SoundUtils is a
 * process-wide singleton that keeps the music and sound flags in the savegame and resolves names
 * through ResourceManager, falling back to the raw name. Music changes run as a tagged action
 * sequence (fade out, switch, fade in) on the engine; any new change or volume set cancels that
 * sequence first. Effects are throttled per name by the resource's minimum time, and effect
 * handles are used directly as OpenAL source ids for gain changes.
 */
using System;

/// <summary>
/// Instant action that plays a named effect when started, with pitch 1, pan 0, gain 1 and no loop
/// unless changed before it runs.
/// </summary>
public class PlayEffect : CCActionInstant, NSCopying
{
    protected string _name;
    protected float _pitch;
    protected float _pan;
    protected float _gain;
    protected bool _loop;
    public float Pitch {get {return pitch();} set{setPitch(value);} }
    public float pitch()
    {
        return _pitch;
    }
	public void setPitch(float pitch)
    {
        _pitch = pitch;
    }
    public float Pan {get {return pan();} set{setPan(value);} }
    public float pan()
    {
        return _pan;
    }
	public void setPan(float pan)
    {
        _pan = pan;
    }
    public float Gain {get {return gain();} set{setGain(value);} }
    public float gain()
    {
        return _gain;
    }
	public void setGain(float gain)
    {
        _gain = gain;
    }
    public bool Loop {get {return loop();} set{setLoop(value);} }
    public bool loop()
    {
        return _loop;
    }
	public void setLoop(bool loop)
    {
        _loop = loop;
    }
    new public static Object actionWithName(string nn)
    {
        return new PlayEffect().initWithName(nn).autorelease();
    }
    new public virtual Object initWithName(string nn)
    {
        if (base.init() != null)
        {
            // The name is retained here and released in dealloc.
            _name = (nn).retain();
            _pitch = 1;
            _pan = 0;
            _gain = 1;
            _loop = false;
            
        }
        return this;
    }
    public override void startWithTarget(Object aTarget)
    {
        base.startWithTarget(aTarget);
        SoundUtils.sharedSoundUtils().playEffect(_name, _pitch, _pan, _gain, _loop);
    }
    public override void dealloc()
    {
        _name.release();
        base.dealloc();
    }
}
/// <summary>
/// Instant action that stops the effect with the stored handle when started.
/// </summary>
public class StopEffect : CCActionInstant, NSCopying
{
	protected int _effect;
    new public static Object actionWithEffect(int nn)
    {
        return new StopEffect().initWithEffect(nn).autorelease();
    }
    new public virtual Object initWithEffect(int nn)
    {
        if (base.init() != null)
        {
            _effect = nn;
        }
        return this;
    }
    public override void startWithTarget(Object aTarget)
    {
        base.startWithTarget(aTarget);
        SoundUtils.sharedSoundUtils().stopEffect(_effect);
    }
}
/// <summary>
/// Instant action that swaps the background track; its target must be the SimpleAudioEngine, since
/// startWithTarget casts it.
/// </summary>
public class PlayMusic : CCActionInstant, NSCopying
{
    protected string _name;
    protected bool _loop;
    new public static Object actionWithName(string nn, bool loop)
    {
        return new PlayMusic().initWithName(nn, loop).autorelease();
    }
    new public virtual Object initWithName(string nn, bool loop)
    {
        if (base.init() != null)
        {
            _name = (nn).retain();
            _loop = loop;
        }
        return this;
    }
    public override void startWithTarget(Object aTarget)
    {
        base.startWithTarget(aTarget);
        // The completion listener is cleared while the old track is stopped and the new one
        // started, then SoundUtils is set as listener again. Volume is set to 0 so the
        // MusicVolumeTo that follows in playMusic's sequence fades in from silence.
        CDAudioManager.sharedManager().setBackgroundMusicCompletionListener(null, new SEL("onMusicFinishedPlaying"));

        ((SimpleAudioEngine)aTarget).stopBackgroundMusic();
        ((SimpleAudioEngine)aTarget).playBackgroundMusic(_name, _loop);
        ((SimpleAudioEngine)aTarget).BackgroundMusicVolume = 0f;
        CDAudioManager.sharedManager().setBackgroundMusicCompletionListener(SoundUtils.sharedSoundUtils(), new SEL("onMusicFinishedPlaying"));
    }
    public override void dealloc()
    {
        _name.release();
        base.dealloc();
    }
}
/// <summary>
/// Interval action that moves one effect's gain linearly from its value at start to a target value.
/// </summary>
public class SoundVolumeToE : CCActionInterval, NSCopying
{
    protected float initial;
    protected float final;
    protected int _effect;
    new public static Object actionWithDuration(float t, float tt, int effect)
    {
        return new SoundVolumeToE().initWithDuration(t, tt, effect).autorelease();
    }
    new public virtual Object initWithDuration(float t, float tt, int effect)
    {
        if (base.initWithDuration(t) != null)
        {
            final= tt;
            _effect = effect;
        }
        return this;
    }
    public override void startWithTarget(Object aTarget)
    {
        base.startWithTarget(aTarget);
        // The start gain is read when the action starts, not when it is built, so the fade begins
        // from the current gain.
        initial = SoundUtils.sharedSoundUtils().getEffectGain(_effect);
    }
    public override void dealloc()
    {
        base.dealloc();
    }
    /// <summary>
    /// With initial 1, final 0 and t 0.25, the gain becomes 1 + (0 − 1) × 0.25 = 0.75.
    /// </summary>
    public override void update(float t)
    {
        float val = initial + (final - initial) * t;
        SoundUtils.sharedSoundUtils().setEffectGain(_effect, val);
    }
}
public class SoundUtils : NSObject
{
    public bool MusicEnabled { get { return this.musicEnabled(); } set { this.setMusicEnabled(value); } }
    public bool SoundEnabled { get { return this.soundEnabled(); } set { this.setSoundEnabled(value); } }
    /// <summary>
    /// Tags the music fade sequence on the shared engine so later calls can find and remove it.
    /// </summary>
    const int MUSIC_FADE_TAG = 647382;
    public const string kEffectClick = "click", kEffectClickIn = "clickIn", kEffectClickOut = "clickOut";
    /// <summary>
    /// Maps each requested effect name to the NSDate it last played; playEffect uses it for
    /// throttling.
    /// </summary>
    protected NSMutableDictionary _effectTimestamps;
    protected string _currentMusicFile;
    /// <summary>
    /// Holds the music requested while external music was playing.
    /// </summary>
    protected string _musicScheduledToPlay;
    protected bool _sessionEnded;
    /// <summary>
    /// Disabling also cancels a running fade, so that fade cannot raise the volume again after it
    /// is set to 0.
    /// </summary>
    public void setMusicEnabled(bool enable)
    {
        Savegame.sharedSavegame().IsMusicEnabled = enable;
        if (enable)
        {
            SimpleAudioEngine.sharedEngine().BackgroundMusicVolume = 1f;
        }
        else
        {
			CCActionManager.sharedManager().removeActionByTag(MUSIC_FADE_TAG, SimpleAudioEngine.sharedEngine());
			SimpleAudioEngine.sharedEngine().BackgroundMusicVolume = 0f;
        }
    }
    public void setSoundEnabled(bool enable)
    {
        Savegame.sharedSavegame().IsSoundEnabled = enable;
        if (enable)
        {
            SimpleAudioEngine.sharedEngine().EffectsVolume = 1f;
        }
        else
        {
            SimpleAudioEngine.sharedEngine().EffectsVolume = 0f;
        }
    }
    public bool musicEnabled()
    {
        return Savegame.sharedSavegame().IsMusicEnabled;
    }
    public bool soundEnabled()
    {
        return Savegame.sharedSavegame().IsSoundEnabled;
    }
    public void setBackgroundMusicVolume(float volume)
    {
        CCActionManager.sharedManager().removeActionByTag(MUSIC_FADE_TAG, SimpleAudioEngine.sharedEngine());
        SimpleAudioEngine.sharedEngine().BackgroundMusicVolume = volume;
    }
    public float backgroundMusicVolume()
    {
        return SimpleAudioEngine.sharedEngine().BackgroundMusicVolume;
    }
    /// <summary>
    /// Applies the saved flags to the engine volumes and makes this object the music completion
    /// listener.
    /// </summary>
    public override Object init()
    {
        if (base.init() != null)
        {
            _sessionEnded = false;
            _effectTimestamps = new NSMutableDictionary().init();
            CDAudioManager.sharedManager().setResignBehavior(kAMRB.kAMRBStop, true);
            _currentMusicFile = null;
            this.setMusicEnabled(Savegame.sharedSavegame().IsMusicEnabled);
            this.setSoundEnabled(Savegame.sharedSavegame().IsSoundEnabled);
            CDAudioManager.sharedManager().setBackgroundMusicCompletionListener(this, new SEL("onMusicFinishedPlaying"));
        }
        return this;
    }
    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _effectTimestamps,false);
        NSNotificationCenter.defaultCenter().removeObserver(this);
        base.dealloc();
    }
    public void playMusic(string nn)
    {
        this.playMusic(nn, 1, true, false);
    }
    public void playMusic(string nn, bool loop)
    {
        this.playMusic(nn, 1, loop, false);
    }
    public void playMusic(string nn, bool loop, bool force)
    {
        this.playMusic(nn, 1, loop, force);
    }
    public void playMusic(string nn, float v, bool loop)
    {
        this.playMusic(nn, v, loop, false);
    }
    public void playMusic(string nn, float v, bool loop, bool force)
    {
        this.playMusic(nn, v, loop, force, 1.5f, 6f);
    }
	/// <summary>
	/// The name is resolved through ResourceManager, but _currentMusicFile keeps the requested
	/// name, so repeats are detected by that name and skipped unless forced. With music enabled,
	/// any running fade is cancelled; if a track was set, it fades to 0 over fadeOutDuration
	/// (default 1.5 s), then the new track starts and fades to v over fadeInDuration (default 6 s).
	/// With no previous track, only the start and fade-in run.
	/// </summary>
	public void playMusic(string nn, float v, bool loop, bool force, float fadeOutDuration, float fadeInDuration)
    {
        SoundResource resource = (SoundResource)ResourceManager.sharedResourceManager().getResource(nn);
        string fileName = resource == null ? null : resource.getSoundName();
        if (resource == null)
        {
            fileName = nn;
        }
        if (!force && NSString.isEqualToString((_currentMusicFile), nn))
        {
            return ;
        }
        // While external music plays, nothing is started; the request is only recorded.
        if (Utils.isPlayingExternalMusic())
        {
            @global.SAFE_RELEASE_VAR(ref _musicScheduledToPlay,false);
            _musicScheduledToPlay = (nn).retain();
            _currentMusicFile = (nn).retain();
            return ;
        }
        if (Savegame.sharedSavegame().IsMusicEnabled)
        {
            CCActionManager.sharedManager().removeActionByTag(MUSIC_FADE_TAG, SimpleAudioEngine.sharedEngine());
            if (_currentMusicFile != null)
            {
                CCAction action = (CCAction)CCSequence.actions((CCFiniteTimeAction)MusicVolumeTo.actionWithDuration(fadeOutDuration, 0f), PlayMusic.actionWithName(fileName, loop), MusicVolumeTo.actionWithDuration(fadeInDuration, v), null);
                action.Tag = MUSIC_FADE_TAG;
                CCActionManager.sharedManager().addAction(action, SimpleAudioEngine.sharedEngine(), false);
                @global.SAFE_RELEASE_VAR(ref _currentMusicFile,false);
            }
            else
            {
                CCAction action = (CCAction)CCSequence.actions((CCFiniteTimeAction)PlayMusic.actionWithName(fileName, loop), MusicVolumeTo.actionWithDuration(fadeInDuration, v), null);
                action.Tag = MUSIC_FADE_TAG;
                CCActionManager.sharedManager().addAction(action, SimpleAudioEngine.sharedEngine(), false);
            }
        }
        else
        {
            // With music disabled the track starts at once, with no fade, at the volume
            // setMusicEnabled left.
            SimpleAudioEngine.sharedEngine().playBackgroundMusic(fileName, loop);
        }
        _currentMusicFile = (nn).retain();
    }
    public int playEffectWithFile(string file)
    {
        return this.playEffect(file, 1, 0, 1);
    }
    public int playEffect(string file)
    {
        return this.playEffect(file, 1, 0, 1);
    }
    public int playEffect(string file, float g)
    {
        return this.playEffect(file, 1, 0, g, false);
    }
    public int playEffect(string file, float g, bool loop)
    {
        return this.playEffect(file, 1, 0, g, loop);
    }
    public int playEffect(string file, float pi, float pa, float g)
    {
        return this.playEffect(file, pi, pa, g, false);
    }
    /// <summary>
    /// Returns 0 when nothing plays: a null name, a known resource with no sound name, or a call
    /// within the resource's minimum time of the last play under the same name.
    /// </summary>
    public int playEffect(string file, float pi, float pa, float g, bool loop)
    {
        if (file == null) return 0;
        
        SoundResource resource = (SoundResource)ResourceManager.sharedResourceManager().getResource(file);
        string fileName = resource==null?null:resource.getSoundName();
        float minTime = resource==null?0:resource.minTime();
        // A known resource with no sound name plays nothing; an unknown resource falls back to the
        // raw file name below.
        if (resource != null && fileName == null) return 0;
        
        if (resource == null)
        {
            fileName = file;
        }
        // A name never played counts as last played in the distant past, so its first play always
        // passes the time check.
        NSDate lastEffectDate = (NSDate)_effectTimestamps.objectForKey<Object>(file);
        if (lastEffectDate == null)
        {
            lastEffectDate = NSDate.distantPast();
        }
        NSDate now = NSDate.date();
        // delta is last play minus now, so it is minus the seconds since that play. With minTime
        // 0.2 and a play 0.1 s ago, delta is −0.1, which is not below −0.2, so the effect is
        // skipped. An unknown resource has minTime 0 and plays whenever any time has passed.
        float delta = (float)lastEffectDate.timeIntervalSinceDate(now);
        if (lastEffectDate == null || delta < -minTime)
        {
            // The timestamp is stored only when the effect really plays, so skipped calls do not
            // push the window forward.
            _effectTimestamps.setObject(now, file);
            return SimpleAudioEngine.sharedEngine().playEffect(fileName, pi, pa, g, loop);
        }
        return 0;
    }
    /// <summary>
    /// Plays the effect after a delay, through an invocation of playEffectWithFile: with the name
    /// as argument index 2, the first after the receiver and selector. The returned handle is
    /// discarded.
    /// </summary>
    public void scheduleEffect(string file, float time)
    {
        NSInvocation inv = Utils.createInvocationforSelector(new SEL("playEffectWithFile:"), this);
        inv.retainArguments();
        string str=file;
        inv.setArgument(ref str, 2);
        CCActionManager.sharedManager().addAction((CCAction)CCSequence.actions(CCDelayTime.actionWithDuration(time), CCCallFuncO.actionWithTarget(this, new SEL("invokeInvocation"), inv), null), SimpleAudioEngine.sharedEngine(), false);
    }
    /// <summary>
    /// Nothing is scheduled unless the delegate answers soundEffectEnded; the call then runs on the
    /// delegate after the duration, with the sound name as its argument.
    /// </summary>
    public void scheduleEffectEndNotification(string soundName, float duration, CCNode @delegate)
    {
        if (@delegate != null && @delegate.respondsToSelector(new SEL("soundEffectEnded")))
        {
            CCActionManager.sharedManager().addAction((CCAction)CCSequence.actions(CCDelayTime.actionWithDuration(duration), CCCallFuncO.actionWithTarget(@delegate, new SEL("soundEffectEnded"), soundName), null), @delegate, false);
        }
    }
    public void invokeInvocation(NSInvocation inv)
    {
        inv.invoke();
    }
    public void stopEffect(int effect)
    {
        SimpleAudioEngine.sharedEngine().stopEffect(effect);
    }
    public object sourceForSound(string @string)
    {
        SoundResource resource = (SoundResource)ResourceManager.sharedResourceManager().getResource(@string);
        string fileName = resource == null ? null : resource.getSoundName();
        if (resource == null)
        {
            fileName = @string;
        }
        return SimpleAudioEngine.sharedEngine().soundSourceForFile(fileName);
    }
    public void fadeEffectVolumeTo(float volume, int effect, float duration)
    {
        CCActionManager.sharedManager().addAction((CCAction)SoundVolumeToE.actionWithDuration(duration, volume, effect), SimpleAudioEngine.sharedEngine(), false);
    }
    /// <summary>
    /// The effect handle is passed straight to OpenAL as a source id.
    /// </summary>
    public void setEffectGain(int effect, float gain)
    {
        @global.alSourcef(effect, @global.AL_GAIN, gain);
    }
    public float getEffectGain(int effect)
    {
        float outV = 0;
        @global.alGetSourcef(effect, @global.AL_GAIN, ref outV);
        return outV;
    }
    /// <summary>
    /// Turns the audio manager's completion callback into a MusicFinishedNotification.
    /// </summary>
    public void onMusicFinishedPlaying()
    {
        NSNotificationCenter.defaultCenter().postNotificationName("MusicFinishedNotification", null);
    }

    static SoundUtils sharedSoundUtils_ = null;
	/// <summary>
	/// Creates the single instance on first use, with a second null check inside the lock so racing
	/// callers still build only one.
	/// </summary>
	public static SoundUtils sharedSoundUtils()
	{
		if (sharedSoundUtils_ == null)
		{
		   lock(typeof(SoundUtils))
			{
				if (sharedSoundUtils_ == null)
				{
					sharedSoundUtils_ = (SoundUtils)new SoundUtils().init();
				}
			}
		}
		return sharedSoundUtils_;
	}
	/// <summary>
	/// Hands out storage only while no instance exists; after that it returns null.
	/// </summary>
	public static object allocWithZone(NSZone zone)
	{
		lock(typeof(SoundUtils))
		{
			if (sharedSoundUtils_ == null)
			{
				sharedSoundUtils_ = NSObject.allocWithZone<SoundUtils>(zone);
				return sharedSoundUtils_;
			}
		}
		return null;
	} // allocWithZone

	public override object copyWithZone(NSZone zone)
	{
		return this;
	} // copyWithZone

    /// <summary>
    /// retain, release and autorelease do nothing and the count reports Int32.MaxValue, so
    /// reference counting never frees the singleton.
    /// </summary>
    public object retain()
	{
		return this;
	} // retain

	public override int retainCount()
	{
		return Int32.MaxValue;
	} // retainCount

	public void release()
	{
	} // release

	public object autorelease()
	{
		return this;
	} // autorelease
}
