/*
 * Returns the pre-placed objects once, tagging each active one with Team through an
 * IdentTeamAssignment that is added if missing; every later call returns an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreinstSpawningPoint : SpawningPointBase {
    public GameTeam Team;
    public GameObject[] ObjectList;

    private GameObject[] _ObjectList;

    void Awake() {
        ComponentReference.Init(this);
        // Works on a copy, so clearing it never changes the serialized ObjectList.
        _ObjectList = (GameObject[])ObjectList.Clone();
    }

    protected override IEnumerable<GameObject> GetNewSpawns() {
        if (_ObjectList.Length == 0) return _ObjectList;

        var result = new List<GameObject>();
        foreach (var g in _ObjectList) {
            if (g == null || !g.activeSelf) continue;

            var id = g.GetComponent<IdentTeamAssignment>();
            if (id == null)
                id = g.AddComponent<IdentTeamAssignment>();

            id.Team = Team;
            result.Add(g);
        }

        _ObjectList = new GameObject[0];

        return result;
    }
}
