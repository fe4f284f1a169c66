using System.IO;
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

	[Fact]
	public void AnAnimationWithCompressedVerticesIsReadBackFrameByFrame()
	{
		// One animation of 2 frames of 3 vertices, compression type 2: all x (each vertex's frames in
		// turn), then all y; no indices or texcoords. Vertex v of frame f is (10v + f, 100 + 10v + f).
		using (var w = new BinaryWriter(NSFileManager.IsoStore.CreateFile("compressed.renretix")))
		{
			w.Write(1u); w.Write(2u); w.Write((byte)'a'); w.Write((byte)0); w.Write(2u);
			foreach (uint offset in new uint[] { 0, 6 })
				foreach (uint v in new uint[] { 3, offset, 0, 0, 0, 0 }) w.Write(v);
			w.Write(2u); w.Write(6u);
			for (int c = 0; c < 2; c++)
				for (int v = 0; v < 3; v++)
					for (int f = 0; f < 2; f++) w.Write(100f * c + 10 * v + f);
			w.Write(0u); w.Write(0u);
		}
		Assert.Equal(new float[] { 0, 100, 10, 110, 20, 120, 1, 101, 11, 111, 21, 121 },
			@global.readRENRETIXFile("isostore:compressed.renretix").vertices);
	}
}
