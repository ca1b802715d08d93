// Stand-in for the Unity engine (UnityEngine): SerializeField (inspector attribute, no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class SerializeField : Attribute
    {

    }
}
