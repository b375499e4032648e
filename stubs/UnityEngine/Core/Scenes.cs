// Stand-in for UnityEngine (engine core): scenes — the active scene, loads applied at the end of the frame, sceneLoaded.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// progress is only ever 0 or 1 here, while Unity reports partial progress during a load and
    /// holds at 0.9 while allowSceneActivation is false.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// The flag is stored but never read: a pending load always completes at the end of the
        /// frame, unlike Unity, which does not activate the scene while it is false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle { get { return m_Handle; } }
        public string name { get { string n; return SceneManager.s_Names.TryGetValue(m_Handle, out n) ? n : ""; } }
        public bool IsValid() { return SceneManager.s_Names.ContainsKey(m_Handle); }
        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in Engine.LiveObjects()) if (go.transform.m_Parent == null && go.m_Scene == m_Handle) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();
        static int s_NextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneHandle); }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // End of frame: every root outside DontDestroyOnLoad goes, the new scene becomes active, the
        // host's scene loader builds its content, then sceneLoaded is raised.
        internal static void ApplyPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var load = s_Pending[0];
                s_Pending.RemoveAt(0);
                foreach (var go in new List<GameObject>(Engine.LiveObjects()))
                    if (go.transform.m_Parent == null && go.m_Scene != Engine.DontDestroyScene && !go.m_Destroyed) Engine.DestroyNow(go);
                s_Names.Remove(Engine.ActiveSceneHandle);
                Engine.ActiveSceneHandle = s_NextHandle++;
                s_Names[Engine.ActiveSceneHandle] = load.Key;
                Time.s_LevelLoad = Time.s_Time;
                if (EngineHost.SceneLoader != null)
                {
                    try { EngineHost.SceneLoader(load.Key); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
                load.Value.isDone = true;
                var handler = sceneLoaded;
                if (handler != null)
                    foreach (UnityAction<Scene, LoadSceneMode> h in handler.GetInvocationList())
                    {
                        try { h(GetActiveScene(), LoadSceneMode.Single); }
                        catch (System.Exception e) { Debug.LogException(e); }
                    }
            }
        }

        internal static void Reset() { s_Pending.Clear(); s_Names.Clear(); sceneLoaded = null; }
    }
}
