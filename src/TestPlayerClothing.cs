/*
 * Test UI for dressing the player skin. Start fills nine dropdowns with the names of the skin
 * groups in the matching arrays, in array order. SetSkinGroup, reached through
 * TestClothingDropdown, picks the array for an equip slot and passes the group at the given index
 * to PlayerSkins.SetEquipSlot. This only works if option indices line up with array indices.
 * Randomize sets each dropdown to a random option. In TMP_Dropdown, setting the value raises
 * onValueChanged when the value changes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TestPlayerClothing : MonoBehaviour
{
    public Skins.PlayerSkins playerSkins;

    public Skins.SkinGroup[] hats;
    public Skins.SkinGroup[] eyes;
    public Skins.SkinGroup[] eyeColors;
    public Skins.SkinGroup[] masks;
    public Skins.SkinGroup[] amulets;
    public Skins.SkinGroup[] backpacks;
    public Skins.SkinGroup[] robes;
    public Skins.SkinGroup[] gloves;
    public Skins.SkinGroup[] boots;

    public TMP_Dropdown hatsDropdown;
    public TMP_Dropdown eyesDropdown;
    public TMP_Dropdown eyesColorDropdown;
    public TMP_Dropdown masksDropdown;
    public TMP_Dropdown amuletsDropdown;
    public TMP_Dropdown backpacksDropdown;
    public TMP_Dropdown robesDropdown;
    public TMP_Dropdown glovesDropdown;
    public TMP_Dropdown bootsDropdown;
    
    public void Start()
    {
        List<string> hatsDropList = new List<string>();
        List<string> eyesDropList = new List<string>();
        List<string> eyesColorDropList = new List<string>();
        List<string> masksDropList = new List<string>();
        List<string> amuletsDropList = new List<string>();
        List<string> backpacksDropList = new List<string>();
        List<string> robesDropList = new List<string>();
        List<string> glovesDropList = new List<string>();
        List<string> bootsDropList = new List<string>();

        // Option i of each list is the name of element i of its array, which SetSkinGroup relies
        // on.
        for (int i = 0; i < hats.Length; i += 1)
        {
            hatsDropList.Add(hats[i].name);
        }

        for (int i = 0; i < eyes.Length; i += 1)
        {
            eyesDropList.Add(eyes[i].name);
        }

        for (int i = 0; i < eyeColors.Length; i += 1)
        {
            eyesColorDropList.Add(eyeColors[i].name);
        }
        for (int i = 0; i < masks.Length; i += 1)
        {
            masksDropList.Add(masks[i].name);
        }
        for (int i = 0; i < amulets.Length; i += 1)
        {
            amuletsDropList.Add(amulets[i].name);
        }
        for (int i = 0; i < backpacks.Length; i += 1)
        {
            backpacksDropList.Add(backpacks[i].name);
        }
        for (int i = 0; i < robes.Length; i += 1)
        {
            robesDropList.Add(robes[i].name);
        }
        for (int i = 0; i < gloves.Length; i += 1)
        {
            glovesDropList.Add(gloves[i].name);
        }
        for (int i = 0; i < boots.Length; i += 1)
        {
            bootsDropList.Add(boots[i].name);
        }

        // AddOptions appends after any options the dropdown already has. Indices match the arrays
        // only if each dropdown starts empty.
        hatsDropdown.AddOptions(hatsDropList);
        eyesDropdown.AddOptions(eyesDropList);
        eyesColorDropdown.AddOptions(eyesColorDropList);
        masksDropdown.AddOptions(masksDropList);
        amuletsDropdown.AddOptions(amuletsDropList);
        backpacksDropdown.AddOptions(backpacksDropList);
        robesDropdown.AddOptions(robesDropList);
        glovesDropdown.AddOptions(glovesDropList);
        bootsDropdown.AddOptions(bootsDropList);
    }

    public void SetSkinGroup(Skins.EquipSlot slot, int id)
    {
        // Some slots use arrays with different names: Jewelry uses amulets, EyeGear uses eyes and
        // Body uses robes. Slots not listed do nothing. id must be a valid index into the chosen
        // array.
        switch (slot)
        {
            case Skins.EquipSlot.Hat:
                playerSkins.SetEquipSlot(hats[id], slot);
                break;
            case Skins.EquipSlot.Jewelry:
                playerSkins.SetEquipSlot(amulets[id], slot);
                break;
            case Skins.EquipSlot.Mask:
                playerSkins.SetEquipSlot(masks[id], slot);
                break;
            case Skins.EquipSlot.EyeGear:
                playerSkins.SetEquipSlot(eyes[id], slot);
                break;
            case Skins.EquipSlot.EyeColor:
                playerSkins.SetEquipSlot(eyeColors[id], slot);
                break;
            case Skins.EquipSlot.Backpack:
                playerSkins.SetEquipSlot(backpacks[id], slot);
                break;
            case Skins.EquipSlot.Body:
                playerSkins.SetEquipSlot(robes[id], slot);
                break;
            case Skins.EquipSlot.Gloves:
                playerSkins.SetEquipSlot(gloves[id], slot);
                break;
            case Skins.EquipSlot.Boots:
                playerSkins.SetEquipSlot(boots[id], slot);
                break;
        }
    }

    public void Randomize()
    {
        // The integer Range excludes its upper bound, so 5 options give an index from 0 to 4.
        hatsDropdown.value = UnityEngine.Random.Range(0, hatsDropdown.options.Count);
        eyesDropdown.value = UnityEngine.Random.Range(0, eyesDropdown.options.Count);
        eyesColorDropdown.value = UnityEngine.Random.Range(0, eyesColorDropdown.options.Count);
        masksDropdown.value = UnityEngine.Random.Range(0, masksDropdown.options.Count);
        amuletsDropdown.value = UnityEngine.Random.Range(0, amuletsDropdown.options.Count);
        backpacksDropdown.value = UnityEngine.Random.Range(0, backpacksDropdown.options.Count);
        robesDropdown.value = UnityEngine.Random.Range(0, robesDropdown.options.Count);
        glovesDropdown.value = UnityEngine.Random.Range(0, glovesDropdown.options.Count);
        bootsDropdown.value = UnityEngine.Random.Range(0, bootsDropdown.options.Count);
    }
}
