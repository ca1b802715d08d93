// Stand-in for the Unity engine (UnityEngine): Shader (a name).
namespace UnityEngine
{
    public partial class Shader : Object
    {
    }
}
