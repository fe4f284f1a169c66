/*
 * Counts a label's text from one number to another over a timed cocos2d interval action. The
 * integer form has a fixed start; the float form starts from whatever the label already shows.
 * startWithTarget writes the start and can start a "counter" sound effect. update gets a progress
 * t and writes start + difference × t. stop writes the exact end value and halts the sound. Both
 * forms redraw only on every (skip + 1)-th update call, using a frame counter that init resets to
 * zero.
 */
using Cocos2D;

public class InterpolateNumberLabelAction : CCActionInterval, NSCopying
{
	protected int _startNumber;
	protected int _endNumber;
	protected int _dif;
	protected int _currentFrame;
	/// <summary>
	/// Update calls skipped between label writes; 0 or a negative value writes on every call.
	/// </summary>
	protected int _nrOfFramesToSkip;
	
	/// <summary>
	/// Handle returned by playEffect; 0 means no effect was started, and stop only halts the effect
	/// when it is non-zero.
	/// </summary>
	protected int _soundId;
	protected bool _withSound;
	
	public int NrOfFramesToSkip {
		get{return nrOfFramesToSkip();}
		set{setNrOfFramesToSkip(value);}
	}
	public int nrOfFramesToSkip()
	{
		return _nrOfFramesToSkip;
	}
	public void setNrOfFramesToSkip(int nrOfFramesToSkip)
	{
		_nrOfFramesToSkip = nrOfFramesToSkip;
	}
	
	public static object actionWithDuration(float t, int startNumber, int endNumber, bool shouldPlay)
	{
		return new InterpolateNumberLabelAction().initWithDuration(t, startNumber, endNumber, shouldPlay).autorelease();
	}
	/// <summary>
	/// The skip count defaults to 2, so the label changes on every third update.
	/// </summary>
	public virtual object initWithDuration(float t, int startNumber, int endNumber, bool shouldPlay)
	{
		if(base.initWithDuration(t) != null)
		{
			_startNumber = startNumber;
			_endNumber = endNumber;
			_currentFrame = 0;
			_nrOfFramesToSkip = 2;
			
			_soundId = 0;
			_withSound = shouldPlay;
		}
		return this;
	}
	
	/// <summary>
	/// The copy is rebuilt through initWithDuration, so it gets the default skip of 2 and a fresh
	/// frame counter rather than this instance's values.
	/// </summary>
	public override object copyWithZone(NSZone zone)
	{
		CCAction copy = (CCAction)new InterpolateNumberLabelAction().initWithDuration(base.duration(), _startNumber, _endNumber, _withSound);
		return copy;
	}
	
	public int getEndNumber()
	{
		return _endNumber;
	}
	
	
	/// <summary>
	/// Targets that are not CCLabelProtocol get no text and no sound. When start equals end, stop
	/// runs at once and writes the end value, and the start value written next is the same number.
	/// </summary>
	public override void startWithTarget(object aTarget)
	{
		base.startWithTarget(aTarget);
		if(aTarget is CCLabelProtocol)
		{
			CCLabelProtocol target = (CCLabelProtocol)aTarget;
			
			_dif = _endNumber - _startNumber;
			if(_dif == 0)
			{
				stop();
			}
			
			target.setString(Utils.sharedUtils().formattedNumberStringFromInt(_startNumber));
			
			if(_withSound)
			{
				_soundId = SoundUtils.sharedSoundUtils().playEffect("counter");				
			}
		}
	}
	
	public override void update(float t)
	{
		if(target_ is CCLabelProtocol)
		{
			if(_nrOfFramesToSkip > 0)
			{
				// With the default skip of 2, the pre-incremented counter runs 1, 2, 3, …, and
				// only 3, 6, 9 pass the modulo test, so two of every three calls return early.
				if((++_currentFrame)%(_nrOfFramesToSkip+1) != 0)
				{
					return;
				}
			}
			
			// The cast truncates toward zero: start 0, end 100 and t 0.255 give 25.5, which shows
			// as 25.
			int currentNumber = (int)(_startNumber + _dif*t);
			CCLabelProtocol target = (CCLabelProtocol)target_;
			target.setString(Utils.sharedUtils().formattedNumberStringFromInt(currentNumber));
		}
	}
	
	/// <summary>
	/// Writing the exact end number means a frame dropped by skipping or truncation never leaves a
	/// stale value on the label.
	/// </summary>
	public override void stop()
	{
		CCLabelProtocol target = target_ as CCLabelProtocol;
		if(target != null)
		{
			target.setString(Utils.sharedUtils().formattedNumberStringFromInt(_endNumber));
		}
		
		if(_soundId != 0)
		{
			SoundUtils.sharedSoundUtils().stopEffect(_soundId);
		}
		base.stop();
	}
}


public class InterpolateFloatLabelAction : CCActionInterval, NSCopying
{
	protected float _startNumber;
	protected float _endNumber;
	protected float _dif;
	protected int _currentFrame;
	protected int _nrOfFramesToSkip;
	
	protected int _soundId;
	protected bool _withSound;	
	
	public int NrOfFramesToSkip {
		get{return nrOfFramesToSkip();}
		set{setNrOfFramesToSkip(value);}
	}
	public int nrOfFramesToSkip()
	{
		return _nrOfFramesToSkip;
	}
	public void setNrOfFramesToSkip(int nrOfFramesToSkip)
	{
		_nrOfFramesToSkip = nrOfFramesToSkip;
	}
	
	public static object actionWithDuration(float t, float endNumber, bool shouldPlay)
	{
		return new InterpolateFloatLabelAction().initWithDuration(t, endNumber, shouldPlay).autorelease();
	}
	public virtual object initWithDuration(float t, float endNumber, bool shouldPlay)
	{
		if(base.initWithDuration(t) != null)
		{
			_endNumber = endNumber;
			_currentFrame = 0;
			_nrOfFramesToSkip = 2;
			_soundId = 0;
			_withSound = shouldPlay;
		}
		return this;
	}

	public override object copyWithZone(NSZone zone)
	{
		CCAction copy = (CCAction)new InterpolateFloatLabelAction().initWithDuration(base.duration(), _endNumber, _withSound);
		return copy;
	}
	
	public override void startWithTarget(object aTarget)
	{
		base.startWithTarget(aTarget);
		if(aTarget is CCLabelProtocol)
		{
			CCLabelProtocol target = (CCLabelProtocol)aTarget;
			
			// The start is parsed from the label's current text, so the count continues from what
			// is displayed; the factory takes only the end number.
			_startNumber = target.@string().floatValue();
			_dif = _endNumber - _startNumber;
			
			if(_withSound)
			{
				_soundId = SoundUtils.sharedSoundUtils().playEffect("counter");				
			}
		}
	}
	
	public override void update(float t)
	{
		if(target_ is CCLabelProtocol)
		{
			if(_nrOfFramesToSkip > 0)
			{
				if((++_currentFrame)%(_nrOfFramesToSkip+1) != 0)
				{
					return;
				}
			}
			
			// No truncation here: start 1.5, end 3.5 and t 0.5 write 2.5 through NSNumber's string
			// form.
			var currentNumber = _startNumber + _dif*t;
			CCLabelProtocol target = (CCLabelProtocol)target_;
			target.setString(NSNumber.numberWithFloat(currentNumber).stringValue());
		}
	}
	
	public override void stop()
	{
		CCLabelProtocol target = target_ as CCLabelProtocol;

		target.setString(NSNumber.numberWithFloat(_endNumber).stringValue());
		
		if(_soundId != 0)
		{
			SoundUtils.sharedSoundUtils().stopEffect(_soundId);
		}
	}
}
