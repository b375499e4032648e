/*
 * Reads and writes the game's save files as UTF-8 XML through XmlSerializer. Each kind of save has
 * its own extension appended to the given name: .save for sandbox maps, .progress and .options.
 * Save methods log errors as warnings and return, and the progress and options loaders return null
 * on failure. LoadSandbox first tries the older binary format, limited to allowed types by
 * LegacySaveBinder, and then XML. Legacy SaveGame data can be converted into SandboxSave maps, and
 * the static Instance property finds or creates the hosting GameObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using UnityEngine;
using System.Text.RegularExpressions;

public class SaveManager : MonoBehaviour {
    string _Path = null;

    /// <summary>
    /// Chosen once and cached: Application.dataPath when an Extra folder exists inside it,
    /// otherwise Application.persistentDataPath.
    /// </summary>
    public string Path {
        get 
        {
            if (_Path == null) 
            {
                var path2 = Application.dataPath + "/Extra";
                if (Directory.Exists(path2))
                     _Path = Application.dataPath;
                else _Path = Application.persistentDataPath;
            }
            return _Path; 
        }
    }

    #region static GameObject CreateSaveManager()
    static GameObject CreateSaveManager()
    {
        GameObject _SaveGameManager = new GameObject();
        _SaveGameManager.name = "SaveManager";
        _SaveGameManager.AddComponent<SaveManager>();
        return _SaveGameManager;
    }
    #endregion

    #region public static GameObject InstanceObject

    static GameObject _Instance = null;
    /// <summary>
    /// Cached after the first lookup, which searches the scene for an object named SaveGameManager
    /// and creates one through CreateSaveManager if none exists. A destroyed Unity object compares
    /// equal to null, so the lookup repeats after destruction.
    /// </summary>
    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("SaveGameManager");
                if (_Instance == null)
                    _Instance = CreateSaveManager();
            }

            return _Instance;
        }
    }
    #endregion

    #region public static Instance
    public static SaveManager Instance
    {
        get
        {
            // Fetched on every access; an object found by name without a SaveManager component
            // yields null.
            return InstanceObject.GetComponent<SaveManager>();
        }
    }
    #endregion
	
	#region Sandbox map conversion

    private SpawnMap.Entry ConvertLegacySaveUnit(String teamName, SaveGameUnit legacySaveUnit) {
        SpawnMap.Entry entry = new SpawnMap.Entry();

        // Adds half the width and height to the legacy X and Y: X 4 with Width 3 gives 5.5.
        // Dividing by 2.0f keeps the half for odd sizes, which integer division would drop.
        entry.X = legacySaveUnit.X + legacySaveUnit.Width / 2.0f;
        entry.Z = legacySaveUnit.Y + legacySaveUnit.Height / 2.0f;

        // The two-argument constructor leaves the name string empty rather than null, and
        // SpawnableUnitIdent equality tells those apart. Team and type are replaced below: only a
        // team named exactly Red becomes red, and any other name becomes blue.
        entry.UnitIdent = new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.LandMine);


        // Team
        if (teamName == "Red")
            entry.UnitIdent.TeamIdent = GameTeam.TeamRed;
        else
            entry.UnitIdent.TeamIdent = GameTeam.TeamBlue;

        // Type
		Regex rx = new Regex(@"Prefabs/(Red|Blue)/(?<UnitType>\w*)/(\w*)");

        // The named group captures the folder after Prefabs/Red/ or Prefabs/Blue/, so
        // Prefabs/Red/HeavyTank/Unit gives HeavyTank. Without a match the group value is empty.
        String prefabName = rx.Match(legacySaveUnit.PrefabAssetName).Groups["UnitType"].Value;
        
        // Unlisted folder names, including the empty value from a failed match, become LandMine.
        if (prefabName == "AntiTank")
            entry.UnitIdent.UnitType = UnitType.AntiTank;
        else if (prefabName == "Artillery")
            entry.UnitIdent.UnitType = UnitType.Artillery;
        else if (prefabName == "HeavyTank")
            entry.UnitIdent.UnitType = UnitType.HeavyTank;
        else if (prefabName == "MediumTank")
            entry.UnitIdent.UnitType = UnitType.MediumTank;
        else if (prefabName == "LightTank")
            entry.UnitIdent.UnitType = UnitType.LightTank;
        else
            entry.UnitIdent.UnitType = UnitType.LandMine;
        

        return entry;
    }

    /// <summary>
    /// Each team becomes its own 50 by 50 map with one entry per legacy unit, in legacy order.
    /// </summary>
    private SpawnMap ConvertLegacySaveTeam(SaveGameTeam legacySaveTeam) {
        SpawnMap map = new SpawnMap();

        map.Clear(50, 50);

        foreach (SaveGameUnit legacySaveUnit in legacySaveTeam.Units)
        {
            SpawnMap.Entry entry = ConvertLegacySaveUnit(legacySaveTeam.TeamName, legacySaveUnit);
            map.AddUnit(entry);
        }

        return map;
    }

    public SandboxSave ConvertLegacySave(SaveGame legacySave) {
        SandboxSave save = new SandboxSave();

        SaveGameTeam redTeam, blueTeam;

        // Needs at least two teams. Only Teams[0] is checked; when it is not named Red the roles
        // swap, and any third team is ignored.
        if (legacySave.Teams[0].TeamName == "Red")
        {
            redTeam = legacySave.Teams[0];
            blueTeam = legacySave.Teams[1];
        }
        else
        {
            redTeam = legacySave.Teams[1];
            blueTeam = legacySave.Teams[0];
        }

        save.RedMap = ConvertLegacySaveTeam(redTeam);
        save.BlueMap = ConvertLegacySaveTeam(blueTeam);

        return save;
    }

	#endregion

    /* Restricts the old binary format to the save's own data types */
    private sealed class LegacySaveBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves each type named in the stream from its type and assembly names. An unresolvable
        /// or disallowed type throws, which stops the deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type '" + typeName + "' is not allowed in a save.");
            return type;
        }

        /// <summary>
        /// Arrays are judged by their element type. Generic types pass only as List&lt;T&gt; with
        /// allowed arguments, and other types only when primitive, string, or declared in
        /// SandboxSave's assembly: int[] passes, Dictionary&lt;string, int&gt; fails.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());

            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                    return false;
                foreach (Type argument in type.GetGenericArguments())
                    if (!IsAllowed(argument))
                        return false;
                return true;
            }

            return type.Assembly == typeof(SandboxSave).Assembly || type.IsPrimitive || type == typeof(string);
        }
    }

    private XmlReader CreateXmlReader(TextReader reader)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver, the reader does not fetch external resources, such as external DTDs or
        // entities, that the XML refers to.
        settings.XmlResolver = null;
        return XmlReader.Create(reader, settings);
    }

    public XmlSerializer GetSerializer(Type type)
    {
        XmlSerializer xs = new XmlSerializer(type);
		return xs;
    }

    /// <summary>
    /// Overwrites saveName.save with XML. Any failure, such as a missing folder, is only logged as
    /// a warning and the caller is not told.
    /// </summary>
    public void SaveSandbox(String saveName, SandboxSave sandboxSave)
    {
        StreamWriter writer = null;

        try
        {
            writer = GetFileWriter(saveName + ".save");

            XmlSerializer xs = GetSerializer(typeof(SandboxSave));
            xs.Serialize(writer, sandboxSave);
        }
        catch (Exception e)
        {
			Debug.LogWarning(e.Message);
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// Returns the old binary save when that deserializes, otherwise the XML one. Errors from the
    /// XML step, such as a missing file or malformed XML, are not caught here and reach the caller.
    /// </summary>
    public SandboxSave LoadSandbox(String saveName)
    {
        StreamReader reader = null;

        try
        {
			/* Try to load old binary format */
            SandboxSave sandboxSave; 
            FileStream myFileStream = null;
            
            try 
            {
                myFileStream = File.Open(saveName + ".save", FileMode.Open);
                BinaryFormatter myBinaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                myBinaryFormatter.Binder = new LegacySaveBinder();
                sandboxSave = (SandboxSave)myBinaryFormatter.Deserialize(myFileStream);
            } 
			catch (Exception) 
			{
				// A failure above, whether a missing file, a non-binary file, a type
				// LegacySaveBinder refuses or a result that is not a SandboxSave, falls through to
				// the XML reader.
				sandboxSave = null;
			}
            finally
            {
                // The binary stream is closed before the same file is reopened as text.
                if (myFileStream != null)
                    myFileStream.Close();
            }
			
			if (sandboxSave == null) 
			{
				/* Load new XML format */
	            reader = GetFileReader(saveName + ".save");
	                
	            XmlSerializer xs = GetSerializer(typeof(SandboxSave));
	            sandboxSave = (SandboxSave)xs.Deserialize(CreateXmlReader(reader));
			}
			
			return sandboxSave;
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }

    /// <summary>
    /// Works like SaveSandbox, but writes ProgressSave XML to saveName.progress.
    /// </summary>
    public void SaveProgress(String saveName, ProgressSave progressSave)
    {
        StreamWriter writer = null;

        try
        {
            writer = GetFileWriter(saveName + ".progress");
                
            XmlSerializer xs = GetSerializer(typeof(ProgressSave));
            xs.Serialize(writer, progressSave);
        }
        catch (Exception e)
        {
			Debug.LogWarning(e.Message);
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }
	
    private StreamReader GetFileReader(String filename)
    {
        // Reads as UTF-8 with byte-order-mark detection turned off.
        return new StreamReader(filename, Encoding.GetEncoding("UTF-8"), false);
    }
	
    private StreamWriter GetFileWriter(String filename)
    {
        // append is false, so an existing file is truncated and replaced.
        return new StreamWriter(filename, false, Encoding.GetEncoding("UTF-8"));
    }

    /// <summary>
    /// A missing file returns null without logging; any other error is logged and also returns
    /// null.
    /// </summary>
    public ProgressSave LoadProgress(String saveName)
    {
        StreamReader reader = null;

        try
        {
            reader = GetFileReader(saveName + ".progress"); 
               
            XmlSerializer xs = GetSerializer(typeof(ProgressSave));
            return (ProgressSave)xs.Deserialize(CreateXmlReader(reader));
        }
        catch (FileNotFoundException)
        {
            return null;
        }
        catch (Exception e)
        {
			Debug.LogWarning(e.Message);
            return null;
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }
	
    /// <summary>
    /// Works like SaveSandbox, for OptionsSave and the .options extension.
    /// </summary>
    public void SaveOptions(String saveName, OptionsSave optionsSave)
    {
        StreamWriter writer = null;

        try
        {
            writer = GetFileWriter(saveName + ".options");
                
            XmlSerializer xs = GetSerializer(typeof(OptionsSave));
            xs.Serialize(writer, optionsSave);
        }
        catch (Exception e)
        {
			Debug.LogWarning(e.Message);
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// Same null-returning contract as LoadProgress, for the .options file.
    /// </summary>
    public OptionsSave LoadOptions(String saveName)
    {
        StreamReader reader = null;

        try
        {
            reader = GetFileReader(saveName + ".options"); 
                
            XmlSerializer xs = GetSerializer(typeof(OptionsSave));
            return (OptionsSave)xs.Deserialize(CreateXmlReader(reader));
        }
        catch (FileNotFoundException)
        {
            return null;
        }
        catch (Exception e)
        {
			Debug.LogWarning(e.Message);
            return null;
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }
}
