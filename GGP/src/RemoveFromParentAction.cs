/// <summary>
/// Instant action that, when it starts, removes its target node from the target's parent and passes
/// the cleanup flag on to removeChild; action() uses cleanup true.
/// </summary>
public class RemoveFromParentAction : CCActionInstant, NSCopying
{
	protected bool _cleanup;
	public virtual object initWithCleanup(bool cleanup)
	{
		if(base.init() != null)
		{
			_cleanup = cleanup;
		}

		return this;
	}

	public static object action() { return ObjectExtensions.autorelease(new RemoveFromParentAction().initWithCleanup(true)); }

	public static object actionWithCleanup(bool cleanup) { return ObjectExtensions.autorelease(new RemoveFromParentAction().initWithCleanup(cleanup)); }
	
	public override void startWithTarget(object t)
	{
		base.startWithTarget(t);
		((CCNode)t).parent().removeChild((CCNode)t, _cleanup);
	}
};
