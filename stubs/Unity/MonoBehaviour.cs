// Stand-in for UnityEngine.MonoBehaviour (Invoke by name, coroutines) and the yield instructions the frame
// loop in StandIn.cs understands: Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnabled;

        public void Invoke(string methodName, float time)
        {
            StandIn.timed.Add(new StandIn.Timed { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            StandIn.timed.RemoveAll(t => ReferenceEquals(t.owner, this) && t.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || destroyed || go.prefab || !go.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine: '" + name + "' is not active");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = this;
            co.stack.Push(routine);
            StandIn.coroutines.Add(co);
            StandIn.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = StandIn.FindMethod(GetType(), methodName, false);
            IEnumerator routine = m == null ? null : StandIn.Call(this, m, null) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: no coroutine " + methodName);
                return null;
            }
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { StandIn.StopCoroutines(this); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int readyFrame;
        internal float readyTime;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        float progressValue;
        bool allow = true;
        internal int sceneIndex = -1;

        internal AsyncOperation() { }

        internal void StandInComplete() { done = true; progressValue = 1f; }

        internal void StandInProgress(float value) { progressValue = value; }
        public bool isDone { get { return done; } }
        public float progress { get { return progressValue; } }
        public bool allowSceneActivation { get { return allow; } set { allow = value; } }
    }
}
