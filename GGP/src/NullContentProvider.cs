/*
 * Builds message-box content from dictionaries and draws it with cocos2d.
 * ContentDescription.factoryAllocWithData picks a subclass from the "content" key. initFromData
 * reads the shared keys (offset, tag) and then each type's own keys, sets the colours, measures a
 * minimum size and adds the offset margin. renderTo later creates a fresh node inside a rect, and
 * setSelected recolours that node. Text types pass every string through the shared content
 * provider with the description's tag. MessageBoxSectionDescription lets sections render any
 * content through renderContent without knowing its concrete type.
 */
using System;
using Cocos2D;

/// <summary>
/// Content provider that returns every format string unchanged, whatever the tag.
/// </summary>
public class NullContentProvider : NSObject, ContentProviderProtocol
	{
		#region ContentProviderProtocol implementation
		/// <summary>
		/// Virtual, so a subclass can translate by tag. Here the tag is ignored and the same
		/// reference comes back.
		/// </summary>
		public virtual string stringContentFormat (string format, int tag)
		{
			return format;
		}
		#endregion
	}

    /// <summary>
    /// Base of the data-driven message-box content types. Subclasses are picked by name in
    /// factoryAllocWithData and must override renderTo(rect, node), because the base version
    /// returns null.
    /// </summary>
    public class ContentDescription : NSObject
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected CGSize _minSize;
                /// <summary>
                /// Forwards to minSize/setMinSize. After initFromData the value already includes
                /// the offset margin, so assigning it replaces that merged size.
                /// </summary>
                public CGSize MinSize
				{ get{ return minSize (); } set { setMinSize (value); } }

                /// <summary>
                /// Zero unless offsetX or offsetY is present. add and the TrueType renderTo shift
                /// the node by it.
                /// </summary>
                protected CGPoint _offset;
                protected ccColor3B _normalColor;
        /// <summary>
        /// Read by setSelected when selected. initFromData starts it at global.HIGHLIGHT_COLOR.
        /// </summary>
        public ccColor3B HighlightColor
				{ get{ return highlightColor (); } set { setHighlightColor (value); } }

                protected ccColor3B _highlightColor;
                /// <summary>
                /// initFromData starts it at global.NORMAL_COLOR. The sprite-based types then
                /// overwrite it with white.
                /// </summary>
                public ccColor3B NormalColor
				{ get{ return normalColor (); } set { setNormalColor (value); } }
				

                /// <summary>
                /// Internal rather than protected, so the static translateFormat can read it from
                /// any ContentDescription passed in.
                /// </summary>
                internal int _tag;
        
                /**********************************/

                public CGSize minSize()
                {
                        return _minSize;
                }

                public void setMinSize(CGSize minSize)
                {
                        _minSize = minSize;
                }

                public ccColor3B highlightColor()
                {
                        return _highlightColor;
                }

                public void setHighlightColor(ccColor3B highlightColor)
                {
                        _highlightColor = highlightColor;
                }

                public ccColor3B normalColor()
                {
                        return _normalColor;
                }

                public void setNormalColor(ccColor3B normalColor)
                {
                        _normalColor = normalColor;
                }

                /// <summary>
                /// Subclasses call this first and then return null when their own required keys are
                /// missing. The factories return whatever the override returns.
                /// </summary>
                public virtual Object initFromData(NSDictionary data)
                {
                        if (init() != null)
                        {
                                _offset = CGPoint.Zero;

                                // The value is cast to NSObject and then NSNumber, so offsetX,
                                // offsetY and tag must be numbers when present.
                                NSObject obj = (NSObject)data.objectForKey<object>("offsetX");
                                if (obj != null)
                                {
                                        // Offsets are stored in data units and scaled by
                                        // CONVERSION_FACTOR. A missing key leaves that axis at 0.
                                        _offset.x = ((NSNumber)obj).floatValue() * global.CONVERSION_FACTOR;
                                }
                                obj = (NSObject)data.objectForKey<object>("offsetY");
                                if (obj != null)
                                {
                                        _offset.y = ((NSNumber)obj).floatValue() * global.CONVERSION_FACTOR;
                                }

                                // Colours and tag are reset on every init, so values from an
                                // earlier init never carry over.
                                _normalColor = global.NORMAL_COLOR;
                                _highlightColor = global.HIGHLIGHT_COLOR;
                                _tag = 0;

                                // The tag defaults to 0. It is applied to rendered nodes and
                                // passed to the content provider when text is translated.
                                obj = (NSObject)data.objectForKey<object>("tag");
                                if (obj != null)
                                {
                                        _tag = ((NSNumber)obj).intValue();
                                }
                        }

                        return this;
                }

                /// <summary>
                /// Resolves the name to a type, allocates it and runs initFromData. The resolved
                /// type must derive from ContentDescription, because the "as" cast gives null
                /// otherwise and the following call would fail.
                /// </summary>
                public static Object factoryAllocFullName(string fullName, NSDictionary data)
                {
                        Type cls = NSObject.NSClassFromString(fullName);

                        // An unknown class name gives null rather than an exception.
                        if (cls == null)
                        {
                                return null;
                        }

                        return (cls.alloc() as ContentDescription).initFromData(data);
                }

                public static Object factoryAllocWithData(NSDictionary data)
                {
                        // The value is cast to string, so "content" must hold a string if it is
                        // present.
                        string content = (string)data.objectForKey<object>("content");
                        if (content != null)
                        {
                                // "content" names the class. For example, "Sprite" creates
                                // ContentSpriteDescription. A missing "content" key returns null.
                                return ContentDescription.factoryAllocFullName(
                                        NSString.stringWithFormat("Content%@Description", content), data);
                        }

                        return null;
                }

                /// <summary>
                /// renderTo(rect, node, size) scales whatever this returns, so that path needs an
                /// override that returns a node.
                /// </summary>
                public virtual CCNode renderTo(CGRect rect, CCNode node)
                {
                        return null;
                }

                public virtual CCNode renderTo(CGRect rect, CCNode node, CGSize size)
                {
                        // Stretches the rendered node to the requested size on each axis. For
                        // example, content 100 wide with a requested width of 50 gets ScaleX 0.5.
                        // This needs a non-null node with non-zero content size.
                        CCNode contentNode = renderTo(rect, node);
                        contentNode.ScaleX = size.width / contentNode.ContentSize.width;
                        contentNode.ScaleY = size.height / contentNode.ContentSize.height;
                        return contentNode;
                }

                /// <summary>
                /// Shared by the bitmap-font, sprite, sprite-frame and framed-sprite renderers. The
                /// TrueType text type positions its own container instead.
                /// </summary>
                public void add(CCNode node, CCNode parent, CGRect rect)
                {
                        node.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        // Centres the node in the rect, with the rect origin at its top-left and y
                        // growing upward. x is rounded by +0.5 and truncation, while y is only
                        // truncated. For example, origin x 10, width 21 and offset 0 give x =
                        // (int)21.0 = 21.
                        node.Position = new CGPoint((float)((int)(rect.origin.x + 0.5f + _offset.x + rect.size.width * 0.5f)),
                                                    (float)((int)(rect.origin.y + _offset.y - rect.size.height * 0.5f)));
                        // The node carries the description's tag, so the parent can find it by tag
                        // later.
                        node.Tag = _tag;
                        parent.addChild(node);
                }

                /// <summary>
                /// Only chooses between the two stored colours. The actual recolouring is done by
                /// the virtual setColor, so for a type that does not override it, selection changes
                /// nothing.
                /// </summary>
                public void setSelected(CCNode toChange, Boolean isSelected)
                {
                        if (isSelected)
                        {
                                this.setColor(toChange, this._highlightColor);
                        }
                        else
                        {
                                this.setColor(toChange, this._normalColor);
                        }
                }

                /// <summary>
                /// Each override casts toChange to the node type its own renderTo creates, so pass
                /// the node that renderTo returned.
                /// </summary>
                public virtual void setColor(CCNode toChange, ccColor3B color) {}

                /// <summary>
                /// Grows the minimum size by twice each absolute offset, so shifting either way
                /// still fits. For example, width 40 with offsetX -5 becomes 50. Call it once,
                /// after _minSize is measured; each extra call adds the margin again.
                /// </summary>
                public void mergeMinSizeAndOffset()
                {
                        _minSize.width += StdC.fabsf(_offset.x) * 2;
                        _minSize.height += StdC.fabsf(_offset.y) * 2;
                }
        }

    /// <summary>
    /// Adds text reading on top of the base keys. Subclasses call readText(data) in their
    /// initFromData, and it fills both _text and _textLines.
    /// </summary>
    public class ContentTextDescription : ContentDescription
        {
                /// <summary>
                /// The full translated text, with multiline entries joined by "\n". Retained in
                /// readText(data) and released in dealloc.
                /// </summary>
                protected string _text;
                /// <summary>
                /// One entry per translated line, or a single entry for a plain "text" value. The
                /// TrueType type measures and draws from this list.
                /// </summary>
                protected NSArray _textLines;
                public string text() { return _text; }

        /// <summary>
        /// Every string goes through the provider held by the shared MessageBoxDescriptionCache,
        /// with the description's tag. If that provider is a NullContentProvider, the text comes
        /// back unchanged.
        /// </summary>
        public static string translateFormat(string format, ContentDescription desc)
        {
                return MessageBoxDescriptionCache.sharedMessageBoxDescriptionCache().contentProvider().stringContentFormat(format, desc._tag);
        }

        /// <summary>
        /// For example, multiline ["A", "B"] with an unchanged provider returns "A\nB", while a
        /// "text" value of "Hi" returns "Hi".
        /// </summary>
        public static string readText(NSDictionary @params, ContentDescription desc)
        {
            string aString = null;
            // "text" takes priority; "multiline" is read only when "text" is absent.
            string nsString = (string)@params.objectForKey<object>("text");
            if (nsString != null)
            {
                aString = nsString;
                aString = translateFormat(aString, desc);
                return aString;
            }
            NSObject multiline = (NSObject)@params.objectForKey<object>("multiline");
            NSArray lines = (NSArray)multiline;
            aString = null;
            if (lines != null)
            {
                // Each line is translated separately and then joined with "\n". No lines, or
                // neither key, gives null.
                foreach (string line in lines)
                {
                    string lineCopy = translateFormat(line, desc);
                    if (aString == null)
                    {
                        aString = lineCopy;
                    }
                    else
                    {
                        aString = NSString.stringWithFormat("%@\n%@", aString, lineCopy);
                    }
                }
            }

            return aString;

        }


        /// <summary>
        /// Same result as the two-argument readText, but also appends the translated pieces to the
        /// array. For example, multiline ["A", "B"] appends "A" and "B" and returns "A\nB".
        /// </summary>
        public static string readText(NSDictionary @params, NSMutableArray array, ContentDescription desc)
        {
            string aString = null;
            string multiline = (string)@params.objectForKey<object>("text");
            if (multiline != null)
            {
                aString = multiline;
                aString = translateFormat(aString, desc);
                // A single "text" value is added to the array as one entry, even if it contains
                // newlines.
                array.addObject(aString);
                return aString;
            }
            NSObject linesObj = (NSObject)@params.objectForKey<object>("multiline");
            NSArray lines = (NSArray)linesObj;
            aString = null;
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    string lineCopy = translateFormat(line, desc);
                    if (aString == null)
                    {
                        aString = lineCopy;
                    }
                    else
                    {
                        aString = NSString.stringWithFormat("%@\n%@", aString, lineCopy);
                    }

                    // Each translated line is added to the array as well as to the joined string.
                    array.addObject(lineCopy);
                }
            }

            return aString;
        }

        /// <summary>
        /// Returns false when there is no text. _textLines is replaced even then.
        /// </summary>
        public Boolean readText(NSDictionary data)
        {
            // The previous line list is released before a new one is built, so a repeated call
            // does not keep the old array.
            if (_textLines != null)
            {
                _textLines.release();
            }
            // A fresh array is used on every call, so lines never accumulate across reads.
            NSMutableArray textLines = new NSMutableArray().init();
            _text = readText(data, textLines, this);
            _textLines = textLines;
            // The text is retained only when present. When this returns false, _text is null, and
            // the subclasses' initFromData then returns null.
            if (_text != null)
            {
                _text.retain();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases what readText(data) retained. The list goes through SAFE_RELEASE_VAR, which
        /// takes the field by reference.
        /// </summary>
        public override void dealloc()
        {
                _text.release();
                global.SAFE_RELEASE_VAR(ref _textLines, false);
                base.dealloc();
        }
}

    /// <summary>
    /// Draws each line as its own CCLabelTTF inside a container node. Needs "text" or "multiline",
    /// plus "font" and "fontSize"; if any is missing, initFromData returns null.
    /// </summary>
    public class ContentTTTextDescription : ContentTextDescription
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected string _font;
                /// <summary>
                /// Already multiplied by CONVERSION_FACTOR, and used both for measuring and for
                /// drawing so that the two agree.
                /// </summary>
                protected float _fontSize;
                /// <summary>
                /// Size of the text block without the offset margin. renderTo uses its height to
                /// centre the lines.
                /// </summary>
                protected CGSize _originalMinSize;
        
                /**********************************/

                public override Object initFromData(NSDictionary data)
                {
                        if (base.initFromData(data) != null)
                        {
                                if (!readText(data))
                                {
                                        return null;
                                }

                                string font = (string)data.objectForKey<object>("font");
                                NSObject fontSize = (NSObject)data.objectForKey<object>("fontSize");
                                if (font == null || fontSize == null)
                                {
                                        return null;
                                }

                                // The data's font name is mapped through Manager. The mapped name
                                // is retained here and released in dealloc.
                                string realFont = Manager.sharedManager().getRealFontName(font);

                                _font = realFont.retain();
                                _fontSize = ((NSNumber)fontSize).floatValue() * global.CONVERSION_FACTOR;

                                // The minimum height is the sum of the line heights, and the
                                // minimum width is the widest line. Each line is measured with a
                                // temporary label at the scaled font size.
                                string currentFont = _font;
                                if (_textLines != null)
                                {
			                                CCLabelTTF lineLabel;
	                                        foreach (string line in _textLines)
	                                        {
	                                            lineLabel = CCLabelTTF.labelWithString(line, currentFont, _fontSize);
	                                            _minSize.height += lineLabel.ContentSize.height;
	                                            if (_minSize.width < lineLabel.ContentSize.width)
	                                            {
	                                                _minSize.width = lineLabel.ContentSize.width;
	                                            }
	                                        }
		                }

				// Kept before the offset margin is merged in.
				_originalMinSize = _minSize;

                                // Called after _originalMinSize is saved, so only _minSize gets
                                // the offset margin.
                                mergeMinSizeAndOffset();
                        }

                        return this;
                }

                public override void dealloc()
                {
                        _font.release();
                        base.dealloc();
                }

                public override CCNode renderTo(CGRect rect, CCNode node)
                {
                        // A new container is made on every call, and all line labels become its
                        // children, so setColor can walk them.
                        CCNode container = (CCNode)CCNode.node();
                        container.Tag = _tag;
                        node.addChild(container);
                        // Positions the container so the block of lines is vertically centred in
                        // the rect. Lines then stack downward from y 0.
                        container.Position = new CGPoint(rect.origin.x + _offset.x + rect.size.width * 0.5f, rect.origin.y + _offset.y - rect.size.height * 0.5f + _originalMinSize.height * 0.5f);
                        // For example, a rect at origin (0,100) sized 200 by 60, no offset and a
                        // 40-high block put the container at (100,90). The lines then span 90 down
                        // to 50, centred on the rect centre at 70. rect is not read after this
                        // line.
                        rect.origin = CGPoint.Zero;

                        // align all the lines to be centered
                        
                        float heightOffset = 0;

                        string currentFont = _font;
                        if (_textLines != null)
                        {
                        CCLabelTTF lineLabel;
                            foreach (string line in _textLines)
                            {
                                lineLabel = CCLabelTTF.labelWithString(line, currentFont, _fontSize);
                                // Lines are anchored top-centre, so each is horizontally centred
                                // and placed right under the previous one.
                                lineLabel.AnchorPoint = new CGPoint(0.5f, 1);
                                // Lines start in the normal colour. Selection recolours them later
                                // through setColor.
                                lineLabel.Color = (_normalColor);
                                lineLabel.Position = new CGPoint(0, heightOffset);
	                            container.addChild(lineLabel);

                                // heightOffset only decreases, so each line's top sits at the
                                // previous line's bottom.
                                heightOffset -= lineLabel.ContentSize.height;
                            }
                        }

                        return container;
                }

                public override void setColor(CCNode toChange, ccColor3B color)
                {
                        // Every child is cast to CCLabelTTF, so the container must hold only the
                        // labels renderTo added.
                        foreach (CCLabelTTF toColor in toChange.Children)
                        {
                                toColor.Color = color;
                        }
                }
        }

    /// <summary>
    /// Draws the whole text as a single CCLabelBMFont. Needs "text" or "multiline" plus "font";
    /// initFromData returns null without them.
    /// </summary>
    public class ContentBitmapFontTextDescription : ContentTextDescription
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected string _font;
                /**********************************/

                public override Object initFromData(NSDictionary data)
                {
                        if (base.initFromData(data) != null)
                        {
                                if (!readText(data))
                                {
                                        return null;
                                }

                                string nsfont = (string)data.objectForKey<object>("font");
                                if (nsfont == null)
                                {
                                        return null;
                                }

                                // ".fnt" is appended to the font name before the path is resolved.
                                // The resolved path is retained and released in dealloc.
                                _font = ResourceManager.sSharedResourcePath(nsfont + ".fnt").retain();

                                CCLabelBMFont bmLabel = (CCLabelBMFont)CCLabelBMFont.labelWithString(_text, _font);
                                // Measured as one label holding the full text, newlines included.
                                _minSize = bmLabel.ContentSize;

                                mergeMinSizeAndOffset();
                        }

                        return this;
                }

                public override void dealloc()
                {
                        _font.release();
                        base.dealloc();
                }

                public override CCNode renderTo(CGRect rect, CCNode node)
                {
                        // A new label is made on every call. add centres it, tags it and attaches
                        // it to node.
                        var labelBM = (CCLabelBMFont)(CCLabelBMFont.labelWithString(_text, _font));
                        add(labelBM, node, rect);
                        labelBM.Color =  _normalColor;
                        return labelBM;
                }

                public override void setColor(CCNode toChange, ccColor3B color)
                {
                        // Needs the label that renderTo returned, because the cast fails for any
                        // other node type.
                        CCLabelBMFont toColor = (CCLabelBMFont)toChange;
                        toColor.Color = color;
                }
        }

    /// <summary>
    /// The "image" key names a resource whose PNG path is stored. The minimum size is the texture's
    /// size plus the offset margin.
    /// </summary>
    public class ContentSpriteDescription : ContentDescription
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected string _image;
                /**********************************/

                public override Object initFromData(NSDictionary data)
                {
                        if (base.initFromData(data) != null)
                        {
                                string imageName = (string)data.objectForKey<object>("image");
                                if (imageName == null)
                                {
                                        return null;
                                }

                                // The resource is cast to ImageResource, so the name must refer to
                                // an image resource.
                                ImageResource resource = (ImageResource)ResourceManager.sharedResourceManager().getResource(imageName);
                                string image = resource.pathToPng();
                                _image = image.retain();
                                // Loading the texture through the shared cache gives the size
                                // here. renderTo later creates the sprite from the same path.
                                CCTexture2D texture = CCTextureCache.sharedTextureCache().addImage(image);
                                _minSize = texture.ContentSize;
                                mergeMinSizeAndOffset();
                                // White means the sprite is shown untinted, overriding the global
                                // normal colour.
                                _normalColor = new ccColor3B(255, 255, 255);
                        }

                        return this;
                }

                public override void dealloc()
                {
                        _image.release();
                        base.dealloc();
                }

                /// <summary>
                /// A new sprite is made on every call, untinted unless _normalColor was changed.
                /// </summary>
                public override CCNode renderTo(CGRect rect, CCNode node)
                {
                        CCSprite sprite = CCSprite.spriteWithFile(_image);
                        add(sprite, node, rect);
                        sprite.Color = _normalColor;
                        return sprite;
                }

                public override void setColor(CCNode toChange, ccColor3B color)
                {
                        CCSprite toColor = (CCSprite)toChange;
                        toColor.Color =  color;
                 }
        }

    /// <summary>
    /// Looks the "frame" name up in the shared sprite frame cache once, keeps the frame and builds
    /// sprites from it.
    /// </summary>
    public class ContentSpriteFrameDescription : ContentDescription
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected string _frameName;
                protected CCSpriteFrame _frame;
        
                /**********************************/

                public override Object initFromData(NSDictionary data)
                {
                        if (base.initFromData(data) != null)
                        {
                                string frameName = (string)data.objectForKey<object>("frame");
                                if (frameName == null)
                                {
                                        return null;
                                }

                                _frameName = ((string)frameName).retain();

                                // The name must already be registered in the shared sprite frame
                                // cache, because the lookup result is used directly.
                                _frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(_frameName).retain();

                                // The frame's rect size gives the minimum size before the offset
                                // margin is added.
                                _minSize = _frame.Rect.size;

                                mergeMinSizeAndOffset();
                                _normalColor = new ccColor3B(255, 255, 255);
                        }

                        return this;
                }

                public override void dealloc()
                {
                        _frameName.release();
                        base.dealloc();
                }

                public override CCNode renderTo(CGRect rect, CCNode node)
                {
                        // Every sprite shares the stored frame, so no new lookup happens while
                        // rendering.
                        CCSprite sprite = CCSprite.spriteWithSpriteFrame(_frame);
                        add(sprite, node, rect);
                        sprite.Color = _normalColor;
                        return sprite;
                }

                public override void setColor(CCNode toChange, ccColor3B color)
                {
                        CCSprite toColor = (CCSprite)toChange;
                        toColor.Color =  color;
                }
        }

    /// <summary>
    /// Gets a framed sprite by name from FramedSpriteCache and sizes it to "width" and "height".
    /// Needs "framedSprite"; initFromData returns null without it.
    /// </summary>
    public class ContentFramedSpriteDescription : ContentDescription
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected string _framedSprite;
                /// <summary>
                /// The requested size, already scaled. The unsized renderTo reuses it.
                /// </summary>
                protected CGSize _size;	
                /**********************************/

                public override Object initFromData(NSDictionary data)
                {
                        if (base.initFromData(data) != null)
                        {
                                string frameName = (string)data.objectForKey<object>("framedSprite");
                                if (frameName == null)
                                {
                                        return null;
                                }

                                _framedSprite = ((string)frameName).retain();

                                NSObject heightObj = (NSObject)data.objectForKey<object>("height");
                                NSObject widthObj = (NSObject)data.objectForKey<object>("width");

                                // Width and height are read and scaled by CONVERSION_FACTOR. The
                                // minimum size is whatever requestSize returns for them.
                                _size.height = ((NSNumber)heightObj).floatValue() * global.CONVERSION_FACTOR;
                                _size.width = ((NSNumber)widthObj).floatValue() * global.CONVERSION_FACTOR;

                                FramedSprite frame = FramedSpriteCache.sFramedSpriteWithName(_framedSprite);
                                // Uses the same requestSize arguments as the unsized renderTo, so
                                // the measured size matches what that render produces.
                                _minSize = frame.requestSize(_size, 2);

                                mergeMinSizeAndOffset();
                                _normalColor = new ccColor3B(255, 255, 255);
                        }

                        return this;
                }

                public override void dealloc()
                {
                        _framedSprite.release();
                        base.dealloc();
                }

                /// <summary>
                /// Makes a new framed sprite on every call and sizes it to _size, so it has the
                /// measured minimum size without the offset margin.
                /// </summary>
                public override CCNode renderTo(CGRect rect, CCNode node)
                {
                        FramedSprite sprite = FramedSpriteCache.sFramedSpriteWithName(_framedSprite);
                        sprite.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        sprite.requestSize(_size, 2);
                        add(sprite, node, rect);
                        sprite.Color = _normalColor;
                        return sprite;
                }

                public override CCNode renderTo(CGRect rect, CCNode node, CGSize size)
                {
                        FramedSprite sprite = FramedSpriteCache.sFramedSpriteWithName(_framedSprite);
                        sprite.AnchorPoint = new CGPoint(0.5f, 0.5f);
                        // Uses the size passed in, not the stored one, so this override replaces
                        // the base scaling path.
                        sprite.requestSize(size, 1);
                        add(sprite, node, rect);
                        sprite.Color = _normalColor;
                        return sprite;
                }

                public override void setColor(CCNode toChange, ccColor3B color)
                {
                        // Needs the FramedSprite returned by one of the renderTo overloads.
                        FramedSprite toColor = (FramedSprite)toChange;
       
												toColor.Color = color;
                }
        }

    /// <summary>
    /// Base for message-box sections. Height starts at "minHeight" scaled by CONVERSION_FACTOR, or
    /// at 0 when that key is absent.
    /// </summary>
    public class MessageBoxSectionDescription : NSObject
        {
                /**********************************/
                /****  Instance Variables  ********/
                protected float _minHeight;
                /// <summary>
                /// Starts equal to _minHeight. _size.height mirrors it, and _size.width stays 0
                /// here.
                /// </summary>
                protected float _height;
				public float Height { get { return height(); } }
                protected CGSize _size;
				public CGSize Size { get { return size(); } }

				/**********************************/

                public float height()
                {
                        return _height;
                }

                public CGSize size()
                {
                    return _size;
                }

                /// <summary>
                /// Missing "minHeight" gives 0. Otherwise the value is read as a float and
                /// multiplied by CONVERSION_FACTOR, so 10 with a factor of 2 gives 20.
                /// </summary>
                public virtual Object initFromData(NSDictionary data)
                {
                        if (init() != null)
                        {
                                object minHeightObj = NSDictionary_Extentions.objectForKey<object>(data, "minHeight");
                                if (minHeightObj != null)
                                {
                                        _minHeight = minHeightObj.floatValue() * global.CONVERSION_FACTOR;
                                }
                                else
                                {
                                        _minHeight = 0;
                                }

                                _height = _minHeight;
                                _size.height = _height;
                        }

                        return this;
                }

                /// <summary>
                /// Returns null; sections that draw anything override it.
                /// </summary>
                public virtual CCNode renderTo(CGRect rect, CCNode node)
                {
                        return null;
                }

                /// <summary>
                /// Lets a section draw any content type through the virtual renderTo, without
                /// knowing its class.
                /// </summary>
                public CCNode renderContent(ContentDescription content, CGRect rect, CCNode node)
                {
                        return content.renderTo(rect, node);
                }

                /// <summary>
                /// The sized path: the base ContentDescription scales the node, while
                /// ContentFramedSpriteDescription resizes its frame instead.
                /// </summary>
                public CCNode renderContent(ContentDescription content, CGRect rect, CCNode node, CGSize size)
                {
                        return content.renderTo(rect, node, size);
                }
        }
