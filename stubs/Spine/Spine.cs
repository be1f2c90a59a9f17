// Stand-in for the Spine runtime (Spine, Spine.Unity): a renderer of skeletal animation. The skeleton holds the
// slots, attachments, colours and animation names that the scripts set, and draws nothing; as no skeleton data
// ships (art), a slot that is asked for exists.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Attachment { }

    public class Skin { }

    public class Slot
    {
        public Color color = Color.white;
        public string attachmentName;
    }

    public class TrackEntry
    {
        public string AnimationName;
        public bool Loop;
    }

    public class AnimationState
    {
        public TrackEntry Current;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Current = new TrackEntry { AnimationName = animationName, Loop = loop };
            return Current;
        }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Slot> m_slots = new Dictionary<string, Slot>();

        public Slot FindSlot(string slotName)
        {
            Slot slot;
            if (!m_slots.TryGetValue(slotName, out slot)) m_slots[slotName] = slot = new Slot();
            return slot;
        }

        public void SetAttachment(string slotName, string attachmentName) { FindSlot(slotName).attachmentName = attachmentName; }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
        public bool loop;
        public Skeleton Skeleton { get; } = new Skeleton();
    }

    public class SkeletonGraphic : UnityEngine.UI.Graphic
    {
        public Skeleton Skeleton { get; } = new Skeleton();
        public AnimationState AnimationState { get; } = new AnimationState();
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Slot slot, Color color) { slot.color = color; }
    }
}
