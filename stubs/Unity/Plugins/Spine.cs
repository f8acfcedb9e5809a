// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity): nothing is drawn or animated.
// A SkeletonAnimation holds what the code sets and reads back: the animation on each track (track
// 0's is AnimationName), loop, timeScale, the skeleton's flip, alpha, skin and the attachment of
// each slot. There is no skeleton data, so FindAnimation finds any name, every animation lasts 1
// second, and every slot and attachment name exists.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>Whether AnimationName's animation loops.</summary>
        public bool loop;
        public float timeScale = 1f;

        // The state behind the views below (lists, so that a clone gets its own).
        internal List<string> m_lTrackAnimations = new List<string>();
        internal bool m_isFlipX;
        internal float m_fAlpha = 1f;
        internal string m_strSkin;
        internal List<string> m_lSlotNames = new List<string>();
        internal List<string> m_lSlotAttachments = new List<string>();

        /// <summary>The animation on track 0; setting another name starts it with loop.</summary>
        public string AnimationName
        {
            get { return m_lTrackAnimations.Count > 0 ? m_lTrackAnimations[0] : null; }
            set { if (value != AnimationName) AnimationState.SetAnimation(0, value, loop); }
        }

        public Spine.AnimationState AnimationState { get { return new Spine.AnimationState(this); } }
        public Spine.AnimationState state { get { return AnimationState; } }
        public Spine.Skeleton Skeleton { get { return new Spine.Skeleton(this); } }
    }
}

namespace Spine
{
    using Spine.Unity;

    /// <summary>An animation of the (absent) skeleton data: it lasts 1 second.</summary>
    public class Animation
    {
        /// <summary>The length in seconds (both spellings are used by the game).</summary>
        public float duration = 1f;
        public float Duration { get { return duration; } }
    }

    public class SkeletonData
    {
        /// <summary>There is no data to search: every name is an animation of 1 second.</summary>
        public Animation FindAnimation(string animationName) { return new Animation(); }
    }

    /// <summary>The tracks of a SkeletonAnimation.</summary>
    public class AnimationState
    {
        readonly SkeletonAnimation m_pOwner;
        internal AnimationState(SkeletonAnimation owner) { m_pOwner = owner; }

        /// <summary>Puts the named animation on the track (nothing plays; the name is kept).</summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            List<string> names = m_pOwner.m_lTrackAnimations;
            while (names.Count <= trackIndex) names.Add(null);
            names[trackIndex] = animationName;
        }
    }

    /// <summary>The skeleton of a SkeletonAnimation: flip, alpha and skin.</summary>
    public class Skeleton
    {
        readonly SkeletonAnimation m_pOwner;
        internal Skeleton(SkeletonAnimation owner) { m_pOwner = owner; }

        public bool FlipX { get { return m_pOwner.m_isFlipX; } set { m_pOwner.m_isFlipX = value; } }
        /// <summary>The skeleton's alpha.</summary>
        public float A { get { return m_pOwner.m_fAlpha; } set { m_pOwner.m_fAlpha = value; } }
        public SkeletonData Data { get { return new SkeletonData(); } }
        /// <summary>Any name is a skin (there is no data to check it against).</summary>
        public void SetSkin(string skinName) { m_pOwner.m_strSkin = skinName; }

        /// <summary>Puts the named attachment on the slot; a null name empties the slot.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            int index = m_pOwner.m_lSlotNames.IndexOf(slotName);
            if (index < 0)
            {
                m_pOwner.m_lSlotNames.Add(slotName);
                m_pOwner.m_lSlotAttachments.Add(attachmentName);
            }
            else
            {
                m_pOwner.m_lSlotAttachments[index] = attachmentName;
            }
        }

        /// <summary>The slot of that name (every name is a slot), to read its attachment back.</summary>
        public Slot FindSlot(string slotName) { return new Slot(m_pOwner, slotName); }
    }

    /// <summary>A slot of a skeleton: the attachment it shows, null when empty.</summary>
    public class Slot
    {
        readonly SkeletonAnimation m_pOwner;
        readonly string m_strName;
        internal Slot(SkeletonAnimation owner, string name) { m_pOwner = owner; m_strName = name; }

        public Attachment Attachment
        {
            get
            {
                int index = m_pOwner.m_lSlotNames.IndexOf(m_strName);
                if (index < 0 || m_pOwner.m_lSlotAttachments[index] == null) return null;
                return new Attachment(m_pOwner.m_lSlotAttachments[index]);
            }
        }
    }

    /// <summary>An attachment (an image of the skeleton's data), known by its name.</summary>
    public class Attachment
    {
        public string Name { get; private set; }
        internal Attachment(string name) { Name = name; }
    }
}
