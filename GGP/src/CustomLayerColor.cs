/*
 * A colour or gradient layer that maps its public opacity range 0–255 onto 0–maxAlpha of real
 * alpha, so a fade that ends at 255 stops at the chosen maximum. Both factories start the layer at
 * that maximum.
 */
using Cocos2D;

public class CustomLayerColor : CCLayerGradient
{
	protected float _alphaMultiplier;
	
	public static new object customLayerColorWithColor(ccColor3B color, float maxAlpha, int width, int height)
	{
		var redLayer = (CustomLayerColor)new CustomLayerColor().initWithColor(new ccColor4B(color.r,color.g,color.b,(byte)(maxAlpha*255)), width, height);
       	redLayer._alphaMultiplier = maxAlpha;
		
		return redLayer;
	}
	
	public static new object customLayerColorWithColor(ccColor3B color, float maxAlpha,  int width, int height, ccColor4B end, CGPoint v)
	{
		var gradient = (CustomLayerColor)new CustomLayerColor().initWithColor(new ccColor4B(color.r,color.g,color.b,(byte)(maxAlpha*255)), end, v);
		
		gradient.changeWidth(width);
		gradient.changeHeight(height);
       	gradient._alphaMultiplier = maxAlpha;
		
		return gradient;
	}
	
	public override byte opacity ()
	{
		var op = base.opacity();
		
		// Inverse of setOpacity, with rounding loss: maxAlpha 0.5 and setOpacity(255) store 127,
		// which reads back as 254.
		return (byte)(op/_alphaMultiplier);
	}
	
	public override void setOpacity (byte opacity)
	{
		
		base.setOpacity((byte)(opacity*_alphaMultiplier));
	}
}
