// Stand-in for Unity's Input System actions: an InputActionReference holds an InputAction whose
// performed event the host raises (EngineHost.PerformAction).
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
        }

        public event Action<CallbackContext> performed;
        internal void Perform() => performed?.Invoke(new CallbackContext());
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; } = new InputAction();
    }
}
