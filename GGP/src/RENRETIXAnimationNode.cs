/// <summary>
/// Plays a frame-based mesh animation and draws it with one texture. The scheduler's update adds dt
/// times Speed to a frame timer. advanceFrames turns that timer into frame steps and loops back to
/// frame 0, telling the delegate when it does. draw binds the texture and, for each animation in
/// the layout, points the vertex and texture-coordinate arrays at the current frame's data. It then
/// calls makeDrawCallR, which subclasses override to draw a different set of triangles.
/// </summary>
public class RENRETIXAnimationNode : CCNode, CCSchedulerUpdatable {

    protected RENRETIXAnimationData _currentRENRETIXAnimation;
    protected bool _isRunning;
    protected CCTexture2D _texture;
    protected int _frameCount;
    protected float _frameDt;
    protected RENRETIXAnimationProtocol _delegate;
    protected float _speed;

    public RENRETIXAnimationData CurrentRENRETIXAnimation { get { return currentRENRETIXAnimation(); } }
    public RENRETIXAnimationData currentRENRETIXAnimation()
    {
        return _currentRENRETIXAnimation;
    }
    public override bool isRunning()
    {
        return _isRunning;
    }
    public void setIsRunning(bool isRunning)
    {
        _isRunning = isRunning;
    }

    public CCTexture2D Texture { get { return texture(); } set { setTexture(value); } }
    public CCTexture2D texture()
    {
        return _texture;
    }
    public void setTexture(CCTexture2D texture)
    {
        _texture = texture;
    }

    public RENRETIXAnimationProtocol Delegate { get { return @delegate(); } set { setDelegate(value); } }
    public RENRETIXAnimationProtocol @delegate()
    {
        return _delegate;
    }

    public float Speed { get { return speed(); } set { setSpeed(value); } }
    public float speed()
    {
        return _speed;
    }
    public void setSpeed(float speed)
    {
        _speed = speed;
    }
    public int totalFrames()
    {
        return _currentRENRETIXAnimation.TotalFrames;
    }

    /// <summary>
    /// Hands the delegate this node through setToNode when the delegate responds to that selector.
    /// </summary>
    public void setDelegate(RENRETIXAnimationProtocol @delegate)
    {
        _delegate = @delegate;
        if(_delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("setToNode")))
        {
            ObjectRTTID.performSelector(_delegate, new SEL("setToNode"), new object[] { this });
        }
    }

    /// <summary>
    /// Returns null when the cache has no animation of that name; otherwise the node starts playing
    /// at once.
    /// </summary>
    public static object renretixAnimationNodeWithAnimationName(string name)
    {
        
        var vda = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(name);
        
        if(vda == null) return null;
        
        return ((RENRETIXAnimationNode)new RENRETIXAnimationNode().initWithAnimationData(vda, true)).autorelease();
        
    }

    public static object renretixAnimationNodeWithAnimation(RENRETIXAnimationData definition)
    {
        return ((RENRETIXAnimationNode)new RENRETIXAnimationNode().initWithAnimationData(definition, true)).autorelease();
    }

    /// <summary>
    /// Schedules update so frames advance, and sets Speed to 1 so time passes at its normal rate.
    /// </summary>
    public override object init()
    {
        if(base.init() != null)
        {
            scheduleUpdate();
            _speed = 1.0f;
        }
        return this;
    }

    public virtual object initWithAnimationData(RENRETIXAnimationData definition, bool play)
    {
        // Calls the base init directly, so it schedules update and sets Speed itself. With play
        // false the data is only retained, and the node stays stopped until play is called.
        if(base.init() != null)
        {
            if(play)
                playNewAnimationData(definition);
            else
                _currentRENRETIXAnimation = (RENRETIXAnimationData)definition.retain();
            scheduleUpdate();
            
            _speed = 1.0f;
        }
        return this;
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _currentRENRETIXAnimation, false);
        @global.SAFE_RELEASE_VAR(ref _texture, false);
        base.dealloc();
    }

    public void playNewAnimationData(RENRETIXAnimationData newAnimation)
    {
        // The old animation is released before the new one is retained; then the frame count goes
        // back to 0 and playback starts.
        @global.SAFE_RELEASE_VAR(ref _currentRENRETIXAnimation, false);
        _currentRENRETIXAnimation = (RENRETIXAnimationData)newAnimation.retain();
        reset();
        play();
    }

    public void play()
    {
        _isRunning = true;
    }
    
    public void stop()
    {
        _isRunning = false;
    }

    public void reset()
    {
        _frameCount = 0;
    }

    private uint[] _buffersVBO = new uint[2];

    protected CCDXTextureAtlas mTextureAtlas = new CCDXTextureAtlas();

    public virtual void makeDrawCallR(int l){
        renretix_layout layout = _currentRENRETIXAnimation.Layout;
        int t = 0;
        // t is 0, so f is the frame count wrapped by the first animation's frame total, and that
        // index is used for animation l.
        int f = (int)((_frameCount + t * 3) % layout.anims[0].framesAmount);
        glDrawElements(GlDefines.GL_TRIANGLES, (int)layout.anims[l].frames[f].indicesAmount * 3, ref this.mTextureAtlas, GlDefines.GL_UNSIGNED_SHORT, layout.indices, (int)layout.anims[l].frames[f].indicesOffset);
    }
    
    public virtual void drawObjectR(int l){
        renretix_layout layout = _currentRENRETIXAnimation.Layout;
        int t = 0;
        int f = (int)((_frameCount + t * 3) % layout.anims[0].framesAmount);
        
        // Binding buffer 0 makes the pointer calls read the layout arrays from client memory
        // rather than from a GPU buffer.
        glBindBuffer(GlDefines.GL_ARRAY_BUFFER, 0);

        // Stride 8 is two floats, so vertices are packed x,y pairs.
        glVertexPointer(2, GlDefines.GL_FLOAT, 8, layout.vertices, (int)layout.anims[l].frames[f].verticesOffset);
        
        glTexCoordPointer(2, GlDefines.GL_FLOAT, 0, layout.texcoords, (int)layout.anims[l].frames[f].texcoordsOffset);
        
        glBindBuffer(GlDefines.GL_ELEMENT_ARRAY_BUFFER, 0);
        
        makeDrawCallR(0);
    }

    public override void draw()
    {
        if(_texture == null || _currentRENRETIXAnimation == null || _currentRENRETIXAnimation.Layout == null)
            return;

        glColor4f(1,1,1,1);
        // The colour array is disabled (glColor4f gives the colour) while drawing and enabled again at the end; an
        // early return between these would leave it off.
        glDisableClientState(GlDefines.GL_COLOR_ARRAY);
        
        renretix_layout layout = _currentRENRETIXAnimation.Layout;
        
        glBindBuffer(GlDefines.GL_ARRAY_BUFFER, 0);
        glBindBuffer(GlDefines.GL_ELEMENT_ARRAY_BUFFER, 0);
        glBindTexture(GlDefines.GL_TEXTURE_2D, _texture);
        
        // Every animation in the layout is drawn at the same frame index, and makeDrawCallR(i)
        // issues its triangles.
        for(int i = 0; i < layout.animsAmount; ++i) {
            int t = 0;
            int f = (int)((_frameCount + t * 3) % layout.anims[0].framesAmount);
            glVertexPointer(2, GlDefines.GL_FLOAT, 8, layout.vertices, (int)layout.anims[i].frames[f].verticesOffset);
            
            glTexCoordPointer(2, GlDefines.GL_FLOAT, 0, layout.texcoords, (int)layout.anims[i].frames[f].texcoordsOffset);
            
            makeDrawCallR(i);
        }
      
        glEnableClientState(GlDefines.GL_COLOR_ARRAY);
    }

    public void update(float dt)
    {
        var gameLayer = Manager.sharedManager().GameLayer;
        var delta = gameLayer == null ? 0 : gameLayer.Delta;
        var inGame = false;
        // inGame is always false here, so when a game layer exists with Delta of 0 or less the
        // animation holds its frame. With no game layer, only the running flag and a loaded
        // animation matter.
        if(_currentRENRETIXAnimation == null || (gameLayer != null && !inGame && delta <= 0) || !_isRunning)
        {
            return;
        }
        float frsame = dt;
        
        // The timer advances by scaled time: with Speed 2, a 0.016 step adds 0.032.
        frsame *= _speed;
        advanceFrames(frsame);
    }

    public void animationEnded()
    {
        if(_delegate != null && ObjectRTTID.respondsToSelector(_delegate, new SEL("renretixAnimationEnded")))
        {
            ObjectRTTID.performSelector(_delegate, new SEL("renretixAnimationEnded"), new object[] { this });
        }
    }

    public void advanceFrames(float frameCount)
    {
        _frameDt += frameCount;
        // At most one frame is stepped per call, and the remainder carries over. FrameDuration 0.1
        // and timer 0.05 plus 0.3 give 0.35, so one frame advances and 0.25 is kept.
        if(_frameDt > _currentRENRETIXAnimation.FrameDuration)
        {
            _frameCount++;
            _frameDt -= _currentRENRETIXAnimation.FrameDuration;
        }
        // Past the last frame the count wraps to 0 and the delegate hears renretixAnimationEnded, so
        // the animation loops.
        if(_frameCount > _currentRENRETIXAnimation.Layout.anims[0].framesAmount - 1)
        {
            reset();
            animationEnded();
        }
    }

    public int TotalFrames { get { return totalFrames(); } }

    /// <summary>
    /// Unlike the factory methods, this returns the node without autorelease and with no animation
    /// loaded, so update returns early until one is set.
    /// </summary>
    public static RENRETIXAnimationNode node()
    {
        return (RENRETIXAnimationNode)new RENRETIXAnimationNode().init();
    }
}
