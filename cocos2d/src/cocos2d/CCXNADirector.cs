/*
 * Director variant where startAnimation records the current time into lastUpdate_, stopAnimation
 * does nothing, and setAnimationInterval only stores the interval.
 */
using Microsoft.Xna.Framework.Graphics;
using SharpDX;

namespace Cocos2D
{
    //
    // Director
    //
    public class CCXNADirector : CCDirector
    {
        public override void startAnimation()
	    {
            StdC.gettimeofday(ref lastUpdate_, null);
	    }

        public override void stopAnimation()
        {
        }

	    public override void setAnimationInterval(double interval)
        {
            animationInterval_ = interval;
        }
    }
}
