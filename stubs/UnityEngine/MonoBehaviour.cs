// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke, life-cycle state).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;
        /// <summary>OnEnable has run and OnDisable not since: the behaviour takes part in the loop.</summary>
        internal bool m_Live;

        public static void print(object message) => Debug.Log(message);

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineNamed(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.Find(GetType(), methodName);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.info.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var args = method.parameter == null ? null : new[] { value };
            IEnumerator routine;
            try { routine = (IEnumerator)method.info.Invoke(this, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.WriteException(e); return null; }
            return StartCoroutineNamed(routine, methodName);
        }

        private Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || m_Destroyed) return null;
            // An object built by Engine.BuildAsset may start coroutines here even though it is in
            // no scene. Unity refuses to start one on an object that is not active in a scene.
            if (!m_GameObject.activeInHierarchy && !m_GameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in Engine.coroutines)
                if (co.owner == this && co.root == routine) co.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this && co.methodName == methodName) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this) co.Stop();
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke()
        {
            foreach (var inv in Engine.invokes)
                if (inv.owner == this) inv.cancelled = true;
        }

        public void CancelInvoke(string methodName)
        {
            foreach (var inv in Engine.invokes)
                if (inv.owner == this && inv.methodName == methodName) inv.cancelled = true;
        }
    }
}
