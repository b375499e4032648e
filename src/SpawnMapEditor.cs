/*
 * Lets units be painted onto a Width by Height grid. Each placed unit is an Entry kept in Units
 * and referenced by every cell its brush footprint covers. Draw checks money, unit count and free
 * area before marking cells, and Erase clears the whole footprint from any one of its cells; both
 * raise events. Start's Clear must run before drawing, since Grid is created there. ToSpawnMap and
 * FromSpawnMap convert between this corner-based layout and a centre-based SpawnMap.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class SpawnMapEditor : MonoBehaviour {
    /// <summary>
    /// X and Z are the lowest-index corner cell of the footprint, not its centre.
    /// </summary>
    public class Entry {
        public SpawnMapBrush Brush;
        public int X;
        public int Z;
    }

    /// <summary>
    /// Used and MapEntry are set and cleared together; every cell covered by one unit holds the
    /// same Entry.
    /// </summary>
    private class GridField {
        public bool Used = false;
        public Entry MapEntry = null;
        public void Draw(Entry mapEntry) {
            Used = true;
            MapEntry = mapEntry;
        }
        public void Erase() {
            Used = false;
            MapEntry = null;
        }
    }

    private GridField GetField(int x, int z) {
        // Returns null outside the grid, and callers treat that as occupied.
        if (x < 0 || x >= Width || z < 0 || z >= Height) {
            return null;
        }

        return Grid[x, z];
    }

    /// <summary>
    /// A footprint hanging over the edge is refused, e.g. x 78 with w 3 on an 80-wide grid reaches
    /// column 80, which is outside; a w or h of 0 or less skips the loops and returns true.
    /// </summary>
    public bool AreaEmpty(int x, int z, int w, int h) {
        for (int X = x; X < x + w; X++) {
            for (int Z = z; Z < z + h; Z++) {
                GridField field = GetField(X, Z);
                if (field == null || field.Used) {
                    return false;
                }
            }
        }

        return true;
    }

    public bool FieldEmpty(int x, int z, SpawnMapBrush brush) {
        return AreaEmpty(x, z, brush.Width, brush.Height);
    }

    public Entry Draw(SpawnMapBrush brush, int x, int z) {
        // Checks run in order: money, then unit count, then free area, and a refusal returns null
        // without raising events. E.g. with a limit of 500 and 450 spent, a brush costing 100
        // makes 550 and is refused.
        if (MoneyLimit > 0 && MoneySpent + brush.Cost > MoneyLimit) {
            return null;
        }
        if (UnitLimit > 0 && UnitCount + 1 > UnitLimit) {
            return null;
        }

        if (!FieldEmpty(x, z, brush)) {
            return null;
        }

        Entry entry = new Entry();
        entry.X = x;
        entry.Z = z;
        entry.Brush = brush;
        // Every cell below was checked by FieldEmpty, so GetField cannot return null here.
        Units.Add(entry);

        for (int X = x; X < x + brush.Width; X++) {
            for (int Z = z; Z < z + brush.Height; Z++) {
                GridField field = GetField(X, Z);
                field.Draw(entry);
            }
        }

        // OnUnitDrawn fires before the general OnUnitChanged.
        OnUnitDrawn.Invoke();
        OnUnitChanged.Invoke();
        return entry;
    }

    public Entry Erase(int x, int z) {
        // Any cell of a footprint removes the whole unit; returns the removed Entry, or null for
        // an empty or out-of-range cell.
        GridField field = GetField(x, z);
        if (field == null || !field.Used) {
            return null;
        }

        Entry mapEntry = field.MapEntry;

        // The footprint size is read from the entry's brush, so it must match the size used when
        // drawing.
        for (int X = mapEntry.X; X < mapEntry.X + mapEntry.Brush.Width; X++) {
            for (int Z = mapEntry.Z; Z < mapEntry.Z + mapEntry.Brush.Height; Z++) {
                GridField clearField = GetField(X, Z);
                clearField.Erase();
            }
        }
        
        Units.Remove(mapEntry);

        OnUnitErased.Invoke();
        OnUnitChanged.Invoke();
        return mapEntry;
    }

    public int Width = 80;
    public int Height = 80;
    /// <summary>
    /// A limit of 0 or less means no limit, and both limits start at -1.
    /// </summary>
    public int MoneyLimit = -1;
    public int UnitLimit = -1;

    public void Clear() {
        Clear(Width, Height);
    }

    public void NoUnitLimit() {
        // 0 counts as no limit, the same as the -1 default.
        UnitLimit = 0;
    }

    public void NoMoneyLimit() {
        MoneyLimit = 0;
    }

    /// <summary>
    /// As for Draw, a limit of 0 or less is no limit.
    /// </summary>
    public bool IsOverLimit {
        get {
            // Draw refuses to pass a positive limit, so this turns true when a limit is set below
            // the current totals.
            return (MoneyLimit > 0 && MoneySpent > MoneyLimit) || (UnitLimit > 0 && UnitCount > UnitLimit);
        }
    }

    /// <summary>
    /// Replaces Units and Grid with new objects and raises OnUnitChanged, but not OnUnitErased.
    /// </summary>
    public void Clear(int w, int h) {
        Width = w;
        Height = h;

        Units = new List<Entry>();
        Grid = new GridField[w, h];
        for (int X = 0; X < w; X++) {
            for (int Z = 0; Z < h; Z++) {
                Grid[X, Z] = new GridField();
            }
        }
        OnUnitChanged.Invoke();
    }

    public int UnitCount {
        get {
            return Units.Count;
        }
    }
    public int MoneySpent {
        // Recomputed on every read by summing brush costs over all units.
        get {
            int result = 0;
            foreach (Entry entry in Units) {
                result += entry.Brush.Cost;
            }

            return result;
        }
    }
    /// <summary>
    /// Gives the limit minus the count, or -1 when no limit is set; MoneyLeft works the same way.
    /// </summary>
    public int UnitCountLeft {
        get {
            if (UnitLimit > 0) {
                return UnitLimit - UnitCount;
            } else {
                return -1;
            }
        }
    }
    public int MoneyLeft {
        get {
            if (MoneyLimit > 0) {
                return MoneyLimit - MoneySpent;
            } else {
                return -1;
            }
        }
    }

    public UnityEvent OnUnitDrawn;
    public UnityEvent OnUnitErased;
    public UnityEvent OnUnitChanged;

    public List<Entry> Units;
    private GridField[,] Grid;

    public SpawnMap ToSpawnMap() {
        SpawnMap result = new SpawnMap();
        result.Clear(Width, Height);
        foreach (Entry entry in Units) {
            // Converts the corner to the footprint centre, e.g. a 2 by 3 brush at (4, 10) becomes
            // (5, 11.5).
            result.AddUnit(entry.X + entry.Brush.Width / 2f, entry.Z + entry.Brush.Height / 2f, entry.Brush.Width, entry.Brush.Height, entry.Brush.UnitIdent);
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the editor from a SpawnMap, matching each unit to a brush by team and type,
    /// preferring a case-insensitive ident match. A unit that no brush matches is left out.
    /// </summary>
    public void FromSpawnMap(SpawnMap map, SpawnMapBrush[] brushes) {
        int w = Mathf.RoundToInt(map.Width);
        int h = Mathf.RoundToInt(map.Height);

        // Clearing rebuilds the grid to the map's size rounded to whole cells, dropping any units
        // already placed.
        Clear(w, h);

        foreach (SpawnMap.Entry entry in map.Units) {
            //find brush for the entry
            bool found = false;
            bool foundIdent = false;
            SpawnMapBrush brush = null;
            foreach (SpawnMapBrush someBrush in brushes) {
                // An exact case-insensitive ident match always takes the brush. An empty ident on
                // either side is a wildcard used only while no exact match has been found, and
                // among equal matches the last brush in the array wins.
                if (entry.UnitIdent.TeamIdent == someBrush.UnitIdent.TeamIdent && entry.UnitIdent.UnitType == someBrush.UnitIdent.UnitType) {
                    if (entry.UnitIdent.UnitIdent.ToLower() == someBrush.UnitIdent.UnitIdent.ToLower()) {
                        found = true;
                        foundIdent = true;
                        brush = someBrush;
                    } else {
                        if (!foundIdent && (entry.UnitIdent.UnitIdent.Length == 0 || someBrush.UnitIdent.UnitIdent.Length == 0)) {
                            //found wildcard;
                            found = true;
                            foundIdent = false;
                            brush = someBrush;
                        }
                    }
                }
            }
            if (!found) continue;

            // Reverses the centre offset from ToSpawnMap, e.g. (5, 11.5) with a 2 by 3 brush gives
            // (4, 10).
            int finalX = Mathf.RoundToInt(entry.X - brush.Width / 2f);
            int finalZ = Mathf.RoundToInt(entry.Z - brush.Height / 2f);

            // Draw's limits, bounds and overlap checks still apply, so a unit that fails them is
            // dropped silently.
            Draw(brush, finalX, finalZ);
        }
    }

    private void StartMap() {
        Clear();
    }
    private void Start() {
        // Builds the grid from the Width and Height set in the Inspector.
        StartMap();    
    }

    private void Awake() {
        // Ensures every event exists so the Invoke calls in Draw, Erase and Clear do not throw
        // when none was assigned in the Inspector; Awake runs before Start's Clear.
        if (OnUnitChanged == null) OnUnitChanged = new UnityEvent();
        if (OnUnitDrawn == null) OnUnitDrawn = new UnityEvent();
        if (OnUnitErased == null) OnUnitErased = new UnityEvent();
    }
}
