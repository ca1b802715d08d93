// Stand-in for the Unity engine (UnityEngine): how the engine finds and calls script messages by name
// (Awake, Update, SendMessage targets, ...) on a behaviour's class, private ones included; cached per class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed partial class Messages
    {
        /// <summary>One message method: at most one parameter.</summary>
        internal sealed class Method
        {
            internal readonly MethodInfo info;
            internal readonly Type parameter;

            internal Method(MethodInfo info)
            {
                this.info = info;
                var ps = info.GetParameters();
                parameter = ps.Length == 1 ? ps[0].ParameterType : null;
            }
        }

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Messages> s_ByType = new Dictionary<Type, Messages>();

        internal readonly Method Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        private readonly Type m_Type;
        private readonly Dictionary<string, Method> m_ByName = new Dictionary<string, Method>();

        private Messages(Type type)
        {
            m_Type = type;
            Awake = Lookup("Awake");
            OnEnable = Lookup("OnEnable");
            Start = Lookup("Start");
            FixedUpdate = Lookup("FixedUpdate");
            Update = Lookup("Update");
            LateUpdate = Lookup("LateUpdate");
            OnDisable = Lookup("OnDisable");
            OnDestroy = Lookup("OnDestroy");
            OnApplicationQuit = Lookup("OnApplicationQuit");
        }

        internal static Messages Of(Type type)
        {
            if (!s_ByType.TryGetValue(type, out var m))
            {
                m = new Messages(type);
                s_ByType[type] = m;
            }
            return m;
        }

        /// <summary>The method of that name with at most one parameter, from the class up to MonoBehaviour.</summary>
        internal static Method Find(Type type, string name) => Of(type).Lookup(name);

        private Method Lookup(string name)
        {
            if (m_ByName.TryGetValue(name, out var found)) return found;
            MethodInfo best = null;
            for (Type t = m_Type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var m in t.GetMember(name, MemberTypes.Method, Flags))
                {
                    var mi = (MethodInfo)m;
                    if (mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || (n == 0 && best.GetParameters().Length == 1)) best = mi;
                }
                if (best != null) break;
            }
            found = best == null ? null : new Method(best);
            m_ByName[name] = found;
            return found;
        }

        /// <summary>Calls a message; an exception is printed and the engine goes on. A message returning IEnumerator starts as a coroutine.</summary>
        internal static void Call(MonoBehaviour target, Method method, object arg = null)
        {
            if (method == null) return;
            object result;
            try
            {
                object[] args = null;
                Type pt = method.parameter;
                if (pt != null)
                {
                    if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                    else if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible && typeof(IConvertible).IsAssignableFrom(pt) && !pt.IsEnum)
                        arg = Convert.ChangeType(arg, pt);
                    args = new[] { arg };
                }
                result = method.info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.WriteException(e);
                return;
            }
            if (result is IEnumerator routine && !target.m_Destroyed) target.StartCoroutine(routine);
        }

        /// <summary>SendMessage on one object: every behaviour on it that has the method. True if one had it.</summary>
        internal static bool SendTo(GameObject go, string methodName, object value)
        {
            // SendTo takes no SendMessageOptions and logs nothing itself when no behaviour on the
            // object has the method; it only returns false. Unity's GameObject.SendMessage, under
            // its default RequireReceiver, reports an error when nothing receives the message.
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                var m = Find(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Call(mb, m, value);
            }
            return received;
        }
    }
}
