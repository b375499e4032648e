/*
 * Exposes a fixed version name and a version number read from the executing assembly's version and
 * cached.
 */
using System;
using System.Reflection;

public class GameVersion
{
    public static String VersionName = "pre-alpha";
    public static String _VersionName;

    private GameVersion()
    {
    }

    public static String VersionNumber
    {
        get
        {
            // Read only on first access; since the field is public, a value set beforehand
            // replaces the assembly version.
            if (_VersionName == null)
            {
                _VersionName = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            return _VersionName;
        }
    }
}
