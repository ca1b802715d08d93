// Stand-in for the Unity engine (UnityEngine): RuntimeAnimatorController (a named holder of the clips its states play, found by state name).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        List<AnimationClip> m_Clips;
        internal List<AnimationClip> clips => m_Clips ??= new List<AnimationClip>();

        public RuntimeAnimatorController() { }

        /// <summary>Stand-in: a controller whose states are named after these clips. A clip named with a path
        /// ("attack.attackA") puts its state in that sub-state machine of the base layer.</summary>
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
                if (c != null && (c.name == shortName || c.name.EndsWith("." + shortName))) return c;
            return null;
        }

        /// <summary>The full path of the state of this short name when its clip names one ("Base Layer.attack.attackA"), else null.</summary>
        internal virtual string StatePath(string shortName)
        {
            foreach (AnimationClip c in clips)
                if (c != null && c.name.EndsWith("." + shortName))
                    return c.name.StartsWith("Base Layer.") ? c.name : "Base Layer." + c.name;
            return null;
        }
    }
}
