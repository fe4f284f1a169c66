/// <summary>
/// A tile drawn from a preprocessed animation mesh whose triangles can be clipped at a vertical
/// line. The preprocessing supplies two orderings of the triangles, right-to-left and
/// left-to-right. A cut picks one ordering and sets _maxIndex to how many triangles from its start
/// lie on the kept side, and makeDrawCallR draws only that many. Each cut starts searching from the
/// previous _maxIndex and falls back to a full scan when that start does not fit.
/// </summary>
public class ParallaxRENRETIXNode : RENRETIXAnimationNode, ParallaxItem {

    protected RENRETIXParallaxPreProcessing _preprocessing;
    protected int _maxIndex;
    protected bool _cutToRight;
    protected bool _hadCutBefore;

    public virtual object initWithRENRETIXPreprocessing(RENRETIXParallaxPreProcessing prp)
    {
        // The animation is loaded without playing, and the texture is looked up separately by the
        // first animation's texture path without its extension.
        if(base.initWithAnimationData(prp.Data, false) != null)
        {
            _preprocessing = (RENRETIXParallaxPreProcessing)prp.retain();
            
            string tp = _preprocessing.Data.Layout.anims[0].texturePath.stringByDeletingPathExtension();

            var r = ResourceManager.sharedResourceManager().getResource(tp);
            var ir = (ImageResource)r;
            Texture = ir.Texture;
            _hadCutBefore = false;
        }
        return this;
    }

    public static object parallaxRENRETIXNodeWithRENRETIXPreprocessing(RENRETIXParallaxPreProcessing prp)
    {
        return ((ParallaxRENRETIXNode)new ParallaxRENRETIXNode().initWithRENRETIXPreprocessing(prp)).autorelease();
    }

    public override void dealloc()
    {
        _preprocessing.release();
        base.dealloc();
    }

    public void cutToTheLeftOf(float pos)
    {
        float relativePos = pos - Position.x;
        int lastMaxIndex = _maxIndex;
        _maxIndex = 0;
        _cutToRight = false;
        bool hadBefore = _hadCutBefore;
        _hadCutBefore = true;
        int[] _aux = _preprocessing.rightToLeft();
        // A line right of the whole tile leaves _maxIndex at 0, so nothing is drawn; a line left
        // of it keeps every triangle.
        if(relativePos > Width)
            return;
        int nVertices = _aux.size();
        if(relativePos < 0)
        {
            _maxIndex = nVertices;
            return;
        }
        var layout = _preprocessing.Data.Layout;
        _maxIndex = lastMaxIndex >= 0 ? lastMaxIndex : 0;
        bool found = false;
        int iVertex = _maxIndex >= nVertices ? 0 : _aux[_maxIndex];
        // _maxIndex is shared with cutToTheRightOf, so the warm start may come from the other
        // ordering. It is tried only when a cut has run before.
        if(hadBefore) 
        {
            while(_maxIndex < nVertices)
            {
                var x = layout.vertices[_preprocessing._triangles[iVertex].right * 2];
                if(x < relativePos)
                {
                    found = true;
                    break;
                }
                ++_maxIndex;
                if(_maxIndex < nVertices) iVertex = _aux[_maxIndex]; 
            }
        }
        
        // The warm start counts only if the triangle before it is not also left of the line;
        // otherwise the full scan from index 0 runs.
        if(found && _maxIndex > 0 && layout.vertices[_preprocessing._triangles[_aux[_maxIndex - 1]].right * 2] < relativePos) found = false;
        if(!found)
        {
            _maxIndex = 0;
            iVertex = _aux[_maxIndex];
            // Counts triangles in right-to-left order up to the first whose right vertex x is left
            // of the line; if none is, all nVertices are kept.
            while(_maxIndex < nVertices)
            {
                var x = layout.vertices[_preprocessing._triangles[iVertex].right * 2];
                if(x < relativePos) return;
                ++_maxIndex;
                if(_maxIndex < nVertices) iVertex = _aux[_maxIndex];
            }
        }
    }

    public void cutToTheRightOf(float pos)
    {
        float relativePos = pos - Position.x;
        int lastMaxIndex = _maxIndex;
        _maxIndex = 0;
        _cutToRight = true;
        bool hadBefore = _hadCutBefore;
        _hadCutBefore = true;
        int[] _aux = _preprocessing.leftToRight();

        if(relativePos < 0)
            return;

        int nVertices = _aux.size();
        float width = Width;
        
        // A line past the right edge keeps every triangle, while a line before x 0 has already
        // returned with 0.
        if(relativePos > width)
        {
            _maxIndex = nVertices; //this produces a empty visible area
            return;
        }
        var layout = _preprocessing.Data.Layout;
        _maxIndex = lastMaxIndex == nVertices ? nVertices-1 : lastMaxIndex;
        bool found = false;
        int iVertex = _maxIndex < 0 ? 0 : _aux[_maxIndex];
        if(hadBefore) 
        {
            while(_maxIndex >= 0)
            {
                var x = layout.vertices[_preprocessing._triangles[iVertex].left * 2];
                if(x < relativePos)
                {
                    found = true;
                    // _maxIndex becomes one past the first triangle, scanning back, whose left
                    // vertex x is left of the line, so it counts the kept triangles.
                    ++_maxIndex;
                    break;
                }
                --_maxIndex;
                if(_maxIndex >= 0) iVertex = _aux[_maxIndex]; 
            }
        }
        
        // The warm result is rejected if the next triangle in left-to-right order also starts left
        // of the line, since the count would then be too small.
        if(found && _maxIndex < nVertices && layout.vertices[_preprocessing._triangles[_aux[_maxIndex]].left * 2] < relativePos) found = false;
        if(!found)
        {
            _maxIndex = nVertices - 1;
            iVertex = _aux[_maxIndex];
            // If no triangle starts left of the line, the scan ends at -1, which makeDrawCallR
            // treats as nothing to draw.
            while(_maxIndex >= 0)
            {
                var x = layout.vertices[_preprocessing._triangles[iVertex].left * 2];
                if(x < relativePos) {
                    ++_maxIndex; return;
                }
                --_maxIndex;
                if(_maxIndex >= 0) iVertex = _aux[_maxIndex];
            }
        }
    }

    public float leftBound()
    {
        return 0;
    }

    public float width()
    {
        return _preprocessing.width();
    }

    public float rightBound()
    {
        return leftBound() + width();
    }

    public override void makeDrawCallR(int l)
    {
        // Zero or a negative count means the last cut left nothing visible.
        if(_maxIndex <= 0)
            return;
        int ciifdsa = 0;
        // Draws the first _maxIndex triangles of the ordering the last cut used. Only
        // leftToRightIndexes sets the start offset passed by ref; the other path keeps 0.
        var indices = _cutToRight ? _preprocessing.leftToRightIndexes(ref ciifdsa) : _preprocessing.rightToLeftIndexes();
        glDrawElements(GlDefines.GL_TRIANGLES, _maxIndex *3, ref this.mTextureAtlas, GlDefines.GL_UNSIGNED_SHORT, indices, ciifdsa);
    }

    public float Width { get { return width(); } }
}
