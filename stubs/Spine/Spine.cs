// Stand-in for the Spine runtime as the game uses it: Spine.Unity's SkeletonGraphic (a UI graphic
// playing skeleton animations) with its AnimationState, which keeps the current TrackEntry per track.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public string Animation { get; internal set; }
        public bool Loop { get; set; }
        public int TrackIndex { get; internal set; }
    }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        // Starts the animation on the track, replacing the track's current entry.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = animationName, Loop = loop, TrackIndex = trackIndex };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        [System.NonSerialized] AnimationState state;
        public AnimationState AnimationState => state ??= new AnimationState();
    }
}
