using System.Collections.Generic;

/// <summary>
/// Named values of a SaveDocument. A missing name reads as null; setting null removes the name.
/// </summary>
public class SaveObject : SaveValue
{
    private readonly Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();

    public SaveValue this[string key]
    {
        get
        {
            SaveValue value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
        set
        {
            if (value == null)
            {
                _values.Remove(key);
            }
            else
            {
                _values[key] = value;
            }
        }
    }

    internal IEnumerable<string> Keys
    {
        get { return _values.Keys; }
    }

    public bool ContainsKey(string key)
    {
        return _values.ContainsKey(key);
    }
}
