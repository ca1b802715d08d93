// Stand-in for the Unity engine (UnityEngine): Shader (a name).
namespace UnityEngine
{
    public partial class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
