/*
 * Runs the inactive-colour and fire scenes and compares their printed per-entity state, with
 * carriage returns removed first.
 */
using Xunit;

public class VisualsTests
{
    [Fact]
    public void InactiveEntitiesTurnGreyAndActiveOnesWhite()
    {
        string output = Capture.Output(() => InactiveColorScene.Run(new string[0])).Replace("\r", "");
        // A and B swap colours after they move, while C, which has no position, and D, whose world
        // has no chunk system, stay white.
        Assert.Equal("-- A at 5,5, B and D at 100,0\n  A: white\n  B: grey\n  C, no position: white\n  D, world without chunk system: white\n"
            + "-- A moved to -60,5, B to 20,-30\n  A: grey\n  B: white\n  C, no position: white\n  D, world without chunk system: white\n", output);
    }

    [Fact]
    public void FireEmitsAtItsTemperatureLevelsRateOnlyWhenOnFire()
    {
        string output = Capture.Output(() => FireScene.Run(new string[0])).Replace("\r", "");
        // The rate steps with temperature: 10 gives 5, 30 gives 10, 80 and 500 give 40, and -30
        // gives 5; entities not on fire emit nothing.
        Assert.StartsWith("-- frame\n  fire 10: emission on, rate 5\n  fire 30: emission on, rate 10\n  fire 80: emission on, rate 40\n  fire 500: emission on, rate 40\n"
            + "  fire -30: emission on, rate 5\n  no fire 60: emission off\n  fire, no temperature: emission off\n  not associated: emission off\n", output);
        // After the set-on-fire step, the fire at 30 stops emitting.
        Assert.Contains("set on fire\n  fire 10: emission on, rate 5\n  fire 30: emission off\n", output);
        // The entity at 60, which was off before, now emits at rate 20.
        Assert.Contains("  no fire 60: emission on, rate 20\n", output);
    }
}
