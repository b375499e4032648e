/*
 * Describes the legacy sandbox save, teams of unit rectangles with colour, prefab asset name and
 * cost, which SaveManager.ConvertLegacySave turns into spawn maps. SaveGameColor copies Unity
 * Color channels to and from floats.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable()]
public class SaveGameColor
{
    public float R; public float G; public float B; public float A;
    public SaveGameColor() { }

    public Color ToUnityColor()
    {
        return new Color(R, G, B, A);
    }

    static public SaveGameColor FromUnityColor(Color color)
    {
        return new SaveGameColor() { R = color.r, G = color.g, B = color.b, A = color.a };
    }
}

[Serializable()]
public class SaveGameUnit
{
    /// <summary>
    /// ConvertLegacySaveUnit uses X + Width/2 and Y + Height/2 as the map entry's X and Z.
    /// </summary>
    public int X; public int Y; public int Width; public int Height;
    public SaveGameColor Color;
    public String PrefabAssetName;
    public int Cost;

    public SaveGameUnit() { }
}

[Serializable()]
public class SaveGameTeam
{
    public String TeamName;
    public SaveGameUnit[] Units;

    public SaveGameTeam() { }
}

[Serializable()]
public class SaveGame
{
    public SaveGameTeam[] Teams;

    public SaveGame() { }
}
