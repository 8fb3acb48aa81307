// Stand-in for the Spine runtime (Spine, Spine.Unity): no skeletons are drawn; every
// animation is a placeholder lasting SkeletonGraphic.animationLength seconds.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public int TrackIndex;
        public string AnimationName;
        public bool Loop;
        public float TrackTime;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        // 动画播完时触发（循环动画每圈一次）
        public event TrackEntryDelegate Complete;

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // The track is replaced outright; this stub raises only Complete, while Spine also
            // raises Start, Interrupt and End.
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, AnimationName = animationName, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        // 前进 dt 秒，length 为占位动画时长
        internal void Update(float dt, float length)
        {
            foreach (TrackEntry e in new List<TrackEntry>(tracks.Values))
            {
                float before = e.TrackTime;
                e.TrackTime += dt;
                int ends = 0;
                if (e.Loop && length > 0f)
                {
                    ends = (int)(e.TrackTime / length) - (int)(before / length);
                }
                else if (!e.Loop && before < length && e.TrackTime >= length)
                {
                    ends = 1;
                }
                for (int i = 0; i < ends && Complete != null; i++)
                {
                    Complete(e);
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public float animationLength = 1f;

        // 组件一创建就有，早于 Awake
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();

        void Update()
        {
            AnimationState.Update(Time.deltaTime, animationLength);
        }
    }
}
