/*
 * Runs the UI scene and checks root visibility, focus and selection after each input.
 */
using Xunit;

public class UITests
{
    [Fact]
    public void IPushesAndPopsTheDialogueAndBackPopsIt()
    {
        string output = Capture.Output(() => UIScene.Run(new string[0]));

        Assert.Contains("-- I pressed: root shown, focus UITest, selected TestButton\n-- I pressed again: root hidden, focus none,", output);
        Assert.Contains("-- Back performed: root hidden, focus none,", output);
        Assert.Contains("-- Menu pushed over it: root shown, focus Menu, selected none\n-- I pressed: root shown, focus Menu, selected none\n-- Back performed: root shown, focus Menu,", output);
    }
}
