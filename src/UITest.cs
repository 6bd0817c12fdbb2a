using GGECS;
using UnityEngine;
using UnityEngine.InputSystem;

public class UITest : MonoBehaviour
{
    public GameObject TestRoot;
    public GameObject TestButton;
    public InputActionReference InputBack;

    private GameObjectUIDialogue _dialogue;

    void Awake()
    {
        _dialogue = new GameObjectUIDialogue(TestRoot, TestButton);
        TestRoot.SetActive(false);
        UIInputEvents.AddHandler(InputBack.action, _dialogue, OnInputBack);
    }

    void OnDestroy()
    {
        // Removes the handler with the same action, dialogue and callback that Awake passed to
        // AddHandler.
        UIInputEvents.RemoveHandler(InputBack.action, _dialogue, OnInputBack);
    }

    private void OnInputBack(InputAction.CallbackContext obj)
    {
        _dialogue.Pop();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            if (_dialogue.HasFocus)
            {
                _dialogue.Pop();
            }
            else if (UIDialogueStack.GetCurrentUIFocus() == null)
            {
                _dialogue.Push();
            }

        }
    }
}
