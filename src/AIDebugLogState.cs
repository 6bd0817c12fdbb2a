/*
 * Authoring component that builds a DebugLogState, converting the inspector string to
 * FixedString32.
 */
using GGAI.Unity;
using Unity.Collections;

public class AIDebugLogState : AIStateCompObject<DebugLogState>
{
    public string output;

    protected override DebugLogState GetComponent()
    {
        return new DebugLogState { output = (FixedString32)output };
    }
}
