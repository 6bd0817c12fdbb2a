/*
 * Checks where each dropped item lands; no item sits at (11.5, 5).
 */
using Xunit;

public class SpawnItemsTests
{
    [Fact]
    public void ItemsDropInTheGridAndANullEntryKeepsItsCell()
    {
        string output = Capture.Output(() => SpawnItemsScene.Run(new string[0]));

        Assert.EndsWith("  Sword x1 at (10, 5)\n  Potion x1 at (10, 6.5)\n  Wand x1 at (11.5, 6.5)\n  Gem x1 at (13, 5)\n", output);
    }
}
