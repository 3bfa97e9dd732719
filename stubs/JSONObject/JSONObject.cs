// Stands in for the Asset Store "JSONObject" parser: a JSON value as a mutable tree, read and written with System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type;
    /// <summary>Values of an array, or of an object (then keys[k] names list[k]; a key may repeat as in the text).</summary>
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    /// <summary>The unescaped text of a STRING, else null.</summary>
    public string str;
    public double n;
    /// <summary>A NUMBER as a whole number.</summary>
    public long i;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type type)
    {
        this.type = type;
    }

    /// <summary>Parses JSON text; text that is not JSON gives a NULL value, as the plugin never throws on bad input.</summary>
    public JSONObject(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            Read(doc.RootElement);
        }
        catch (JsonException)
        {
        }
    }

    public static JSONObject obj => new JSONObject(Type.OBJECT);

    public static JSONObject Create(string val) => new JSONObject(val);

    public int Count => list.Count;

    public JSONObject GetField(string key)
    {
        var k = keys.IndexOf(key);
        return k < 0 ? null : list[k];
    }

    public void AddField(string key, JSONObject value)
    {
        keys.Add(key);
        list.Add(value);
    }

    public void SetField(string key, JSONObject value)
    {
        var k = keys.IndexOf(key);
        if (k < 0)
        {
            AddField(key, value);
        }
        else
        {
            list[k] = value;
        }
    }

    /// <summary>Lays another object's fields over this one's: fields that are objects on both sides merge, others are replaced or added.</summary>
    public void Merge(JSONObject other)
    {
        for (int k = 0; k < other.Count; k++)
        {
            var mine = GetField(other.keys[k]);
            if (mine != null && mine.type == Type.OBJECT && other.list[k].type == Type.OBJECT)
            {
                mine.Merge(other.list[k]);
            }
            else
            {
                SetField(other.keys[k], other.list[k]);
            }
        }
    }

    public override string ToString()
    {
        using var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
        {
            Write(writer);
        }
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (var p in e.EnumerateObject())
                {
                    AddField(p.Name, Parsed(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (var v in e.EnumerateArray())
                {
                    list.Add(Parsed(v));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = e.GetDouble();
                i = e.TryGetInt64(out var whole) ? whole : (long)n;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
        }
    }

    static JSONObject Parsed(JsonElement e)
    {
        var j = new JSONObject();
        j.Read(e);
        return j;
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int k = 0; k < list.Count; k++)
                {
                    w.WritePropertyName(keys[k]);
                    list[k].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                list.ForEach(v => v.Write(w));
                w.WriteEndArray();
                break;
            case Type.STRING:
                w.WriteStringValue(str);
                break;
            case Type.NUMBER:
                if (n == i)
                {
                    w.WriteNumberValue(i);
                }
                else
                {
                    w.WriteNumberValue(n);
                }
                break;
            case Type.BOOL:
                w.WriteBooleanValue(b);
                break;
            default:
                w.WriteNullValue();
                break;
        }
    }
}
