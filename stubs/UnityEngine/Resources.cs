// Stand-in for the Unity engine (UnityEngine): Resources (prefabs the start registers, text from the Resources folder beside the program, blank art).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };

        /// <summary>Stand-in: the prefab at this path is what build makes (built once, as an asset).</summary>
        public static void Register(string path, Func<GameObject> build)
        {
            builders[path] = build;
            cache.Remove("GameObject:" + path);
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (type.IsAssignableFrom(typeof(GameObject)) && builders.TryGetValue(path, out Func<GameObject> build))
            {
                string key = "GameObject:" + path;
                if (!cache.TryGetValue(key, out Object go) || go == null)
                    cache[key] = go = Engine.BuildAsset(build);
                return go;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string key = "TextAsset:" + path;
                if (cache.TryGetValue(key, out Object t)) return t;
                foreach (string ext in textExtensions)
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file))
                    {
                        var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                        cache[key] = asset;
                        return asset;
                    }
                }
            }
            return Placeholder(path, type);
        }

        /// <summary>Art is not here: a blank asset of the asked type, named after its path.</summary>
        static Object Placeholder(string path, Type type)
        {
            Object made;
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out made)) return made;
            string name = Path.GetFileName(path);
            if (type == typeof(Sprite)) made = Sprite.Blank(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) made = new Texture2D(4, 4);
            else if (type == typeof(AudioClip)) made = new AudioClip();
            else if (type == typeof(Material)) made = new Material((Shader)null);
            else if (type == typeof(AnimationClip)) made = new AnimationClip();
            else return null;
            made.name = name;
            cache[key] = made;
            return made;
        }

        /// <summary>Done at once (a coroutine that yields it goes on in the next frame).</summary>
        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest { m_Asset = Load(path, typeof(Object)) };
            r.Complete();
            return r;
        }

        internal static void Reset()
        {
            builders.Clear();
            cache.Clear();
        }
    }
}
