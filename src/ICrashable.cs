/*
 * Contract for crashed and rammed state, and crashing with or without a ramming object.
 */
using UnityEngine;

public interface ICrashable
{
    bool IsCrashed { get; }

    bool IsRammed { get; }

    void Crash();

    void CrashRam(GameObject ramSource);
}
