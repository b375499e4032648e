/*
 * Builds the sandbox editor scene by hand: a painter for each team bound to the game manager's red
 * and blue map objects, a red info text, brush price and colour widgets, a map dropdown and a play
 * count field. Boot changes two brushes before booting, so a colour and a 4 x 4 footprint can be
 * checked. Tests paint through pointer events or call the editors' Draw, Erase and limit members
 * directly, then compare layouts through Layout. Saves go through the game manager under the
 * temporary working directory, including a hand-written BinaryFormatter file and a converted
 * legacy save.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SandboxEditorTests : IDisposable
{
    readonly string OldDirectory = Directory.GetCurrentDirectory();
    readonly string Data = TestWorld.TempData();
    /// <summary>
    /// Not readonly, because Boot changes the material of brush 0 and the size of brush 2 in place
    /// before the world is booted with this same array.
    /// </summary>
    SpawnMapBrush[] Brushes = StartWorld.StandardBrushes();
    SpawnMapPainter Red, Blue;
    Text RedInfo, Price;
    Image Swatch;
    Dropdown Maps;
    InputField PlayCount;

    public SandboxEditorTests()
    {
        // Sandbox saves are written relative to the working directory.
        Directory.SetCurrentDirectory(Data);
    }

    public void Dispose() { Directory.SetCurrentDirectory(OldDirectory); }

    /// <summary>
    /// The object stays inactive while the component is added and set up and is activated last, so
    /// the component's startup already sees its fields.
    /// </summary>
    static T Ui<T>(string name, GameObject parent, Action<T> setup) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        var c = go.AddComponent<T>();
        setup(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The cast requires target to be a MonoBehaviour, and the loader is added to the target's own
    /// object.
    /// </summary>
    static GameManagerLoader Load(Component target, string managerProperty, string property)
    {
        var loader = target.gameObject.AddComponent<GameManagerLoader>();
        loader.ManagerPropertyName = managerProperty;
        loader.DependantBehaviour = (MonoBehaviour)target;
        loader.PropertyName = property;
        return loader;
    }

    /// <summary>The sandbox editor scene: a 400 x 400 painter per team over the current editors, info texts and the map choice.</summary>
    void BuildSandbox()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var pixel = new GameObject("Pixel", typeof(RectTransform), typeof(Image), typeof(SpawnMapPainterPixel));
        // With anchor and pivot at the lower left, anchoredPosition is the painter's lower-left
        // corner, so a painter at x covers screen x to x + 400 and y from 100 to 500.
        Func<string, string, float, SpawnMapPainter> painter = (name, editor, x) => Ui<SpawnMapPainter>(name, canvas, p =>
        {
            var rt = (RectTransform)p.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
            rt.sizeDelta = new Vector2(400, 400);
            rt.anchoredPosition = new Vector2(x, 100);
            p.PixelPrefab = pixel;
            // Each painter's EditorObject is taken from the named game manager property, either
            // the current red or the current blue map object.
            Load(p, editor, "EditorObject");
        });
        Red = painter("RedPainter", "CurrentRedMapObject", 100);
        Blue = painter("BluePainter", "CurrentBlueMapObject", 600);
        // This reads GameManager.Instance while the scene is being built, so the manager must
        // already exist when the builder runs.
        RedInfo = Ui<Text>("RedInfo", canvas, t => { t.gameObject.AddComponent<SpawnMapInfo>().EditorObject = GameManager.Instance.CurrentRedMapObject; });
        Price = Ui<Text>("Price", canvas, t => t.gameObject.AddComponent<BrushPriceText>().Brush = Brushes[0]);
        Swatch = Ui<Image>("Swatch", canvas, i => i.gameObject.AddComponent<BrushColor>().Brush = Brushes[0]);
        // The MapDropdown is added inside the listener expression, and its SelectMapIndex receives
        // every value change.
        Maps = Ui<Dropdown>("Maps", canvas, d => d.onValueChanged.AddListener(d.gameObject.AddComponent<MapDropdown>().SelectMapIndex));
        PlayCount = Ui<InputField>("PlayCount", canvas, f =>
        {
            var action = f.gameObject.AddComponent<GameManagerAction>();
            // onEndEdit passes the text, which ConvertToInt turns into an integer for
            // SetupSandboxPlayCount; setting the text alone does not fire onEndEdit, so the test
            // invokes it.
            action.MethodName = "SetupSandboxPlayCount";
            action.ConvertToInt = true;
            f.onEndEdit.AddListener(action.ValueChanged);
        });
    }

    GameManager Boot()
    {
        TestWorld.Clear();
        // The material with a null shader carries only a colour, which is later expected on
        // painted pixels and on the swatch.
        Brushes[0].UnitMaterial = new Material((Shader)null) { color = new Color(0.2f, 0.4f, 0.6f, 1f) };
        Brushes[2].Width = Brushes[2].Height = 4;   // red heavy tank
        TestWorld.OnScene("Sandbox", BuildSandbox);
        var gm = TestWorld.Boot(Data, StartWorld.Init(Brushes));
        EngineHost.Run(0.1f);
        return gm;
    }

    // The painters sit at (100, 100) and (600, 100), 400 px for 80 cells: 5 px a cell.
    static PointerEventData Pointer(float x, float y, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        // Example: (300, 300) lies 200 px from the red painter's corner on each axis, and 200 / 5
        // gives cell 40,40; (800, 300) on the blue painter also gives 40,40.
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y), button = button };
    }

    static string Layout(SpawnMapEditor editor)
    {
        // One entry per unit, "team type x,z", joined by semicolons in the order ToSpawnMap lists
        // them.
        return string.Join(";", editor.ToSpawnMap().Units.Select(u => u.UnitIdent.TeamIdent + " " + u.UnitIdent.UnitType + " " + u.X + "," + u.Z));
    }

    [Fact]
    public void PointerPaintsAndErasesUnitsOnEachTeamsMapWithInfoAndMapChoice()
    {
        var gm = Boot();
        var red = gm.RedSandboxMapEditor;

        Red.SetBrush(Brushes[0]);
        Red.Click(Pointer(300, 300));
        Red.Drag(Pointer(302, 300));   // the same cells: refused
        // (340 - 100) / 5 = 48, so the drag paints a second tank at 48,40.
        Red.Drag(Pointer(340, 300));
        Red.EndDrag(Pointer(340, 300));
        Blue.SetBrush(Brushes[7]);
        Blue.Click(Pointer(800, 300));
        Assert.Equal("TeamRed LightTank 40,40;TeamRed LightTank 48,40", Layout(red));
        Assert.Equal("TeamBlue LightTank 40,40", Layout(gm.BlueSandboxMapEditor));
        Assert.Equal(2, Red.transform.childCount);
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), Red.transform.GetChild(0).GetComponent<Image>().color);

        // A right click erases the unit on that cell instead of painting.
        Red.Click(Pointer(300, 300, PointerEventData.InputButton.Right));
        EngineHost.Run(0.1f);
        Assert.Equal("TeamRed LightTank 48,40", Layout(red));
        Assert.Equal(1, Red.transform.childCount);
        // One light tank remains, so the 500 spent is that brush's cost, which matches the price
        // text.
        Assert.Equal("UNITS ADDED: 1\nMONEY SPENT: 500", RedInfo.text);
        Assert.Equal("COST: 500", Price.text);
        Assert.Equal(0.4f, Swatch.color.g, 3);
        Assert.True(gm.IsReadyToPlay);

        Assert.Equal(14, Maps.options.Count);
        Assert.Equal("Snowy Plain", Maps.options[Maps.value].text);
        // Setting the value fires onValueChanged, so the manager's sandbox map index changes at
        // once.
        Maps.value = 11;
        Assert.Equal("CanyonPassage", gm.MapConfig[gm.SandboxMapIndex].Ident);
        PlayCount.text = "3";
        PlayCount.onEndEdit.Invoke(PlayCount.text);
        Assert.Equal(3, gm.SandboxPlayCount);
    }

    [Fact]
    public void FootprintsStayOnTheMapAndDoNotOverlapAndEraseWhole()
    {
        var gm = Boot();
        var red = gm.RedSandboxMapEditor;
        Red.SetBrush(Brushes[2]);   // 4 x 4

        Red.Click(Pointer(499, 499));            // past the top right corner: clamped to 76, 76
        Red.Click(Pointer(300, 300));
        Red.Click(Pointer(305, 305));            // overlaps the one before
        // Layout lists each footprint's centre: corner 76 plus half of 4 gives 78, and the unit
        // covering cells 38 to 41 is listed as 40. The click at 305, which is cell 41, was refused
        // because it overlaps.
        Assert.Equal("TeamRed HeavyTank 78,78;TeamRed HeavyTank 40,40", Layout(red));
        Assert.Null(red.Draw(Brushes[0], 79, 0));   // hangs over the edge

        red.Erase(41, 41);                       // any cell of the footprint
        // After the erase, the whole 4 x 4 area from 38,38 is empty again and only the corner unit
        // is left.
        Assert.True(red.AreaEmpty(38, 38, 4, 4));
        Assert.Equal(1, red.UnitCount);
    }

    [Fact]
    public void MoneyAndUnitLimitsRefuseWhatDoesNotFit()
    {
        var gm = Boot();
        var red = gm.RedSandboxMapEditor;
        // Light tanks cost 500, so with a limit of 1000 the third Draw is refused.
        red.MoneyLimit = 1000;
        Assert.NotNull(red.Draw(Brushes[0], 0, 0));
        Assert.NotNull(red.Draw(Brushes[0], 10, 0));
        Assert.Null(red.Draw(Brushes[0], 20, 0));
        Assert.Equal(0, red.MoneyLeft);

        // A limit of -1 means no money limit, so the third tank now fits, and the unit limit of 3
        // then refuses a fourth.
        red.MoneyLimit = -1;
        red.UnitLimit = 3;
        Assert.NotNull(red.Draw(Brushes[0], 20, 0));
        Assert.Null(red.Draw(Brushes[0], 30, 0));
        Assert.Equal(0, red.UnitCountLeft);

        // Lowering the limit below the three units already drawn removes none of them; it marks
        // the editor over limit, which blocks readiness even once the blue side has a unit.
        red.UnitLimit = 2;
        Assert.True(red.IsOverLimit);
        gm.BlueSandboxMapEditor.Draw(Brushes[7], 0, 0);
        Assert.False(gm.IsReadyToPlay);
        red.UnitLimit = -1;
        Assert.True(gm.IsReadyToPlay);

        // The no-limit calls set 0, which is no limit to readiness as to Draw.
        red.NoUnitLimit();
        red.NoMoneyLimit();
        Assert.True(gm.IsReadyToPlay);
    }

    [Fact]
    public void SandboxSavesLoadBackTheLayoutOfBothTeams()
    {
        var gm = Boot();
        gm.RedSandboxMapEditor.Draw(Brushes[0], 3, 4);
        gm.RedSandboxMapEditor.Draw(Brushes[2], 10, 10);
        gm.BlueSandboxMapEditor.Draw(Brushes[9], 70, 2);
        string red = Layout(gm.RedSandboxMapEditor), blue = Layout(gm.BlueSandboxMapEditor);

        // The save is written under the working directory set in the constructor.
        gm.SaveSandboxWithName("a");
        gm.RedSandboxMapEditor.Clear();
        gm.BlueSandboxMapEditor.Clear();
        // Loading replaces what both editors hold with the saved layouts, so the cleared editors
        // get back both teams' units.
        gm.LoadSandboxWithName("a");
        Assert.Equal(red, Layout(gm.RedSandboxMapEditor));
        Assert.Equal(blue, Layout(gm.BlueSandboxMapEditor));

        // A name never saved fails to the caller and leaves the editors as they were.
        Assert.ThrowsAny<Exception>(() => gm.LoadSandboxWithName("never"));
        Assert.Equal(red, Layout(gm.RedSandboxMapEditor));
    }

    [Fact]
    public void OlderBinarySavesAndLegacyLayoutsLoad()
    {
        var gm = Boot();
        var save = new SandboxSave { RedMap = new SpawnMap(), BlueMap = new SpawnMap() };
        // Clearing with a size sets each map to 80 x 80 before units are added.
        save.RedMap.Clear(80, 80);
        save.BlueMap.Clear(80, 80);
        save.BlueMap.AddUnit(5, 6, 2, 2, new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.Artillery));
        // LoadSandboxWithName reads the name plus ".save" from the working directory, as the load
        // of "old" below shows.
        using (var file = File.Create("old.save"))
            new BinaryFormatter { Binder = new EngineBuildNames() }.Serialize(file, save);

        gm.LoadSandboxWithName("old");
        Assert.Equal("TeamBlue Artillery 5,6", Layout(gm.BlueSandboxMapEditor));

        var legacy = new SaveGame { Teams = new[] {
            new SaveGameTeam { TeamName = "Blue", Units = new[] { new SaveGameUnit { X = 1, Y = 1, Width = 2, Height = 2, PrefabAssetName = "Prefabs/Blue/Mines/Mine" } } },
            new SaveGameTeam { TeamName = "Red", Units = new[] { new SaveGameUnit { X = 4, Y = 10, Width = 3, Height = 2, PrefabAssetName = "Prefabs/Red/HeavyTank/IS2" } } },
        } };
        var converted = SaveManager.Instance.ConvertLegacySave(legacy);
        var unit = converted.RedMap.Units.Single();
        // Converted positions are footprint centres: X is 4 + 3 / 2 = 5.5, and Z comes from the
        // legacy Y as 10 + 2 / 2 = 11.
        Assert.Equal((UnitType.HeavyTank, GameTeam.TeamRed, 5.5f, 11f), (unit.UnitIdent.UnitType, unit.UnitIdent.TeamIdent, unit.X, unit.Z));
        Assert.Equal(UnitType.LandMine, converted.BlueMap.Units.Single().UnitIdent.UnitType);
        Assert.Equal(50, converted.BlueMap.Width);

        // The converted layout loads into the editors, each unit at its converted cell.
        SaveManager.Instance.SaveSandbox("converted", converted);
        gm.LoadSandboxWithName("converted");
        // On load, the heavy tank brush's 4 x 4 footprint sets the corner: 5.5 - 2 = 3.5, expected
        // as 4, and 11 - 2 = 9.
        Assert.Equal((4, 9, UnitType.HeavyTank), (gm.RedSandboxMapEditor.Units.Single().X, gm.RedSandboxMapEditor.Units.Single().Z, gm.RedSandboxMapEditor.Units.Single().Brush.UnitIdent.UnitType));
        Assert.Equal((1, 1, UnitType.LandMine), (gm.BlueSandboxMapEditor.Units.Single().X, gm.BlueSandboxMapEditor.Units.Single().Z, gm.BlueSandboxMapEditor.Units.Single().Brush.UnitIdent.UnitType));
    }

    /// <summary>Writes the game's types under the name the engine's build gives its script assembly, as its binary saves carry them.</summary>
    sealed class EngineBuildNames : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Only writing goes through this binder; reading a type through it throws.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) { throw new NotSupportedException(); }

        public override void BindToName(Type type, out string assemblyName, out string typeName)
        {
            // A null assembly or type name keeps what the formatter would write by default, so
            // only the game assembly's name is replaced and type names stay as they are.
            assemblyName = type.Assembly == typeof(SandboxSave).Assembly ? "Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null" : null;
            typeName = null;
        }
    }

    [Fact]
    public void AUnitWithoutAnExactBrushTakesTheWildcardBrush()
    {
        var gm = Boot();
        var glocke = StartWorld.Brush(GameTeam.TeamBlue, UnitType.SpecialWeapon, 3000, 3, 3, "Die Glocke");
        var anyTank = StartWorld.Brush(GameTeam.TeamBlue, UnitType.MediumTank);
        var tiger = StartWorld.Brush(GameTeam.TeamBlue, UnitType.MediumTank, 900, 2, 2, "Tiger");
        var map = new SpawnMap();
        map.Clear(80, 80);
        // This ident's name differs from the brush's "Die Glocke" only in case, and it is still
        // expected to match that brush.
        map.AddUnit(10, 10, 3, 3, new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "die glocke"));
        // No brush is named "Panther", so this unit takes the unnamed medium tank brush as its
        // wildcard.
        map.AddUnit(20, 20, 2, 2, new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MediumTank, "Panther"));
        map.AddUnit(30, 30, 2, 2, new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.FighterPlane, "Yak"));   // no brush: left out
        map.AddUnit(40, 40, 2, 2, new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MediumTank, "Tiger"));   // exact, before the wildcard

        var editor = gm.BlueSandboxMapEditor;
        // The editor's units keep the map's order with the unmatched fighter plane left out: the
        // "die glocke" unit, then the Panther, then the Tiger.
        editor.FromSpawnMap(map, new[] { tiger, anyTank, glocke });
        Assert.Same(glocke, editor.Units[0].Brush);
        Assert.Same(anyTank, editor.Units[1].Brush);
        Assert.Same(tiger, editor.Units[2].Brush);
        Assert.Equal(3, editor.Units.Count);
    }
}
