/// <summary>
/// Builds a layered scrolling background from a dictionary file. Each entry of the file's "layers"
/// array becomes a ParallaxLayer child, and its "bg" entry becomes a background sprite drawn behind
/// them. The simulated scale and position set here are pushed to every ParallaxLayer child, which
/// applies its own parallax factor. update forwards each frame step so layers recompute their tile
/// offset. The cut methods pass a screen x down so tiles are clipped at that line.
/// </summary>
public class Parallax : CCNode {

    protected float _simulatedScale;
    protected CGPoint _simulatedPosition;
    protected bool _isRightParallax;
    protected string _name;

    public float SimulatedScale { get { return simulatedScale(); } set { setSimulatedScale(value); } }
    public float simulatedScale()
    {
        return _simulatedScale;
    }
        
    public CGPoint SimulatedPosition { get { return simulatedPosition(); } set { setSimulatedPosition(value); } }
    public CGPoint simulatedPosition()
    {
        return _simulatedPosition;
    }

    public bool IsRightParallax { get { return isRightParallax(); } set { setIsRightParallax(value); } }
    public bool isRightParallax()
    {
        return _isRightParallax;
    }
    public void setIsRightParallax(bool isRightParallax)
    {
        _isRightParallax = isRightParallax;
    }

    public string Name { get { return name(); } }
    public string name()
    {
        return _name;
    }

    /// <summary>
    /// Each ParallaxLayer child gets its scale from Utils.lerp of 1 and the requested scale by that
    /// layer's ParallaxFactor, so the result depends on each layer's factor. Other children, such
    /// as the background sprite, keep their scale.
    /// </summary>
    public void setSimulatedScale(float scale)
    {
        _simulatedScale = scale;
        foreach(var c in Children)
        {
            if(c is ParallaxLayer)
            {
                var auxScale = Utils.lerp(1, scale, ((ParallaxLayer)c).ParallaxFactor);
                c.Scale = auxScale;
            }
        }
    }

    /// <summary>
    /// Only the raw position is stored here; each layer multiplies it by its own factor before
    /// moving its tiles.
    /// </summary>
    public void setSimulatedPosition(CGPoint position)
    {
        _simulatedPosition = position;
        foreach(var c in Children)
        {
            if(c is ParallaxLayer)
            {
                ((ParallaxLayer)c).SimulatedPosition = position;
            }
        }
    }

    /// <summary>
    /// Looks the name up first as a resource without its extension, then as a path on disk, then
    /// under the shared resource path. A null name adds nothing.
    /// </summary>
    public void loadBackgoundImamge(string file)
    {
        if(file == null) return;
        
        var pRess = ResourceManager.sharedResourceManager().getResource(file.stringByDeletingPathExtension());
        CCSprite bg = null;
        if(pRess != null)
        {
            if(pRess is ImageResource)
            {
                bg = ParallaxBGSprite.spriteWithFile(((ImageResource)pRess).pathToPng());
            }
            else
            {
                // Any resource that is not an ImageResource is cast to BackgroundResource, and
                // only its bottom image is used.
                var pResB = (BackgroundResource)pRess;
                bg = ParallaxBGSprite.spriteWithFile(pResB.BottomResource.pathToPng());
            }
        }
        else if(NSFileManager.defaultManager().fileExistsAtPath(file))
        {
            bg = ParallaxBGSprite.spriteWithFile(file);
        }
        else
        {
            bg = ParallaxBGSprite.spriteWithFile(ResourceManager.sSharedResourcePath(file));
        }
        
        if(bg != null)
        {
            // Anchored at its bottom-left corner and added at z -2, so it sits behind the layers,
            // which are added at the default z.
            bg.AnchorPoint = NSObject.ccp(0, 0);
            addChild(bg, -2);
            bg.Tag = kBackgroundSpriteTagBottom;
            bg.Texture.setAliasTexParameters();
        }
    }

    private const int kBackgroundSpriteTagTop = 987;
    private const int kBackgroundSpriteTagBottom = 988;

    /// <summary>
    /// Reads the dictionary at the shared resource path of file. The "layers" array is optional,
    /// and a missing "bg" key reaches loadBackgoundImamge as null and adds no background.
    /// </summary>
    public virtual object initWithFile(string file)
    {
        if(base.init() != null)
        {
            _name = file.retain();
            var dic = NSDictionary.dictionaryWithContentsOfFile(Utils.sharedResourcePath(file));
            var aux = (NSArray)dic.objectForKey("layers");

            if(aux != null)
            {
                foreach(var obj in aux)
                {
                    var pL = (ParallaxLayer)new ParallaxLayer().initWithDictionary((NSDictionary)obj).autorelease();
                    addChild(pL);
                }
            }

            loadBackgoundImamge((string)dic.objectForKey("bg"));
        }
        return this;
    }

    public static object parallaxFromFile(string file)
    {
        return (Parallax)new Parallax().initWithFile(file).autorelease();
    }

    public override void dealloc()
    {
        _name.release();
        base.dealloc();
    }

    /// <summary>
    /// Moves every ParallaxLayer child's node to the same point; convertPos subtracts this position
    /// when it maps screen x into a layer.
    /// </summary>
    public void setZoomPoint(CGPoint zoomPoint)
    {
        foreach(var c in Children)
        {
            if(c is ParallaxLayer)
            {
                c.Position = zoomPoint;
            }
        }
    }

    /// <summary>
    /// Forwards the frame step to each ParallaxLayer, which recomputes its tiles' wrap offset.
    /// </summary>
    public void update(float dt)
    {
        foreach(var c in Children)
        {
            if(c is ParallaxLayer)
            {
                ((ParallaxLayer)c).update(dt);
            }
        }
    }

    /// <summary>
    /// Screen x is passed unchanged; each layer converts it to its own coordinates before clipping
    /// its tiles.
    /// </summary>
    public void cutToTheLeftOfScreenX(float pos)
    {
        foreach(var c in Children)
        {
            var a = (ParallaxItem) c;
            if(a != null)
            {
                a.cutToTheLeftOf(pos);
            }
        }
    }
    public void cutToTheRightOfScreenX(float pos)
    {
        foreach(var c in Children)
        {
            var a = (ParallaxItem) c;
            if(a != null)
            {
                a.cutToTheRightOf(pos);
            }
        }
    }
}
