/*
 * Creates cocos2d scenes of this type through a static factory that constructs and then
 * initializes them.
 */
using cocos2d;

public class CustomCCScene : CCScene
{
	public static CustomCCScene node()
    {
        return (CustomCCScene)(new CustomCCScene().init());
    }
}
