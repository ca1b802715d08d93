// Stand-in for the Unity engine (UnityEngine): DisallowMultipleComponent (inspector attribute, no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public partial class DisallowMultipleComponent : Attribute
    {

    }
}
