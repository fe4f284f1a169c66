public class AnimationDefinition: NSObject
{	
	protected int _numFrames;
	protected string _name; //Display name of the animation
	protected float _spf; // Seconds Per Frame
	protected bool _isLoopable;
	protected NSArray _frameNames; // Array with all frame names belonging to this animation - use FrameName to lookup actual frame in CCSpriteFrameCache
	protected NSArray _frames; // Array of actual frames for this animation
	
	#region ObjC accessors
	
	public float Spf
	{
		get { return spf(); }
	}
	public float spf()
	{
		return _spf;
	}
	
	public int NumFrames
	{
		get { return numFrames(); }
	}
	public int numFrames()
	{
		return _numFrames;
	}	
	
	public bool IsLoopable
	{
		get { return  isLoopable(); }
	}
	public bool isLoopable()
	{
		return _isLoopable;
	}
	
	public string Name
	{
		get { return name(); }
	}
	public string name()
	{
		return _name;
	}
	
	#endregion
	
	public static object definitionWithName(string name, float fps, NSArray frames, bool loop)
	{
		return new AnimationDefinition().initWithName(name, fps, frames, loop).autorelease();
	}
	
	public static object definitionWithName(string name, NSDictionary dictionary)
	{
		return new AnimationDefinition().initWithName(name, dictionary).autorelease();
	}
	
	/// <summary>
	/// fps must be non-zero, or spf becomes infinite. Frames are looked up by name in the shared
	/// sprite frame cache, which must already be loaded.
	/// </summary>
	public virtual object initWithName(string name, float fps, NSArray frames, bool loop)
	{
		if (init() != null)
		{
			_name = name.retain(); 			// The display name for this animation - used as key to CCAnimationCache
			_spf = 1.0f/fps; 			// Time per frame is 1/FPS
			_numFrames = frames.count(); 	// Number of frames for this animation
			_frameNames = new NSArray().initWithArray(frames); // Save array of frameNames
			_isLoopable = loop;
			
			NSMutableArray tmpArray = NSMutableArray.arrayWithCapacity(_frameNames.count()); // Create a temporary array to hold sprites
			
			// Loop through frames and find and add each frame in the CCSpriteFrameCache
			if (_frameNames != null)
			{
				foreach (string frameName in _frameNames)
				{
					CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(frameName);
					
					// Stops at the first missing frame, so _frames can end up shorter than
					// _numFrames. getFrame returns null for any index past the end of _frames.
					if (frame == null) break;
					
					tmpArray.addObject(frame);
				}
			}
			
			_frames = new NSArray().initWithArray(tmpArray);		
		}
		
		return this;
	}
	
	/// <summary>
	/// "fps" and "frames" are required; a missing "loop" key means the animation is not loopable.
	/// </summary>
	public virtual object initWithName(string name, NSDictionary dictionary)
	{
		float fps = ((NSObject)dictionary.objectForKey("fps")).floatValue(); 
		NSArray frames = (NSArray)dictionary.objectForKey("frames");
		NSObject isLoop = (NSObject)dictionary.objectForKey("loop");
		bool isLoopable = (isLoop != null) ? isLoop.boolValue() : false;
		
		return initWithName(name, fps, frames, isLoopable);
	}
	
	/// <summary>
	/// Throws on a definition with no frame names, whereas getFirstFrame returns null when empty.
	/// </summary>
	public string getFirstFrameName()
	{
		return (string)_frameNames.objectAtIndex(0);
	}
	
	public CCSpriteFrame getFirstFrame()
	{
		if (_frames.count() <= 0 ) return null;
		
		return (CCSpriteFrame)_frames.objectAtIndex(0);
	}
	
	// Returns frame name for the frame with the specified FrameNumber - returns null if no frame was found
	public string getFrameName(int currentFrameNumber)
	{
		if (currentFrameNumber < _numFrames)
			return (string)_frameNames.objectAtIndex(currentFrameNumber);
		
		return null;
	}

	// Returns the CCSpriteFrame for the frame with the specified FrameNumber - returns null if no frame was found
	public CCSpriteFrame getFrame(int currentFrameNumber)
	{
		if (currentFrameNumber < _frames.count())
			return (CCSpriteFrame)_frames.objectAtIndex(currentFrameNumber);
		
		return null;
	}
	
	public override void dealloc()
	{
		_frameNames.release();
		_frames.release();
		_name.release();
		
		base.dealloc();
	}
}
