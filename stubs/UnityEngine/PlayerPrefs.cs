// Stand-in for the Unity engine: PlayerPrefs kept in prefs.txt in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static bool _dirty;

        private static string FilePath
        {
            get { return Path.Combine(Engine.DataDir, "prefs.txt"); }
        }

        // Lines of "type<TAB>key<TAB>value" with \\, \t, \n and \r escaped.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null)
                {
                    return _values;
                }
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath))
                {
                    return _values;
                }
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3)
                    {
                        continue;
                    }
                    string key = Unescape(p[1]), v = Unescape(p[2]);
                    if (p[0] == "i")
                    {
                        _values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    }
                    else if (p[0] == "f")
                    {
                        _values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        _values[key] = v;
                    }
                }
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            if (Values.TryGetValue(key, out v) && v is T)
            {
                return (T)v;
            }
            return defaultValue;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            _dirty = true;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                _dirty = true;
            }
        }

        public static void Save()
        {
            if (!_dirty)
            {
                return;
            }
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Engine.DataDir);
            File.WriteAllText(FilePath, sb.ToString());
            _dirty = false;
        }

        internal static void Reset()
        {
            _values = null;
            _dirty = false;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
