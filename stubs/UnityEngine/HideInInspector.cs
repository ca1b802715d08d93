// Stand-in for the Unity engine (UnityEngine): HideInInspector (inspector attribute, no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class HideInInspector : Attribute
    {

    }
}
