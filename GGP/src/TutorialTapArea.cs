/*
 * A tap area that adds a tutorial arrow to its button visuals. The arrow starts hidden and appears
 * and disappears with fadeIn, fadeOut and hideAll. canJump is ignored while the button is fully
 * transparent.
 */
using System;
using cocos2d;

public class TutorialTapArea : AutoTapArea
{
	protected RENRETIXAnimationNode _arrow;
	
	public override object initWithParent(CCNode parent, TapAreaType type, int depth)
	{
	    base.initWithParent(parent, type, depth);
	
	    if (this != null)
	    {
	        createArrow();
	    }
	
	    return this;
	}

	public void createArrow()
	{
	    _arrow = RENRETIXAnimationNode.node();
	    addChild(_arrow, 100001);
	    _arrow.Texture = (((ImageResource)(ResourceManager.sharedResourceManager().getResource("tutorialArrows")))).Texture;
	    _arrow.Position = getPositionForArrowWithType(_side);
	    RENRETIXAnimationData data = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName("tutorialArrows.renretix");
	    _arrow.playNewAnimationData(data);
	    _arrow.Delegate = null;
	    _arrow.Visible = false;
	    // A scale of -1 mirrors the arrow for the right-side area.
	    _arrow.ScaleX = _side == TapAreaType.kTapAreaRight ? -1 : 1;
	}

	/// <summary>
	/// Zero opacity is what hideAll sets and what fadeOut ends at, so a hidden area never forwards
	/// canJump.
	/// </summary>
	public override void canJump(NSNotification notification)
	{
		//prevent tap areas to drop after game over
		if ((int)_buttonVisuals.Opacity == 0)
			return; // fazendo isso, nao chama o canJump original

		base.canJump(notification);
	}

	public void hideAll()
	{
	    _buttonVisuals.Opacity = 0;
	
	    if (_buttonVisualsHL != null)
	    {
	        _buttonVisualsHL.Opacity = 0;
	    }
	
	    hideArrow();
	}

	/// <summary>
	/// Stopping actions first keeps a fade that is still running from raising the opacity again
	/// after hideAll.
	/// </summary>
	public void hide()
	{
	    stopAllActions();
	    hideAll();
	}

	public void fadeIn()
	{
	    // The early returns keep a finished fade from being restarted.
	    if ((int)_buttonVisuals.Opacity == 255)
	        return;
	
	    stopAllActions();
	    _buttonVisuals.runAction((CCAction)(CCFadeIn.actionWithDuration(0.3f)));
	    if (_buttonVisualsHL != null)
	    {
	        _buttonVisualsHL.runAction((CCAction)(CCFadeIn.actionWithDuration(0.3f)));
	    }
	    showArrow();
	}

	public void fadeOut()
	{
	    if ((int)_buttonVisuals.Opacity == 0)
	        return;
	
	    stopAllActions();
	    _buttonVisuals.runAction((CCAction)(CCFadeOut.actionWithDuration(0.3f)));
	    if (_buttonVisualsHL != null)
	    {
	        _buttonVisualsHL.runAction((CCAction)(CCFadeOut.actionWithDuration(0.3f)));
	    }
	
		hideArrow();
	}

	/// <summary>
	/// Offsets from the button's anchor along x, 10 points inward, with the side chosen by _side.
	/// For an anchor x of 0.5 and a width of 200, the right side gives -90 and the left side +90.
	/// </summary>
	public CGPoint getPositionForArrowWithType(TapAreaType type)
	{
	    if (_side == TapAreaType.kTapAreaRight)
	    {
	        return NSObject.ccpAdd(_buttonVisuals.Position, new CGPoint(-_buttonVisuals.AnchorPoint.x * _buttonVisuals.ContentSize.width + 10 * global.IPTL(), 0));
	    }
	    else
	    {
	        return NSObject.ccpAdd(_buttonVisuals.Position, new CGPoint(_buttonVisuals.AnchorPoint.x * _buttonVisuals.ContentSize.width - 10 * global.IPTL(), 0));
	    }
	}

	public void showArrow()
	{
	    _arrow.Visible = true;
	}
	
	public void hideArrow()
	{
	    _arrow.Visible = false;
	}
}
