using Xunit;

public class LevelDataTests
{
	[Fact]
	public void StandardLevelTracksSampledAtADifficultyTimeGiveTheFileValues()
	{
		GameWorld.New();
		GameWorld.End();
		GlobalVariables globals = GlobalVariables.sharedGlobalVariables();
		// standard_d.plist: difficulty 0 at 0 s up to 1 at 300 s, then held.
		Assert.Equal(0.5f, globals.Difficulty.valueForX(150));
		Assert.Equal(1f, globals.Difficulty.valueForX(600));
		// standard_w.plist gives each track at difficulty 0 and 1: playerXSpeed 9 to 12, towerHeight
		// min 150 to 150 and max 400 to 450, towerWidth 500 to 350 (local units: times IPTL).
		Assert.Equal(10.5f, globals.getGameValue("playerXSpeed", 150, true, false));
		Assert.Equal(150f, globals.getGameValueMin("towerHeight", 300, true, false));
		Assert.Equal(425f, globals.getGameValueMax("towerHeight", 150, true, false));
		Assert.Equal(350f * @global.IPTL(), globals.getGameValue("towerWidth", 600));
	}
}
