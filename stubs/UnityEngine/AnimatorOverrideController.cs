// Stand-in for the Unity engine (UnityEngine): AnimatorOverrideController (a controller whose clips are replaced by name).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimatorOverrideController : RuntimeAnimatorController
    {
        Dictionary<string, AnimationClip> m_Overrides;
        int m_OverridesOwner;

        /// <summary>A copy made by Instantiate gets its own table on first use (Unity copies the overrides).</summary>
        internal Dictionary<string, AnimationClip> overrides
        {
            get
            {
                if (m_Overrides == null) m_Overrides = new Dictionary<string, AnimationClip>();
                else if (m_OverridesOwner != m_InstanceID) m_Overrides = new Dictionary<string, AnimationClip>(m_Overrides);
                m_OverridesOwner = m_InstanceID;
                return m_Overrides;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController;

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        /// <summary>The clip that replaces the clip of this name (or the original's own clip).</summary>
        public AnimationClip this[string name]
        {
            get
            {
                if (overrides.TryGetValue(name, out AnimationClip c) && c != null) return c;
                return BaseClip(name);
            }
            set { overrides[name] = value; }
        }

        public AnimationClip this[AnimationClip original]
        {
            get => this[original.name];
            set => this[original.name] = value;
        }

        AnimationClip BaseClip(string name) =>
            runtimeAnimatorController != null ? runtimeAnimatorController.ClipForState(name) : base.ClipForState(name);

        public override AnimationClip[] animationClips
        {
            get
            {
                var list = new List<AnimationClip>();
                AnimationClip[] own = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : clips.ToArray();
                foreach (AnimationClip c in own)
                    list.Add(c != null && overrides.TryGetValue(c.name, out AnimationClip o) && o != null ? o : c);
                return list.ToArray();
            }
        }

        internal override string StatePath(string shortName) =>
            runtimeAnimatorController != null ? runtimeAnimatorController.StatePath(shortName) : base.StatePath(shortName);

        internal override string DefaultState() =>
            runtimeAnimatorController != null ? runtimeAnimatorController.DefaultState() : base.DefaultState();

        internal override string ExitTransition(string shortName) =>
            runtimeAnimatorController != null ? runtimeAnimatorController.ExitTransition(shortName) : base.ExitTransition(shortName);

        internal override AnimationClip ClipForState(string shortName)
        {
            if (shortName == null) return null;
            return this[shortName];
        }
    }
}
