// Stand-in for UnityEngine.SceneManagement: a build list kept as plain data; loading a scene destroys the
// root objects not marked DontDestroyOnLoad, makes it active, lets the host build its objects
// (StandIn.SceneBuilders) and raises sceneLoaded. Loads asked for inside a frame happen at its end.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        int index;

        internal Scene(int index) { this.index = index; }
        public int buildIndex { get { return index; } }
        public string name { get { return SceneManager.BuildList[index]; } }
    }

    /// <summary>
    /// Only Single is defined, whereas Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        internal static readonly string[] BuildList = { "01_Start", "02_Login", "03_Gamelist", "04_Game", "Game", "WebGL_Start" };
        static int active;
        static int pending = -1;
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(active); }

        public static void LoadScene(string sceneName)
        {
            int index = IndexOf(sceneName);
            if (index >= 0) Request(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= BuildList.Length)
            {
                Debug.LogError("LoadScene: no scene at index " + sceneBuildIndex);
                return;
            }
            Request(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            if (index < 0) return null;
            AsyncOperation op = new AsyncOperation();
            op.sceneIndex = index;
            loading.Add(op);
            return op;
        }

        static int IndexOf(string sceneName)
        {
            int index = Array.IndexOf(BuildList, sceneName);
            if (index < 0)
                Debug.LogError("LoadScene: no scene named " + sceneName);
            return index;
        }

        static void Request(int index)
        {
            if (StandIn.inFrame) pending = index;
            else Apply(index);
        }

        static void Apply(int index)
        {
            foreach (GameObject go in StandIn.live.ToArray())
                if (go.tr.parentT == null && !go.dontDestroy) StandIn.DestroyNow(go);
            active = index;
            Action builder;
            if (StandIn.SceneBuilders != null && StandIn.SceneBuilders.TryGetValue(BuildList[index], out builder))
            {
                try { builder(); }
                catch (Exception e) { Debug.LogError(e); }
            }
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try { handler(new Scene(index), LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }

        // Called by the frame loop last: a pending LoadScene, then async loads (0.9 after a frame, then done
        // and loaded once allowSceneActivation holds).
        internal static void StandInFrameEnd()
        {
            if (pending >= 0)
            {
                int index = pending;
                pending = -1;
                Apply(index);
            }
            foreach (AsyncOperation op in loading.ToArray())
            {
                op.StandInProgress(0.9f);
                if (op.allowSceneActivation)
                {
                    loading.Remove(op);
                    op.StandInComplete();
                    Apply(op.sceneIndex);
                }
            }
        }

        internal static void StandInReset()
        {
            active = 0;
            pending = -1;
            loading.Clear();
            sceneLoaded = null;
        }
    }
}
