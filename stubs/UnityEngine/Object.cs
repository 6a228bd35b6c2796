// Stand-in for the Unity engine: the base Object (destroyed objects compare equal to null), Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInInspector = 2,
        HideAndDontSave = 13
    }

    public class Object
    {
        private static int _nextId;
        internal int m_InstanceId = ++_nextId;
        internal bool m_Destroyed;
        private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null))
            {
                Component component = target as Component;
                if (!ReferenceEquals(component, null))
                {
                    go = component.gameObject;
                }
            }
            if (!ReferenceEquals(go, null))
            {
                // Marks the root of whatever object is passed, while Unity acts only on root
                // GameObjects or components on them and warns for a child.
                go.transform.root.gameObject._dontDestroy = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjectOfType(type);
        }

        public static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject go = original as GameObject;
            if (!ReferenceEquals(go, null))
            {
                return Cloner.CloneTree(go, map);
            }
            Component c = original as Component;
            if (!ReferenceEquals(c, null))
            {
                Cloner.CloneTree(c.gameObject, map);
                return (Object)map[c];
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_Destroyed = false;
            copy.m_InstanceId = ++_nextId;
            Cloner.CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only fills serialized defaults; Unity also calls the new instance's Awake and
            // OnEnable, which this stub does not do here.
            return (T)Cloner.FillDefaults(Activator.CreateInstance(typeof(T), true), 0);
        }
    }

    // Copies object trees and serialized fields the way Unity's Instantiate does.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            // A prefab (inactive root kept across loads) gives an active copy, as Unity's prefab assets do.
            bool active = src.activeSelf || (ReferenceEquals(src.transform.parent, null) && Engine.IsKept(src));
            GameObject root = Mirror(src, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            Transform t = root.transform, s = src.transform;
            t._localPosition = s.position;
            t._localRotation = s.rotation;
            t._localScale = s.lossyScale;
            root.name = src.name + "(Clone)";
            root.SetActive(active);
            return root;
        }

        private static GameObject Mirror(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, !ReferenceEquals(parent, null) && src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            if (!ReferenceEquals(parent, null))
            {
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            foreach (Component c in src._components.ToArray())
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddRaw((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            foreach (Transform child in src.transform._children.ToArray())
            {
                Mirror(child.gameObject, go.transform, map);
            }
            return go;
        }

        // Unity's serializer never leaves a serialized array, list or [Serializable] class null.
        internal static object FillDefaults(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                {
                    continue;
                }
                if (t.IsArray)
                {
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType)
                {
                    f.SetValue(o, Activator.CreateInstance(t));
                }
                else if (depth < 5 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    f.SetValue(o, FillDefaults(Activator.CreateInstance(t, true), depth + 1));
                }
            }
            return o;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
            }
        }

        private static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string)
            {
                return v;
            }
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                object r;
                return map.TryGetValue(o, out r) ? r : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum)
            {
                return v;
            }
            if (depth > 10)
            {
                return null;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                }
                return n;
            }
            IList list = v as IList;
            if (list != null)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in list)
                {
                    n.Add(Copy(e, map, depth + 1));
                }
                return n;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return v;
            }
            object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // Unity's serialized fields: public or [SerializeField], not readonly or [NonSerialized], of a serializable type.
        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] cached;
            if (_fields.TryGetValue(type, out cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            for (Type c = type; c != null && c != typeof(Object) && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            _fields[type] = cached;
            return cached;
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return true;
            }
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
    }
}
