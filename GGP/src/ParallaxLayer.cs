/// <summary>
/// Together, these two node types make one scrolling row of tiles. A ParallaxLayer owns a
/// ParallaxBatchNode that holds identical tiles laid side by side. The layer moves the batch node
/// by the simulated position times its factor. Its update sets the batch node's Offset to a whole
/// number of tile widths, so the drawn tiles follow the view in whole-tile steps. Cut calls are
/// converted from screen x into batch-node coordinates and passed to every tile.
/// </summary>
public class ParallaxBatchNode : CCNode {

    protected ParallaxItem _leftMostSprite;
    protected ParallaxLayer _parallaxLayer;
    protected float _offset;

    public ParallaxLayer ParallaxLayer { get { return parallaxLayer(); } set { setParallaxLayer(value); } }
    public ParallaxLayer parallaxLayer()
    {
        return _parallaxLayer;
    }
    public void setParallaxLayer(ParallaxLayer parallaxLayer)
    {
        _parallaxLayer = parallaxLayer;
    }

    public ParallaxItem LeftMostSprite { get { return leftMostSprite(); } set { setLeftMostSprite(value); } }
    public ParallaxItem leftMostSprite()
    {
        return _leftMostSprite;
    }
    public void setLeftMostSprite(ParallaxItem leftMostSprite)
    {
        _leftMostSprite = leftMostSprite;
    }

    public float Offset { get { return offset(); } set { setOffset(value); } }
    public float offset()
    {
        return _offset;
    }
    public void setOffset(float offset)
    {
        _offset = offset;
    }

    /// <summary>
    /// Picks the child whose left edge (Position.x minus width times anchor x) is smallest; with
    /// position 50, width 100 and anchor 0.5 that edge is 0. With no children the field stays null.
    /// </summary>
    public void findLeftMost()
    {
        _leftMostSprite = null;
        float minDist = 100000000000.0f;
        float dist;

        
        foreach (var c in Children)
        {
            dist = c.Position.x - c.ContentSize.width * c.AnchorPoint.x;
            if(dist < minDist)
            {
                minDist = dist;
                _leftMostSprite = (ParallaxItem)c;
            }
        }
    }

    /// <summary>
    /// Shifts the drawing of all children by Offset along x without changing their positions. The
    /// push and pop keep the translation from reaching sibling nodes.
    /// </summary>
    public override void visit()
    {
        glPushMatrix();
        glTranslatef(_offset, 0, 0);

        base.visit();
        glPopMatrix();
    }

    public static ParallaxBatchNode node()
    {
        return (ParallaxBatchNode)new ParallaxBatchNode().init();
    }
}

public class ParallaxLayer : CCNode, ParallaxItem {

    protected float _parallaxFactor;
    protected float _simulatedScale;
    protected CGPoint _simulatedPosition;
    protected ParallaxBatchNode _batchNode;

    public float ParallaxFactor { get { return parallaxFactor(); } set { setParallaxFactor(value); } }
    public float parallaxFactor()
    {
        return _parallaxFactor;
    }
    public float SimulatedScale { get { return simulatedScale(); } set { setSimulatedScale(value); } }
    public float simulatedScale()
    {
        return _simulatedScale;
    }
    public void setSimulatedScale(float simulatedScale)
    {
        _simulatedScale = simulatedScale;
    }

    public CGPoint SimulatedPosition { get { return simulatedPosition(); } set { setSimulatedPosition(value); } }
    public CGPoint simulatedPosition()
    {
        return _simulatedPosition;
    }

    /// <summary>
    /// Also refreshes the batch node's left-most tile, so _batchNode must already be set and
    /// filled.
    /// </summary>
    public void setParallaxFactor(float parallaxFactor)
    {
        _parallaxFactor = parallaxFactor;
        _batchNode.findLeftMost();
    }
    public void setSimulatedPosition(CGPoint simulatedPosition)
    {
        // ccpMult scales the point by the factor: position (200, 40) with factor 0.5 moves the
        // batch node to (100, 20).
        _simulatedPosition = NSObject.ccpMult(simulatedPosition, _parallaxFactor);
        _batchNode.Position = _simulatedPosition;
    }

    public virtual object initWithBatchNode(ParallaxBatchNode node)
    {
        if(base.init() != null)
        {
            // Set on the field, not the property, because the property's setter calls findLeftMost
            // on _batchNode, which is only assigned on the next line.
            _parallaxFactor = 0.5f;
            _batchNode = node;
            _batchNode.ParallaxLayer = this;
            addChild(node);
        }
        
        return this;
    }
    /// <summary>
    /// Builds the tiles from a "spriteFrame" name or, when that key is absent, from a "renretix"
    /// animation. "count" gives the number of tiles. "factor" is applied last because its setter
    /// needs the tiles already added.
    /// </summary>
    public virtual object initWithDictionary(NSDictionary dictionary)
    {
        if(base.init() != null)
        {
            _batchNode = ParallaxBatchNode.node();
            var pFrameName = (string)dictionary.objectForKey("spriteFrame");
            if(pFrameName == null)
            {
                var pRENRETIX = (string)dictionary.objectForKey("renretix");
                var pVSZresourcePath = Utils.sharedResourcePath(pRENRETIX);
                var pRENRETIXAnimationData = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(pVSZresourcePath);
                var prp = (RENRETIXParallaxPreProcessing)RENRETIXParallaxPreProcessing.preprocessingWithRENRETIXAnimationData(pRENRETIXAnimationData);
                var count = (NSNumber)dictionary.objectForKey("count");
                var oaux = dictionary.objectForKey("renderOpaque");
                var opaque = oaux == null ? false : oaux.boolValue();
                for(int i = 0; i < count.intValue(); i++)
                {
                    var spr = (ParallaxRENRETIXNode) (opaque ? ParallaxRENRETIXNode.parallaxRENRETIXNodeWithRENRETIXPreprocessing(prp) : ParallaxRENRETIXNode.parallaxRENRETIXNodeWithRENRETIXPreprocessing(prp));
                    spr.AnchorPoint = CGPoint.Zero;
                    // Tiles are placed one unit less than their width apart, so neighbours overlap
                    // by one unit: width 256 gives x 0, 255 and 510.
                    spr.Position = new CGPoint((spr.width()-1) * i, 0);
                    _batchNode.addChild(spr, 0);
                }
            }
            else
            {
                var pFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(pFrameName);
                var count = (NSNumber)dictionary.objectForKey("count");
                for(int i = 0; i < count.intValue(); i++)
                {
                    var spr = (ParallaxSprite)new ParallaxSprite().initWithSpriteFrame(pFrame);
                    spr.AnchorPoint = CGPoint.Zero;
                    spr.Position = new CGPoint((spr.width()-1) * i, 0);
                    _batchNode.addChild(spr, 0);
                }
            }
            _batchNode.ParallaxLayer = this;
            addChild(_batchNode);
            
            ParallaxFactor = ((NSNumber)dictionary.objectForKey("factor")).floatValue();
        }
        return this;
    }

    /// <summary>
    /// Maps a screen x into the batch node's space: subtract this layer's x, undo its scale, then
    /// remove the batch node's shift and Offset. Pos 300, Position.x 100, Scale 2, batch x -50 and
    /// Offset 0 give 150.
    /// </summary>
    public float convertPos(float pos)
    {
        pos -= Position.x;
        pos /= Scale;
        pos += -_batchNode.Position.x - _batchNode.Offset;
        
        return pos;
    }

    public void cutToTheLeftOf(float pos)
    {
        pos = convertPos(pos);
        foreach(var c in _batchNode.Children)
        {
            var a = (ParallaxItem) c;
            a.cutToTheLeftOf(pos);
        }
    }

    public void cutToTheRightOf(float pos)
    {
        pos = convertPos(pos);
        foreach(var c in _batchNode.Children)
        {
            var a = (ParallaxItem) c;
            a.cutToTheRightOf(pos);
        }
    }

    /// <summary>
    /// The left-most tile's width is used as the tile size, so findLeftMost must already have found
    /// a tile.
    /// </summary>
    public void update(float dt)
    {
        var offsetX = -_batchNode.Position.x - Position.x / Scale;
        var width = _batchNode.leftMostSprite().width();
        {
            // indexX counts whole tiles between the batch node's start and the view. For a
            // negative value, one is subtracted before the int cast truncates toward zero. offsetX
            // -150 with width 100 gives -1.5, then -2.5, then -2, so Offset is -200. offsetX 250
            // gives 2, so Offset is 200.
            var indexX = offsetX / width;
            if(indexX < 0)
            {
                --indexX;
            }
            _batchNode.Offset = (int)indexX * width;
        }
    }

    /// <summary>
    /// A layer reports no extent of its own: leftBound, width and rightBound are all 0.
    /// </summary>
    public float leftBound()
    {
        return 0;
    }

    public float width()
    {
        return 0;
    }

    public float rightBound()
    {
        return leftBound() + width();
    }
}
