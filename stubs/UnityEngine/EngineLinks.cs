// Stand-in for the Unity engine (UnityEngine): what the physics, animator and scene parts read of the object world.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class EngineLinks
    {
        /// <summary>A snapshot of the live objects (in a scene, whole, not destroyed).</summary>
        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>(GameObject.live.Count);
            foreach (GameObject go in GameObject.live)
                if (!go.m_Destroyed && !go.suspended && !go.isAsset) list.Add(go);
            return list;
        }

        /// <summary>Destroys at once every root object of the scene named (null: of every scene but DontDestroyOnLoad).</summary>
        internal static void DestroySceneObjects(string scene)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.m_Destroyed || go.transform.parent != null) continue;
                if (scene == null ? go.sceneName == "DontDestroyOnLoad" : go.sceneName != scene) continue;
                Object.DestroyImmediate(go);
            }
        }
    }
}
