// The start: a console program that does the engine's part and no more. It sets the data path,
// loads the scene "Init", creates GameManager as the Init scene does and steps the player loop.
// Scene content and clicks are C# scripts run against the game and stand-in assemblies.
using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Globals
{
    /// <summary>Steps the player loop for this many seconds of unscaled time.</summary>
    public void Run(float seconds) { EngineHost.Run(seconds); }
}

public static class GameHost
{
    public static string ScenesDir;
    /// <summary>Builds scene content from C# in place of a scene script (tests use it).</summary>
    public static Action<string> SceneBuilder;
    static readonly Globals Globals = new Globals();
    static ScriptState<object> State;

    static readonly ScriptOptions Options = ScriptOptions.Default
        .AddReferences(typeof(GameManager).Assembly, typeof(UnityEngine.Object).Assembly, typeof(UnityEngine.UI.Text).Assembly)
        .AddReferences(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location != ""))
        .AddImports("System", "System.Linq", "System.Collections.Generic", "UnityEngine", "UnityEngine.UI",
            "UnityEngine.SceneManagement", "UnityEngine.EventSystems");

    /// <summary>Loads "Init" with GameManager on it, as the engine opens the first scene, and lets the flow start.</summary>
    public static void Boot(string dataPath, string scenesDir)
    {
        ScenesDir = scenesDir;
        State = null;
        EngineHost.Reset();
        Application.SetDataPath(Path.GetFullPath(dataPath));
        Application.SetPersistentDataPath(Path.GetFullPath(dataPath));
        EngineHost.SceneLoader = OnSceneLoad;
        SceneManager.LoadScene("Init");
        EngineHost.Run(0.1f);
    }

    static void OnSceneLoad(string scene)
    {
        if (ScenesDir != null && File.Exists(Path.Combine(ScenesDir, scene + ".csx")))
            Execute(File.ReadAllText(Path.Combine(ScenesDir, scene + ".csx")));
        SceneBuilder?.Invoke(scene);
        // The Init scene holds the GameManager object; a scene script may have placed it already.
        if (scene == "Init") { var _ = GameManager.Instance; }
    }

    /// <summary>Runs C# against the game, keeping the variables of earlier lines.</summary>
    public static object Execute(string code)
    {
        State = State == null
            ? CSharpScript.RunAsync(code, Options, Globals, typeof(Globals)).Result
            : State.ContinueWithAsync(code, Options).Result;
        return State.ReturnValue;
    }

    public static int Main(string[] args)
    {
        string data = "data", scenes = null;
        var scripts = new System.Collections.Generic.List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scenes") scenes = args[++i];
            else if (args[i] == "--data") data = args[++i];
            else scripts.Add(args[i]);
        }
        Boot(data, scenes);
        foreach (var script in scripts)
        {
            if (!Try(File.ReadAllText(script))) return 1;
            if (EngineHost.QuitRequested) break;
        }
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            if (Try(line) && State.ReturnValue != null) Console.WriteLine(State.ReturnValue);
        }
        EngineHost.Shutdown();   // on quit and at the end of input, as the engine quits
        return 0;
    }

    static bool Try(string code)
    {
        try { Execute(code); return true; }
        catch (Exception e)
        {
            var inner = e is AggregateException a ? a.InnerException : e;
            Console.Error.WriteLine(inner is CompilationErrorException c ? string.Join("\n", c.Diagnostics) : inner.ToString());
            return false;
        }
    }
}
