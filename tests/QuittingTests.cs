/*
 * The whole output is compared: the panel stays hidden during play, then shows each quit phase in
 * order, starting from None.
 */
using Xunit;

public class QuittingTests
{
    [Fact]
    public void PanelIsHiddenWhilePlayingAndShowsEachQuitPhase()
    {
        string output = Capture.Output(() => QuittingScene.Run(new string[0]));

        Assert.Equal("-- playing: panel hidden\n-- quitting: panel shown: None\n-- quitting: panel shown: SavingWorlds\n-- quitting: panel shown: DisposingUniverse\n-- quitting: panel shown: UnloadingScenes\n", output);
    }
}
