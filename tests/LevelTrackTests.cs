/*
 * Samples track areas built from two points.
 */
using Xunit;

public class LevelTrackTests
{
	[Fact]
	public void ContinuousAreaInterpolatesAndStepHoldsItsValue()
	{
		TrackArea ramp = new TrackArea(new TrackPoint(0, 10, true, 0), new TrackPoint(4, 20, true, 0));
		// From 10 at x 0 to 20 at x 4: 10 + 10 × 1/4 = 12.5.
		Assert.Equal(12.5f, ramp.valueForX(1));
		Assert.True(ramp.isXInTrack(0));
		Assert.False(ramp.isXInTrack(4));

		TrackArea step = new TrackArea(new TrackPoint(0, 10, false, 10), new TrackPoint(4, 20, true, 0));
		Assert.Equal(10f, step.valueForX(3));
	}
}
