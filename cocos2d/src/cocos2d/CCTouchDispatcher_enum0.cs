/*
 * Enumerates four touch phases valued 0 to 3, then ccTouchMax, which equals 4.
 */
namespace Cocos2D
{
    public enum CCTouchDispatcher_enum0 {

    	ccTouchBegan,     
        ccTouchMoved,
    	ccTouchEnded,     
        ccTouchCancelled,

        ccTouchMax };
}
