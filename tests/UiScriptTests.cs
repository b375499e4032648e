/*
 * Checks UI, camera and network scripts through scenes built with StartWorld.Make and a game
 * booted by TestWorld. Each test builds the objects it needs, runs one or more engine frames with
 * EngineHost.Step, and asserts on what the script changed: a dropdown caption, a camera viewport,
 * a spawned explosion's position, or a serialized struct read back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>UI, camera and network rules the jobs rest on, through the project's scripts.</summary>
public class UiScriptTests
{
    [Fact]
    public void MapDropdownShowsTheCurrentMapAndAPickSwitchesTheSandboxMap()
    {
        TestWorld.Clear();
        var gm = TestWorld.Boot(null, StartWorld.Init(new SpawnMapBrush[0]));
        var caption = StartWorld.Make<Text>("Caption", t => { });
        var dropdown = StartWorld.Make<Dropdown>("MapDropdown", d =>
        {
            d.captionText = caption;
            // MapDropdown sits on the dropdown's own object, and its SelectMapIndex is called with
            // each new value.
            d.onValueChanged.AddListener(d.gameObject.AddComponent<MapDropdown>().SelectMapIndex);
        });
        // One frame lets MapDropdown fill the caption, which shows a display name with spaces
        // rather than the ident.
        EngineHost.Step();
        Assert.Equal("Snowy Plain", caption.text);
        dropdown.value = 2;
        Assert.Equal(2, gm.SandboxMapIndex);
        Assert.Equal("Autumn Leaves", caption.text);
        dropdown.value = 99;   // clamped to the last option
        // Index 13 is the last of the 14 maps.
        Assert.Equal(13, gm.SandboxMapIndex);
    }

    [Fact]
    public void CameraRectFitterGivesTheCameraTheScreenPartOfItsPanel()
    {
        TestWorld.Clear();
        var canvas = new GameObject("Canvas", typeof(Canvas)).GetComponent<Canvas>();
        var panel = new GameObject("Panel", typeof(RectTransform));
        var rt = (RectTransform)panel.transform;
        rt.SetParent(canvas.transform, false);
        // With zero offsets, anchors from (0.5, 0) to (1, 1) cover the right half, which is
        // viewport rect (0.5, 0, 0.5, 1).
        rt.anchorMin = new Vector2(0.5f, 0f); rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero; rt.offsetMax = Vector2.zero;
        var fitter = StartWorld.Make<CameraRectFitter>("View", f => { f.gameObject.AddComponent<Camera>(); f.Canvas = canvas; f.Panel = panel; });
        EngineHost.Step();
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), fitter.GetComponent<Camera>().rect);
        rt.anchorMin = new Vector2(0.5f, 0.5f);                      // the top right quarter; the viewport counts from the bottom
        EngineHost.Step();
        Assert.Equal(new Rect(0.5f, 0.5f, 0.5f, 0.5f), fitter.GetComponent<Camera>().rect);
    }

    [Fact]
    public void ExplosionDemoClickExplodesWhereTheMainCameraLooksThroughTheScreenCentre()
    {
        TestWorld.Clear();
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
        camera.transform.position = new Vector3(0f, 10f, -10f);
        // From (0, 10, -10), looking along (0, -1, 1) passes through the origin, which the
        // assertion below checks projects to the screen centre.
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -1f, 1f));
        var ground = new GameObject("Ground", typeof(BoxCollider));
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        // A box of height 1 centred at y = -0.5 has its top face at y = 0.
        ground.transform.localScale = new Vector3(100f, 1f, 100f);
        StartWorld.Make<ExplosionDemo>("Demo", d => d.Explosions = new[] { EngineHost.NewPrefab("Explosion") });
        var centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Assert.True(((Vector2)camera.WorldToScreenPoint(Vector3.zero) - (Vector2)centre).magnitude < 0.01f);
        Input.mousePosition = centre;
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        // The clone is expected one unit above the hit point at the origin.
        Assert.True((GameObject.Find("Explosion(Clone)").transform.position - Vector3.up).magnitude < 0.01f);
    }

    [Fact]
    public void TransformStateSurvivesTheNetworkWriterAndReader()
    {
        var state = new TransformState { Time = 12.5f, Position = new Vector3(1f, -2f, 3.25f), Rotation = Quaternion.Euler(10f, 20f, 30f) };
        var writer = new NetworkWriter();
        // The write and read pair must round-trip exactly: equality is checked with no tolerance.
        Unity.GeneratedNetworkCode._WriteTransformState_None(writer, state);
        var back = Unity.GeneratedNetworkCode._ReadTransformState_None(new NetworkReader(writer.ToArray()));
        Assert.Equal(state.Time, back.Time);
        Assert.Equal(state.Position, back.Position);
        Assert.Equal(state.Rotation, back.Rotation);
    }
}
