/*
 * A sprite whose stored opacity is scaled by a multiplier that init sets to 1. With multiplier
 * 0.25, setOpacity(200) stores 50 and opacity() reports 200 again.
 */
using Cocos2D;

public class CustomSprite : CCSprite
{
	protected float _alphaMultiplier;
	
	public float AlphaMultiplier {
		get{return alphaMultiplier();}
		set{setAlphaMultiplier(value);}
	}
	public float alphaMultiplier()
	{
		return _alphaMultiplier;
	}
	public void setAlphaMultiplier(float alphaMultiplier)
	{
		_alphaMultiplier = alphaMultiplier;
	}
	
	public override object init()
	{
		if(base.init () != null)
		{
			_alphaMultiplier = 1.0f;
		}
		return this;
	}
	
	public override byte opacity ()
	{
		var op = base.opacity();
		
		return (byte)(op/_alphaMultiplier);
	}
	
	public override void setOpacity (byte opacity)
	{
		
		base.setOpacity((byte)(opacity*_alphaMultiplier));
	}
}
