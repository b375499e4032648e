/*
 * Checks that the multiplayer lobby opens a placeholder scene and that going back reaches the main
 * menu. It also builds objects carrying demo and debug components and steps the engine host. The
 * checks cover their console lines, transform motion, OnGUI labels and the prefab clone spawned by
 * a click. EngineHost.Step and Run advance frames, while Labels and PressedButton carry OnGUI
 * labels and button presses.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MultiplayerPlaceholderTests
{
    [Fact]
    public void LobbyOpensThePlaceholderAndBackReturnsToTheMainMenu()
    {
        TestWorld.Clear();
        var gm = TestWorld.Boot(null, StartWorld.Init(new SpawnMapBrush[0]));
        gm.GoToMultiplayerLobby();
        EngineHost.Run(0.1f);
        // Comparing one tuple checks the scene name, scene state and play state in a single
        // assert.
        Assert.Equal(("MultiplayerPlaceholder", SceneState.MultiplayerLobby, PlayState.Multiplayer), (StartWorld.Scene, gm.SceneState, gm.PlayState));
        gm.GoBack();
        EngineHost.Run(0.1f);
        Assert.Equal("MainMenu", StartWorld.Scene);
    }
}

/// <summary>The first commit's demo and debug scripts, each on an object as a demo scene holds it.</summary>
public class DemoScriptTests
{
    [Fact]
    public void DemoAndDebugScriptsRunAsWritten()
    {
        TestWorld.Clear();
        var cubeA = new GameObject("CubeA").transform;
        var cubeB = new GameObject("CubeB").transform;
        // CubeB starts at x = 5, so its expected positions below are CubeA's shifted by 5.
        cubeB.position = new Vector3(5f, 0f, 0f);
        StartWorld.Make<Basics>("Basics", b => { b.cubeA = cubeA; b.cubeB = cubeB; });
        var bullet = StartWorld.Make<Rigidbody>("Bullet", r => r.useGravity = false);
        // A velocity of (3, 4, 0) has magnitude 5, giving "Bullet speed: 5 m/s". A spin of 2π
        // rad/s about y is one turn per second, expected as 1.
        bullet.velocity = new Vector3(3f, 4f, 0f);
        bullet.angularVelocity = new Vector3(0f, 2f * Mathf.PI, 0f);
        bullet.gameObject.AddComponent<BulletDebug>();
        EngineHost.NewPrefab("Shell").AddComponent<ExplodeOnUnitCollision>();
        // A prefab and a scene object both carry ExplodeOnUnitCollision, and both names are
        // expected in the asset listing.
        new GameObject("Mine").AddComponent<ExplodeOnUnitCollision>();
        new GameObject("Test").AddComponent<Test>();
        var camera = StartWorld.Make<DemoCamera>("DemoCamera", c => c.move = new Vector3(0f, 0f, 1f));
        var look = new GameObject("Look").AddComponent<MouseLook>();

        var log = new StringWriter();
        var console = Console.Out;
        // Printed lines are captured in log. The finally block restores the console and resets the
        // mouse axis even if Step throws.
        Console.SetOut(log);
        Input.SetAxis("Mouse X", 1f);
        try { EngineHost.Step(); }
        finally { Console.SetOut(console); Input.SetAxis("Mouse X", 0f); }

        // Trimming removes any trailing carriage return left after splitting on '\n'.
        var lines = log.ToString().Split('\n').Select(l => l.Trim()).ToArray();
        Assert.Contains("Bullet speed: 5 m/s", lines);
        // The third space-separated token of the spin line is the number.
        Assert.Equal(1f, float.Parse(lines.First(l => l.StartsWith("Bullet spin: ")).Split(' ')[2]), 2);
        Assert.Contains("All found assets:", lines);
        Assert.Contains("Asset: Shell", lines);
        Assert.Contains("Asset: Mine", lines);
        Assert.Equal(new Vector3(0f, 0f, 1f), camera.transform.position);
        Assert.Equal(15f, look.transform.localEulerAngles.y, 3);

        // Basics: both cubes go (-2, 2, 0) from where they stand in a second, and back in the next
        // (the first frame's step already counts, so they are a frame into the next loop).
        EngineHost.Run(1f);
        // CubeA moves from the origin to (-2, 2, 0), and CubeB from (5, 0, 0) to (3, 2, 0).
        Assert.True((cubeA.position - new Vector3(-2f, 2f, 0f)).magnitude < 0.05f, cubeA.position.ToString());
        Assert.True((cubeB.position - new Vector3(3f, 2f, 0f)).magnitude < 0.05f, cubeB.position.ToString());
        EngineHost.Run(1f);
        // After the return leg the tolerance is looser, 0.15.
        Assert.True(cubeA.position.magnitude < 0.15f, cubeA.position.ToString());
        Assert.True((cubeB.position - new Vector3(5f, 0f, 0f)).magnitude < 0.15f, cubeB.position.ToString());
    }

    // OnGUI: PlaneDebugger's labels of a flying plane reach the host.
    [Fact]
    public void PlaneDebuggerLabelsAFlyingPlanesSpeedAndAltitude()
    {
        PlaneKit.Field();
        var plane = PlaneKit.Drone(new Vector3(0, 100, 0), null);
        plane.AddComponent<PlaneDebugger>().Debug = true;
        EngineHost.Run(1f);
        // The labels must equal exactly these two strings, in this order.
        Assert.Equal(new[] { "Speed: " + plane.GetComponent<IVehicleController>().Speed, "Altitude: " + plane.GetComponent<PlaneController>().Altitude },
            EngineHost.Labels);
    }

    // OnGUI: the host presses ExplosionDemo's button of a prefab; the next click spawns that one.
    [Fact]
    public void ExplosionDemoButtonChoosesThePrefabForTheNextClick()
    {
        TestWorld.Clear();
        PlaneKit.Ground();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);    // looking down
        StartWorld.Make<ExplosionDemo>("ExplosionDemo", d => d.Explosions = new[] { EngineHost.NewPrefab("Small"), EngineHost.NewPrefab("Big") });
        // The press is set before the first Step so that frame's OnGUI sees the "Big" button
        // pressed. The second Step, with the mouse held, spawns.
        EngineHost.PressedButton = "Big";
        EngineHost.Step();
        Input.mousePosition = new Vector3(960, 540, 0);
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        // Unity appends "(Clone)" to instantiated names, so exactly one Big clone, and no Small
        // one, is expected.
        Assert.Equal(new[] { "Big(Clone)" }, UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.name));
    }
}
