// Stand-in for the Unity engine (UnityEngine): AnimationClip (a name, a length, its events, and the curves that switch
// a component's m_Enabled or an object's m_IsActive as the clip's time passes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        /// <summary>One animated property: where it is (a path under the animated object), and its curve.</summary>
        internal class CurveBinding
        {
            public string path, property;
            public Type type;
            public AnimationCurve curve;
            public string key => path + "|" + type.FullName + "|" + property;
        }

        List<AnimationEvent> m_Events;
        List<AnimationEvent> eventList => m_Events ??= new List<AnimationEvent>();
        List<CurveBinding> m_Curves;
        internal List<CurveBinding> Curves => m_Curves ??= new List<CurveBinding>();

        /// <summary>Length in seconds (in Unity it comes from the curves; here the start sets it).</summary>
        public float length = 1f;
        public bool isLooping;

        public AnimationClip() { }

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set { eventList.Clear(); if (value != null) eventList.AddRange(value); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            eventList.Sort((a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>Animates a property of the object at relativePath ("" the animated object itself): "m_Enabled" of
        /// a Behaviour (a Collider2D too) or "m_IsActive" of a GameObject. A null curve removes it.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            var binding = new CurveBinding { path = relativePath ?? "", type = type, property = propertyName, curve = curve };
            Curves.RemoveAll(b => b.key == binding.key);
            if (curve != null) Curves.Add(binding);
        }

        /// <summary>Poses the object as the clip is at that time.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (CurveBinding b in Curves.ToArray())
                Write(go.transform, b, b.curve.Evaluate(time));
        }

        internal List<AnimationEvent> EventList => eventList;

        /// <summary>The property's value now (1 or 0 for a switch); false when there is no such object or component.</summary>
        internal static bool Read(Transform root, CurveBinding b, out float value)
        {
            value = 0f;
            Transform t = b.path.Length == 0 ? root : root.Find(b.path);
            if (t == null) return false;
            if (b.type == typeof(GameObject) && b.property == "m_IsActive")
            {
                value = t.gameObject.activeSelf ? 1f : 0f;
                return true;
            }
            if (b.property == "m_Enabled" && t.gameObject.GetComponent(b.type) is Behaviour behaviour)
            {
                value = behaviour.enabled ? 1f : 0f;
                return true;
            }
            return false;
        }

        internal static void Write(Transform root, CurveBinding b, float value)
        {
            Transform t = b.path.Length == 0 ? root : root.Find(b.path);
            if (t == null) return;
            bool on = value >= 0.5f;
            if (b.type == typeof(GameObject) && b.property == "m_IsActive")
                t.gameObject.SetActive(on);
            else if (b.property == "m_Enabled" && t.gameObject.GetComponent(b.type) is Behaviour behaviour)
                behaviour.enabled = on;
        }
    }
}
