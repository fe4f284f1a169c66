/*
 * Declares two internal single-member enums, each holding one fixed integer menu-item tag
 * constant.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharpDX;

namespace Cocos2D
{
    enum CCMenuItem_enum0 {

		kCurrentItem = -1061138431,
    };

    enum CCMenuItem_enum1 {

    	kZoomActionTag = -1061138430,
    };

}
