/*
 * Holds the items of a JSON array of a SaveDocument, in the order they were added.
 */
using System.Collections.Generic;

/// <summary>
/// Ordered values of a SaveDocument.
/// </summary>
public class SaveArray : SaveValue
{
    private readonly List<SaveValue> _items = new List<SaveValue>();

    public int Count
    {
        get { return _items.Count; }
    }

    public SaveValue this[int index]
    {
        get { return _items[index]; }
    }

    public void Add(SaveValue value)
    {
        // Null items are kept; SaveDocument writes them as JSON null.
        _items.Add(value);
    }
}
