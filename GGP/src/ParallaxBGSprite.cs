/// <summary>
/// A ParallaxSprite used for the background image; its draw only calls the base draw.
/// </summary>
public class ParallaxBGSprite : ParallaxSprite
{
    public override void draw()
    {
        base.draw();
    }

    public static ParallaxBGSprite spriteWithFile(string filename)
    {
        return (ParallaxBGSprite)((ParallaxBGSprite)new ParallaxBGSprite().initWithFile(filename)).autorelease();
    }
}
