/*
 * Fades the background music volume of a SimpleAudioEngine target over the action's duration.
 * startWithTarget records the current volume as the start point. Each update then sets the volume
 * by linear interpolation toward the final value passed to initWithDuration.
 */
using System.Runtime;

using Microsoft.Phone.Shell;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


using Box2D.XNA;

public class MusicVolumeTo : CCActionInterval, NSCopying
{
	
	protected float initial;
	protected float final;

	public static object actionWithDuration(float t, float tt)
	{
		return new MusicVolumeTo().initWithDuration(t, tt).autorelease();
	}
	
	public virtual object initWithDuration(float t, float tt)
	{
		if(base.initWithDuration(t) != null)
		{
			this.final = tt;
		}
		
		return this;
	}
	
	public override void startWithTarget(object aTarget)
	{
		base.startWithTarget(aTarget);
		this.initial = ((SimpleAudioEngine)this.Target).BackgroundMusicVolume;
	}
	
	/// <summary>
	/// t runs from 0 to 1; with initial 0.2 and final 1.0, t = 0.5 sets the volume to 0.6.
	/// </summary>
	public override void update(float t)
	{
		((SimpleAudioEngine)this.Target).BackgroundMusicVolume = this.initial + (this.final - this.initial) * t;
		
	}

}
