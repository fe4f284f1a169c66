// Stand-in for XNA audio (Microsoft.Xna.Framework.Audio, .Media): a plain audio device that keeps
// volume, loop and play state and plays nothing. A one-shot instance counts as playing for its
// sound's length (from the 16-bit PCM buffer size); music plays until stopped or paused.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
	public enum AudioChannels { Mono = 1, Stereo = 2 }

	public enum SoundState { Playing, Paused, Stopped }

	public sealed class SoundEffect
	{
		static float masterVolume_ = 1f;

		/// <summary>0..1 for every effect; kept, not applied.</summary>
		public static float MasterVolume
		{
			get { return masterVolume_; }
			set { masterVolume_ = Math.Clamp(value, 0f, 1f); }
		}

		/// <summary>
		/// The buffer is 16-bit PCM; its length sets Duration. The loop region is not kept, since
		/// nothing plays.
		/// </summary>
		public SoundEffect(byte[] buffer, int offset, int count, int sampleRate, AudioChannels channels, int loopStart, int loopLength)
		{
			Duration = TimeSpan.FromSeconds((double)count / (2 * (int)channels * sampleRate));
		}

		public TimeSpan Duration { get; }

		public bool Play()
		{
			CreateInstance().Play();
			return true;
		}

		public SoundEffectInstance CreateInstance()
		{
			return new SoundEffectInstance(this);
		}
	}

	public sealed class SoundEffectInstance
	{
		readonly SoundEffect effect_;
		readonly Stopwatch played_ = new Stopwatch();
		SoundState state_ = SoundState.Stopped;

		internal SoundEffectInstance(SoundEffect effect) { effect_ = effect; }

		public float Volume { get; set; } = 1f;
		public float Pitch { get; set; }
		public float Pan { get; set; }
		public bool IsLooped { get; set; }

		/// <summary>A non-looped instance stops by itself once its sound's length has played.</summary>
		public SoundState State
		{
			get
			{
				if (state_ == SoundState.Playing && !IsLooped && played_.Elapsed >= effect_.Duration)
					Stop();
				return state_;
			}
		}

		/// <summary>Starts from the beginning, or continues a paused instance.</summary>
		public void Play()
		{
			if (State == SoundState.Playing) return;
			played_.Start();
			state_ = SoundState.Playing;
		}

		public void Pause()
		{
			if (State != SoundState.Playing) return;
			played_.Stop();
			state_ = SoundState.Paused;
		}

		public void Stop()
		{
			played_.Reset();
			state_ = SoundState.Stopped;
		}

		public void Stop(bool immediate)
		{
			Stop();
		}
	}
}

namespace Microsoft.Xna.Framework.Media
{
	public enum MediaState { Stopped, Playing, Paused }

	public sealed class Song
	{
		Song() { }

		/// <summary>Nothing is opened or decoded.</summary>
		public static Song FromUri(string name, Uri uri)
		{
			return new Song();
		}
	}

	public static class MediaPlayer
	{
		static float volume_ = 1f;

		/// <summary>True: no other app's music is playing here.</summary>
		public static bool GameHasControl { get { return true; } }

		public static bool IsRepeating { get; set; }

		/// <summary>0..1; kept, not applied.</summary>
		public static float Volume
		{
			get { return volume_; }
			set { volume_ = Math.Clamp(value, 0f, 1f); }
		}

		public static MediaState State { get; private set; } = MediaState.Stopped;

		public static void Play(Song song)
		{
			State = MediaState.Playing;
		}

		public static void Pause()
		{
			if (State == MediaState.Playing) State = MediaState.Paused;
		}

		public static void Resume()
		{
			if (State == MediaState.Paused) State = MediaState.Playing;
		}

		public static void Stop()
		{
			State = MediaState.Stopped;
		}
	}
}
