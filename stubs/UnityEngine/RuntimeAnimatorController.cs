// Stand-in for the Unity engine (UnityEngine): RuntimeAnimatorController (a named holder of the clips its states play, found by state name).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        List<AnimationClip> m_Clips;
        internal List<AnimationClip> clips => m_Clips ??= new List<AnimationClip>();

        public RuntimeAnimatorController() { }

        /// <summary>Stand-in: a controller whose states are named after these clips.</summary>
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            this.clips.AddRange(clips);
        }

        public virtual AnimationClip[] animationClips => clips.ToArray();

        /// <summary>The clip the state of this short name plays, or null.</summary>
        internal virtual AnimationClip ClipForState(string shortName)
        {
            if (shortName == null) return null;
            foreach (AnimationClip c in clips)
                if (c != null && c.name == shortName) return c;
            return null;
        }
    }
}
