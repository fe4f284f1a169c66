using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SharpDX;

namespace Cocos2D
{
    /// <summary>
    /// Multi-touch callbacks that receive the whole set of touches.
    /// </summary>
    public interface  CCStandardTouchDelegate_optional : CCStandardTouchDelegate
    {
                
        void ccTouchesBegan(NSSet touches, UIEvent @event);
        
        void ccTouchesMoved(NSSet touches, UIEvent @event);
        
        void ccTouchesEnded(NSSet touches, UIEvent @event);
        
        void ccTouchesCancelled(NSSet touches, UIEvent @event);

    }

    /// <summary>
    /// Per-touch callbacks beyond ccTouchBegan.
    /// </summary>
    public interface  CCTargetedTouchDelegate_optional : CCTargetedTouchDelegate {

        void ccTouchMoved(UITouch touch, UIEvent @event);

        void ccTouchEnded(UITouch touch, UIEvent @event);

        void ccTouchCancelled(UITouch touch, UIEvent @event);	
    }

    /// <summary>
    /// CCLabel Protocol
    /// </summary>
    public interface CCLabelProtocol
    {
        /// <summary>
        /// sets a new string to render
        /// </summary>
        void  setString (string label);

        /// <summary>
        /// returns the rendered text
        /// </summary>
        string String { get; }

        /// <summary>
        /// Method form of the String property.
        /// </summary>
        string @string();
    }

    public interface CCLabelProtocol_optional : CCLabelProtocol
    {
        void setCString(char label);
    };


    public interface CCTextureProtocol : CCBlendProtocol
    {

        /// <summary>
        /// returns the used texture
        /// </summary>
        CCTexture2D Texture { get; }

        /// <summary>
        /// Method form of the Texture property.
        /// </summary>
        CCTexture2D texture();

        void setTexture(CCTexture2D texture);
    };

    //
    /// <summary>
    /// CCRGBAProtocol protocol
    /// </summary>
    //
     public interface CCRGBAProtocol 
     {

	    /** @public Returns the color. */
	    ccColor3B Color { get; }

	    /// <summary>
	    /// Method forms mirror the properties; implement both to return the same value.
	    /// </summary>
	    ccColor3B color();

	    /** @public Sets the color. */
	    void setColor(ccColor3B color);

	    /** @public Returns the opacity */
	    byte Opacity { get; }

	    byte opacity();

	    /** @public Sets the opacity.
	    Values goes from 0 to 255, where 255 means fully opaque.
	    */
	    void setOpacity(byte opacity);
    };

     public interface CCRGBAProtocol_optional : CCRGBAProtocol
     {


         /// <summary>
         /// When true, opacity is applied to the RGB channels as well.
         /// </summary>
         void setOpacityModifyRGB(bool boolean);


         bool doesOpacityModifyRGB();
     };

    //
    /// <summary>
    /// CCBlend Protocol.
    /// </summary>
    //
     public interface CCBlendProtocol
     {
        /**
         Change the source and destination blending function.
        */
        void setBlendFunc(ccBlendFunc blendFunc);

        /**
        returns the blending function used.
        */
        ccBlendFunc BlendFunc { get; }

        /// <summary>
        /// Method form of the BlendFunc property.
        /// </summary>
        ccBlendFunc blendFunc();
    };

    public interface CCTargetedTouchDelegate
    {
       /// <summary>
       /// Returning true claims the touch, so the later per-touch callbacks are delivered for it.
       /// </summary>
       bool ccTouchBegan(UITouch touch, UIEvent @event);
    }
}
