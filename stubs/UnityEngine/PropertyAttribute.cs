// Stand-in for the Unity engine (UnityEngine): PropertyAttribute (inspector attribute, no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public partial class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }
}
