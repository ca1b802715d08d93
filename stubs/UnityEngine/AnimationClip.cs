// Stand-in for the Unity engine (UnityEngine): AnimationClip (a name, a length and its events; no curves).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        List<AnimationEvent> m_Events;
        List<AnimationEvent> eventList => m_Events ??= new List<AnimationEvent>();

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

        /// <summary>Poses the object as the clip is at that time: there are no curves here, so nothing moves.</summary>
        public void SampleAnimation(GameObject go, float time) { }

        internal List<AnimationEvent> EventList => eventList;
    }
}
