/// <summary>
/// Draws its mesh with blending switched off, then switches blending back on.
/// </summary>
public class ParallaxRENRETIXNodeOpaque : ParallaxRENRETIXNode
{
    public override void draw()
    {
        glDisable(GlDefines.GL_BLEND);
        base.draw();

        glEnable(GlDefines.GL_BLEND);
    }
}
