/*
 * Builds a resizable nine-part frame from one texture. A 3×3 grid of tiles keeps its corners at
 * their size, while edge and centre tiles repeat, or stretch when scaling is allowed, to fill a
 * requested size. FramedSpriteCache loads a named plist description once, optionally slicing one
 * source frame into nine registered sprite frames, and passes it to FramedSprite, which creates
 * the tiles. requestSize places each tile, sets its repetition, and has every tile write its quads
 * into the shared atlas that draw renders. Colour and opacity changes make each tile rewrite its
 * own quads in place.
 */
using Cocos2D;

/// <summary>
/// A tile whose quad populateAtlas copies into the owning FramedSprite's atlas, once per repetition
/// in a grid.
/// </summary>
public class FramedSpriteTile : CCSprite
{
	/// <summary>
	/// _repetition is the requested count per axis, _realReps the number of quads actually written,
	/// and _scales the stretch per axis.
	/// </summary>
	protected CGSize _repetition;
	protected CGSize _realReps;
	protected CGSize _scales;

	protected FramedSprite _framedSprite;
	/// <summary>
	/// First atlas slot this tile wrote, kept so colour and opacity changes overwrite the same
	/// slots.
	/// </summary>
	protected int _startIndex;

	protected bool _allowVerticalScale;
	protected bool _allowHorizontalScale;

	public CGSize RepetitionSize {
		get{return repetitionSize();}
		set{setRepetitionSize(value);}
	}
	public bool AllowVerticalScale {
		get{return allowVerticalScale();}
		set{setAllowVerticalScale(value);}
	}
	public bool allowVerticalScale()
	{
		return _allowVerticalScale;
	}
	public void setAllowVerticalScale(bool allowVerticalScale)
	{
		_allowVerticalScale = allowVerticalScale;
	}
	public bool AllowHorizontalScale {
		get{return allowHorizontalScale();}
		set{setAllowHorizontalScale(value);}
	}
	public bool allowHorizontalScale()
	{
		return _allowHorizontalScale;
	}
	public void setAllowHorizontalScale(bool allowHorizontalScale)
	{
		_allowHorizontalScale = allowHorizontalScale;
	}
	public CGSize RealRepetitionSize {
		get{return realRepetitionSize();}
	}
	public CGSize realRepetitionSize()
	{
		return _realReps;
	}

	public virtual object initWithFramedSprite(FramedSprite framedSprite)
	{
		if((FramedSpriteTile)init() != null)
		{
			_framedSprite = framedSprite;
			_allowVerticalScale = false;
			_allowHorizontalScale = false;
		}
		return this;
	}
	public override object init()
	{
		if (base.init() != null)
		{
			_allowVerticalScale = _allowHorizontalScale = false;
			RepetitionSize = new CGSize(1, 1);
			this.AnchorPoint = CGPoint.Zero;
		}
		return this;
	}
	public CGSize repetitionSize()
	{
		return _repetition;
	}
	/// <summary>
	/// Reads the scale flags when called, so the flags must be set before the repetition. On a
	/// scaled axis the count becomes a stretch factor and one quad is written: size 3.75×1 with
	/// horizontal scaling gives real reps 1×1 and scale 3.75×1.
	/// </summary>
	public void setRepetitionSize(CGSize size)
	{
		_repetition = size;
		_realReps = _repetition;
		
		_scales = new CGSize(1, 1);
		if (_allowVerticalScale)
		{
			_scales.height = _realReps.height;
			_realReps.height = 1;
		}
		if (_allowHorizontalScale)
		{
			_scales.width = _realReps.width;
			_realReps.width = 1;
		}
	}
	
	/// <summary>
	/// Each copy is offset from the tile position in steps of the content size, and the right and
	/// top edges extend by the rect size times the scale. The return value is the number of quads
	/// written, so the caller can advance the index.
	/// </summary>
	public int populateAtlas(CCTextureAtlas atlas, int index)
	{
		int count = 0;
		for (int i = 0; i < _realReps.width; i++)
		{
			for (int j = 0; j < _realReps.height; j++)
			{
				CGPoint p = new CGPoint(this.contentSize_.width * i, this.contentSize_.height * j);
				
				this.quad_ .tl.vertices.x = this.quad_.bl.vertices.x = p.x + this.position_.x;
				this.quad_ .tr.vertices.x = this.quad_.br.vertices.x = p.x+ this.position_.x + this.rect_.size.width * _scales.width;
				this.quad_.bl.vertices.y = this.quad_.br.vertices.y = p.y+ this.position_.y;
				this.quad_ .tl.vertices.y = this.quad_ .tr.vertices.y = p.y+ this.position_ .y+ this.rect_ .size .height * _scales.height;
				
				// quad_ also holds the colour CCSprite keeps for this sprite, so each rewrite
				// carries the current colour and opacity into the atlas.
				atlas.updateQuad(ref quad_, (uint)(index + count));
				
				count++;
			}
		}
		
		_startIndex = index;
		
		return count;
	}
	
	/// <summary>
	/// After the base sprite updates its quad, the tile rewrites its slots from _startIndex so the
	/// atlas shows the change.
	/// </summary>
	public override void setColor (ccColor3B color)
	{
		base.setColor (color);
		if(_framedSprite != null)
		{
			populateAtlas(_framedSprite.Atlas, _startIndex);
		}
	}
		
	public override void setOpacity (byte anOpacity)
	{
		base.setOpacity (anOpacity);
		if(_framedSprite != null)
		{
			populateAtlas(_framedSprite.Atlas, _startIndex);
		}
	}
}

/// <summary>
/// Holds the nine tiles in _placeSprites[h,v], with h running 0–2 from left to right and v running
/// 0–2 from bottom to top. All nine write into one atlas.
/// </summary>
public class FramedSprite : CCNode, CCRGBAProtocol
{
	protected CCTextureAtlas _atlas;
	protected int _frameCount;
	protected ccColor3B _color;
	protected byte _opacity;
	
	protected bool _allowVerticalScale;
	protected bool _allowHorizontalScale;
	
	private FramedSpriteTile[,] _placeSprites = new FramedSpriteTile[3,3];
	
	public ccColor3B Color {
		get{return color();}
		set{setColor(value);}
	}
	public ccColor3B color()
	{
		return _color;
	}
	public byte Opacity {
		get{return opacity();}
		set{setOpacity(value);}
	}
	public byte opacity()
	{
		return _opacity;
	}
	public CCTextureAtlas Atlas {
		get{return atlas();}
	}
	public CCTextureAtlas atlas()
	{
		return _atlas;
	}

	/// <summary>
	/// Forwards to every tile, and each tile rewrites its quads, so this needs the tiles that
	/// initWithDictionary creates.
	/// </summary>
	public void setColor (ccColor3B color)
	{
		_color = color;
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				_placeSprites[i,j].Color = _color;
			}
		}
	}
	public void setOpacity (byte anOpacity)
	{
		_opacity = anOpacity;
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
		_placeSprites[i,j].Opacity  = _opacity;
			}
		}	}

	/// <summary>
	/// Maps h 0/1/2 to Left/Mid/Right and v 0/1/2 to Bottom/Mid/Top; other values fall back to Left
	/// and Top. For example, (0,2) gives "Top_Left", the key used in descriptions and frame names.
	/// </summary>
	public static string placeToString(int h, int v)
	{
		string x = "Left";
		string y;
		
		switch(h)
		{
		case 1:
			x = "Mid";
			break;
		case 2:
			x = "Right";
			break;
		}
		
		y = "Top";
		switch(v)
		{
		case 1:
			y = "Mid";
			break;
		case 0:
			y = "Bottom";
			break;
		}

		return	NSString.stringWithFormat("%@_%@",y,x);
	}

	public static object framedSpriteWithContentsOfFile(string file)
	{
		return new FramedSprite().initWithContentsOfFile(file).autorelease();
	}

	public static object framedSpriteWithDictionary(NSDictionary dictionary)
	{
		return new FramedSprite().initWithDictionary(dictionary).autorelease();
	}

	/// <summary>
	/// Loads the plist of that name from the main bundle and builds from it directly, without the
	/// UniqueImage slicing that FramedSpriteCache applies.
	/// </summary>
	public virtual object initWithContentsOfFile(string file)
	{
		if(base.init() != null)
		{
			var path =	NSBundle.mainBundle().pathForResource(file, "plist", null);
			var dictionary =	NSDictionary.dictionaryWithContentsOfFile(path);
			return	initWithDictionary(dictionary);
		}
		return this;
	}
	/// <summary>
	/// Expects "texture" (a png base name) and one dictionary per place key, each with spriteFrame,
	/// flipX and flipY. Those frames must already be in the shared sprite frame cache. The optional
	/// scaleHorizontal and scaleVertical keys enable stretching.
	/// </summary>
	public virtual object initWithDictionary(NSDictionary dictionary)
	{                				
		if (base.init() != null)
		{
			var texture	= (string)dictionary.objectForKey<object>("texture");
			
			var pathToBundle =	ResourceManager.sSharedResourcePath(NSString.stringByAppendingString(texture,".png"));
			var aTexture2D =	CCTextureCache.sharedTextureCache().addImage(pathToBundle);
			
			// Capacity 9 is only a start; requestSize resizes the atlas to the real quad count.
			_atlas = (CCTextureAtlas)new CCTextureAtlas().initWithTexture(aTexture2D, 9);
			
			_color = new ccColor3B(255,255,255);
			_opacity = 255;
			_allowVerticalScale = false;
			_allowHorizontalScale= false;
			
			var horScale = dictionary.objectForKey<object>("scaleHorizontal");
			var verScale = dictionary.objectForKey<object>("scaleVertical");
			
			if(horScale != null)
			{
				_allowHorizontalScale = horScale.boolValue();
			}
			if(verScale != null)
			{
				_allowVerticalScale = verScale.boolValue();
			}			
			
			// This texture name forces stretching on both axes whatever the dictionary flags say.
			if(texture == "FramedSpriteSmall")
			{
				_allowHorizontalScale = _allowVerticalScale = true;
			}
			
			for(int i = 0; i < 3; i++)
			{
				for(int j = 0; j < 3; j++)
				{
					var place = FramedSprite.placeToString(i, j);
					
					var placeDic = (NSDictionary)dictionary.objectForKey<object>(place);
					
					var spriteFrame = placeDic.objectForKey<object>("spriteFrame");
					var frame =	CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName((string)spriteFrame);
					
					var flipX	=placeDic.objectForKey<object>("flipX");
					var fX =	flipX.boolValue();
					var flipY	=placeDic.objectForKey<object>("flipY");
					var fY =	flipY.boolValue();
					
					// Each tile gets this sprite as owner so its colour and opacity changes can
					// rewrite the shared atlas.
					_placeSprites[i,j] = (FramedSpriteTile)new FramedSpriteTile().initWithFramedSprite(this);
					_placeSprites[i,j].setDisplayFrame(frame);
					_placeSprites[i,j].FlipX = fX;
					_placeSprites[i,j].FlipY = fY;
				}
			}
			
			// Only the middle column stretches horizontally and only the middle row vertically;
			// corners keep their size. The flags take effect at the next RepetitionSize
			// assignment, which requestSize makes.
			_placeSprites[1,0].AllowHorizontalScale = _placeSprites[1,1].AllowHorizontalScale = _placeSprites[1,2].AllowHorizontalScale = _allowHorizontalScale;
			_placeSprites[0,1].AllowVerticalScale = _placeSprites[1,1].AllowVerticalScale = _placeSprites[2,1].AllowVerticalScale = _allowVerticalScale;
		}
		return this;
	}

	public override void dealloc()
	{
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				(_placeSprites[i,j]).release();
			}
		}
		
		_atlas.release();
		base.dealloc();
	}
	
	/// <summary>
	/// Turns a length into a whole count of unit-sized pieces. Preference 0 floors, 1 rounds to
	/// nearest, and 2 rounds up unless the excess is below about 0.02 units; any other value
	/// truncates coord without dividing. With unit 8 and coord 30, the three preferences give 3, 4
	/// and 4. Negative lengths are mirrored, so -30 with preference 0 gives -3.
	/// </summary>
	public int calAproximatedSize(float coord, int preference, float unit)
	{
		if(coord < 0)
		{
			return -calAproximatedSize(-coord, preference, unit);
		}
		
		
		switch(preference)
		{
		case 0:
			return (int)(coord/unit);
		case 1:
			return (int)(coord/unit + 0.5f);
		case 2:
			return (int)(coord/unit + 0.98f);
		default:
			return (int)coord;
		}
	}
	
	/// <summary>
	/// Fits the frame to a requested size and returns the size actually used, which also becomes
	/// ContentSize. Corner [0,0] sets the left and bottom sizes, [2,0] and [0,2] the right and top,
	/// and the centre tile the repeat unit.
	/// </summary>
	public CGSize requestSize(CGSize request, int preference)
	{
		float middleW = _placeSprites[0,0].ContentSize.width;
		float mig = request.width - _placeSprites[2,0].ContentSize.width;
		// Space left for middle pieces. With corners 10 wide, a centre 8 wide and a request of 50,
		// the space is 30. Preference 0 then gives 3 pieces and a width of 10 + 24 + 10 = 44; with
		// horizontal scaling reqW is 3.75 and the width is exactly 50.
		float additionalW = mig - middleW;
		
		float repW = _placeSprites[1,1].ContentSize.width;
		
		float middleH = _placeSprites[0,0].ContentSize.height;
		float mig2 = request.height - _placeSprites[0,2].ContentSize.height;
		float additionalH = mig2 - middleH;
		
		float repH = _placeSprites[1,1].ContentSize.height;
		
		float reqW = calAproximatedSize(additionalW, preference, repW);
		float reqH = calAproximatedSize(additionalH, preference, repH);
		
		if(_allowHorizontalScale)
		{
			reqW = additionalW/repW;
		}
		if(_allowVerticalScale)
		{
			reqH = additionalH/repH;
		}
		
		// The negated test also catches NaN, such as 0/0 when both the space and the centre width
		// are zero, as well as requests smaller than the two corners.
		if(!(reqW >= 0))
		{
			reqW = 0;
		}
		
		if(!(reqH >= 0))
		{
			reqH = 0;
		}
		
		float ww = middleW + reqW * repW;
		float hh = middleH + reqH * repH;
		
		var newRequest = new CGSize(ww + _placeSprites[2,0].ContentSize.width, hh + _placeSprites[0,2].ContentSize.height);
		this.ContentSize = newRequest;
		
		CGPoint pivot = CGPoint.Zero;
		// Every tile is shifted by the offset Utils.computeOffsetIfOddSize returns for this size
		// and anchor point.
		pivot = ccpSub(pivot, Utils.computeOffsetIfOddSize(newRequest, this.anchorPoint_));
		_placeSprites[0,0].Position = ccpAdd(CGPoint.Zero, pivot);

		_placeSprites[1,0].Position = ccpAdd(new CGPoint(middleW, 0), pivot);
		// Each RepetitionSize assignment recomputes that tile's real counts and stretch from its
		// scale flags.
		_placeSprites[1,0].RepetitionSize = new CGSize(reqW, 1);
		_placeSprites[2,0].Position = ccpAdd(new CGPoint(ww, 0), pivot);
		
		_placeSprites[0,1].Position =  ccpAdd(new CGPoint(0, middleH), pivot);
		_placeSprites[0,1].RepetitionSize = new CGSize(1, reqH);
		_placeSprites[1,1].Position =  ccpAdd(new CGPoint(middleW, middleH), pivot);
		_placeSprites[1,1].RepetitionSize = new CGSize(reqW, reqH);
		_placeSprites[2,1].Position =  ccpAdd(new CGPoint(ww, middleH), pivot);
		_placeSprites[2,1].RepetitionSize = new CGSize(1, reqH);
		
		_placeSprites[0,2].Position =  ccpAdd(new CGPoint(0, hh), pivot);
		_placeSprites[1,2].Position =  ccpAdd(new CGPoint(middleW, hh), pivot);
		_placeSprites[1,2].RepetitionSize = new CGSize(reqW, 1);
		_placeSprites[2,2].Position =  ccpAdd(new CGPoint(ww, hh), pivot);
		
		// Scaled axes count once, so a 3×4 centre adds 12 quads without scaling and 1 with it.
		_frameCount = 0;
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				_frameCount += (int)(_placeSprites[i,j].RealRepetitionSize.width*_placeSprites[i,j].RealRepetitionSize.height);
			}
		}
		
		// The atlas is emptied and sized to the exact quad count. Each tile then writes its run at
		// the running index, which becomes that tile's _startIndex for later rewrites.
		_atlas.removeAllQuads();
		_atlas.resizeCapacity((uint)_frameCount);
		int recount = 0;
		
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				recount += _placeSprites[i,j].populateAtlas(_atlas, recount);
			}
		}
		
		return newRequest;
	}
	
	/// <summary>
	/// Predicts the total size for given middle repetition counts without changing any state.
	/// Negative counts become 0.1, which preference 0 or 1 turns into 0 pieces and preference 2
	/// into 1. Counts are rounded even on stretchable axes, unlike in requestSize.
	/// </summary>
	public CGSize calcSizeForRepetition(CGSize repetitionSize, int preference)
	{
		if (repetitionSize.width < 0)
			repetitionSize.width = 0.1f;
		
		if (repetitionSize.height < 0)
			repetitionSize.height = 0.1f;
		
		float middleW = _placeSprites[0,0].ContentSize.width;
		float middleH = _placeSprites[0,0].ContentSize.height;
		
		
		// Rounded repetition count times the middle tile size.
		float outW = middleW + calAproximatedSize(repetitionSize.width, preference, 1) * _placeSprites[1,1].ContentSize.width;
		float outH = middleH + calAproximatedSize(repetitionSize.height, preference, 1) * _placeSprites[1,1].ContentSize.height;
		
		return new CGSize(outW + _placeSprites[2,0].ContentSize.width, outH + _placeSprites[0,2].ContentSize.height);
	}
	
	/// <summary>
	/// Renders in one call all the quads the tiles wrote into the atlas.
	/// </summary>
	public override void draw()
	{
		_atlas.drawQuads();
	}

	public CCTexture2D texture()
	{
		return _atlas.Texture;
	}
	
	/// <summary>
	/// Same order as a normal node visit: children with negative z, then the atlas, then the other
	/// children. Each child group is drawn inside its own matrix push, after a translation by the
	/// anchor point in pixels.
	/// </summary>
	public override void visit ()
	{
		// quick return if not visible. children won't be drawn.
		if (!this.visible_) {
		    return;
		}

		NSObject.glPushMatrix ();

		this.transform ();
		if (this.children_ != null) {
		    NSMutableArray<CCNode> ary = this.children_;
		    int i = 0;
	
		    // draw children zOrder < 0
		    NSMutableArray<CCNode> childrenArray = ary;
		    int nArrayLen = childrenArray.Count;

		    NSObject.glPushMatrix();

		    NSObject.glTranslatef(this.anchorPointInPixels_.x, this.anchorPointInPixels_.y, 0);

		    for (; i < nArrayLen; i++)
		    {
		        CCNode child = childrenArray.objectAtIndex (i); 
		        // i carries over into the second loop, which starts at the first child whose
		        // zOrder is 0 or more; the split assumes children are ordered by z.
		        if (child.zOrder () >= 0) {
		            break;
		        }
		        child.visit ();
		    }
					NSObject.glPopMatrix();

		    // self draw
		    this.draw ();
	
		    // draw children zOrder >= 0
		    NSObject.glPushMatrix();
	
		    NSObject.glTranslatef(this.anchorPointInPixels_.x, this.anchorPointInPixels_.y, 0);

		    for (; i < nArrayLen; i++)
		    {
		        CCNode child = childrenArray.objectAtIndex (i);
		        child.visit ();
		    }
			
		    NSObject.glPopMatrix();
	
		} else {
		    this.draw ();
		}

		NSObject.glPopMatrix ();
                
	}
}

/// <summary>
/// Singleton that keeps each processed plist description by name. Every request builds a new
/// FramedSprite from the stored dictionary.
/// </summary>
public class FramedSpriteCache : NSObject
{
	
	protected NSMutableDictionary _framedSpritesDescriptions;
	
	static FramedSpriteCache	_cache;
	
	public static FramedSpriteCache sharedFramedSpriteCache()
	{
		if (_cache == null)
		{
			_cache =	(FramedSpriteCache)new FramedSpriteCache().init();
		}
		return _cache;
	}
	/// <summary>
	/// Releases the singleton. The next sharedFramedSpriteCache call creates an empty one, so
	/// descriptions load again from their plists.
	/// </summary>
	public static void clearCache()
	{
		if(_cache !=	null)
		{
			_cache.release();
			_cache	= null;
		} 
	}

	public override object init()
	{
		if(base.init() != null)
		{
			_framedSpritesDescriptions	=	new NSMutableDictionary().initWithCapacity(10);
		}
		return this;
	}    

	public override void dealloc()
	{
		_framedSpritesDescriptions.release ();
		
		base.dealloc();
	}

	#region loader stuff
	
	private const string UNIQUE_IMAGE = "UniqueImage";
	private const string SOURCE_FRAME = "Source_Frame";
	
	private const string X_Left = "X_Left";
	private const string X_Right = "X_Right";
	private const string Y_BOTTOM = "Y_Bottom";
	private const string Y_Top = "Y_Top";
	
	/// <summary>
	/// Without a UniqueImage entry the description is returned as is. With one, the named source
	/// frame is cut into a 3×3 grid at the inner insets. Each piece is registered in the shared
	/// sprite frame cache as FramedSprite_&lt;name&gt;_&lt;place&gt;, and the returned copy gets
	/// place dictionaries that point to those names with no flips.
	/// </summary>
	public NSDictionary processDictionary(NSDictionary desc, string name)
	{
		var inner = (NSDictionary)desc.objectForKey<object>(UNIQUE_IMAGE);
		if(inner == null)
		{
			return desc;
		}
		
		var returning = NSMutableDictionary.dictionaryWithDictionary(desc);
		returning.removeObjectForKey(UNIQUE_IMAGE);
		
		
		var texture = (string)desc.objectForKey<object>("texture");
		
		var pathToBundle =	ResourceManager.sSharedResourcePath(NSString.stringByAppendingString(texture,".png"));
		var aTexture2D =	CCTextureCache.sharedTextureCache().addImage(pathToBundle);
		
		// Insets are measured from the source frame's origin and multiplied by @global.IPTL().
		float inXL = inner.objectForKey<object>(X_Left).floatValue() * @global.IPTL();
		float inXR = inner.objectForKey<object>(X_Right).floatValue() * @global.IPTL();
		float inYB = inner.objectForKey<object>(Y_BOTTOM).floatValue() * @global.IPTL();
		float inYT = inner.objectForKey<object>(Y_Top).floatValue() * @global.IPTL();
		
		var srcFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName((string)inner.objectForKey<object>(SOURCE_FRAME));
		
		float[] x = new float[4];
		float[] y = new float[4];
		
		// Boundaries are the origin, the first inset, the second inset and the full size. A
		// 30-wide frame with insets 10 and 20 gives three columns 10 wide.
		x[0] = srcFrame.Rect.origin.x;
		x[1] = x[0] + inXL;
		x[2] = x[0] + inXR;
		x[3] = x[0] + srcFrame.Rect.size.width;
		
		y[0] = srcFrame.Rect.origin.y;
		y[1] = y[0] + inYB;
		y[2] = y[0] + inYT;
		y[3] = y[0] + srcFrame.Rect.size.height;
		
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j ++)
			{
				var place = FramedSprite.placeToString(i, j);
				
				var placeDic = NSMutableDictionary.dictionary();
				
				var frameName = NSString.stringWithFormat("FramedSprite_%@_%@", name, place);
          		placeDic.setObject(frameName, "spriteFrame");
				placeDic.setObject(NSNumber.numberWithBool(false), "flipX");
				placeDic.setObject(NSNumber.numberWithBool(false), "flipY");

                returning.setObject(placeDic, place);

				var point = new CGPoint(x[i],y[j]);
				var size =  new CGSize(x[i+1] - x[i], y[j+1] - y[j]);
				var frame = (CCSpriteFrame)CCSpriteFrame.frameWithTexture(aTexture2D, new CGRect(point.x, point.y, size.width, size.height), false, CGPoint.Zero, size);

				// The piece cut at texture row j is registered under the mirrored place v = 2 - j,
				// because sprite frame rects count y down from the image top while v counts up
				// from the bottom. Row 0 of the texture thus becomes the Top pieces.
				place = FramedSprite.placeToString(i, 3-j-1);
				frameName = NSString.stringWithFormat("FramedSprite_%@_%@", name, place);

			 	CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(frame, frameName);
			}
		}
			
		return returning;
	}

	public static FramedSprite sFramedSpriteWithName(string name)
	{
		return sharedFramedSpriteCache().framedSpriteWithName(name);
	}

	/// <summary>
	/// On the first request the plist is read and processed, which registers any sliced frames
	/// before FramedSprite looks them up; later requests reuse the stored dictionary.
	/// </summary>
	public FramedSprite framedSpriteWithName(string name)
	{
		NSDictionary dictionary =	(NSDictionary)_framedSpritesDescriptions.objectForKey<object>(name);
		if(dictionary == null)
		{
			var path =	NSBundle.mainBundle().pathForResource(name, "plist", null);
			dictionary =	NSDictionary.dictionaryWithContentsOfFile(path);
			
			dictionary = processDictionary(dictionary, name);
			_framedSpritesDescriptions.setObject(dictionary,name);
		}

        var sprite =    (FramedSprite)FramedSprite.framedSpriteWithDictionary(dictionary);
		
		return	sprite;
	}
	
	#endregion
}
