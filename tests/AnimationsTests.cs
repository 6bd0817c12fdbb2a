/*
 * Checks the animations scene by what it prints. One test does a full Run; the other is a stepwise
 * run in which the test moves sliders itself and reads the resulting Spine tracks.
 */
using Xunit;

public class AnimationsTests
{
    [Fact]
    public void AnimationsSceneShowsTracksFacingAndAimLine()
    {
        // Run gets an empty argument array, and Capture.Output collects everything it prints
        // through Debug.
        string output = Capture.Output(() => AnimationsScene.Run(new string[0]));

        Assert.Contains("-- aim 225, move 45 at speed 1\nTrack 0: gun_backpedalForward \nTrack 1: gun_aimAngle4 \nTrack 2: gun_runningAimModifier \nTrack 3: gun_drawOrderFrontMoving\nfacing: left", output);
        Assert.Contains("aim line: shown, angle 225, length 300, target True, ready False", output);
        Assert.Contains("Track 0: pistol_backpedalForward", output);
        Assert.EndsWith("aim line: hidden, angle 225, length 0, target True, ready True\n", output);
    }

    [Fact]
    public void AnEmptyAimAnimationClearsTheAimTrackAndKeepsTheModifier()
    {
        var values = AnimationsScene.Load();
        values.moveSpeedSlider.value = 1;
        AnimationsScene.Show(values, "aim 0");
        values.aimDirectionSlider.value = 90;
        Capture.Output(() => AnimationsScene.Show(values, "aim 90"));

        var tracks = AnimationsScene.skeleton.state.Tracks;
        Assert.Null(tracks.Items[1]);
        Assert.Equal("gun_runningAimModifier", tracks.Items[2].ToString());
    }
}
