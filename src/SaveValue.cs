using System;
using System.Globalization;

/// <summary>
/// One value of a SaveDocument: an int, float, string or bool, or (in subclasses) an object or array.
/// Reading a missing value (null) gives 0, false or null.
/// </summary>
public class SaveValue
{
    private readonly object _value;

    protected SaveValue()
    {
    }

    private SaveValue(object value)
    {
        _value = value;
    }

    internal object Value
    {
        get { return _value; }
    }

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
        if (value == null || value._value == null)
        {
            return 0;
        }
        if (value._value is float)
        {
            return (int)(float)value._value;
        }
        return Convert.ToInt32(value._value, CultureInfo.InvariantCulture);
    }

    public static implicit operator float(SaveValue value)
    {
        return value == null || value._value == null ? 0f : Convert.ToSingle(value._value, CultureInfo.InvariantCulture);
    }

    public static implicit operator string(SaveValue value)
    {
        return value == null || value._value == null ? null : Convert.ToString(value._value, CultureInfo.InvariantCulture);
    }

    public static implicit operator bool(SaveValue value)
    {
        return value != null && value._value != null && Convert.ToBoolean(value._value, CultureInfo.InvariantCulture);
    }
}
