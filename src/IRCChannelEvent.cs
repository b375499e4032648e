/*
 * A serializable UnityEvent carrying one string, so its handlers can be wired in the Unity
 * inspector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

[Serializable]
public class IRCChannelEvent : UnityEvent<string>
{
}
