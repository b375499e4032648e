/*
 * Holds the records SaveManager serializes: music and effects volumes, game progress, and the
 * sandbox's red and blue spawn maps. XmlSerializer uses the parameterless constructors to create
 * them when loading.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable()]
public class OptionsSave
{
	public float MusicVolume;
	public float EffectsVolume;
	
	public OptionsSave(){ }
	public OptionsSave(float musicVolume, float effectsVolume)
    {
        this.MusicVolume = musicVolume;
        this.EffectsVolume = effectsVolume;
    }
}

[System.Serializable()]
public class ProgressSave
{
	public GameProgress GameProgress;
	
	public ProgressSave() { }
    public ProgressSave(GameProgress gameProgress)
    {
		this.GameProgress = gameProgress;
    }
}

[System.Serializable()]
public class SandboxSave
{
	public SpawnMap RedMap;
	public SpawnMap BlueMap;
	
	public SandboxSave() { }
}
