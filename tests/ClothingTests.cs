/*
 * Runs the clothing scene and checks its printed dropdown options and equip lines, then loads it
 * directly and runs one frame before changing a dropdown and reading what is equipped.
 */
using Xunit;

public class ClothingTests
{
    [Fact]
    public void ClothingSceneFillsDropdownsAndEquipsPickedGroups()
    {
        string output = Capture.Output(() => ClothingScene.Run(new string[0]));

        Assert.Contains("Body options: Blue Robe, Red Robe, Tunic\n", output);
        Assert.Contains("Mask options: \n", output);
        Assert.Contains("-- Hood and Red Robe picked: equipped Hat Hood, Body Red Robe\n", output);
        // Only text after the randomize marker is searched, so mask lines printed before it do not
        // count.
        Assert.DoesNotContain("Mask ", output.Substring(output.IndexOf("-- Randomize")));
    }

    [Fact]
    public void JewelryDropdownEquipsFromTheAmulets()
    {
        var clothing = ClothingScene.Load();
        UnityEngine.EngineHost.RunFrame();
        ClothingScene.dropdowns[4].value = 1;

        Assert.Equal("Bone Charm", clothing.playerSkins.equipped[Skins.EquipSlot.Jewelry].name);
    }
}
