/// <summary>
/// Contract for anything a parallax layer can clip at an x position and measure horizontally.
/// </summary>
public interface ParallaxItem {
	void cutToTheLeftOf(float pos);
	void cutToTheRightOf(float pos);
	float leftBound();
	float width();
	float rightBound();
}
