/*
 * Runs the worlds scene for a named test world, whose output lists registered systems before the
 * first "--" and then blocks of component checksums. Checksums turns each block after a marker
 * into a name-to-value map, skipping its heading line and any "none" line. The last test checks
 * the AI log's enter and exit lines with their times.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WorldsTests
{
    static List<Dictionary<string, string>> Checksums(string output) => output.Split("-- ").Skip(1)
        .Select(b => b.Split('\n').Skip(1).Where(l => l.StartsWith("  ") && l.Trim() != "none").Select(l => l.Trim().Split(' ')).ToDictionary(p => p[0], p => p[1])).ToList();

    [Fact]
    public void CJWorldListsItsSystemsAndItsChecksumsMoveWithTheEntities()
    {
        string output = Capture.Output(() => WorldsScene.Run(new[] { "CJTestWorld" }));
        var systems = output.Split("--")[0].Split('\n').Skip(1).Select(l => l.Trim()).Where(l => l != "").ToList();
        // The CJ world registers 59 systems, with AIDebugLogSystem directly after
        // FlinchImpactSystem.
        Assert.Equal(59, systems.Count);
        Assert.Equal(new[] { "DefaultWorldCreateGroup", "GroundSystem", "HealthSystem" }, systems.Take(3));
        Assert.Equal(systems.IndexOf("FlinchImpactSystem") + 1, systems.IndexOf("AIDebugLogSystem"));
        Assert.Equal("WorldAudioSystemsGroup", systems.Last());
        var s = Checksums(output);
        Assert.Equal(new[] { "PositionComp", "HealthComp", "ElementalComp<TemperatureElement>", "LiquidComp<WaterLiquid>", "NetworkEntityComp" }, s[0].Keys);
        // Between blocks 0 and 1 only health changes, between 1 and 2 only position changes, and
        // by block 3 every checksum differs.
        Assert.NotEqual(s[0]["HealthComp"], s[1]["HealthComp"]);
        Assert.Equal(s[0]["PositionComp"], s[1]["PositionComp"]);
        Assert.NotEqual(s[1]["PositionComp"], s[2]["PositionComp"]);
        Assert.Equal(s[1]["HealthComp"], s[2]["HealthComp"]);
        Assert.All(s[3].Keys, k => Assert.NotEqual(s[2][k], s[3][k]));
    }

    [Theory]
    [InlineData("DorvodorTestWorld", 77, "")]
    [InlineData("EdTestWorld", 100, "PositionComp TilePositionComp")]
    [InlineData("MelranorTestWorld", 47, "PositionComp HealthComp ElementalComp<TemperatureElement> LiquidComp<WaterLiquid>")]
    public void EachWorldRegistersItsSystemsAndChecksumsItsComponents(string world, int systems, string checksummed)
    {
        string output = Capture.Output(() => WorldsScene.Run(new[] { world }));
        // Systems are counted as the two-space indented lines in the first section.
        Assert.Equal(systems, output.Split("--")[0].Split('\n').Count(l => l.StartsWith("  ")));
        // Dorvodor's empty string means its first block checksums nothing.
        Assert.Equal(checksummed, string.Join(" ", Checksums(output)[0].Keys));
        Assert.DoesNotContain("ERROR", output);
    }

    [Fact]
    public void AIDebugLogLogsEachEnterAndExitCuttingTextPastCapacity()
    {
        string output = Capture.Output(() => AILogScene.Run(new[] { "patrol", "0123456789012345678901234567890123" }));
        // The second name has 34 characters and is printed cut to its first 29.
        Assert.Equal("ENTER: 0.03 - patrol\nENTER: 0.05 - 01234567890123456789012345678\nEXIT: 0.07 - patrol\nEXIT: 0.08 - 01234567890123456789012345678\n", output.Replace("\r", ""));
    }
}
