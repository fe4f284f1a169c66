public class Animation: CCNode
{
	protected AnimationDefinition _definition;
	protected int _currentFrameNumber; // The framenumber of the currently displayed frame
	protected string _currentFrameName; // The current framename
	protected CCSpriteFrame _currentFrame; // The current CCSpriteFrame that should be displayed 
	protected float _elapsedTime; // The time we have elapsed into the current-loop
	protected float _spf; // The time it will take for each frame
	protected float _loopTime; // The totaö time it will take to complete a full loop based on spf and number of frames
	protected AnimationDelegate _animationTarget; // Target for method call-backs, that will be made during tick
	protected float _speed; // Animation speed factor
	protected bool _respondToSpeedChanges;
	protected int _frameCountForLoop;
	protected int _currentFrameCount;
	
	#region ObjC Accessors
	
	public float Spf
	{
		get { return spf(); }
	}
	public float spf()
	{
		return _spf;
	}
	
	public float fps()
	{
		return 1.0f/_spf;
	}
	
	public AnimationDefinition Definition
	{
		get { return definition(); }
		set { setDefinition(value); }
	}
	public AnimationDefinition definition()
	{
		return _definition;
	}
	
	public float ElapsedTime
	{
		get { return elapsedTime(); }
	}
	public float elapsedTime()
	{
		return _elapsedTime;
	}
	
	public float LoopTime
	{
		get { return loopTime(); }
	}
	public float loopTime()
	{
		return _loopTime;
	}
	
	public float speed()
	{
		return _speed;	
	}
	/// <summary>
	/// Rescales the time already spent in the loop so the current position keeps its place. Going
	/// from speed 1 to 2 halves spf and halves elapsed time.
	/// </summary>
	public void setSpeed(float speed)
	{
		if (!_respondToSpeedChanges)
			return;
		
		float oldSpf = _spf;
		
		_speed = speed;
		_spf = _definition.Spf / _speed;
		_elapsedTime *= _spf / oldSpf;
		_loopTime = _definition.NumFrames * _spf;
	}
	
	public int CurrentFrameIndex
	{
		get { return currentFrameIndex(); }
	}
	public int currentFrameIndex()
	{
		return _currentFrameNumber;
	}
	
	public bool RespondToSpeedChanges
	{
		get { return respondToSpeedChanges(); }
		set { setRespondToSpeedChanges(value); }
	}
	public bool respondToSpeedChanges()
	{
		return _respondToSpeedChanges;
	}
	public void setRespondToSpeedChanges(bool respondToSpeedChanges)
	{
		_respondToSpeedChanges = respondToSpeedChanges ;
	}
	
	#endregion
	
	/// <summary>
	/// Releases the definition and restores speed to 1, so setDefinition also undoes any custom
	/// speed.
	/// </summary>
	public void setZero()
	{
		_currentFrameNumber = 0;
		@global.SAFE_RELEASE_VAR(ref _definition, false);
		_spf = 0;
		_speed = 1.0f;
		_elapsedTime = 0;
		_currentFrameName = "";
		_currentFrame = null;
		_loopTime = 0;
		_currentFrameCount = 0;
	}
	
	public void setDefinition(AnimationDefinition definition)
	{
		setZero();
		_definition = definition.retain(); // Set new definition
		_spf = _definition.Spf; // Set new spf
		_currentFrameName = _definition.getFirstFrameName(); // Init display to first frame
		_currentFrame = _definition.getFirstFrame(); // Init display to first frame
		_loopTime = _definition.NumFrames * _spf;  // Calculate the loop total time based on number of frames and spf
	}
	
	public static object animationWithDefinition(AnimationDefinition def, AnimationDelegate target)
	{
		Animation anim = (Animation)new Animation().initWithDefinition(def, target).autorelease();
		return anim;
	}
	
	public static object animationWithDefinition(AnimationDefinition def)
	{
		Animation anim = (Animation)new Animation().initWithDefinition(def).autorelease();
		return anim;
	}
	
	public virtual object initWithDefinition(AnimationDefinition def)
	{
		if (init() != null)
		{
			_frameCountForLoop = -1;
			_animationTarget = null; 
			_respondToSpeedChanges = false;
			
			this.Definition = def;
		}
		return this;
	}
	
	public virtual object initWithDefinition(AnimationDefinition def, AnimationDelegate target)
	{
		if ((Animation)initWithDefinition(def) != null)
		{
			_animationTarget = target;
		}
		return this;
	}
	
	/// <summary>
	/// _spf is not derived from this speed here; the speed only takes effect after a later setSpeed
	/// call.
	/// </summary>
	public virtual object initWithDefinition(AnimationDefinition def, AnimationDelegate target, float speed)
	{
		if ((Animation)initWithDefinition(def, target) != null)
		{
			_speed = speed;
		}
		return this;
	}
	
	public virtual object initWithDefinition(AnimationDefinition def, AnimationDelegate target, float speed, bool responds)
	{
		if ((Animation)initWithDefinition(def, target, speed) != null)
		{
			_respondToSpeedChanges = responds;
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _definition, false);
		
		base.dealloc();
	}
	
	#region Animate

	public void tickFramerateIndependant(float dt)
	{
		_elapsedTime += dt; 														// Update total elapsed time for this animation
		
		// Example: loopTime 1.0, 10 frames, elapsed 2.35 gives 2 loops, remainder 0.35 and frame
		// 3.
		int loopCount = (int)(_elapsedTime/_loopTime); 								// Calculate the number of loops
		float remainder = StdC.fmodf(_elapsedTime, _loopTime); 					// Calculate the remainder of frames (if any) .numFrames is used instead as smallest out-of-loop tick is also a frame
		int newFrame = (int)((remainder / _loopTime) * _definition.NumFrames);
		
		bool animationOver = false;
		// A non-looping animation holds its last frame once a full loop has passed, and then
		// reports that it has ended.
		if(!_definition.IsLoopable && loopCount > 0)
		{
			newFrame = _definition.NumFrames - 1;
			animationOver = true;
		}
		
		// Check if we need to update frame
		if (newFrame != _currentFrameNumber)
		{
			// Update current frame and frame name -> and call delegate callback to let anyone know
			_currentFrameNumber = newFrame;
			_currentFrameName = _definition.getFrameName(_currentFrameNumber);
			_currentFrame = _definition.getFrame(_currentFrameNumber);
			performChangedFrameCallback();
		}

		// Update elapsedTime to only elapsed time for this loop
		if (_definition.IsLoopable)
			_elapsedTime -= loopCount * _loopTime;

		// The end callback runs on every tick after the first loop finishes, not only once.
		if (animationOver)
		{
			this.performEndCallback();
		}
	}
	
	/// <summary>
	/// Moves forward by a fixed fraction of the loop on each call, whatever dt is. With
	/// frameCountForLoop 30, each tick moves 1/30 of loopTime.
	/// </summary>
	public void tickFramerateDependant()
	{
		_currentFrameCount++;
		float framesDone = (float)_currentFrameCount / (float)_frameCountForLoop;
		float targetElapsedTime = framesDone * _loopTime;
		tickFramerateIndependant(targetElapsedTime - _elapsedTime);
	}
	
	// tick function should be called externally
	public void tick(float dt)
	{
		// A negative value, the default of -1, means time-based animation; forceLoopFramerate
		// switches to counting frames.
		if (_frameCountForLoop < 0)
			tickFramerateIndependant(dt);
		else
			tickFramerateDependant();
	}

	#endregion
	
	#region Frames
	
	// Returns current frame name
	public string getCurrentFrameName()
	{
		return _currentFrameName;
	}
	
	// Returns Current frame
	public CCSpriteFrame getCurrentFrame()
	{
		return _currentFrame;
	}

	public CCSpriteFrame getLastFrame()
	{
		return _definition.getFrame(_definition.NumFrames - 1);
	}

	#endregion
	
	#region Control Methods

	/// <summary>
	/// The extra retain keeps the definition alive while setZero releases it inside setDefinition.
	/// </summary>
	public void reset()
	{
		_definition.retain();
		this.setDefinition(_definition);
		_definition.release();
	}
	
	#endregion
	
	#region Callback Methods
	
	public void performChangedFrameCallback()
	{
		// Safe to use due to this check - no need to use "try" (in Obj-c)
		if (_animationTarget != null && _animationTarget.respondsToSelector(new SEL("animation")))
		{
			_animationTarget.performSelector(new SEL("animation"), this, _currentFrameNumber);
		}
	}
	
	public void performEndCallback()
	{
		// Safe to use due to this check - no need to use "try" (in Obj-c)
		if (_animationTarget != null && _animationTarget.respondsToSelector(new SEL("animationFinished")))
		{
				_animationTarget.performSelector(new SEL("animationFinished"), this);
		}
	}
	
	#endregion

	/// <summary>
	/// The count must be above zero: zero would divide by zero in tickFramerateDependant.
	/// </summary>
	public void forceLoopFramerate(int frameCountForLoop)
	{
		_frameCountForLoop = frameCountForLoop;
		_currentFrameCount = 0;
	}
}
