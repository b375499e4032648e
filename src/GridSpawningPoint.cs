/*
 * Spawns one batch of Prefab copies on a rectangular grid laid out in this transform's local
 * space, and draws that grid in the editor. GetSpawningPosition maps a cell index to a world
 * point, and both OnDrawGizmos and GetNewSpawns walk every cell through it, so the drawn markers
 * sit where instances appear. GetNewSpawns sets AlreadySpawned on its first call, so later calls
 * from SpawningPointBase get an empty batch. Each instance is given Team through an
 * IdentTeamAssignment component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridSpawningPoint : SpawningPointBase
{
    public int VerticalCount = 10;
    public int HorizontalCount = 10;
    public float Width = 30.0f;
    public float Depth = 30.0f;
    public float Height = 0;

    public GameTeam Team;
    public GameObject Prefab;
    public Boolean AlreadySpawned;

    /// <summary>
    /// Spreads indices evenly from one edge to the other, ends included: with HorizontalCount 4 and
    /// Width 30, x = 0..3 gives local x 0, 10, 20, 30. A count of 1 puts its single point at the
    /// centre, which also avoids dividing by zero.
    /// </summary>
    private Vector3 GetSpawningPosition(int x, int z)
    {
        float xFactor, zFactor;
        if (HorizontalCount == 1)
            xFactor = 0.5f;
        else
            xFactor = (float)x / (HorizontalCount - 1);

        if (VerticalCount == 1)
            zFactor = 0.5f;
        else
            zFactor = (float)z / (VerticalCount - 1);

        // TransformPoint applies this transform's position, rotation and scale, so the grid starts
        // at the local origin as a corner rather than being centred on it.
        return transform.TransformPoint(new Vector3(Width * xFactor, Height, Depth * zFactor));
    }

    void OnDrawGizmos()
    {
        // Draw rectangle edges
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, 0)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(0, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(Width, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, Depth)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        // Draw rectangle diagonals.
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(Width, 0, 0)), transform.TransformPoint(new Vector3(0, 0, Depth)));

        // Draw positions.
        for (int x = 0; x < HorizontalCount; x++)
            for (int z = 0; z < VerticalCount; z++)
            {
                Vector3 posWorld = GetSpawningPosition(x, z);
                DebugExtension.DrawCircle(posWorld, 1);
            }
    }

    protected override IEnumerable<GameObject> GetNewSpawns()
    {
        if (AlreadySpawned)
            return new List<GameObject>();

        AlreadySpawned = true;

        List<GameObject> newObjects = new List<GameObject>();

        for (int x = 0; x < HorizontalCount; x++)
            for (int z = 0; z < VerticalCount; z++)
            {
                Vector3 posWorld = GetSpawningPosition(x, z);

                GameObject newObject = (GameObject)GameObject.Instantiate(Prefab, posWorld, transform.rotation);

                newObjects.Add(newObject);

                IdentTeamAssignment teamAssignment = newObject.GetComponent<IdentTeamAssignment>();
                if (teamAssignment == null)
                    teamAssignment = newObject.AddComponent<IdentTeamAssignment>();
                teamAssignment.Team = Team;
            }

        return newObjects;

    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
