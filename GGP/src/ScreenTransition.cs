/*
 * Runs a two-stage fade between menus as its own scene. invoke takes over the director, keeps
 * drawing the running scene under a black layer that fades in, and stores the NSInvocation that
 * will build the next menu. Every frame tick runs the pending stage method once the black layer
 * has no running actions: the first stage releases the old scene, optionally fades in the loading
 * node, loads the resource state over several frames, then invokes the invocation and adopts the
 * returned menu's parent scene. The second stage fades the black layer out over the new scene and
 * hands the director to it.
 */
using System;
using System.Linq;

using cocos2d;

using Microsoft.Xna.Framework;



// Handles the transition of the game from a menu to another

/*
 * How to use
 * * Create an NSInvocation and use "invoke" to start the transition process
 * * * "invoke" needs a ResourceGroup with the resources for the second menu exclusively
 * * * Your NSInvocation will return a MonstersMenu on invoke. This MonstersMenu will appear after everything is finished
 * */
public class ScreenTransition : CCScene
{
	#region Fields

	/// <summary>
	/// Builds the next menu; held from invoke until doCall runs it.
	/// </summary>
	protected NSInvocation _invocation;

	/// <summary>
	/// Name of the resource state to switch to; doLoad skips loading when ResourceManager has no
	/// resource under it.
	/// </summary>
	protected String _resourceState;
	protected DelegateToChildrenNode _colorLayer;
	
	protected CCScene _oldScene;
	protected CCScene _targetScene;
	/// <summary>
	/// Stage method that tick performs once the black layer's actions end; null between stages.
	/// </summary>
	protected SEL _callback;
	/// <summary>
	/// Lets draw keep rendering the old scene during the fade-in; cleared once that scene is
	/// released.
	/// </summary>
	protected bool _visitOldScene;

	protected SceneTransitionState _state;
	protected bool _shouldGoBackToTheMenu;

	/// <summary>
	/// Created by the first invoke and reused afterwards; holds the optional text label under tag
	/// 1.
	/// </summary>
	protected DelegateToChildrenNode _delegateNode;

	#endregion

	#region Properties

	public CCScene OldScene
	{
		get { return this.oldScene(); }
	}

	public CCScene oldScene()
	{
		return _oldScene;
	}

	public CCScene TargetScene
	{
		get { return this.targetScene(); }
	}

	public CCScene targetScene()
	{
		return _targetScene;
	}

	public SceneTransitionState State
	{
		get { return this.state(); }
	}

	public SceneTransitionState state()
	{
		return _state;
	}

	#endregion

	#region Methods

	public override object init()
	{
		this.hackDisableDeallocOnCleanup = true;
		if (base.init() != null)
		{
			_delegateNode = null;
			_shouldGoBackToTheMenu = false;
			_state = SceneTransitionState.kStopped;
			CGSize size = Utils.winSize();
			// Retained in addition to being a child; dealloc releases it.
			_colorLayer = DelegateToChildrenNode.node().retain();
			_colorLayer.addChild(
				CCColorLayer.layerWithColor(new ccColor4B(0, 0, 0, 0), (float)size.width, (float)size.height));

			this.addChild(_colorLayer, 0);
		}

		return this;
	}

	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _colorLayer, hardDealloc: false);
		_invocation.release();
		_resourceState.release();

		base.dealloc();
	}

	/// <summary>
	/// Forwards the frame tick only to scenes that respond to tick:.
	/// </summary>
	public void callTick(CCScene scene, float delta)
	{
		Object obj = (Object)scene;
		if (ObjectRTTID.respondsToSelector(scene, NSObject.NSSelectorFromString("tick:")))
		{
			ObjectRTTID.performSelector(obj, new SEL("tick:"), delta);
		}
	}

	public void tick(float delta)
	{
		if (_callback != null)
		{
			bool previousFinished = true;

			// The color layer runs only the fades, so zero running actions means the current fade
			// has ended.
			previousFinished = _colorLayer.numberOfRunningActions() == 0;

			if (previousFinished)
			{
				ObjectRTTID.performSelector(this, _callback);
			}

			if (_targetScene != null)
			{
				callTick(_targetScene, delta);
			}
			else
			{
				callTick(_oldScene, delta);
			}
		}
	}

	public void barFadeInComplete()
	{
		this.schedule(new SEL("doLoad"));
	}

	public void firstStageComplete()
	{
		_callback = null;
		_state = SceneTransitionState.kFirstStageCompleted;

		// The old menu and scene are released while the screen is fully black.
		Manager.sharedManager().MenuManager.releasePreviousMenu();

		@global.SAFE_RELEASE_VAR(ref _oldScene, hardDealloc: true);
		_visitOldScene = false;

		Resource resource = ResourceManager.sharedResourceManager().getResource(_resourceState);

		if (resource != null && resource is ResourceGroup)
		{
			ResourceGroup group = (ResourceGroup)resource;
			// The loading node fades in only when loading is ahead: an unloaded group with at
			// least one resource; otherwise loading starts at once.
			if ((!group.IsLoaded) && (group.estimateResourceCount() > 0))
			{
				CCAction fadeIn = CCSequence.actions(CCFadeIn.actionWithDuration(0.3f), CCCallFunc.actionWithTarget(
					this, new SEL("barFadeInComplete")), null);

				_delegateNode.Opacity = 0;
				_delegateNode.runAction(fadeIn);
			}
			else
			{
				this.barFadeInComplete();
			}
		}
		else
		{
			this.barFadeInComplete();
		}
	}

	public void doLoad()
	{
		Resource resource = ResourceManager.sharedResourceManager().getResource(_resourceState);

		bool changeFinished = true;
		if (resource != null)
		{
			// changeResource is polled each frame; false means the change needs more frames, so
			// doLoad stays scheduled.
			changeFinished = ResourceManager.sharedResourceManager().changeResource(_resourceState);
		}

		if (!changeFinished)
		{
			return;
		}

		this.unschedule(new SEL("doLoad"));
		this.schedule(new SEL("doCall"));
	}

	public void doCall()
	{
		this.unschedule(new SEL("doCall"));

		@global.SAFE_RELEASE_VAR(ref _resourceState, hardDealloc: false);

		Object result = null;
		// The invocation must return a MonstersMenu; its parent scene becomes the target.
		_invocation.invoke();
		_invocation.getReturnValue(ref result);

		@global.SAFE_RELEASE_VAR(ref _invocation, hardDealloc: false);
		_targetScene = ((MonstersMenu)result).parentScene().retain();
		this.schedule(new SEL("transitionOut"));
		// Asks the director for a zero delta on the next frame, so the time spent loading and
		// building the menu is not passed on as one large step.
		CCDirector.sharedDirector().setNextDeltaTimeZero(true);
	}

	public void transitionOut()
	{
		_state = SceneTransitionState.kSecondStageStarted;
		@global.SAFE_RELEASE_VAR(ref _oldScene, hardDealloc: false);

		this.unschedule(new SEL("transitionOut"));
		// Fading the layer out reveals the target scene, which draw now visits instead of the old
		// one.
		_colorLayer.runAction(CCFadeOut.actionWithDuration(0.4f));

		_callback = new SEL("secondStageComplete");

		if (_delegateNode.Parent != null)
		{
			_delegateNode.runAction(CCFadeTo.actionWithDuration(0.3f, 0));
		}
	}

	public void returnToMenuWhenDone()
	{
		_shouldGoBackToTheMenu = true;
	}

	public void secondStageComplete()
	{
		_state = SceneTransitionState.kSecondStageComeplted;

		_state = SceneTransitionState.kStopped;

		this.unschedule(new SEL("tick"));
		this.unschedule(new SEL("transitionFinished"));
		// The director takes over the target scene, after which this transition's own reference is
		// released.
		CCDirector.sharedDirector().replaceScene(_targetScene);
		_targetScene.release();
		_targetScene = null;
	}

	public void invoke(NSInvocation invocation)
	{
		// Empty resource state and no label text.
		this.invoke(invocation, "");
	}

	public void invoke(NSInvocation invocation, string resourceState)
	{
		this.invoke(invocation, resourceState, null);
	}

	public void invoke(NSInvocation invocation, string resourceState, string showText)
	{
		CGSize size = Utils.winSize();
		// The loading node is created once, centred on screen, and starts transparent.
		if (_delegateNode == null)
		{
			_delegateNode = DelegateToChildrenNode.node();
			_delegateNode.Position = new CGPoint(size.width * 0.5f, size.height * 0.5f);
			this.addChild(_delegateNode);
            _delegateNode.Opacity = 0;
		}

		// Releases anything left from a previous transition before retaining the new values.
		@global.SAFE_RELEASE_VAR(ref _invocation, hardDealloc: false);
		@global.SAFE_RELEASE_VAR(ref _resourceState, hardDealloc: false);
		@global.SAFE_RELEASE_VAR(ref _targetScene, hardDealloc: false);
		@global.SAFE_RELEASE_VAR(ref _oldScene, hardDealloc: false);

		_invocation = invocation.retain();
		_resourceState = resourceState.retain();
		_targetScene = null;
		// Retains the running scene so it can still be drawn after this scene replaces it.
		_oldScene = (CCScene)CCDirector.sharedDirector().RunningScene.retain();
		_visitOldScene = true;

		CCDirector.sharedDirector().replaceScene(this);
		this.schedule(new SEL("tick"));

		_state = SceneTransitionState.kFirstStageStarted;

		// The label, when one exists, is the loading node's child with tag 1.
		CCLabelTTF label =(CCLabelTTF)_delegateNode.getChildByTag(1);

		if (showText != null)
		{
			if (label == null)
			{
				label = CCLabelTTF.labelWithString(
					showText, "cooperblackstd.ttf", 50 * @global.IPTL());

				label.Position = new CGPoint(0, -180 * @global.IPTL());

				_delegateNode.addChild(label, 1000, 1);
			}
			else
			{
				label.setString(showText);
			}

			// Starts transparent and visible; a null showText hides any existing label instead.
			label.Opacity = (byte)0;
			label.Visible = true;
		}
		else if (label != null)
		{
			label.Visible = false;
		}

		_colorLayer.runAction(CCFadeIn.actionWithDuration(0.4f));
		_callback = new SEL("firstStageComplete");

		// Posts the submitGameCenter notification at the start of each transition.
		NSNotificationCenter.defaultCenter().postNotificationName("submitGameCenter", null, null);
	}

	public override void draw()
	{
		// The target scene takes priority; the old scene is drawn only until firstStageComplete
		// clears _visitOldScene.
		if (_targetScene != null)
		{
			_targetScene.visit();
		}
		else if (_visitOldScene && _oldScene != null)
		{
			_oldScene.visit();
		}
	}

	public void forceStop()
	{
		// Stops every selector this class schedules, so no stage method runs after a forced stop.
		this.unschedule(new SEL("tick"));
		this.unschedule(new SEL("transitionFinished"));
		this.unschedule(new SEL("transitionOut"));
		this.unschedule(new SEL("doLoad"));
		this.unschedule(new SEL("doCall"));
	}

	public void ccTouchesBegan(NSSet touches, UIEvent @event)
	{
		// Touches reach the target scene only after doCall has created it; earlier touches are
		// dropped.
		if (_targetScene != null)
		{
			object o = _targetScene;
			if (ObjectRTTID.respondsToSelector(_targetScene, new SEL("ccTouchesBegan")))
			{
				ObjectRTTID.performSelector(o, new SEL("ccTouchesBegan"), touches, @event);
			}
		}
	}
	#endregion
}
