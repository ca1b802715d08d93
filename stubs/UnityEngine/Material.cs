// Stand-in for the Unity engine (UnityEngine): Material (shader properties held by name).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
    }
}
