/*
 * Callback notified of a crash, with the ramming object or null by default.
 */
using UnityEngine;

public interface ICrashListener
{
    void OnCrash(GameObject ramSource = null);
}
