using cocos2d;
using Cocos2D;
using System.Collections.Generic;
using Xunit;

public class CocosRuntimeTests
{
	public class Recorder
	{
		public List<string> calls = new List<string>();
		public float sum;
		public void done() { calls.Add("done"); }
		public void tick(float dt) { calls.Add("tick"); sum += dt; }
		public int add(int a, int b) { return a + b; }
	}

	public class Targeted : CCTargetedTouchDelegate
	{
		public string name;
		public bool claim;
		public List<string> log;
		public bool ccTouchBegan(UITouch touch, UIEvent @event) { log.Add(name + " began"); return claim; }
		public void ccTouchEnded(UITouch touch, UIEvent @event) { log.Add(name + " ended"); }
	}

	public class Standard : CCStandardTouchDelegate
	{
		public List<string> log;
		public void ccTouchesBegan(NSSet touches, UIEvent @event) { log.Add("standard " + touches.count()); }
	}

	[Fact]
	public void SequenceReachesItsEndStateAfterTheRightNumberOfTicks()
	{
		var node = new CCNode();
		node.init();
		var recorder = new Recorder();
		var seq = CCSequence.actions(CCMoveTo.actionWithDuration(0.5f, new CGPoint(30, 0)), CCCallFunc.actionWithTarget(recorder, new SEL("done")), CCMoveBy.actionWithDuration(0.25f, new CGPoint(0, 10)), null);
		Assert.Equal(0.75f, seq.Duration);
		CCActionManager.sharedManager().addAction(seq, node, false);

		// The first tick counts as time 0; each later one adds 0.125 s.
		for (int i = 0; i < 5; i++) CCScheduler.sharedScheduler().tick(0.125f);
		Assert.Equal(30f, node.position().x);
		Assert.Equal(0f, node.position().y);
		Assert.Equal(new[] { "done" }, recorder.calls);
		CCScheduler.sharedScheduler().tick(0.125f);
		Assert.Equal(5f, node.position().y);
		Assert.Equal(1, CCActionManager.sharedManager().numberOfRunningActionsInTarget(node));
		CCScheduler.sharedScheduler().tick(0.125f);
		Assert.Equal(10f, node.position().y);
		Assert.True(seq.isDone());
		Assert.Equal(0, CCActionManager.sharedManager().numberOfRunningActionsInTarget(node));
		Assert.Single(recorder.calls);
	}

	[Fact]
	public void TargetedDelegatesGoByPriorityAndSwallowTheirTouches()
	{
		var log = new List<string>();
		var low = new Targeted() { name = "low", claim = true, log = log };
		var high = new Targeted() { name = "high", claim = true, log = log };
		var standard = new Standard() { log = log };
		var dispatcher = CCTouchDispatcher.sharedDispatcher();
		dispatcher.addStandardDelegate(standard, 0);
		dispatcher.addTargetedDelegate(low, 0, false);
		dispatcher.addTargetedDelegate(high, -10, true);

		// The director hands the view's touches to the dispatcher.
		CCDirector.sharedDirector().setOpenGLView(new EAGLView(new CGSize(480, 800)));
		var touch = new UITouch(1, 2);
		UIView.touchDelegate.touchesBegan(NSSet.setWithObjects(touch), new UIEvent());
		UIView.touchDelegate.touchesEnded(NSSet.setWithObjects(touch), new UIEvent());
		Assert.Equal(new[] { "high began", "high ended" }, log);

		log.Clear();
		dispatcher.removeDelegate(high);
		dispatcher.touchesBegan(NSSet.setWithObjects(new UITouch(3, 4)), new UIEvent());
		Assert.Equal(new[] { "low began", "standard 1" }, log);

		dispatcher.removeDelegate(low);
		dispatcher.removeDelegate(standard);
	}

	[Fact]
	public void SelectorsArePerformedOnTargets()
	{
		var recorder = new Recorder();
		Assert.True(recorder.respondsToSelector(new SEL("done")));
		Assert.False(recorder.respondsToSelector(new SEL("missing")));
		Assert.Equal(5, ObjectRTTID.performSelector(recorder, new SEL("add:b:"), 2, 3));

		var inv = NSInvocation.invocationWithMethodSignature(recorder.GetType().instanceMethodSignatureForSelector(new SEL("add:b:")));
		inv.setTarget(recorder);
		inv.setSelector(new SEL("add:b:"));
		int a = 4;
		inv.setArgument(ref a, 2);
		inv.setArgument(6, 3);
		inv.invoke();
		object result = null;
		inv.getReturnValue(ref result);
		Assert.Equal(10, result);

		// Every 0.25 s; the first tick only starts the clock.
		CCScheduler.sharedScheduler().scheduleSelector(new SEL("tick:"), recorder, 0.25f, false);
		for (int i = 0; i < 5; i++) CCScheduler.sharedScheduler().tick(0.125f);
		CCScheduler.sharedScheduler().unscheduleAllSelectorsForTarget(recorder);
		CCScheduler.sharedScheduler().tick(0.25f);
		Assert.Equal(new[] { "tick", "tick" }, recorder.calls);
		Assert.Equal(0.5f, recorder.sum);
	}
}
