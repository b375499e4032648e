using System;
using UnityEngine;
using DigitalRuby.SoundManagerNamespace;

public class PlayEffectAction : MonoBehaviour
{
    public AudioClip clip;

	/// <summary>
	/// Meant for UI events; plays the clip through the shared AudioManager.
	/// </summary>
	public void Action()
    {
        AudioManager.Instance.PlayClip(clip);
    }
}
