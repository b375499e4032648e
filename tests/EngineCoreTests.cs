using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[Serializable] public class CoreProbeState { public int Count; public GameObject Target; }

/// <summary>Records the messages the player loop sends it.</summary>
public class CoreProbe : MonoBehaviour
{
    public static readonly List<string> Log = new List<string>();
    public CoreProbeState State;
    public Transform Part;
    public GameObject Outside;
    void Awake() { Log.Add(name + ".Awake"); }
    void OnEnable() { Log.Add(name + ".OnEnable"); }
    void Start() { Log.Add(name + ".Start"); }
    void FixedUpdate() { Log.Add(name + ".FixedUpdate"); }
    void Update() { Log.Add(name + ".Update"); }
    void OnDisable() { Log.Add(name + ".OnDisable"); }
    void OnDestroy() { Log.Add(name + ".OnDestroy"); }

    public IEnumerator Waits()
    {
        yield return new WaitForSeconds(0.1f);
        Log.Add("seconds " + Time.time.ToString("F2"));
        yield return Nested();
        Log.Add("after nested " + Time.frameCount);
        yield return new WaitForSecondsRealtime(0.1f);
        Log.Add("realtime " + Time.unscaledTime.ToString("F2"));
    }
    IEnumerator Nested() { yield return null; Log.Add("nested " + Time.frameCount); }
}

/// <summary>
/// The engine rules the jobs rest on: message order, serialized state fresh per clone with references
/// into the clone, destroyed objects equal to null, scene loads and coroutine waits.
/// </summary>
public class EngineCoreTests
{
    static string Drain() { var s = string.Join(",", CoreProbe.Log); CoreProbe.Log.Clear(); return s; }

    [Fact]
    public void MessagesComeInTheEngineOrder()
    {
        EngineHost.Reset();
        CoreProbe.Log.Clear();
        var a = new GameObject("a").AddComponent<CoreProbe>();
        Assert.Equal("a.Awake,a.OnEnable", Drain());
        EngineHost.Step();
        Assert.Equal("a.Start,a.FixedUpdate,a.Update", Drain());

        var b = new GameObject("b");
        b.SetActive(false);
        b.AddComponent<CoreProbe>();                          // fields can be set before Awake
        Assert.Equal("", Drain());
        b.SetActive(true);
        Assert.Equal("b.Awake,b.OnEnable", Drain());
        a.enabled = false;
        EngineHost.Step();
        Assert.Equal("a.OnDisable,b.Start,b.FixedUpdate,b.Update", Drain());

        Time.timeScale = 0f;                                  // paused: no FixedUpdate
        EngineHost.Step();
        Assert.Equal("b.Update", Drain());
    }

    [Fact]
    public void InstantiateCopiesSerializedStateAndPointsIntoTheClone()
    {
        EngineHost.Reset();
        CoreProbe.Log.Clear();
        var outside = new GameObject("outside");
        var prefab = EngineHost.NewPrefab("unit");
        var part = new GameObject("part");
        part.transform.SetParent(prefab.transform);
        part.transform.localPosition = new Vector3(0, 1, 0);
        var probe = prefab.AddComponent<CoreProbe>();
        Assert.NotNull(probe.State);                          // serializable class fields are never null
        probe.State.Count = 3;
        probe.State.Target = part;
        probe.Part = part.transform;
        probe.Outside = outside;
        Assert.Equal("", Drain());                            // a prefab gets no messages
        Assert.Null(GameObject.Find("unit"));

        var one = (GameObject)Object.Instantiate(prefab, new Vector3(5, 0, 0), Quaternion.identity);
        var two = Object.Instantiate(probe);
        Assert.Equal("unit(Clone).Awake,unit(Clone).OnEnable,unit(Clone).Awake,unit(Clone).OnEnable", Drain());
        var c = one.GetComponent<CoreProbe>();
        Assert.NotSame(probe.State, c.State);
        Assert.NotSame(c.State, two.State);
        Assert.Equal(3, c.State.Count);
        var clonedPart = one.transform.GetChild(0);
        Assert.Same(clonedPart.gameObject, c.State.Target);
        Assert.Same(clonedPart, c.Part);
        Assert.Same(outside, c.Outside);
        Assert.Equal(new Vector3(5, 1, 0), clonedPart.position);
    }

    [Fact]
    public void DestroyedObjectsEqualNullAfterTheFrame()
    {
        EngineHost.Reset();
        CoreProbe.Log.Clear();
        var go = new GameObject("x");
        var probe = go.AddComponent<CoreProbe>();
        new GameObject("child").transform.SetParent(go.transform);
        Object.Destroy(go);
        Assert.True(go != null);
        EngineHost.Step();
        Assert.True(go == null && probe == null && !probe);
        Assert.Null(GameObject.Find("child"));
        Assert.EndsWith("x.OnDisable,x.OnDestroy", Drain());

        var later = new GameObject("later");
        Object.Destroy(later, 0.5f);
        EngineHost.Run(0.4f);
        Assert.True(later != null);
        EngineHost.Run(0.2f);
        Assert.True(later == null);
    }

    [Fact]
    public void SceneLoadKeepsOnlyDontDestroyOnLoadRoots()
    {
        EngineHost.Reset();
        var loaded = new List<string>();
        EngineHost.SceneLoader = scene => new GameObject("content of " + scene);
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        var kept = new GameObject("kept");
        Object.DontDestroyOnLoad(kept);
        var gone = new GameObject("gone");
        SceneManager.LoadSceneAsync("Menu");
        EngineHost.Step();
        Assert.True(kept != null && gone == null);
        Assert.NotNull(GameObject.Find("content of Menu"));
        Assert.Equal(new[] { "Menu" }, loaded);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CoroutinesWaitAsTheEngineDoes()
    {
        EngineHost.Reset();
        var probe = new GameObject("co").AddComponent<CoreProbe>();
        EngineHost.Step();
        CoreProbe.Log.Clear();
        Time.timeScale = 0.5f;                                // WaitForSeconds is scaled, realtime is not
        probe.StartCoroutine(probe.Waits());
        EngineHost.Run(0.5f);
        var log = CoreProbe.Log.FindAll(s => !s.StartsWith("co."));
        Assert.Equal(new[] { "seconds 0.12", "nested 12", "after nested 12", "realtime 0.34" }, log);
    }
}
