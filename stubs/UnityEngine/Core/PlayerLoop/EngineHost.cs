// Stand-in for UnityEngine (engine core): EngineHost — the stand-in's own driver (not a Unity API): the player loop, prefabs, OnGUI's labels and buttons, quitting, reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameStep = 0.02f;                // unscaled seconds per frame
        public static Action<string> SceneLoader;             // the "engine's scene loader": builds a loaded scene's content
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> Labels = new List<string>();  // the texts GUI.Label got in this frame's OnGUI
        public static string PressedButton;                   // the GUILayout.Button text pressed in the next OnGUI

        // A prefab: a GameObject outside every scene. It and what is parented under it get no messages, are not
        // found by Find/FindObjectsOfType and survive scene loads; Instantiate makes live scene copies of it.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_Scene = Engine.PrefabScene;
            return go;
        }

        // One frame: Start, FixedUpdate steps (each followed by physics and WaitForFixedUpdate), Update,
        // coroutines, LateUpdate, OnGUI, WaitForEndOfFrame, destroys, then a pending scene load.
        public static void Step()
        {
            Time.BeginFrame(FrameStep);
            RunStarts();
            while (Time.BeginFixedStep())
            {
                try
                {
                    Each(m => m.FixedUpdate);
                    Physics.Simulate(Time.fixedDeltaTime);
                    Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                }
                finally { Time.s_InFixed = false; }
            }
            RunStarts();
            Each(m => m.Update);
            Coroutines.Resume(Coroutines.Wait.Frame);
            Each(m => m.LateUpdate);
            Labels.Clear();
            Each(m => m.OnGUI);
            PressedButton = null;
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            Engine.ProcessDestroys();
            SceneManagement.SceneManager.ApplyPendingLoads();
            Engine.Compact();
            Input.EndFrame();
        }

        // Steps frames until that much unscaled time has passed.
        public static void Run(float seconds)
        {
            for (double t = 0; t < seconds - 1e-6; t += FrameStep) Step();
        }

        // What the engine does on quitting: OnApplicationQuit, then every live object destroyed (OnDisable, OnDestroy).
        public static void Shutdown()
        {
            foreach (var mb in Engine.s_Behaviours.ToArray()) if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationQuit", null);
            foreach (var go in Engine.LiveObjects()) if (go.transform.m_Parent == null) Engine.DestroyNow(go);
        }

        // Tests: every object gone (DontDestroyOnLoad and prefabs too), time 0, no scene, Input cleared.
        public static void Reset()
        {
            Engine.Reset();
            Coroutines.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            FrameStep = 0.02f;
            SceneLoader = null;
            QuitRequested = false;
            Labels.Clear();
            PressedButton = null;
        }

        static void RunStarts()
        {
            var list = Engine.s_Behaviours;
            for (int i = 0; i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                mb.m_Started = true;
                if (Messages.Call(mb, Messages.Of(mb).Start) is System.Collections.IEnumerator routine && mb.m_GameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine);
            }
        }

        static void Each(Func<Messages, System.Reflection.MethodInfo> message)
        {
            var list = Engine.s_Behaviours;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                var mb = list[i];
                if (!mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                var m = message(Messages.Of(mb));
                if (m != null) Messages.Call(mb, m);
            }
        }
    }
}
