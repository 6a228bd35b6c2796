// Stands in for NGUI's Localization: one language, English, read from `key = value` lines of Resources/English.txt
// next to the program; a missing key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;

public class Localization
{
    private static Localization _instance;

    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    public static Localization instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Localization(Path.Combine(AppContext.BaseDirectory, "Resources", "English.txt"));
            }
            return _instance;
        }
    }

    public string currentLanguage { get { return "English"; } }

    private Localization(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && !line.StartsWith("//"))
            {
                // As NGUI's reader does, a written \n stands for a line break.
                _values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    public static string Localize(string key)
    {
        return instance.Get(key);
    }

    public string Get(string key)
    {
        string value;
        return key != null && _values.TryGetValue(key, out value) ? value : key;
    }
}
