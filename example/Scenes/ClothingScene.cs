// Scene `clothing`: TestPlayerClothing fills a dropdown per slot from its skin groups (none for masks); picks equip groups on PlayerSkins; Randomize.
using System;
using System.Linq;
using Skins;
using TMPro;
using UnityEngine;

public static class ClothingScene
{
    public const string Name = "clothing";
    /// <summary>
    /// One comma-separated list of group names per slot, in EquipSlot order; the empty fourth entry
    /// gives that slot an empty array after RemoveEmptyEntries.
    /// </summary>
    static readonly string[] Groups = { "Wizard Hat,Top Hat,Hood", "Monocle,Goggles", "Blue,Green", "", "Ruby Amulet,Bone Charm", "Satchel", "Blue Robe,Red Robe,Tunic", "Mittens,Gauntlets", "Sandals,Boots" };
    public static TMP_Dropdown[] dropdowns;

    public static void Run(string[] args)
    {
        var c = Load();
        // One frame runs so the tester can fill the dropdown options before they are printed.
        EngineHost.RunFrame();
        for (int i = 0; i < 9; i++)
            Console.WriteLine($"{(EquipSlot)i} options: {string.Join(", ", dropdowns[i].options.Select(o => o.text))}");
        // Index 2 of the first slot's list is Hood and index 1 of the seventh is Red Robe; each
        // change reaches the tester through the dropdown's SetSlot listener.
        dropdowns[0].value = 2;
        dropdowns[6].value = 1;
        Show(c, "Hood and Red Robe picked");
        c.Randomize();
        Show(c, "Randomize");
    }

    // The slots' group arrays and dropdowns are declared in EquipSlot's order.
    public static TestPlayerClothing Load()
    {
        EngineHost.Reset();
        TestPlayerClothing c = null;
        EngineHost.RegisterScene(Name, 0, () =>
        {
            c = new GameObject("ClothingTester").AddComponent<TestPlayerClothing>();
            c.playerSkins = new GameObject("Player").AddComponent<PlayerSkins>();
            var fields = typeof(TestPlayerClothing).GetFields();
            // groups[i] and dropdowns[i] are paired by index with slot i, so both lists must keep
            // EquipSlot's order.
            var groups = fields.Where(f => f.FieldType == typeof(SkinGroup[])).ToArray();
            dropdowns = fields.Where(f => f.FieldType == typeof(TMP_Dropdown)).Select(f =>
            {
                var d = new GameObject(f.Name).AddComponent<TMP_Dropdown>();
                f.SetValue(c, d);
                return d;
            }).ToArray();
            for (int i = 0; i < 9; i++)
            {
                // Each name becomes a SkinGroup asset named after it; the empty entry yields no
                // assets.
                groups[i].SetValue(c, Groups[i].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n =>
                {
                    var g = ScriptableObject.CreateInstance<SkinGroup>();
                    g.name = n;
                    return g;
                }).ToArray());
                // A forwarder per dropdown carries the slot number and the tester, so the
                // dropdown's index reaches the tester together with its slot.
                var forward = dropdowns[i].gameObject.AddComponent<TestClothingDropdown>();
                forward.slot = (EquipSlot)i;
                forward.testPlayerClothing = c;
                dropdowns[i].onValueChanged.AddListener(forward.SetSlot);
            }
        });
        EngineHost.LoadScene(Name);
        return c;
    }

    /// <summary>
    /// Lists each equipped slot with the name of its group.
    /// </summary>
    static void Show(TestPlayerClothing c, string what) => Console.WriteLine($"-- {what}: equipped {string.Join(", ", c.playerSkins.equipped.Select(p => $"{p.Key} {p.Value.name}"))}");
}
