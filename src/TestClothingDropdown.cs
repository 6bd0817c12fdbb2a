/*
 * Sends a dropdown's selected index to TestPlayerClothing for the slot set on this component.
 */
using UnityEngine;

public class TestClothingDropdown : MonoBehaviour
{
    public Skins.EquipSlot slot;
    public TestPlayerClothing testPlayerClothing;
    public void SetSlot(int id)
    {
        testPlayerClothing.SetSkinGroup(slot, id);
    }
}
