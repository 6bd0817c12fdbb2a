/*
 * Runs the spawn-enemies scene and checks the button list, each spawned enemy's health and
 * position, and the error printed for a button with no enemy.
 */
using Xunit;

public class SpawnEnemiesTests
{
    [Fact]
    public void EachButtonSpawnsItsEnemyAtThePickedLocation()
    {
        string output = Capture.Output(() => SpawnEnemiesScene.Run(new string[0]));

        Assert.Contains("-- window closed\n-- window open, buttons:\n  EnemyButton(Clone): icon slime-icon, index 0\n  EnemyButton(Clone): icon bat-icon, index 1\n  EnemyButton(Clone): icon missing, index 2\n", output);
        Assert.Contains("-- Slime clicked\n  Entity(0:1): health 30 at float2(4f, -2f)\n--", output);
        Assert.Contains("Entity(1:1): health 12 at float2(-6f, 10f)\n-- third button clicked\nERROR: Missing enemy on button: 2\n", output);
        // The bat entity's line is printed exactly twice.
        Assert.Equal(2, Capture.Count(output, "  Entity(1:1): health 12 at float2(-6f, 10f)"));
    }
}
