// Stand-in for the Unity engine (UnityEngine): ExecuteInEditMode (inspector attribute, no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public partial class ExecuteInEditMode : Attribute
    {

    }
}
