/// <summary>
/// A sprite tile that clips itself at a vertical line by editing its quad's vertex x and texture u.
/// setTextureRect saves the untouched quad, and each cut rebuilds the kept side from that copy, so
/// repeated cuts do not build on each other. Cuts are skipped when the sprite renders through a
/// TextureAtlas.
/// </summary>
public class ParallaxSprite : CCSprite, ParallaxItem {

    protected ccV3F_C4B_T2F_Quad _quadBackup;
    protected bool _backedup;

    public override object init()
    {
        if(base.init() != null)
        {
            _backedup = false;
        }
        return this;
    }

    public ccV3F_C4B_T2F_Quad getQuadPointer()
    {
        return quad_;
    }

    public void setQuadPointer(ccV3F_C4B_T2F_Quad quad)
    {
        quad_ = quad;
    }

    public override void setTextureRect(CGRect rect, bool rotated, CGSize untrimmedSize)
    {
        base.setTextureRect(rect, rotated, untrimmedSize);
        // Taken after the base has filled the quad, so it holds the full, uncut rectangle.
        _quadBackup = getQuadPointer();
        _backedup = true;
    }


    public float leftBound()
    {
        return Position.x;
    }

    public float width()
    {
        return ContentSize.width;
    }

    public float rightBound()
    {
        return leftBound() + width();
    }

    public bool internalCutToTheLeftOf(float pos)
    {
        var isVisible = Visible;
        // The left edge comes from the anchor in pixels, unlike leftBound(), which returns
        // Position.x alone.
        var leftBound = Position.x - anchorPointInPixels_.x;
        var rightBound = leftBound + ContentSize.width;
        
        // A line right of the sprite hides it and returns false; otherwise the sprite is made
        // visible again.
        if(pos > rightBound)
        {
            if(isVisible) Visible = false;
            return false;
        }
        else
        {
            if(!isVisible) Visible = true;
        }

        ccV3F_C4B_T2F_Quad cqt = getQuadPointer();
        ccV3F_C4B_T2F_Quad cqtB = _quadBackup;

        // A line left of the sprite puts the left vertices back at local x 0 with their saved u.
        if(pos < leftBound)
        {
            cqt.tl.vertices.x = cqt.bl.vertices.x = 0f;
            cqt.tl.texCoords.u = cqtB.tl.texCoords.u;
            cqt.bl.texCoords.u = cqtB.bl.texCoords.u;
            setQuadPointer(cqt);
            return false;
        }
        else
        {
            cqt.tr.vertices.x = cqtB.tr.vertices.x;
            cqt.br.vertices.x = cqtB.br.vertices.x;
            cqt.tr.texCoords.u = cqtB.tr.texCoords.u;
            cqt.br.texCoords.u = cqtB.br.texCoords.u;

            // Vertex x is local to the node, measured from the left edge computed above.
            cqt.tl.vertices.x = pos - leftBound;
            cqt.bl.vertices.x = pos - leftBound;
            
            // p is the cut's fraction of the width and places the new u between the left and right
            // u. leftBound 100, width 200 and pos 150 give vertex x 50 and p 0.25.
            var p = (pos - leftBound) / ContentSize.width;
            cqt.tl.texCoords.u = Utils.lerp(cqtB.tl.texCoords.u, cqtB.tr.texCoords.u, p);
            cqt.bl.texCoords.u = Utils.lerp(cqtB.bl.texCoords.u, cqtB.br.texCoords.u, p);
            
            setQuadPointer(cqt);
        }
        // True only when the line actually crosses the sprite.
        return true;
    }

    public bool internalCutToTheRightOf(float pos)
    {
        var isVisible = Visible;
        var leftBound = Position.x - anchorPointInPixels_.x;

        if(pos < leftBound)
        {
            if(isVisible) Visible = false;
            return false;
        }
        else
        {
            if(!isVisible) Visible = true;
        }

        ccV3F_C4B_T2F_Quad cqt = getQuadPointer();
        ccV3F_C4B_T2F_Quad cqtB = _quadBackup;

        var rightBound = leftBound + ContentSize.width;
        
        if(pos > rightBound)
        {
            // A line beyond the right edge puts the right vertices at the full width and restores
            // their u.
            cqt.tr.vertices.x = cqt.br.vertices.x = rightBound - leftBound;
            cqt.tr.texCoords.u = cqtB.tr.texCoords.u;
            cqt.br.texCoords.u = cqtB.br.texCoords.u;
            setQuadPointer(cqt);
            return false;
        }
        else
        {
            cqt.tl.vertices.x = cqtB.tl.vertices.x;
            cqt.bl.vertices.x = cqtB.bl.vertices.x;
            cqt.tl.texCoords.u = cqtB.tl.texCoords.u;
            cqt.bl.texCoords.u = cqtB.bl.texCoords.u;

            cqt.tr.vertices.x = pos - leftBound;
            cqt.br.vertices.x = pos - leftBound;
            
            // With leftBound 100, width 200 and pos 250, the right vertices go to x 150 and their
            // u three quarters of the way across.
            var p = (pos - leftBound) / ContentSize.width;
            cqt.tr.texCoords.u = Utils.lerp(cqtB.tl.texCoords.u, cqtB.tr.texCoords.u, p);
            cqt.br.texCoords.u = Utils.lerp(cqtB.bl.texCoords.u, cqtB.br.texCoords.u, p);
            
            setQuadPointer(cqt);
        }
         return true;
    }

    public void cutToTheLeftOf(float pos)
    {
        // Sprites drawn through a texture atlas are not cut.
        if(TextureAtlas != null) return;
        
        internalCutToTheLeftOf(pos);
        
    }

    public void cutToTheRightOf(float pos)
    {
        if(TextureAtlas != null) return;
        
        internalCutToTheRightOf(pos);
    }
}
