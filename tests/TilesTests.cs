/*
 * Shows the tiles scene with or without a tilemap and checks the listed tile cells after each
 * step, with carriage returns removed so line endings do not matter.
 */
using Xunit;

public class TilesTests
{
    [Fact]
    public void TilesFollowTheEntitiesAndGoOnFocusLoss()
    {
        string output = Capture.Output(() => TilesScene.Show(true, true));
        Assert.Contains("-- 3 entities appear: tiles [0,0 2,1 -3,4]\n-- entity at 2,1 destroyed: tiles [0,0 -3,4]\n-- focus lost: tiles []\n-- next frame: tiles [0,0 -3,4]\n", output.Replace("\r", ""));
    }

    [Fact]
    public void NothingIsDrawnWithoutTilemap()
    {
        string output = Capture.Output(() => TilesScene.Show(false, true));
        // Without a tilemap, every step line must list no tiles.
        Assert.Matches(@"^(== .*\n)(-- [^\n]*: tiles \[\]\n)+$", output.Replace("\r", ""));
    }
}
