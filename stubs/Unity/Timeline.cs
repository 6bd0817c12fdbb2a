// Stand-in for Unity Timeline's UnityEngine.Timeline.Marker (a marker asset; nothing calls its methods).
namespace UnityEngine.Timeline
{
    public abstract class Marker : ScriptableObject
    {
    }
}
