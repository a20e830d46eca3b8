// Stand-in for the Unity engine API (UnityEngine): Object, Unity's null, Instantiate, Destroy, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string _name;
        [NonSerialized] internal bool destroyed;

        [JsonIgnore] public virtual string name { get { return _name; } set { _name = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays);
        }

        /// <summary>At the end of the frame: OnDisable/OnDestroy, then the object is null.</summary>
        public static void Destroy(Object obj) { if (obj) EngineHost.pendingDestroy.Add(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                Kill(go);
                go.transform.Attach(null);
                return;
            }
            // A Transform is left in place with no message in this stub; Unity also refuses to
            // destroy a Transform on its own, but logs an error.
            if (obj is Transform) return;
            if (obj is Component c)
            {
                if (c is Behaviour b) EngineHost.Safe(() => Lifecycle.Disable(b));
                if (c.awoken && c is MonoBehaviour) Lifecycle.Call(c, "OnDestroy");
                c.go.components.Remove(c);
                MarkDead(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy)
                foreach (var c in go.components.ToArray())
                    if (c is Behaviour b) EngineHost.Safe(() => Lifecycle.Disable(b));
            foreach (var c in go.components.ToArray())
                if (c.awoken && c is MonoBehaviour && !c.destroyed) Lifecycle.Call(c, "OnDestroy");
            foreach (var child in go.transform._children.ToArray()) Kill(child.gameObject);
            go.destroyed = true;
            foreach (var c in go.components) MarkDead(c);
            EngineHost.objects.Remove(go);
        }

        private static void MarkDead(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) m.StopAllCoroutines();
        }

        /// <summary>Active (in hierarchy), not destroyed components of type T, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject>() gives an empty
            // array here, while Unity returns the active game objects; Unity also promises no
            // order.
            return EngineHost.components.Where(c => c is T && !c.destroyed && c.go.activeInHierarchy).Cast<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        // ---- Instantiate: copy the tree, then the fields, re-pointing references inside the copy.

        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // An object that is neither a GameObject nor a Component gets a shallow copy here,
                // so list, array and [Serializable] class fields stay shared with the original;
                // Unity deep-copies them through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) Copier.CopyFields(pair.Key, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            var t = root.transform;
            var st = source.transform;
            if (parent == null)
                t.localPosition = st.position;
            else if (worldPositionStays)
            {
                t.Attach(parent);
                t.position = st.position;
                t.localScale = Transform.Div(st.lossyScale, parent.lossyScale);
                t.eulerAngles = st.eulerAngles;
            }
            else t.Attach(parent);
            root._active = source.activeSelf;
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy._active = source.activeSelf;
            map[source] = copy;
            foreach (var c in source.components)
            {
                if (c is Transform) { map[c] = copy.transform; continue; }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform._children)
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }
    }

    /// <summary>Field copying for Instantiate (Unity's serialization rules, simplified).</summary>
    internal static class Copier
    {
        private static readonly object Skip = new object();
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Engine stand-in types: all fields but [NonSerialized]; game types: public or
        /// [SerializeField], not readonly, not [NonSerialized].</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Events.UnityEventBase e) return e.CloneFor(map);
            if (v is Delegate || depth > 8) return Skip;
            if (v is Array a)
            {
                var b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var x = CopyValue(a.GetValue(i), map, depth + 1); b.SetValue(x == Skip ? null : x, i); }
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var y = CopyValue(x, map, depth + 1); list.Add(y == Skip ? null : y); }
                return list;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return Skip;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
