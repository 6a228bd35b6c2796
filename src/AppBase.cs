/*
 * Reads build info once from a text file beside the program, then answers whether it exists, the
 * build number and whether the build is retail, all through the lazily filled BuildInfo
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Application singleton base with the build info shipped in Resources/BuildInfo.txt next to the
/// program, as "key = value" lines (BuildNumber, Retail). Without that file there is no build info.
/// </summary>
public class AppBase<T> : Singleton<T> where T : MonoBehaviour
{
    /// <summary>
    /// A static field of a generic class, so each closed AppBase&lt;T&gt; type keeps its own cache
    /// and reads the file itself.
    /// </summary>
    private static Dictionary<string, string> _buildInfo;

    private static Dictionary<string, string> BuildInfo
    {
        get
        {
            if (_buildInfo == null)
            {
                _buildInfo = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "BuildInfo.txt");
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        // The line is split at the first '=', so values may contain '='. Lines
                        // without one, or starting with one, are skipped, and a repeated key keeps
                        // its last value; e.g. "BuildNumber = 42" gives "42".
                        int separator = line.IndexOf('=');
                        if (separator > 0)
                        {
                            _buildInfo[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                        }
                    }
                }
            }
            return _buildInfo;
        }
    }

    public static bool HasBuildInfo
    {
        get { return BuildInfo.ContainsKey("BuildNumber"); }
    }

    public static string BuildNumber
    {
        get { return HasBuildInfo ? BuildInfo["BuildNumber"] : string.Empty; }
    }

    public static bool IsRetailBuild
    {
        get
        {
            string retail;
            return BuildInfo.TryGetValue("Retail", out retail) && string.Equals(retail, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
