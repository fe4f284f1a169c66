/*
 * Plays short sound effects and background music through the XNA audio and media APIs behind one
 * shared engine. Effects are loaded from WAV files into a static, name-keyed cache on first use,
 * and both playEffect and soundSourceForFile read from that cache. A CDSoundSource wraps one
 * cached effect with two playable instances so the sound can be retriggered while it is still
 * playing. Music is resolved to an MP3 path under the content root and kept as one preloaded song,
 * and music calls are skipped when the game does not control the media player. contentManager must
 * be assigned before any effect or music is loaded.
 */
using System;

using SharpDX.Multimedia;
using SharpDX.IO;

using SharpDX.Xna.Framework.Content;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Media;

using System.Collections.Generic;

namespace cocos2d
{
    //Helpful article http://www.gamasutra.com/view/feature/1528/programming_iphone_audio_in_cocos2d.php

	public class SimpleAudioEngine : CCNode
	{
        /// <summary>
        /// This is the single instance handed out by sharedEngine.
        /// </summary>
        static SimpleAudioEngine engine = new SimpleAudioEngine();

        /// <summary>
        /// Entries are keyed by the exact name passed in, not the stripped resource name, so
        /// "a.wav" and "a" each load and cache the same file separately.
        /// </summary>
        static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

        public static ContentManager contentManager;

		public static SimpleAudioEngine sharedEngine()
		{
            return engine;
		}

        public void preloadEffect(string name)
        {
            // Names already in the cache return at once. Names that failed to load are never
            // cached, so they are retried on every call.
            if (sounds.ContainsKey(name)) return;

            string soundName = name;
            int rootLen = contentManager.RootDirectory.Length;
            // Strips a leading content-root folder: with root "Content", the name
            // "Content\sfx\hit.mp3" becomes "sfx\hit.mp3".
            if (soundName.StartsWith(contentManager.RootDirectory)
                && (soundName[rootLen] == '\\')) 
            {
                soundName = soundName.Substring(rootLen+1);
            }

            // Drops any one of these three extensions. The file opened below is always the .wav,
            // so "sfx\hit.mp3" opens "Content\sfx\hit.wav".
            if (soundName.EndsWith(".mp3") || soundName.EndsWith(".wav") || soundName.EndsWith(".xnb"))
            {
                soundName = soundName.Substring(0, soundName.Length - 4);
            }

            //load the sound
            try
            {
                SoundStream stream = new SoundStream(new NativeFileStream("Content\\" + soundName + ".wav", NativeFileMode.Open, NativeFileAccess.Read, NativeFileShare.Read));
                WaveFormat waveFormat = stream.Format;

                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);

                // The byte count is halved and then divided by the channel count, so 88200 bytes
                // in stereo gives 22050. The result goes into the constructor's final, loop-length
                // argument and is set to zero for ADPCM data.
                int loopStart = (buffer.Length / 2) / waveFormat.Channels;
                if (waveFormat.Encoding == WaveFormatEncoding.Adpcm)
                {
                    loopStart = 0;
                }

                sounds[name] = new SoundEffect(buffer, 0, buffer.Length, waveFormat.SampleRate,
                    (waveFormat.Channels == 1) ? AudioChannels.Mono : AudioChannels.Stereo,
                    0,
                    loopStart);
               
            }
            catch (Exception)
            {
                // Any load failure leaves the name uncached, which playEffect treats as silence
                // rather than an error.
                return;
            }
        }

        public void unloadEffect(string name)
        {
        }

        public void playEffect(string name, float pitch = 1, float pan = 0, float gain = 1)
		{
            // Loads on demand, so playEffect works without a prior preloadEffect call.
            preloadEffect(name);
            if (!sounds.ContainsKey(name)) return;

            // Plays the cached effect fire-and-forget; no instance is kept that could stop it
            // later.
            sounds[name].Play();
		}

        public float effectsVolume
        {
            get
            {
                return SoundEffect.MasterVolume;
            }
            set
            {
                setEffectsVolume(value);
            }
        }
        public float EffectsVolume
        {
            get
            {
                return effectsVolume;
            }
            set
            {
                effectsVolume = value;
            }
        }
        public void setEffectsVolume(float volume)
        {
            // Clamps the value to the 0–1 range before writing the global master volume. Both
            // volume properties route through this method.
            if (volume < 0) volume = 0;
            if (volume > 1) volume = 1;

            SoundEffect.MasterVolume = volume;
        }

        /// <summary>
        /// A value of -1 marks a volume that has not been set. playBackgroundMusic relies on it to
        /// force the setter to write.
        /// </summary>
        float musicVolume = -1;

        /// <summary>
        /// Applies the same root stripping as preloadEffect, then removes .mp3, .wma and .xnb in
        /// that order, each at most once. For example, "Content\music\theme.mp3" becomes
        /// "music\theme".
        /// </summary>
        private string resourceNameForMusicName(string name)
        {
            string musicName = name;
            int rootLen = contentManager.RootDirectory.Length;
            if (musicName.StartsWith(contentManager.RootDirectory)
                && (musicName[rootLen] == '\\'))
            {
                musicName = musicName.Substring(rootLen + 1);
            }

            if (musicName.EndsWith(".mp3"))
            {
                musicName = musicName.Substring(0, musicName.Length - 4);
            }

            if (musicName.EndsWith(".wma"))
            {
                musicName = musicName.Substring(0, musicName.Length - 4);
            }

            if (musicName.EndsWith(".xnb"))
            {
                musicName = musicName.Substring(0, musicName.Length - 4);
            }

            return musicName;

        }
        Song preloadedMusic = null;
        string preloadedMusicName;

        public void preloadBackgroundMusic(String name)
        {
            if (!MediaPlayer.GameHasControl) return;

            
            String musicName = resourceNameForMusicName(name);

            // Only one song is kept, so preloading a different name replaces it.
            if (preloadedMusic != null && preloadedMusicName == musicName) return; // already preloaded.



            try
            {
                // The song is cleared first so that a failed load leaves no stale song to be
                // played under the new name.
                preloadedMusic = null;
                // The path is always rebuilt with .mp3, whatever extension the caller gave.
                preloadedMusic = Song.FromUri(musicName, new Uri(contentManager.RootDirectory + "\\" + musicName + ".mp3", UriKind.Relative));
                preloadedMusicName = musicName;
            }
            catch (Exception)
            {
            }
        }

		public void playBackgroundMusic(String name, bool loop=true)
		{
            if (!MediaPlayer.GameHasControl) return;

            preloadBackgroundMusic(name);

            try
            {
                if (preloadedMusic != null)
                {
                    MediaPlayer.Play(preloadedMusic);
                    MediaPlayer.IsRepeating = loop;
                    float volume = musicVolume;
                    // Swapping the stored volume out for -1 and assigning it back defeats the
                    // setter's equality check, so MediaPlayer.Volume is written again after Play.
                    musicVolume = -1;
                    backgroundMusicVolume = volume; //Reset the volume, because on windows phone the stored volume is wrong
                }
            }
            catch (Exception)
            {
            }
		}

        public float backgroundMusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                // Setting a value equal to the stored one skips the media player write entirely.
                if (musicVolume == value) return;
                musicVolume = value;
                float volume = musicVolume;

                // The value is stored even when the game lacks media control, so a later
                // playBackgroundMusic call can apply it.
                if (!MediaPlayer.GameHasControl) return;
                try
                {
                    MediaPlayer.Volume = volume;
                }
                catch (Exception)
                {
                }
            }
        }

        public float BackgroundMusicVolume
        {
            set
            {
                backgroundMusicVolume = value;
            }
            get
            {
                return backgroundMusicVolume;
            }
        }

        public void resumeBackgroundMusic()
		{
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Resume();
            }
		}
        public void stopBackgroundMusic()
        {
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }
        }

        public bool isBackgroundMusicPlaying()
        {
            // Unlike the other music calls, this one does not check GameHasControl.
            return (MediaPlayer.State ==  MediaState.Playing);
        }

		public void pauseBackgroundMusic()
		{
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Pause();
            }
		}

        public CDSoundSource soundSourceForFile(String name)
        {
            // Returns null for names not yet loaded, so callers must preload first. Each call
            // makes a fresh instance over the shared cached effect.
            if (!sounds.ContainsKey(name)) return null;

            return new CDSoundSource()
            {
                effect = sounds[name].CreateInstance(),
                sourceEffect = sounds[name]
            };
        }

	}

    /// <summary>
    /// A playable handle over one cached effect. The effect field is the instance in use;
    /// alternateEffect is created lazily as a second instance so that play can restart a sound that
    /// is still running.
    /// </summary>
    public class CDSoundSource : NSObject
    {
        bool havePlayed = false;

        float volume = 1;

        public float gain
        {
            get
            {
                return volume;
            }
            set
            {
                // Stores the raw value but applies it clamped to 0–1. Setting 1.5 reads back 1.5
                // while both instances play at volume 1.
                if (volume == value) return;
                volume = value;

                float gain = volume;
                if (gain < 0) gain = 0;
                if (gain > 1) gain = 1;

                effect.Volume = gain;

                if (alternateEffect != null)
                {
                    alternateEffect.Volume = gain;
                }
            }
        }
        public float pitch;

        public bool isPlaying
        {
            get
            {
                return (effect.State == Microsoft.Xna.Framework.Audio.SoundState.Playing);
            }
        }
        public bool looping
        {
            get
            {
                return effect.IsLooped;
            }
            set
            {
                if (value == effect.IsLooped) return;
                // After the first play the loop flag is frozen. Before that, a change is also
                // copied to the alternate instance when one exists.
                if (havePlayed) return; //I can't change the loop setting of an existing effect...
                effect.IsLooped = value;

                if (alternateEffect != null)
                {
                    alternateEffect.IsLooped = value;
                }
            }
        }

        internal SoundEffect sourceEffect;
        internal SoundEffectInstance effect;
        internal SoundEffectInstance alternateEffect = null;

        public override void dealloc()
        {
            stop();
        }

        public void play()
        {
            // Calling Play on an instance that is already playing does nothing, so the playing
            // instance is stopped and the two instances trade places, with volume, pitch and pan
            // carried over.
            if (effect.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                //swap out the source effect, to allow to play repeated instances of the same effect.
                //If we call play while an effect is on play, nothing happens. So ensure we only play instances once, and alternate.
                effect.Stop(true);
                if (alternateEffect == null)
                {
                    alternateEffect = sourceEffect.CreateInstance();
                    // The loop flag is copied only when the alternate is created; later looping
                    // changes update both instances directly.
                    alternateEffect.IsLooped = effect.IsLooped;
                }
                alternateEffect.Volume = effect.Volume;
                alternateEffect.Pitch = effect.Pitch;
                alternateEffect.Pan = effect.Pan;

                var effectTemp = effect;
                effect = alternateEffect;
                alternateEffect = effectTemp;
            }
            

            effect.Play();
            havePlayed = true;
        }

        public void pause()
        {
            effect.Pause();
            // Pause keeps the current instance resumable, while the alternate instance is simply
            // stopped.
            if (alternateEffect != null) alternateEffect.Stop();
        }
        public void stop()
        {
            effect.Stop();
            if (alternateEffect != null) alternateEffect.Stop();

        }
    }
}
