/// <summary>
/// Builds a fixed cover shape from sprite frames in one batch node: three CoverCenter pieces
/// stacked upward, plus two end pieces on either side of x 0.
/// </summary>
public class ParallaxCoverSprite : CCSpriteBatchNode
{

    public const float SPRITE_SCALE = 1.0f;

    public override object initWithTexture(CCTexture2D tex, uint capacity)
    {
        if(base.initWithTexture(tex, (uint)4*2) != null)
        {
            byte opacity = 255;
            
            CCSprite pobSprite = null;
            // fVar is -0.0, so every anchor below keeps its plain value, such as 0.5 for the
            // centre pieces.
            float fVar = -0.0f;
            
            pobSprite = CCSprite.spriteWithSpriteFrameName("CoverCenter.png");
            pobSprite.AnchorPoint = new CGPoint(0.5f - fVar, 0);
            pobSprite.ScaleX = SPRITE_SCALE; 
            pobSprite.Opacity = opacity;
            addChild(pobSprite);
            
            pobSprite = CCSprite.spriteWithSpriteFrameName("CoverCenter.png");
            pobSprite.AnchorPoint = new CGPoint(0.5f - fVar, 0);
            pobSprite.ScaleX = SPRITE_SCALE;
            pobSprite.Opacity = opacity;
            addChild(pobSprite);
            // Each centre piece sits one unit less than a full height above the previous one, so
            // neighbours overlap by one row. With height 64 the rows start at y 0, 63 and 126.
            pobSprite.Position = new CGPoint(0, pobSprite.ContentSize.height - 1);
            
            pobSprite = CCSprite.spriteWithSpriteFrameName("CoverCenter.png");
            pobSprite.AnchorPoint = new CGPoint(0.5f - fVar, 0);
            pobSprite.ScaleX = SPRITE_SCALE;
            pobSprite.Opacity = opacity;
            addChild(pobSprite);
            pobSprite.Position = new CGPoint(0, (pobSprite.ContentSize.height - 1) * 2);
            
            CCSprite aux = null;
            aux = CCSprite.spriteWithSpriteFrameName("CoverTerminatorLeft.png");
            // Anchor x 1 puts this piece's right edge at x 0, while the right terminator below,
            // with anchor x 0, starts at x 0. Both stay on the bottom row.
            aux.AnchorPoint = new CGPoint(1.0f - fVar, 0);
            aux.ScaleX = SPRITE_SCALE;
            aux.Opacity = opacity;
            addChild(aux);
            aux = CCSprite.spriteWithSpriteFrameName("CoverTerminatorRight.png");
            aux.AnchorPoint = new CGPoint(-fVar, 0);
            aux.ScaleX = SPRITE_SCALE;
            aux.Opacity = opacity;
            // z -1 draws the right terminator behind the other children.
            addChild(aux, -1);
        }
        return this;
        }

    public static ParallaxCoverSprite batchNodeWithTexture(CCTexture2D tex)
    {
        return (ParallaxCoverSprite)((ParallaxCoverSprite)new ParallaxCoverSprite().initWithTexture(tex, (uint)29)).autorelease();
    }
}
