// Stand-in for the Unity engine (UnityEngine): RuntimeAnimatorController (the clips its states play, found by state name;
// its default state; the transitions that go on from a state when its clip ends).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        List<AnimationClip> m_Clips;
        internal List<AnimationClip> clips => m_Clips ??= new List<AnimationClip>();
        string m_DefaultState;
        Dictionary<string, string> m_ExitTransitions;
        Dictionary<string, string> exitTransitions => m_ExitTransitions ??= new Dictionary<string, string>();

        public RuntimeAnimatorController() { }

        /// <summary>Stand-in: a controller whose states are named after these clips. A clip named with a path
        /// ("attack.attackA") puts its state in that sub-state machine of the base layer.</summary>
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            this.clips.AddRange(clips);
        }

        public virtual AnimationClip[] animationClips => clips.ToArray();

        /// <summary>Stand-in: the state an Animator enters when it is enabled or rebound (a short name).
        /// Unless set, the first clip's state, as the editor makes the first state added the default.</summary>
        public string defaultState
        {
            get => DefaultState();
            set => m_DefaultState = value;
        }

        /// <summary>Stand-in: the state `from` goes on to `to` when its clip ends (an exit-time transition at 1).</summary>
        public void AddTransition(string from, string to) => exitTransitions[from] = to;

        internal virtual string DefaultState()
        {
            if (m_DefaultState != null || clips.Count == 0 || clips[0] == null) return m_DefaultState;
            string first = clips[0].name;
            return first.Substring(first.LastIndexOf('.') + 1);
        }

        /// <summary>The state this one goes on to when its clip ends, or null.</summary>
        internal virtual string ExitTransition(string shortName) =>
            shortName != null && exitTransitions.TryGetValue(shortName, out string to) ? to : null;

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
