// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager (scenes are builders the start registers by name).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        class Pending
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public bool sync;
            public int age;
        }

        static readonly List<string> order = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static readonly List<Pending> pending = new List<Pending>();

        /// <summary>Stand-in: what building the scene of this name does (its build index is the order registered).</summary>
        public static void Register(string name, Action build)
        {
            if (!builders.ContainsKey(name)) order.Add(name);
            builders[name] = build;
        }

        /// <summary>Stand-in: a load asked for is not done yet.</summary>
        internal static bool IsLoading => pending.Count > 0;

        internal static int BuildIndexOf(string name) => name == null ? -1 : order.IndexOf(name);

        /// <summary>Before any load the engine's first scene is unnamed (""), so a name is always there.</summary>
        public static Scene GetActiveScene() => new Scene { m_Name = Engine.activeSceneName ?? "" };

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // As in Unity, a scene with no name is not loaded (it is in no build).
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Scene '' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending.Add(new Pending { name = sceneName, mode = mode, op = new AsyncOperation(), sync = true });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation() };
            pending.Add(p);
            return p.op;
        }

        /// <summary>At each frame's start: a synchronous load is done; an async one first reports 0.9 and is done a frame
        /// later once its activation is allowed. Loads finish in the order asked; a held one holds the later ones.</summary>
        internal static void FrameStarted()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (!p.sync && p.age++ == 0) { p.op.m_Progress = 0.9f; return; }
                if (!p.sync && !p.op.allowSceneActivation) return;
                pending.RemoveAt(0);
                Load(p.name, p.mode);
                p.op.Complete();
                if (!p.sync) return;
            }
        }

        /// <summary>Single: every root object not kept with DontDestroyOnLoad goes first. Then the builder runs with new
        /// objects landing in this scene.</summary>
        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLinks.DestroySceneObjects(null);
                loaded.Clear();
            }
            if (!loaded.Contains(name)) loaded.Add(name);
            if (mode == LoadSceneMode.Single || string.IsNullOrEmpty(Engine.activeSceneName)) Engine.activeSceneName = name;
            if (builders.TryGetValue(name, out Action build))
            {
                string before = Engine.loadingScene;
                Engine.loadingScene = name;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { Engine.loadingScene = before; }
            }
        }

        internal static void Reset()
        {
            order.Clear();
            builders.Clear();
            loaded.Clear();
            pending.Clear();
        }
    }
}
