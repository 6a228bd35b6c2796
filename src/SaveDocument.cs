/*
 * Turns a tree of SaveObject, SaveArray and plain SaveValue nodes into indented UTF-8 JSON text
 * and back, using System.Text.Json. Write and Read recurse over the tree, mapping objects, arrays,
 * ints, floats, bools, strings and null onto the matching JSON kinds. A new document starts with
 * an empty Root, which FromText replaces only when the root of the text is an object.
 */
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// A save game: a tree of SaveValues under Root, written to and read from JSON text.
/// </summary>
public class SaveDocument
{
    public SaveDocument()
    {
        Root = new SaveObject();
    }

    public SaveObject Root
    {
        get;
        private set;
    }

    public string ToText()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, Root);
            }
            // The writer is disposed first so that it flushes into the stream; reading the stream
            // before that could give incomplete text.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    /// <summary>
    /// Throws a JsonException when the text is not JSON; a root that is not an object gives an empty document.
    /// </summary>
    public static SaveDocument FromText(string text)
    {
        SaveDocument document = new SaveDocument();
        // The whole tree is built inside the using, since JsonElements can't be read once the
        // JsonDocument is disposed.
        using (JsonDocument json = JsonDocument.Parse(text))
        {
            SaveObject root = Read(json.RootElement) as SaveObject;
            if (root != null)
            {
                document.Root = root;
            }
        }
        return document;
    }

    private static void Write(Utf8JsonWriter writer, SaveValue value)
    {
        SaveObject saveObject = value as SaveObject;
        SaveArray saveArray = value as SaveArray;
        if (saveObject != null)
        {
            writer.WriteStartObject();
            foreach (string key in saveObject.Keys)
            {
                writer.WritePropertyName(key);
                Write(writer, saveObject[key]);
            }
            writer.WriteEndObject();
        }
        else if (saveArray != null)
        {
            writer.WriteStartArray();
            for (int i = 0; i < saveArray.Count; ++i)
            {
                Write(writer, saveArray[i]);
            }
            writer.WriteEndArray();
        }
        else if (value == null || value.Value == null)
        {
            // A null node and a node holding no value both become JSON null, which Read turns back
            // into a null node.
            writer.WriteNullValue();
        }
        else if (value.Value is int)
        {
            writer.WriteNumberValue((int)value.Value);
        }
        else if (value.Value is float)
        {
            writer.WriteNumberValue((float)value.Value);
        }
        else if (value.Value is bool)
        {
            writer.WriteBooleanValue((bool)value.Value);
        }
        else
        {
            // Any other value goes through SaveValue's explicit conversion to string.
            writer.WriteStringValue((string)value);
        }
    }

    private static SaveValue Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                SaveObject saveObject = new SaveObject();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    saveObject[property.Name] = Read(property.Value);
                }
                return saveObject;
            case JsonValueKind.Array:
                SaveArray saveArray = new SaveArray();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    saveArray.Add(Read(item));
                }
                return saveArray;
            case JsonValueKind.Number:
                int number;
                // A number that fits an int comes back as an int, and any other number as a float:
                // 42 gives int 42, 2.5 gives float 2.5, and 3000000000, too large for an int,
                // gives a float. A float with a whole value written as 3 also reads back as an
                // int.
                return element.TryGetInt32(out number) ? (SaveValue)number : (SaveValue)element.GetSingle();
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                // JSON null lands here and becomes a null node.
                return null;
        }
    }
}
