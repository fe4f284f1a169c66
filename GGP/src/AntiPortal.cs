/*
 * Keeps one shared horizontal span, a minimum and a maximum X, that other code reads as the active
 * portal. createAntiPortalFrom creates the shared instance on first use and sets the span, which
 * also marks it active. getActivePortal returns null until that happens, and shutdown releases the
 * instance and clears it.
 */
using Cocos2D;

public class AntiPortal : NSObject
{
	protected bool _isActive;
	protected float _minX;
	protected float _maxX;
	protected float _screenMinX;
	protected float _screenMaxX;

	protected bool _checkpointIsActive;
	protected float _checkpointMinX;
	protected float _checkpointMaxX;

	public float MinX { get { return minX(); } }
	public float minX()
	{
		return _minX;
	}

	public float MaxX { get { return maxX(); } }
	public float maxX()
	{
		return _maxX;
	}

	public float ScreenMinX { get { return screenMinX(); } }
	public float screenMinX()
	{
		return _screenMinX;
	}

	public float ScreenMaxX { get { return screenMaxX(); } }
	public float screenMaxX()
	{
		return _screenMaxX;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			_isActive = false;
			// Bounds start at -1 while inactive, so getActivePortal never hands them out.
			_minX = -1.0f;
			_maxX = -1.0f;
		}

		return this;
	}

	/// <summary>
	/// Sets both bounds, not only the minimum, and activates the portal.
	/// </summary>
	public void setMinX(float minX, float maxX)
	{
		_isActive = true;
		_minX = minX;
		_maxX = maxX;
	}

	public static void createAntiPortalFrom(float minX, float maxX)
	{
		if (_portal == null)
			_portal = new AntiPortal().init() as AntiPortal;
		_portal.setMinX(minX, maxX);
	}

	public static AntiPortal getActivePortal()
	{
		if (_portal == null || !_portal._isActive) return null;

		return _portal;
	}

	public void tick(float delta)
	{
		//-- nothing to do in default
		if (!_isActive) return;
	}

	public static void storeCheckpointData()
	{
		if (_portal == null)
			_portal = new AntiPortal().init() as AntiPortal;
	}

	public static void restartFromCheckpoint()
	{
		if (_portal == null) return;
	}

	public static void shutdown()
	{
		_portal.release();
		_portal = null;
	}

	/// <summary>
	/// The single instance used by every static method.
	/// </summary>
	static AntiPortal _portal;
}
