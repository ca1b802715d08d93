//
// Post:
// https://forum.unity3d.com/threads/how-to-assign-matlayermask-in-the-inspector.269916/
//
// How to use:
// [EnumFlags] public MyEnum enableMe;
//
using UnityEngine;

/// <summary>
/// Holds no data; as a PropertyAttribute it only tags an enum field for an inspector drawer.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute()
    {
    }
}
