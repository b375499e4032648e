using UnityEngine;

/// <summary>
/// Required by the officer car's brain (added with it); it has no members.
/// </summary>
public class TargetFinder : MonoBehaviour
{
}
