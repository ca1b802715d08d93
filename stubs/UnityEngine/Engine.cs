// Stand-in for the Unity engine (UnityEngine): Engine, the frame loop and life cycle that the engine runs
// (stand-in API for the start and the tests: Step, RunUntilQuit, Reset, BuildAsset).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The scene being built: engine-2 sets it while a scene's builder runs and sets it back after.
        /// Objects made meanwhile go into that scene and, as when Unity loads a scene, get Awake/OnEnable only once
        /// the whole scene is built (when it is set back).</summary>
        internal static string loadingScene
        {
            get => s_LoadingScene;
            set
            {
                if (s_SceneBuilds.Count > 0 && value == s_SceneBuilds[s_SceneBuilds.Count - 1].previous)
                {
                    var build = s_SceneBuilds[s_SceneBuilds.Count - 1];
                    s_SceneBuilds.RemoveAt(s_SceneBuilds.Count - 1);
                    s_LoadingScene = value;
                    SceneBuilt(build.objects);
                }
                else
                {
                    s_SceneBuilds.Add(new SceneBuild { previous = s_LoadingScene });
                    s_LoadingScene = value;
                }
            }
        }

        private sealed class SceneBuild
        {
            internal string previous;
            internal readonly List<GameObject> objects = new List<GameObject>();
        }

        private static string s_LoadingScene;
        private static readonly List<SceneBuild> s_SceneBuilds = new List<SceneBuild>();

        /// <summary>A new live object: while a scene builds it waits, without messages, for the scene to be whole.</summary>
        internal static void Created(GameObject go)
        {
            if (s_SceneBuilds.Count == 0) return;
            go.suspended = true;
            s_SceneBuilds[s_SceneBuilds.Count - 1].objects.Add(go);
        }

        internal static bool SceneBuilding => s_SceneBuilds.Count > 0;

        private static void SceneBuilt(List<GameObject> objects)
        {
            if (s_SceneBuilds.Count > 0)
            {
                // Built inside an outer scene build: they wait for that one.
                s_SceneBuilds[s_SceneBuilds.Count - 1].objects.AddRange(objects);
                return;
            }
            var set = new HashSet<GameObject>(objects);
            foreach (var go in objects) go.suspended = false;
            foreach (var go in objects)
            {
                var parent = go.m_Transform.m_Parent;
                if (go.m_Destroyed || (parent != null && set.Contains(parent.m_GameObject))) continue;
                if (go.activeInHierarchy) ActivationChanged(go, true);
            }
        }

        /// <summary>The active scene's name: objects created outside a scene build go into it.</summary>
        internal static string activeSceneName = "";
        /// <summary>More than 0 while Engine.BuildAsset runs.</summary>
        internal static int buildingAsset;
        /// <summary>Counts the loop's phases (coroutines waiting for the end of frame or a fixed step resume in a later one).</summary>
        internal static int phase;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<GameObject> s_Assets = new List<GameObject>();
        private static double s_Time, s_Unscaled, s_FixedTime;
        private static bool s_QuitSent;

        internal sealed class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal double due;
            internal float repeat;
            internal bool cancelled;
        }

        static partial void FrameStarted();
        static partial void FixedStepped();
        static partial void AnimatorsStepped();
        static partial void Resetting();

        // ---- The loop ----

        /// <summary>Runs that many frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) RunFrame();
        }

        /// <summary>Runs frames until Application.Quit() (at most maxFrames); returns the number of frames run.</summary>
        public static int RunUntilQuit(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !Application.isQuitting)
            {
                RunFrame();
                n++;
            }
            return n;
        }

        private static void RunFrame()
        {
            // Once the game has quit no frame runs: the quit goes out (OnApplicationQuit), and that is all.
            if (Application.isQuitting) { Quitting(); return; }
            float dt = Time.FrameStep;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            s_Time += Time.deltaTime;
            s_Unscaled += dt;
            Time.time = (float)s_Time;
            // realtimeSinceStartup is built from the summed unscaled frame steps, not read from a
            // real clock as Unity's is.
            Time.realtimeSinceStartup = (float)s_Unscaled;

            phase++;
            try { FrameStarted(); } catch (Exception e) { Debug.WriteException(e); }

            RunStarts();

            float frameDelta = Time.deltaTime;
            while (s_FixedTime + Time.fixedDeltaTime <= s_Time + 1e-6)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.fixedTime = (float)s_FixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                phase++;
                CallAll(m => m.FixedUpdate);
                try { FixedStepped(); } catch (Exception e) { Debug.WriteException(e); }
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }
            Time.deltaTime = frameDelta;
            Time.time = (float)s_Time;

            phase++;
            CallAll(m => m.Update);
            phase++;
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.Frame);
            try { AnimatorsStepped(); } catch (Exception e) { Debug.WriteException(e); }
            phase++;
            CallAll(m => m.LateUpdate);
            GUI.drawn.Clear();
            // OnGUI is called once per frame here, so drawn holds a single pass of labels; Unity
            // calls OnGUI several times a frame, at least once for layout and once for repaint.
            CallAll(m => m.OnGUI);
            phase++;
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);

            RunDestroys();
            if (Application.isQuitting) Quitting();
        }

        /// <summary>The game quits at the end of the frame it asked in: OnApplicationQuit, once, then PlayerPrefs are written.</summary>
        private static void Quitting()
        {
            if (s_QuitSent) return;
            s_QuitSent = true;
            // Only OnApplicationQuit goes out on quitting; Unity then also unloads the scene,
            // sending OnDisable and OnDestroy to its behaviours.
            foreach (var mb in behaviours.ToArray())
                if (!mb.m_Destroyed) Messages.Call(mb, Messages.Of(mb.GetType()).OnApplicationQuit);
            PlayerPrefs.SaveIfChanged();
        }

        private static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Live) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, Messages.Of(mb.GetType()).Start);
                }
            }
        }

        private static void CallAll(Func<Messages, Messages.Method> which)
        {
            var list = behaviours.ToArray();
            foreach (var mb in list)
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Live) continue;
                var m = which(Messages.Of(mb.GetType()));
                if (m != null) Messages.Call(mb, m);
            }
        }

        private static void ResumeCoroutines(Coroutine.Wait kind)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n && i < coroutines.Count; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (co.owner.m_Destroyed) { co.done = true; continue; }
                if (co.wait != kind || !co.Ready()) continue;
                co.Step();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, methodName = methodName, due = s_Time + Math.Max(0f, time), repeat = repeat });
        }

        private static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n && i < invokes.Count; i++)
            {
                var inv = invokes[i];
                if (inv.cancelled) continue;
                if (inv.owner.m_Destroyed) { inv.cancelled = true; continue; }
                if (inv.due > s_Time + 1e-6) continue;
                if (inv.repeat > 0f) inv.due += inv.repeat;
                else inv.cancelled = true;
                var m = Messages.Find(inv.owner.GetType(), inv.methodName);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
                else Messages.Call(inv.owner, m);
            }
            invokes.RemoveAll(x => x.cancelled);
        }

        // ---- Life cycle ----

        /// <summary>A component is on an active object for the first time: Awake, then OnEnable if enabled.</summary>
        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Awoken || mb.m_Destroyed) return;
            mb.m_Awoken = true;
            behaviours.Add(mb);
            Messages.Call(mb, Messages.Of(mb.GetType()).Awake);
            if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_Live && mb.m_GameObject.activeInHierarchy) Enable(mb);
        }

        private static void Enable(MonoBehaviour mb)
        {
            mb.m_Live = true;
            Messages.Call(mb, Messages.Of(mb.GetType()).OnEnable);
            if (!mb.m_Started && !mb.m_StartQueued && mb.m_Live)
            {
                mb.m_StartQueued = true;
                s_PendingStart.Add(mb);
            }
        }

        private static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            mb.m_Live = false;
            if (stopCoroutines)
                foreach (var co in coroutines)
                    if (co.owner == mb) co.done = true;
            Messages.Call(mb, Messages.Of(mb.GetType()).OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_Awoken || mb.m_GameObject == null) return;
            if (mb.m_Enabled && !mb.m_Live && mb.m_GameObject.activeInHierarchy) Enable(mb);
            else if (!mb.m_Enabled && mb.m_Live) Disable(mb, false);
        }

        /// <summary>The object's activeInHierarchy changed: Awake/OnEnable or OnDisable down its active subtree.</summary>
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || go.suspended) return;
            if (nowActive) Activate(go);
            else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.m_Awoken) Awaken(mb);
                else if (mb.m_Enabled && !mb.m_Live) Enable(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Live) Disable(mb, true);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + Math.Max(0f, t)));
        }

        private static void RunDestroys()
        {
            if (s_Destroys.Count > 0)
            {
                var due = new List<Object>();
                s_Destroys.RemoveAll(p =>
                {
                    if (p.Value > s_Time + 1e-6) return false;
                    due.Add(p.Key);
                    return true;
                });
                foreach (var o in due) DestroyNow(o);
            }
            GameObject.live.RemoveAll(g => g.m_Destroyed);
            behaviours.RemoveAll(b => b.m_Destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_Live) Disable(mb, true);
                        if (mb.m_Awoken) Messages.Call(mb, Messages.Of(mb.GetType()).OnDestroy);
                    }
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            var nodes = new List<GameObject>();
            Collect(go, nodes);
            foreach (var n in nodes)
                foreach (var c in n.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Live) Disable(mb, true);
            foreach (var n in nodes)
                foreach (var c in n.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Messages.Call(mb, Messages.Of(mb.GetType()).OnDestroy);
                        mb.m_Destroyed = true;
                    }
            var parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (var n in nodes)
            {
                n.m_Destroyed = true;
                foreach (var c in n.m_Components) c.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> nodes)
        {
            nodes.Add(go);
            foreach (var child in go.m_Transform.m_Children) Collect(child.m_GameObject, nodes);
        }

        // ---- Assets and reset ----

        /// <summary>Builds a prefab-like asset: objects made inside build are in no scene and get no messages;
        /// Object.Instantiate(asset) gives a live copy that does.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            buildingAsset++;
            try
            {
                var root = build();
                if (root != null) s_Assets.Add(root);
                return root;
            }
            finally { buildingAsset--; }
        }

        /// <summary>For tests: destroys every object (kept ones and assets too, without messages) and resets time,
        /// the quit flag and the rest of the world.</summary>
        public static void Reset()
        {
            // As when play mode ends: every object is destroyed with its OnDisable and OnDestroy.
            foreach (var go in GameObject.live.ToArray())
                if (!go.m_Destroyed && go.m_Transform.parent == null) Object.DestroyImmediate(go);
            foreach (var go in GameObject.live) MarkDestroyed(go);
            foreach (var go in s_Assets) MarkDestroyed(go);
            GameObject.live.Clear();
            s_Assets.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            s_PendingStart.Clear();
            s_Destroys.Clear();
            s_Time = s_Unscaled = s_FixedTime = 0;
            s_QuitSent = false;
            phase = 0;
            s_LoadingScene = null;
            s_SceneBuilds.Clear();
            activeSceneName = "";
            buildingAsset = 0;
            Time.ResetAll();
            Application.ResetAll();
            Debug.unityLogger.logEnabled = true;
            Random.InitState(0);
            Resetting();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (var child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }
    }
}
