// Stand-in for the game's UI: the UI focus (a stack of pushed dialogues; the top one has focus; one
// whose root is destroyed drops out), input handlers that act only for the focused dialogue, UIWindow,
// DialogBox, the aim line, the animation sets and player skins. Plain rules:
// - DialogBox: an empty label falls back to the button's default (Okay, Cancel); the one-button form
//   adds a Cancel button that only closes the dialog when its flag is set; clicking a button closes
//   the dialog, then runs the button's callback.
// - AimLineUI and PlayerSkins keep what they are told (shown, line, crosshair; group per slot).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class GameObjectUIDialogue
{
    internal readonly GameObject _root;
    private readonly GameObject _firstSelected;

    public GameObjectUIDialogue(GameObject root, GameObject firstSelected)
    {
        _root = root;
        _firstSelected = firstSelected;
    }

    public bool HasFocus => UIDialogueStack.GetCurrentUIFocus() == this;

    public void Push()
    {
        UIDialogueStack.stack.Remove(this);
        UIDialogueStack.stack.Add(this);
        _root.SetActive(true);
        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(_firstSelected);
    }

    public void Pop()
    {
        if (UIDialogueStack.stack.Remove(this))
            _root.SetActive(false);
    }
}

public static class UIDialogueStack
{
    internal static readonly List<GameObjectUIDialogue> stack = new List<GameObjectUIDialogue>();

    public static GameObjectUIDialogue GetCurrentUIFocus()
    {
        stack.RemoveAll(d => d._root == null);
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }
}

public static class UIInputEvents
{
    private static readonly Dictionary<(InputAction, GameObjectUIDialogue, Action<InputAction.CallbackContext>), Action<InputAction.CallbackContext>> _handlers =
        new Dictionary<(InputAction, GameObjectUIDialogue, Action<InputAction.CallbackContext>), Action<InputAction.CallbackContext>>();

    public static void AddHandler(InputAction action, GameObjectUIDialogue dialogue, Action<InputAction.CallbackContext> callback)
    {
        Action<InputAction.CallbackContext> handler = ctx =>
        {
            if (dialogue.HasFocus)
                callback(ctx);
        };
        _handlers[(action, dialogue, callback)] = handler;
        action.performed += handler;
    }

    public static void RemoveHandler(InputAction action, GameObjectUIDialogue dialogue, Action<InputAction.CallbackContext> callback)
    {
        if (_handlers.Remove((action, dialogue, callback), out var handler))
            action.performed -= handler;
    }
}

namespace UI
{
    public class UIWindow : MonoBehaviour
    {
        public void CloseWindow() => gameObject.SetActive(false);
        public void ToggleWindow() => gameObject.SetActive(!gameObject.activeSelf);
    }
}

public class DialogBox : MonoBehaviour
{
    public string message;
    public string title;
    public bool isOpen;
    public readonly List<(string label, Action callback)> buttons = new List<(string, Action)>();

    public void Create(string message, string title, Action onOkay, string okayLabel, bool showCancel)
    {
        Open(message, title);
        Add(okayLabel, "Okay", onOkay);
        if (showCancel)
            Add("", "Cancel", null);
    }

    public void Create(string message, string title, Action onOkay, Action onCancel, string okayLabel, string cancelLabel)
    {
        Open(message, title);
        Add(okayLabel, "Okay", onOkay);
        Add(cancelLabel, "Cancel", onCancel);
    }

    public void Create(string message, string title, Action onOther, Action onOkay, Action onCancel, string otherLabel, string okayLabel, string cancelLabel)
    {
        Open(message, title);
        Add(otherLabel, "Other", onOther);
        Add(okayLabel, "Okay", onOkay);
        Add(cancelLabel, "Cancel", onCancel);
    }

    public void Click(int index)
    {
        var callback = buttons[index].callback;
        isOpen = false;
        buttons.Clear();
        callback?.Invoke();
    }

    private void Open(string message, string title)
    {
        this.message = message;
        this.title = title;
        isOpen = true;
        buttons.Clear();
    }

    private void Add(string label, string defaultLabel, Action callback) => buttons.Add((string.IsNullOrEmpty(label) ? defaultLabel : label, callback));
}

public class AimLineUI : MonoBehaviour
{
    public bool isShown;
    public float aimAngle, length, arcHeight, maxRange;
    public bool hasTarget, isArced, crosshairOnTarget, crosshairReady;

    public void Show() => isShown = true;
    public void Hide() => isShown = false;

    public void SetLine(float aimAngle, float length, bool hasTarget, float arcHeight, float maxRange, bool isArced)
    {
        this.aimAngle = aimAngle;
        this.length = length;
        this.hasTarget = hasTarget;
        this.arcHeight = arcHeight;
        this.maxRange = maxRange;
        this.isArced = isArced;
    }

    public void UpdateCrosshair(bool onTarget, bool ready)
    {
        crosshairOnTarget = onTarget;
        crosshairReady = ready;
    }
}

// The animation names a weapon loadout plays: base, draw order and aim animations.
public class GunmancerAnimationSet : ScriptableObject
{
    [Serializable]
    public struct BaseData
    {
        public string idleForward, idleBackward, runForward, runBackward, backpedalForward, backpedalBackward;
        public string drawOrderFront, drawOrderBack, drawOrderFrontMoving, drawOrderBackMoving;
    }

    [Serializable]
    public struct AimData
    {
        public string runningAimModifier, aimAngle1, aimAngle2, aimAngle3, aimAngle4, aimAngle5;
    }

    [Serializable]
    public struct AimSet
    {
        public AimData data;
    }

    public BaseData data;
    public AimSet aim;
}

namespace Skins
{
    public enum EquipSlot { Hat, EyeGear, EyeColor, Mask, Jewelry, Backpack, Body, Gloves, Boots }

    public class SkinGroup : ScriptableObject { }

    public class PlayerSkins : MonoBehaviour
    {
        public readonly SortedDictionary<EquipSlot, SkinGroup> equipped = new SortedDictionary<EquipSlot, SkinGroup>();

        public void SetEquipSlot(SkinGroup group, EquipSlot slot) => equipped[slot] = group;
    }
}
