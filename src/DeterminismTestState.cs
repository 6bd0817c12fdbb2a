/// <summary>
/// Lists the stages of a determinism test, ending in recorded, passed or failed.
/// </summary>
public enum DeterminismTestState
{
	NotStarted,
	Initializing,
	Running,
	WritingRecord,
	CompleteRecording,
	CompletePassed,
	CompleteFailed
}
