// Stand-in for UnityEngine.Object: names, Unity's destroyed-equals-null comparison, Destroy (end of frame,
// or after t seconds of game time), DontDestroyOnLoad, FindObjectsOfType and Instantiate (hierarchy clone with
// references inside the clone remapped). Also UnityEngine.Events.UnityAction<T0, T1>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        internal bool dying;

        public string name
        {
            get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objectName; }
            set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Identity, so engine lists and dictionaries never confuse two destroyed objects.
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public static void Destroy(Object obj) { if (!IsNull(obj)) StandIn.pendingDestroy.Add(obj); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) StandIn.timed.Add(new StandIn.Timed { target = obj, due = Time.time + t });
        }

        public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).go;
            if (go != null) go.transform.Root().go.dontDestroy = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in StandIn.live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) found.Add((T)(Object)go);
                foreach (Component c in go.components) if (c is T) found.Add((T)(Object)c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("Instantiate: original is null");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)(Object)original).go;
            if (source == null)
            {
                // A shallow copy that shares every reference field with the original, whereas
                // Unity clones the object's serialized data.
                Object copy = (Object)((Object)original).MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, parent, map);
            clone.name = source.name + "(Clone)";
            if (parent == null) clone.transform.localPos = source.transform.position;
            else parent.children.Add(clone.transform);
            StandIn.SetPrefab(clone, parent != null && parent.go.prefab);
            foreach (object o in map.Values) if (o is Component) RemapFields(o, map);
            StandIn.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = (GameObject)src.MemberwiseClone();
            g.components = new List<Component>();
            g.dontDestroy = false;
            map[src] = g;
            foreach (Component c in src.components)
            {
                // MemberwiseClone carries over every field, private unserialized ones included,
                // whereas Unity's Instantiate copies only serialized fields and leaves the rest at
                // their initial values.
                Component cc = (Component)c.MemberwiseClone();
                cc.go = g;
                MonoBehaviour b = cc as MonoBehaviour;
                if (b != null) b.awoken = b.started = b.onEnabled = false;
                g.components.Add(cc);
                map[c] = cc;
            }
            g.tr = (Transform)map[src.tr];
            g.tr.parentT = parent;
            g.tr.children = new List<Transform>();
            foreach (Transform child in src.tr.children)
                g.tr.children.Add(CloneTree(child.go, g.tr, map).tr);
            return g;
        }

        static void RemapFields(object obj, Dictionary<object, object> map)
        {
            Type[] engineTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Transform), typeof(Component) };
            for (Type t = obj.GetType(); Array.IndexOf(engineTypes, t) < 0; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(StandIn.Declared))
                {
                    object value = f.GetValue(obj);
                    object mapped = Remap(value, map);
                    if (!ReferenceEquals(value, mapped)) f.SetValue(obj, mapped);
                }
            }
        }

        // Objects of the cloned hierarchy map to their clones; arrays and List<> get their own copy (as
        // Unity's per-instance serialized data); a dictionary, never serialized, is a new empty one, as a
        // new component's field initializer leaves it; anything else is kept.
        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped)) return mapped;
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    object item = copy.GetValue(i);
                    if (item is Object && map.TryGetValue(item, out mapped)) copy.SetValue(mapped, i);
                }
                return copy;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                    copy.Add(item is Object && map.TryGetValue(item, out mapped) ? mapped : item);
                return copy;
            }
            if (value is IDictionary)
                return Activator.CreateInstance(value.GetType());
            // Other references, plain serializable classes among them, stay shared between
            // original and clone, whereas Unity gives the clone its own copy of serialized class
            // fields.
            return value;
        }
    }
}
