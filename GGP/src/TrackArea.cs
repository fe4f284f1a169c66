/// <summary>
/// Describes track height as points and the linear segments between them. A point that is not
/// continuous starts a segment running from its y to its nextY.
/// </summary>
public class TrackPoint
{
	public float x;
	public float y;
	public bool continuous;
	public float nextY;

	public TrackPoint(float xVal, float yVal, bool continuousVal, float nextYVal)
	{
		x = xVal;
		y = yVal;
		continuous = continuousVal;
		if(continuous)
			nextY = y;
		else
			nextY = nextYVal;
	}
}

public class TrackArea
{
	public float startX;
	public float startY;
	public float endX;
	public float endY;

	public TrackArea(TrackPoint start, TrackPoint end)
	{
		startX = start.x;
		endX = end.x;
		
		// When start and end are the same object, a one-unit span is used so valueForX never
		// divides by zero.
		if (start == end)
			endX = startX + 1; //Avoid devision by zero
		
		if(start.continuous)
		{
			startY = start.y;
			endY = end.y;
		}
		else
		{
			startY = start.y;
			endY = start.nextY;
		}
	}

	public bool isXInTrack( float x )
	{
		return ( x >= this.startX && x < this.endX );
	}

	/// <summary>
	/// Interpolates linearly: with start (0,2), end (10,6) and x = 5 the result is 2 + (5*6 -
	/// 5*2)/10 = 4.
	/// </summary>
	public float valueForX( float x )
	{
		float dx = x - this.startX;
		float num = dx * this.endY - dx * this.startY;
		float den = this.endX - this.startX;
		float ret = this.startY + ( num / den );
		return ret;
	}
}
