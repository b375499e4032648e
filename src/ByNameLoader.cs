/*
 * Injects the active scene object named ObjectName; if none is found, Reload fails.
 */
using System;
using UnityEngine;

public class ByNameLoader : LoaderBase
{
    public String ObjectName;

    public ByNameLoader() : base() { }

    protected override object GetValue()
    {
        return GameObject.Find(ObjectName);
    }
}
