/*
 * Runs the dialog scene and counts each button's callback message, checking that the Other
 * button's click is printed before its callback runs.
 */
using Xunit;

public class DialogTests
{
    [Fact]
    public void EachDialogButtonRunsItsOwnCallback()
    {
        string output = Capture.Output(() => DialogScene.Run(new string[0]));

        // The first dialog shows its title, body and a single Okay button.
        Assert.Contains("-- Test1Button clicked\n[Hello and welcome!] This is a test dialog box. | Okay\n", output);
        Assert.Contains("| Other | Okay | Cancel\nclicked Other\nOther button pressed\n", output);
        Assert.Equal(3, Capture.Count(output, "Okay button pressed"));
        Assert.Equal(2, Capture.Count(output, "Cancel button pressed"));
        Assert.Equal(1, Capture.Count(output, "Other button pressed"));
    }
}
