// The engine stand-in's frame loop and host entry (StandIn, for tests and the example only), with the
// lifecycle messages it drives (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, found by name),
// coroutines, Invoke and end-of-frame destruction; plus UnityEngine.Time, Input, KeyCode and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>
        /// Each frame moves the clock a fixed 0.05 s, times timeScale, while Unity uses the real
        /// time since the previous frame.
        /// </summary>
        const float FrameTime = 0.05f;
        public static Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        internal class Timed
        {
            internal MonoBehaviour owner;
            internal string method;
            internal Object target;
            internal float due;
        }

        const float TimeEpsilon = 1e-4f;
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Timed> timed = new List<Timed>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static bool inFrame;
        static bool inEndOfFrame;
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("StandIn.Frame called inside a frame");
            // This blocks on every request started since the last frame, up to 15 s each, so a WWW
            // is finished by the next frame. In Unity a request completes in the background over
            // however many frames it takes.
            WWW.StandInWaitPending();
            inFrame = true;
            try
            {
                frame++;
                Time.StandInAdvance(FrameTime);
                Input.StandInBeginFrame();
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.onEnabled && !b.started && !b.destroyed)
                    {
                        b.started = true;
                        IEnumerator routine = Msg(b, "Start") as IEnumerator;
                        if (routine != null) b.StartCoroutine(routine);
                    }
                }
                foreach (MonoBehaviour b in Behaviours())
                    if (b.onEnabled && b.started && !b.destroyed) Msg(b, "Update");
                ResumeCoroutines();
                RunTimed();
                inEndOfFrame = true;
                ResumeCoroutines();
                inEndOfFrame = false;
                while (pendingDestroy.Count > 0)
                {
                    Object[] batch = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (Object o in batch) DestroyNow(o);
                }
                coroutines.RemoveAll(c => c.done);
                SceneManager.StandInFrameEnd();
                Input.StandInEndFrame();
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Reset()
        {
            if (inFrame) throw new InvalidOperationException("StandIn.Reset called inside a frame");
            foreach (GameObject go in live.ToArray()) if (go.tr.parentT == null) DestroyNow(go);
            live.Clear();
            pendingDestroy.Clear();
            timed.Clear();
            coroutines.Clear();
            frame = 0;
            Time.StandInReset();
            Input.StandInReset();
            Screen.StandInReset();
            SceneManager.StandInReset();
            PlayerPrefs.StandInReload();
            global::Localization.StandInReset();
        }

        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }
        public static void PressKey(KeyCode key) { Input.StandInPress(key); }

        public static void Send(GameObject go, string message, object arg = null)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogWarning("SendMessage " + message + ": '" + go.name + "' is inactive, not sent");
                return;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = FindMethod(c.GetType(), message, true);
                if (m != null && !c.destroyed)
                {
                    received = true;
                    Call(c, m, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                }
            }
            if (!received) Debug.LogError("SendMessage " + message + ": nothing takes it");
        }

        // --- lifecycle ---

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in live)
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null) list.Add(b);
                }
            }
            return list;
        }

        internal static void Refresh(GameObject go)
        {
            if (go.prefab || go.destroyed || go.dying) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) RefreshBehaviour(b);
            }
            foreach (Transform child in go.tr.children.ToArray()) Refresh(child.go);
        }

        // Awake on the first activation, then OnEnable / OnDisable whenever active-and-enabled changes.
        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            GameObject go = b.go;
            if (go == null || go.prefab || go.destroyed || go.dying || b.destroyed || b.dying) return;
            if (!b.awoken)
            {
                if (!go.activeInHierarchy) return;
                b.awoken = true;
                Msg(b, "Awake");
                if (b.destroyed || b.dying || go.dying) return;
            }
            bool want = go.activeInHierarchy && b.enabledFlag;
            if (want != b.onEnabled)
            {
                b.onEnabled = want;
                if (!go.activeInHierarchy) StopCoroutines(b);
                Msg(b, want ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SetPrefab(GameObject go, bool prefab)
        {
            if (!go.prefab) live.Remove(go);
            go.prefab = prefab;
            if (!prefab) live.Add(go);
            foreach (Transform child in go.tr.children) SetPrefab(child.go, prefab);
        }

        static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.tr.children) Gather(child.go, tree);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || obj.dying) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (comp is Transform) Debug.LogError("Destroy: '" + comp.name + "' is a Transform");
            if (comp is Transform || (go == null && comp == null))
            {
                obj.destroyed = comp == null;
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            List<Component> parts = new List<Component>();
            if (go != null)
            {
                Gather(go, tree);
                foreach (GameObject g in tree)
                {
                    g.dying = true;
                    parts.AddRange(g.components);
                }
            }
            else parts.Add(comp);
            foreach (Component c in parts) c.dying = true;
            List<MonoBehaviour> scripts = parts.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in scripts)
            {
                bool wasEnabled = b.onEnabled;
                b.onEnabled = false;
                if (wasEnabled) Msg(b, "OnDisable");
            }
            foreach (MonoBehaviour b in scripts) if (b.awoken) Msg(b, "OnDestroy");
            if (go != null)
            {
                if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
                foreach (GameObject g in tree)
                {
                    live.Remove(g);
                    g.destroyed = true;
                }
            }
            else if (comp.go != null) comp.go.components.Remove(comp);
            foreach (Component c in parts) c.destroyed = true;
            foreach (MonoBehaviour b in scripts) StopCoroutines(b);
            timed.RemoveAll(t => !ReferenceEquals(t.owner, null) && t.owner.destroyed);
        }

        // --- reflection ---

        // An instance method of that name, any visibility, declared on the type or a base; 0 parameters
        // (or 1 when allowArg).
        internal static MethodInfo FindMethod(Type type, string name, bool allowArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + allowArg;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= (allowArg ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        // Project code's exceptions are logged, as Unity does, and the caller goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e)
            {
                TargetInvocationException tie = e as TargetInvocationException;
                Debug.LogError(tie != null && tie.InnerException != null ? tie.InnerException : e);
                return null;
            }
        }

        static object Msg(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, false);
            return m == null ? null : Call(b, m, null);
        }

        // --- invokes and coroutines ---

        static void RunTimed()
        {
            List<Timed> due = timed.FindAll(t => t.due <= Time.time + TimeEpsilon);
            if (due.Count == 0) return;
            timed.RemoveAll(t => due.Contains(t));
            foreach (Timed t in due.OrderBy(t => t.due).ToList())
            {
                if (ReferenceEquals(t.owner, null))
                {
                    if (!ReferenceEquals(t.target, null)) pendingDestroy.Add(t.target);
                    continue;
                }
                if (t.owner.destroyed) continue;
                MethodInfo m = FindMethod(t.owner.GetType(), t.method, false);
                if (m != null) Call(t.owner, m, null);
                else Debug.LogError("Invoke: no method " + t.owner.GetType().Name + "." + t.method);
            }
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, b)) co.done = true;
        }

        static bool Alive(Coroutine co)
        {
            GameObject go = co.owner.go;
            return !co.owner.destroyed && go != null && !go.destroyed && !go.prefab && go.activeInHierarchy;
        }

        static bool Ready(Coroutine co)
        {
            object y = co.wait;
            if (co.readyFrame > frame || (y is WaitForEndOfFrame) != inEndOfFrame) return false;
            if (y is WaitForSeconds) return Time.time + TimeEpsilon >= co.readyTime;
            if (y is WWW) return ((WWW)y).isDone;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            if (y is Coroutine) return ((Coroutine)y).done;
            return true;
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Alive(co)) co.done = true;
                else if (Ready(co))
                {
                    co.wait = null;
                    Step(co);
                }
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, to completion first.
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.done = true;
                    break;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is WWW) && !(y is YieldInstruction))
                {
                    co.stack.Push((IEnumerator)y);
                    continue;
                }
                co.wait = y;
                co.readyFrame = frame + 1;
                if (y is WaitForEndOfFrame && inFrame && !inEndOfFrame) co.readyFrame = frame;
                if (y is WaitForSeconds) co.readyTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
            foreach (Coroutine waiter in coroutines.ToArray())
            {
                if (!waiter.done && ReferenceEquals(waiter.wait, co) && waiter.readyFrame <= frame && Alive(waiter))
                {
                    waiter.wait = null;
                    Step(waiter);
                }
            }
        }
    }

    public static class Time
    {
        static double now;
        static float delta;
        static float scale = 1f;

        public static float deltaTime { get { return delta; } }
        public static float time { get { return (float)now; } }
        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void StandInAdvance(float frameTime) { delta = frameTime * scale; now += delta; }
        internal static void StandInReset() { now = 0; delta = 0; scale = 1f; }
    }

    /// <summary>
    /// Only four key codes exist here, at the same values as in Unity, whose KeyCode has many more.
    /// </summary>
    public enum KeyCode { Tab = 9, Return = 13, Escape = 27, V = 118 }

    public static class Input
    {
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>
        /// This can be set here, and only that setter and StandInReset change it; Unity's
        /// mousePosition is read-only and follows the pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// This is always false in this stub, unlike Unity, which reports whether the button is
        /// held.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        /// <summary>
        /// A pressed key stays in keys only for the one frame after StandInPress, so GetKey is true
        /// for that frame alone. Unity's GetKey stays true while the key is held; GetKeyDown here
        /// gives the same answer as GetKey.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        internal static void StandInPress(KeyCode key) { nextKeys.Add(key); }
        internal static void StandInBeginFrame() { keys = nextKeys; nextKeys = new HashSet<KeyCode>(); }
        internal static void StandInEndFrame() { keys.Clear(); }

        internal static void StandInReset()
        {
            keys.Clear();
            nextKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// These write to standard output with a Warning or Error prefix, while Unity sends them to
        /// its own console and log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
