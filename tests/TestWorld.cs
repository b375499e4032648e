using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared setup: the game booted as the host boots it, on a temporary copy of data/, with scene
/// content built by C# callbacks in place of the host's scene scripts.
/// </summary>
public static class TestWorld
{
    public static readonly string Root = FindRoot();
    static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

    static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
    {
        var dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        // Built with BuildRoot outside the tree: the folder of this source file tells the root.
        return dir ?? Path.GetDirectoryName(Path.GetDirectoryName(source));
    }

    /// <summary>A fresh copy of data/ in a temporary folder.</summary>
    public static string TempData()
    {
        var dest = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dest);
        var source = Path.Combine(Root, "data");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(dest, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        return dest;
    }

    /// <summary>Builds a scene's content when the game loads it, as a host scene script would.</summary>
    public static void OnScene(string scene, Action build) { Scenes[scene] = build; }

    /// <summary>Boots the game like the host: "Init" loaded, GameManager up, a few frames run.</summary>
    public static GameManager Boot(string data = null, Action init = null)
    {
        if (init != null) OnScene("Init", init);
        GameHost.Boot(data ?? TempData(), null);
        return GameManager.Instance;
    }

    static TestWorld()
    {
        GameHost.SceneBuilder = scene =>
        {
            if (Scenes.TryGetValue(scene, out var build)) build();
        };
    }

    /// <summary>Forgets the scene builders of the previous test and resets the engine.</summary>
    public static void Clear()
    {
        Scenes.Clear();
        EngineHost.Reset();
    }
}
