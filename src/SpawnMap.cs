/*
 * Serializable layout of unit placements in map cells, together with the map's size in cells;
 * MapSpawningPoint centres it on its position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class SpawnMap
{
    [Serializable()]
    public class Entry
    {
        public SpawnableUnitIdent UnitIdent;
        public float X;
        public float Z;
        public float Width;
        public float Height;
    }

    /// <summary>
    /// Null on a new SpawnMap until Clear runs, so Clear must come before AddUnit.
    /// </summary>
    public List<Entry> Units;

    public float Width;
    public float Height;

    public void Clear(float w, float h)
    {
        Width = w; Height = h;
        Units = new List<Entry>();
    }

    /// <summary>
    /// Empties the units but keeps the current size.
    /// </summary>
    public void Clear()
    {
        Clear(Width, Height);
    }

    public Entry AddUnit(float x, float z, float width, float height, SpawnableUnitIdent ident)
    {
        Entry entry = new Entry();
        entry.X = x;
        entry.Z = z;
        entry.Width = width;
        entry.Height = height;
        entry.UnitIdent = ident;
        AddUnit(entry);

        return entry;
    }

    public void AddUnit(Entry entry)
    {
        Units.Add(entry);
    }

    public void RemoveUnit(Entry entry)
    {
        // Entry does not override Equals, so this removes the first occurrence of that same
        // object.
        Units.Remove(entry);
    }

    public int UnitCount
    {
        get { return Units.Count; }
    }
}
