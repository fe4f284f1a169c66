/*
 * Adapts Objective-C style calls onto .NET. description() turns any object into text. The
 * SimpleAudioEngine extensions keep a pool of sound sources per file name, so repeated effects
 * reuse idle sources before new ones are loaded. Three static dictionaries hold that shared state:
 * sounds maps a file name to its source ids, soundSources maps an id to its source, and soundIds
 * maps a source back to its id. playEffect fills all three, while stopEffect and
 * CDSoundEngine.stopAllSounds read soundSources.
 */
using System;
using System.Collections.Generic;

public static class NextStepExtensions {
    public static string description(this Type type) {
        return type.ToString();
    }

    /// <summary>
    /// Checks run in order: strings are returned as they are, NSObject uses its own description(),
    /// a Type goes to the Type overload above, and anything else falls back to ToString().
    /// </summary>
    public static string description(this object obj) {
        if (obj is string)
            return obj as string;
        if (obj is NSObject)
            return (obj as NSObject).description();
        if (obj is Type)
            return description(obj as Type);
        return obj.ToString();
    }

    /// <summary>
    /// Per file name, the ids of every source created for it, in creation order; playEffect scans
    /// this list front to back when picking a source to reuse.
    /// </summary>
    static Dictionary<string, List<int>> sounds = new Dictionary<string, List<int>>();
    internal static Dictionary<int, CDSoundSource> soundSources = new Dictionary<int, CDSoundSource>();
    static Dictionary<CDSoundSource, int> soundIds = new Dictionary<CDSoundSource, int>();
    const int MAX_SOUND_SOURCES = 3;

    public static void pauseAllEffects(this SimpleAudioEngine engine) {

    }

    public static void resumeAllEffects(this SimpleAudioEngine engine) {

    }

    /// <summary>
    /// Unknown ids are ignored, including the 0 that playEffect returns on failure.
    /// </summary>
    public static void stopEffect(this SimpleAudioEngine engine, int effectId) {
        if (!soundSources.ContainsKey(effectId))
            return;
        CDSoundSource source = soundSources[effectId];
        source.stop();
    }

    public static int playEffect(this SimpleAudioEngine engine, string name, float pitch = 1.0f, float pan = 0f, float gain = 1f, bool loop = false) {
        if (!sounds.ContainsKey(name))
            sounds[name] = new List<int>();

        CDSoundSource source = null;

        // Reuses the first source for this name that is idle or looping. Once the scan reaches
        // index maxSources - 1, that source is taken even if it is still playing. For example,
        // with three busy sources, index 2 is restarted, so a name never holds more than
        // maxSources sources.
        for (int i = 0; i < sounds[name].Count; i++) {
            int soundId = sounds[name][i];
            int maxSources = MAX_SOUND_SOURCES;
            if (name == "sfx_coin.wav")
            {
                maxSources = 10;
            }
            if (!soundSources[soundId].isPlaying || soundSources[soundId].looping || i == maxSources - 1) {
                source = soundSources[soundId];
                break;
            }
        }

        // No reusable source was found, so the file is loaded and a new source is registered. Ids
        // are soundSources.Count + 1, so they run 1, 2, 3 across all names and 0 stays free to
        // mean failure.
        if (source == null) {
            SimpleAudioEngine.sharedEngine().preloadEffect(name);
            source = SimpleAudioEngine.sharedEngine().soundSourceForFile(name);
            if (source == null)
                return 0;
            int id = soundSources.Count + 1;
            sounds[name].Add(id);
            soundSources[id] = source;
            soundIds[source] = id;
        }

        if (loop) {
            source.looping = true;
        }
        source.gain = gain;

        // This one file is handed to XnaTaskQueue.RunOnMainThread instead of being started here;
        // its id is still returned at once.
        if (name == "sfx_morph.wav")
        {
            XnaTaskQueue.RunOnMainThread(() =>
            {
                source.play();
            });
        }
        else
        {
            source.play();
        }

        return soundIds[source];
    }
}

/// <summary>
/// Stops every source ever registered by playEffect, across all file names.
/// </summary>
public class CDSoundEngine {
    public void stopAllSounds() {
        foreach (var s in NextStepExtensions.soundSources) {
            s.Value.stop();
        }
    }
}

/// <summary>
/// One instance is created at type load; sharedManager() returns it together with its single
/// CDSoundEngine.
/// </summary>
public class CDAudioManager {
    private static CDAudioManager instance = new CDAudioManager();
    public static CDAudioManager sharedManager() {
        return instance;
    }

    CDSoundEngine engine = new CDSoundEngine();
    public CDSoundEngine SoundEngine {
        get {
            return engine;
        }
    }
    public void setResignBehavior(kAMRB amrb, bool state) {
    }

    public void setBackgroundMusicCompletionListener(NSObject target, SEL sel) {
    }
}

public static class UIDevice_Extensions {
    public static string uniqueIdentifier(this UIDevice device) {
        return "";
    }

    public static string UTF8String(this string str) {
        return str;
    }

    public static void removeSpriteFramesFromDictionary(this CCSpriteFrameCache cache, NSDictionary dict) {
    }

    public static void setScaleFactor(this CCTexture2D texture, float scale) {
    }

    public static void setTextureRectInPixels(this CCSprite sprite, CGRect rect, bool rotated, CGSize untrimmedSize) {
        sprite.setTextureRect(rect, rotated, untrimmedSize);                
    }

    /// <summary>
    /// A null dictionary gives null instead of reaching
    /// NSMutableDictionary.dictionaryWithDictionary.
    /// </summary>
    public static NSMutableDictionary mutableCopy(this NSDictionary dict) {
        if (dict == null) {
            return null;
        }
        return NSMutableDictionary.dictionaryWithDictionary(dict);
    }
}
