// Stand-in for Spine's runtime (Spine.AnimationState, TrackEntry, Animation, Skeleton, ExposedList) and
// Spine.Unity.SkeletonAnimation: the state keeps its tracks in a plain list (set, clear, the animation
// names they show); no bones are posed.
namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        internal void Resize(int count)
        {
            if (count > Items.Length)
                System.Array.Resize(ref Items, count);
            for (int i = count; i < Count; i++)
                Items[i] = default;
            Count = count;
        }
    }

    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public override string ToString() => Animation == null ? "<none>" : Animation.Name;
    }

    public class AnimationState
    {
        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex >= Tracks.Count)
                Tracks.Resize(trackIndex + 1);
            // This accepts any animation name. Spine's SetAnimation(int, string, bool) throws when
            // the skeleton data has no animation of that name.
            return Tracks.Items[trackIndex] = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < Tracks.Count ? Tracks.Items[trackIndex] : null;

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < Tracks.Count)
                Tracks.Items[trackIndex] = null;
        }

        public void ClearTracks() => Tracks.Resize(0);
    }

    public class Skeleton
    {
        public float ScaleX = 1;
        public void SetToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public AnimationState state = new AnimationState();
        public Skeleton skeleton = new Skeleton();
        public string AnimationName => state.GetCurrent(0)?.Animation.Name;
        /// <summary>
        /// This is empty here. In Spine, Update advances the animation state by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }
}
