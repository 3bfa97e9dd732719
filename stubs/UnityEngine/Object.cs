// Stand-in for UnityEngine.Object: destroyed objects compare equal to null, Instantiate clones a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>Queued: the object goes at the end of the frame that reaches Time.time + t.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroyQueue.Add((obj, Time.time + t));

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>
        /// Clones the original's whole GameObject into the active scene (or under parent): new component instances,
        /// serialized fields copied, references into the cloned hierarchy remapped. Awake/OnEnable run at once
        /// when the clone is active in the hierarchy.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(original is Component c ? c.gameObject : original as GameObject, map);
            root.name += "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            if (parent != null)
                root.transform.SetParent(parent, worldPositionStays);
            else
                Engine.SyncTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (c is not Transform)
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.Link(go.transform);
            return go;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields of serializable types.</summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serialized(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        /// <summary>
        /// Delegate fields count as serialized here, so Instantiate copies them to the clone. Unity
        /// differs: its serializer skips plain delegate fields, so a clone there keeps whatever its
        /// constructor or field initializer sets.
        /// </summary>
        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || (t.IsArray ? Serialized(t.GetElementType())
                : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0])
                : t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Object).Assembly);

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                case string:
                case ValueType:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Delegate d:
                    // A listener bound to a component of the cloned hierarchy calls the clone's component.
                    return d.Target is Object t && map.TryGetValue(t, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l)
                        list.Add(CopyValue(x, map));
                    return list;
                default:
                    var copy = Activator.CreateInstance(v.GetType(), true);
                    CopyFields(v, copy, map);
                    return copy;
            }
        }
    }
}
