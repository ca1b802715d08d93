// Stand-in for the Unity engine (UnityEngine): Animator (parameters, the state each layer plays from its controller's
// default state on, its time, the clip events it passes, exit-time transitions, and the clips' curves it applies).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        /// <summary>What one layer plays.</summary>
        internal class LayerState
        {
            public int fullHash, shortHash;
            public string shortName;
            public float time;            // seconds into the state
            public bool fireFromStart;    // events at exactly the start time are still due
            public int serial;            // grows at each state change
        }

        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        // A copy made by Instantiate starts afresh, as in Unity.
        [NonSerialized] Dictionary<int, object> m_Parameters;
        [NonSerialized] Dictionary<int, LayerState> m_Layers;
        Dictionary<int, object> parameters => m_Parameters ??= new Dictionary<int, object>();
        Dictionary<int, LayerState> layers => m_Layers ??= new Dictionary<int, LayerState>();
        [NonSerialized] bool m_Bound;
        [NonSerialized] Dictionary<string, float> m_Defaults;   // the animated properties' values when bound

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;

        /// <summary>Unity hashes names with CRC32; any stable hash serves here.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int h = (int)~crc;
            lock (hashNames) hashNames[h] = name;
            return h;
        }

        static string LayerName(int layer) => layer <= 0 ? "Base Layer" : "Layer " + layer;

        LayerState Layer(int layer)
        {
            if (layer < 0) layer = 0;
            if (!layers.TryGetValue(layer, out LayerState s)) layers[layer] = s = new LayerState();
            return s;
        }

        /// <summary>Unity binds an Animator when it is enabled on an active object (again after being disabled, and
        /// at Rebind): its layers and parameters start afresh in the controller's default state, and the properties its
        /// clips animate keep the values they have then as defaults. Here that is seen at each use and each frame.
        /// False while it is not enabled on an active object.</summary>
        bool Bind()
        {
            if (!m_Enabled || m_GameObject == null || m_GameObject.isAsset || !m_GameObject.activeInHierarchy)
            {
                m_Bound = false;
                return false;
            }
            if (!m_Bound)
            {
                m_Bound = true;
                layers.Clear();
                parameters.Clear();
                m_Defaults = null;
            }
            // The controller may come after the component (AddComponent, then the controller set).
            string entry = runtimeAnimatorController?.DefaultState();
            if (entry != null && (!layers.TryGetValue(0, out LayerState s) || s.serial == 0))
                Enter(0, entry, 0, 0f);
            return true;
        }

        // ---- parameters ----
        public void SetBool(string name, bool value) { Bind(); parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { Bind(); parameters[id] = value; }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        bool GetBool(int id) { Bind(); return parameters.TryGetValue(id, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { Bind(); parameters[StringToHash(name)] = value; }

        // ---- states ----
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Bind();
            Enter(layer, stateName, 0, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Bind();
            Enter(layer, null, stateNameHash, normalizedTime);
        }

        /// <summary>No blending here: the state is entered at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTimeOffset);

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateHashName, layer, normalizedTimeOffset);

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            Bind();
            Enter(layer, stateName, 0, 0f);
            Layer(layer).time = fixedTimeOffset;
        }

        /// <summary>Enters a state by name or hash. With no time given, a state already playing goes on.</summary>
        void Enter(int layer, string name, int hash, float normalizedTime)
        {
            LayerState s = Layer(layer);
            string full, shortName;
            if (name == null && !hashNames.ContainsKey(hash) && runtimeAnimatorController != null)   // a hash not named in this process yet
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null) StringToHash("Base Layer." + c.name);
            if (name == null && hashNames.TryGetValue(hash, out string known)) name = known;
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                shortName = dot >= 0 ? name.Substring(dot + 1) : name;
                full = dot >= 0 ? name
                    : (layer <= 0 ? runtimeAnimatorController?.StatePath(name) : null) ?? LayerName(layer) + "." + name;
                hash = StringToHash(full);
            }
            else { full = null; shortName = null; }
            int shortHash = shortName != null ? StringToHash(shortName) : hash;
            bool same = s.fullHash == hash && s.serial > 0;
            if (same && float.IsNegativeInfinity(normalizedTime)) return;
            s.fullHash = hash;
            s.shortHash = shortHash;
            s.shortName = shortName;
            s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * ClipLength(s);
            s.fireFromStart = true;
            s.serial++;
        }

        AnimationClip Clip(LayerState s) => runtimeAnimatorController != null ? runtimeAnimatorController.ClipForState(s.shortName) : null;

        float ClipLength(LayerState s)
        {
            AnimationClip c = Clip(s);
            return c != null && c.length > 0f ? c.length : 1f;
        }

        public bool HasState(int layerIndex, int stateID)
        {
            if (runtimeAnimatorController == null) return false;
            foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                if (c != null && (StringToHash(c.name) == stateID || StringToHash(LayerName(layerIndex) + "." + c.name) == stateID)) return true;
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            if (!layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out LayerState s) || s.serial == 0) return default;
            AnimationClip c = Clip(s);
            float len = ClipLength(s);
            return new AnimatorStateInfo
            {
                m_FullPath = s.fullHash,
                m_Name = s.shortHash,
                m_NormalizedTime = s.time / len,
                m_Length = len,
                m_Speed = 1f,
                m_Loop = c != null && c.isLooping,
            };
        }

        /// <summary>Transitions here are taken at once, so there is never a next state.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        public bool IsInTransition(int layerIndex) => false;

        /// <summary>Starts afresh in the default state, as when the Animator is enabled.</summary>
        public void Rebind()
        {
            m_Bound = false;
            Bind();
        }

        /// <summary>Advances every layer by deltaTime·speed, sends the clip events passed, takes the transitions of
        /// states whose clips ended, and sets what the clips' curves animate.</summary>
        public void Update(float deltaTime)
        {
            Bind();
            foreach (int key in new List<int>(layers.Keys))
                Advance(key, layers[key], deltaTime * speed);
            if (this != null) ApplyCurves();
        }

        void Advance(int layer, LayerState s, float dt)
        {
            if (s.serial == 0 || dt < 0f) return;
            float from = s.time, to = s.time + dt;
            bool inclusive = s.fireFromStart;
            s.fireFromStart = false;
            s.time = to;
            float len = ClipLength(s);
            int serial = s.serial;
            if (!FireEvents(s, from, to, inclusive)) return;
            // An exit-time transition: when the clip has played to its end the state goes on, with the time left over.
            string next = runtimeAnimatorController?.ExitTransition(s.shortName);
            if (next != null && to >= len && s.serial == serial)
            {
                Enter(layer, next, 0, 0f);
                Advance(layer, s, to - len);
            }
        }

        /// <summary>Sends the events of the state's clip between the two times; false if one changed the state.</summary>
        bool FireEvents(LayerState s, float from, float to, bool inclusive)
        {
            AnimationClip clip = Clip(s);
            if (clip == null || clip.EventList.Count == 0) return true;
            float len = clip.length > 0f ? clip.length : 1f;
            int serial = s.serial;
            int firstCycle = clip.isLooping ? (int)Math.Floor(from / len) : 0;
            int lastCycle = clip.isLooping ? (int)Math.Floor(to / len) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent e in clip.EventList.ToArray())
                {
                    float t = e.time + cycle * len;
                    bool due = (t > from || (inclusive && t == from)) && t <= to;
                    if (!due) continue;
                    Fire(e);
                    if (this == null || s.serial != serial) return false;   // the event changed the state
                }
            }
            return true;
        }

        /// <summary>Sets each property the controller's clips animate: from the curve of the clip a layer plays, at
        /// the state's time (held at the end of a clip that doesn't loop), else back to its default value (Unity's
        /// "write defaults").</summary>
        void ApplyCurves()
        {
            if (runtimeAnimatorController == null) return;
            AnimationClip[] all = runtimeAnimatorController.animationClips;
            if (!Array.Exists(all, c => c != null && c.Curves.Count > 0)) return;
            var values = new Dictionary<string, float>();
            var order = new List<int>(layers.Keys);
            order.Sort();
            foreach (int key in order)
            {
                LayerState s = layers[key];
                AnimationClip clip = s.serial > 0 ? Clip(s) : null;
                if (clip == null) continue;
                float len = ClipLength(s);
                float t = clip.isLooping ? s.time % len : Math.Min(s.time, len);
                foreach (AnimationClip.CurveBinding b in clip.Curves)
                    values[b.key] = b.curve.Evaluate(t);
            }
            m_Defaults ??= new Dictionary<string, float>();
            var done = new HashSet<string>();
            foreach (AnimationClip clip in all)
            {
                if (clip == null) continue;
                foreach (AnimationClip.CurveBinding b in clip.Curves.ToArray())
                {
                    if (!done.Add(b.key)) continue;
                    if (!m_Defaults.TryGetValue(b.key, out float d))
                    {
                        if (!AnimationClip.Read(transform, b, out d)) continue;
                        m_Defaults[b.key] = d;
                    }
                    AnimationClip.Write(transform, b, values.TryGetValue(b.key, out float v) ? v : d);
                    if (this == null) return;
                }
            }
        }

        /// <summary>Calls the event's method on each script of this object, with the parameter its signature takes
        /// (Unity picks it the same way: the event itself, or its string, float, int or object parameter).</summary>
        void Fire(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                Messages.Method m = Messages.Find(mb.GetType(), e.functionName);
                if (m == null) continue;
                received = true;
                object arg = null;
                Type t = m.parameter;
                if (t != null)
                {
                    arg = t == typeof(AnimationEvent) ? e
                        : t == typeof(string) ? e.stringParameter
                        : t == typeof(float) ? e.floatParameter
                        : t == typeof(int) ? e.intParameter
                        : t.IsEnum ? Enum.ToObject(t, e.intParameter)
                        : (object)e.objectReferenceParameter;
                }
                Messages.Call(mb, m, arg);
            }
            if (!received)
                Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
        }

        /// <summary>After Update each frame: every enabled Animator on an active object advances.</summary>
        internal static void StepAll()
        {
            var all = new List<Animator>();
            foreach (GameObject go in EngineLinks.LiveObjects())
                if (go != null) all.AddRange(go.GetComponents<Animator>());
            foreach (Animator a in all)
            {
                // One disabled now is bound afresh when it is next enabled.
                if (a == null || !a.Bind()) continue;
                a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }
    }
}
