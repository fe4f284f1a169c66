/*
 * Shows an animated suit overlay whose sprite lives in the game layer's front layer instead of
 * under this node, and drives it with a small state machine. changeSuitStateTo stores the state,
 * starts the matching animation from the shared animation cache and syncs the visibility of both
 * nodes. When the end animation finishes, the animation node's delegate callback hides the suit.
 * prepareDeletion must run to detach and release the separately parented animation node.
 */
using System;
using cocos2d;


public class GravitySuit : CCNode, RENRETIXAnimationProtocol, CCSchedulerUpdatable
{
	protected RENRETIXAnimationNode _suitAnimNode;
	
	protected CCTexture2D _suitTexture;
	
	protected CGPoint _animInitPos;
	
	protected CGPoint _animOffset;
	
	protected CGPoint _offsetToInterpolate;
	
	protected SuitState _state;
	
	public override object init()
	{
		if (base.init()!=null)
		{
			// Retained here because the node is parented to the front layer, not to this node;
			// prepareDeletion releases it.
			_suitAnimNode = RENRETIXAnimationNode.node().retain<RENRETIXAnimationNode>();
			
			// Z-order 100000 draws the suit above front-layer children with lower z.
			Manager.sharedManager().GameLayer.FrontLayer.addChild(_suitAnimNode, 100000);
			_suitTexture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("GravitySuit")).Texture;
			_suitAnimNode.Texture=_suitTexture;
			// Registers this object so renretixAnimationEnded is called when an animation
			// finishes.
			_suitAnimNode.Delegate=this;
			_suitAnimNode.Position=new CGPoint(512,386);
			
			_state=SuitState.kSuitHidden;
			
			scheduleUpdate();
			
		}
		return this;
	}
	
	public void prepareDeletion()
	{
		this.removeFromParentAndCleanup(true);
		
		_suitAnimNode?.removeFromParentAndCleanup(true);
		
		// Balances the retain in init. dealloc calls prepareDeletion again, when the node is
		// already gone.
		@global.SAFE_RELEASE_VAR(ref _suitAnimNode, false);
	}
	
	public override void dealloc()
	{
		prepareDeletion();
		base.dealloc();
	}
	
	public void updateVisibility()
	{
		// Both nodes are set explicitly: the animation node is not a child of this node, so hiding
		// this node alone would leave it on screen.
		Visible=(_state!=SuitState.kSuitHidden);
		
		_suitAnimNode.Visible=Visible;
	}
	
	public void updateSuitPosition(CGPoint pos)
	{
		_suitAnimNode.Position=pos;
	}
	
	public void update(float dt)
	{
		switch (_state)
		{
			case SuitState.kSuitHidden:
				break;
			case SuitState.kSuitStart:
				break;
			case SuitState.kSuitFlight:
				break;
			case SuitState.kSuitEnd:
				break;
		}
	}
	
	
	public void playAnimationWithName(string name)
	{
		_animOffset = CGPoint.Zero;
		
		var tmpAnim = RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(name);
		
		playRENRETIXAnimation(tmpAnim);
	}
	
	public void playRENRETIXAnimation(RENRETIXAnimationData anim)
	{
		_suitAnimNode.playNewAnimationData(anim);
	}
	
	public void changeSuitStateTo(SuitState state)
	{
		// The state is stored before the switch, so updateVisibility and renretixAnimationEnded see the
		// new state.
		_state=state;
		switch (_state)
		{
			case SuitState.kSuitStart:
				playAnimationWithName("suit_boostStart");
				break;
			case SuitState.kSuitFlight:
				playAnimationWithName("suit_boostFlight");
				break;
			
			case SuitState.kSuitEnd:
				playAnimationWithName("suit_boostEnd");
				break;
			case SuitState.kSuitRevive:
				playAnimationWithName("suit_revive");
				break;
			case SuitState.kSuitHidden:
				break;
		}
		updateVisibility();
		
	}
	
	public void renretixAnimationEnded(RENRETIXAnimationNode node)
	{
		switch (_state)
		{
			// Only the end animation triggers a follow-up here, which hides the suit; any other
			// state is left unchanged when its animation ends.
			case SuitState.kSuitEnd:
				changeSuitStateTo(SuitState.kSuitHidden);
				break;
		}
	}
	
}
