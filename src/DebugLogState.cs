/*
 * Stores a fixed-capacity text string as an AI state component.
 */
using GGAI;
using GGECS;
using Unity.Collections;

public struct DebugLogState : IAIStateComp
{
	public FixedString32 output;
}
