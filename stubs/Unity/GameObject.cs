// Stand-in for UnityEngine.GameObject, Component, Behaviour and Transform: the object hierarchy with its
// components, tags, activation (activeSelf / activeInHierarchy) and a position-only transform hierarchy
// (world position = parent world position + localPosition; rotation is kept per object).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal bool prefab;
        internal bool dontDestroy;
        string tagValue = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            this.prefab = prefab;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (!prefab) StandIn.live.Add(this);
        }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                StandIn.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.type != null && GetComponent(req.type) == null) AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) StandIn.RefreshBehaviour(b);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        internal void Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in tr.children.ToArray())
            {
                child.go.Collect(found, includeInactive, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        // Active scene objects only; "a/b" matches an object b whose parent is named a ("/a" means a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in StandIn.live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.tr;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && parts[i] == t.go.name)
                {
                    t = t.parentT;
                    i--;
                }
                if (i < 0 || (i == 0 && parts[0].Length == 0 && t == null)) return go;
            }
            return null;
        }

        /// <summary>
        /// An unknown tag gives an empty array here, while Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in StandIn.live)
                if (go.activeInHierarchy && go.tagValue == tag) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.tr; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            go.Collect(found, false, false);
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    MonoBehaviour b = this as MonoBehaviour;
                    if (b != null) StandIn.RefreshBehaviour(b);
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        internal Transform() { }

        internal Transform Root()
        {
            Transform t = this;
            while (t.parentT != null) t = t.parentT;
            return t;
        }

        /// <summary>
        /// Only the parents' positions add up here, and localScale never enters the sum. Unity's
        /// world position also applies each parent's rotation and scale, so under a turned or
        /// scaled parent Unity puts the child somewhere else.
        /// </summary>
        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.position + localPos; }
            set { localPos = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        /// <summary>
        /// This is only the object's own stored rotation, with no parent rotation added, while
        /// Unity's rotation is the world rotation combined with every parent's.
        /// </summary>
        public Quaternion rotation { get { return rot; } set { rot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public Vector3 forward
        {
            get { return Quaternion.Rotate(rot, Vector3.forward); }
            set { rot = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Vector3 up
        {
            get { return Quaternion.Rotate(rot, Vector3.up); }
            set { rot = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException("index");
            return children[index];
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f) rot = Quaternion.LookRotation(direction, worldUp);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rot = Quaternion.Mul(rot, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        // Space.Self, as Unity's default: the translation is turned by the object's rotation.
        public void Translate(Vector3 translation) { localPos = localPos + Quaternion.Rotate(rot, translation); }

        // Keeps the world position; moving under a prefab makes the object a prefab part; activation
        // changes that follow from the new parent raise their messages.
        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (ReferenceEquals(value, parentT)) return;
                for (Transform t = value; t != null; t = t.parentT)
                {
                    if (ReferenceEquals(t, this))
                    {
                        Debug.LogError("Can't parent '" + name + "' under its own child");
                        return;
                    }
                }
                Vector3 world = position;
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null)
                {
                    value.children.Add(this);
                    if (value.go.prefab != go.prefab) StandIn.SetPrefab(go, value.go.prefab);
                }
                position = world;
                StandIn.Refresh(go);
            }
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
