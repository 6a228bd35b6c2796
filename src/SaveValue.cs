using System;
using System.Globalization;

/// <summary>
/// One value of a SaveDocument: an int, float, string or bool, or (in subclasses) an object or array.
/// Reading a missing value (null) gives 0, false or null.
/// </summary>
public class SaveValue
{
    protected SaveValue()
    {
    }

    private SaveValue(object value)
    {
        Value = value;
    }

    internal object Value { get; }

    public static implicit operator SaveValue(int value)
    {
        return new SaveValue(value);
    }

    public static implicit operator SaveValue(float value)
    {
        return new SaveValue(value);
    }

    public static implicit operator SaveValue(string value)
    {
        return value == null ? null : new SaveValue(value);
    }

    public static implicit operator SaveValue(bool value)
    {
        return new SaveValue(value);
    }

    /// <summary>
    /// A fraction is cut off, e.g. 12.7 gives 12.
    /// </summary>
    public static implicit operator int(SaveValue value)
    {
        if (value == null || value.Value == null)
        {
            return 0;
        }
        if (value.Value is float)
        {
            return (int)(float)value.Value;
        }
        return Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
    }

    public static implicit operator float(SaveValue value)
    {
        return value == null || value.Value == null ? 0f : Convert.ToSingle(value.Value, CultureInfo.InvariantCulture);
    }

    public static implicit operator string(SaveValue value)
    {
        return value == null || value.Value == null ? null : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
    }

    public static implicit operator bool(SaveValue value)
    {
        return value != null && value.Value != null && Convert.ToBoolean(value.Value, CultureInfo.InvariantCulture);
    }
}
