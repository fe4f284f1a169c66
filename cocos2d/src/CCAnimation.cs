/// <summary>
/// Holds a named animation: a delay value and a mutable list of sprite frames. Each static
/// animationWithName overload builds an instance through the matching initWithName and autoreleases
/// it. The shorter initWithName overloads all call the three-argument form, passing 0 for a missing
/// delay and null for missing frames. After creation, frames can be added as ready sprite frames,
/// loaded from an image file through the shared texture cache, or cut from a region of a texture.
/// </summary>
public class CCAnimation : NSObject
{
	protected string name_;
	protected float delay_;
	protected NSMutableArray frames_;
	public string Name
	{
		get
		{
			return name();
		}
		set
		{
			setName(value);
		}
	}

	public string name()
	{
		return name_;
	}

	public void setName(string name)
	{
		name_ = name;
	}

	public float Delay
	{
		get
		{
			return delay();
		}
		set
		{
			setDelay(value);
		}
	}

	public float delay()
	{
		return delay_;
	}

	public void setDelay(float delay)
	{
		delay_ = delay;
	}

	public NSMutableArray Frames
	{
		get
		{
			return frames();
		}
		set
		{
			setFrames(value);
		}
	}

	public NSMutableArray frames()
	{
		return frames_;
	}

	public void setFrames(NSMutableArray frames)
	{
		frames_ = frames;
	}

	public static object animationWithName(string name)
	{
		return ((CCAnimation)new CCAnimation().initWithName(name)).autorelease();
	}

	public static object animationWithName(string name, NSArray frames)
	{
		return ((CCAnimation)new CCAnimation().initWithName(name, frames)).autorelease();
	}

	public static object animationWithName(string aname, float d, NSArray array)
	{
		return ((CCAnimation)new CCAnimation().initWithName(aname, d, array)).autorelease();
	}

	public static object animationWithName(string aname, float d)
	{
		return ((CCAnimation)new CCAnimation().initWithName(aname, d)).autorelease();
	}

	public virtual object initWithName(string name)
	{
		return initWithName(name, 0f, null);
	}

	public virtual object initWithName(string name, NSArray frames)
	{
		return initWithName(name, 0f, frames);
	}

	public virtual object initWithName(string t, float d)
	{
		return initWithName(t, d, null);
	}

	/// <summary>
	/// Fields are set only when init() returns non-null, but this is returned either way, so
	/// animationWithName casts and autoreleases the object even if init failed.
	/// </summary>
	public virtual object initWithName(string name, float delay, NSArray array)
	{
		if(((CCAnimation)init()) != null)
		{
			delay_ = delay;
			Name = name;
			Frames = NSMutableArray.arrayWithArray(array);
		}
		return this;
	}

	public override string description()
	{
		return NSString.stringWithFormat("<%@ = %08X | name=%@, frames=%d>", new object[]
		{
			this.@class(),
			this,
			name_,
			frames_.count()
		});
	}

	public override void dealloc()
	{
		name_.release();
		frames_.release();
		base.dealloc();
	}

	public void addFrame(CCSpriteFrame frame)
	{
		frames_.addObject(frame);
	}

	/// <summary>
	/// Builds a frame covering the whole image: a rectangle at the origin sized to the texture's
	/// ContentSize, with zero offset. For a 64x32 image this gives the rect (0,0,64,32). Every call
	/// goes through addImage, so a texture that is already cached has its refCount raised again.
	/// </summary>
	public void addFrameWithFilename(string filename)
	{
		CCTexture2D texture = CCTextureCache.sharedTextureCache().addImage(filename);
		CGRect rect = CGRect.Zero;
		rect.size = texture.ContentSize;
		CCSpriteFrame pFrame = (CCSpriteFrame)CCSpriteFrame.frameWithTexture(texture, rect, CGPoint.Zero);
		frames_.addObject(pFrame);
	}

	/// <summary>
	/// Unlike addFrameWithFilename, the caller chooses the sub-rectangle, so several frames can
	/// share one texture.
	/// </summary>
	public void addFrameWithTexture(CCTexture2D texture, CGRect rect)
	{
		CCSpriteFrame pFrame = (CCSpriteFrame)CCSpriteFrame.frameWithTexture(texture, rect, CGPoint.Zero);
		frames_.addObject(pFrame);
	}
}
