// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does: copies the object tree and each
// component's serialized fields (public or [SerializeField]; lists and arrays element by element, [Serializable]
// classes deep), re-pointing references to objects inside the copied tree at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class ObjectCloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;

        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                return copy;
            }

            bool asset = Engine.buildingAsset > 0;
            var nodes = new List<GameObject>();
            GameObject root = CloneTree(source, asset, map, nodes);
            root.m_Name = source.m_Name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component src && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform)))
                    CopyFields(src, (Component)pair.Value, map, 0);

            Transform rt = root.m_Transform, st = source.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                root.SetSceneRecursive(parent.m_GameObject.sceneName);
                if (worldSpace)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            else
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                rt.m_LocalScale = st.lossyScale;
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;

            if (!asset && Engine.SceneBuilding) return (Object)map[original]; // woken when the scene is whole
            foreach (var n in nodes) n.suspended = false;
            if (!asset && root.activeInHierarchy) Engine.ActivationChanged(root, true);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, bool asset, Dictionary<object, object> map, List<GameObject> nodes)
        {
            var go = new GameObject(src.m_Name, asset, src.m_Transform.GetType());
            nodes.Add(go);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            Transform t = go.m_Transform, st = src.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.m_GameObject, asset, map, nodes);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        /// <summary>Game classes: their serialized fields. The engine's and libraries' stand-ins: all their fields but [NonSerialized] ones.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(object).Assembly && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(Transform); t = t.BaseType)
            {
                bool stub = t.Assembly == s_Engine;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // Auto-property backing fields of game classes are always skipped here, even
                    // under [field: SerializeField], which Unity serializes.
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute)) && !stub) continue;
                    if (!stub)
                    {
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!Serializable(f.FieldType)) continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
            }
            if (t.Assembly == s_Engine) return !typeof(Delegate).IsAssignableFrom(t);
            // The runtime's own collections (Dictionary, HashSet, ...) are not the engine's to serialize.
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in FieldsOf(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the copy here, whereas
            // Unity's serializer fills such a field with a new default instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Delegate d) return Repoint(d, map);
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine || !t.IsDefined(typeof(SerializableAttribute), false)) return value;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            // The map keeps shared references and cycles pointing at one copy, whereas Unity's
            // plain serializer turns each reference to the same [Serializable] object into its own
            // separate copy.
            if (map.TryGetValue(value, out var seen)) return seen;
            if (depth >= MaxDepth) return null;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList || value is IDictionary)
            {
                // A List, or a Dictionary or a game dictionary type built on one: a new one with the items copied.
                if (t.GetConstructor(Type.EmptyTypes) == null) return value;
                object copy = Activator.CreateInstance(t);
                map[value] = copy;
                if (copy is IDictionary dict)
                    foreach (DictionaryEntry e in (IDictionary)value) dict[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                else
                    foreach (var e in (IList)value) ((IList)copy).Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == s_Engine)
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        private static Delegate Repoint(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object target && map.TryGetValue(target, out var copy))
                    p = Delegate.CreateDelegate(part.GetType(), copy, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
