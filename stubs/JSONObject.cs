// Stands in for the JSONObject library (JSONObject, JSONException, namespace JSON_Library); parsing is done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JSON_Library
{
}

public class JSONException : Exception
{
    public JSONException(string message, Exception inner) : base(message, inner)
    {
    }
}

// A JSON value; objects keep their fields in insertion order. Numbers keep their text, so they print back unchanged.
public class JSONObject : IEnumerable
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

    static readonly JsonSerializerOptions quoting = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public bool b;
    string number = "0";

    public JSONObject()
    {
    }

    public JSONObject(Type type)
    {
        this.type = type;
    }

    public JSONObject(Dictionary<string, string> fields) : this(Type.OBJECT)
    {
        foreach (KeyValuePair<string, string> field in fields)
        {
            AddField(field.Key, field.Value);
        }
    }

    // Throws JSONException when the text is not valid JSON.
    public JSONObject(string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Read(doc.RootElement);
            }
        }
        catch (JsonException e)
        {
            throw new JSONException("Invalid JSON: " + e.Message, e);
        }
    }

    JSONObject(JsonElement e)
    {
        Read(e);
    }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                number = e.GetRawText();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
        }
    }

    static JSONObject Number(string text) => new JSONObject(Type.NUMBER) { number = text };

    public float n => float.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
    public int intVal => (int)double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
    public int Count => list.Count;

    public JSONObject this[string name]
    {
        get
        {
            int i = keys.IndexOf(name);
            return i < 0 ? null : list[i];
        }
    }

    public JSONObject this[int index] => list[index];

    public bool HasField(string name) => keys.Contains(name);

    public void AddField(string name, JSONObject value)
    {
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(value);
    }

    public void AddField(string name, int value) => AddField(name, Number(value.ToString(CultureInfo.InvariantCulture)));
    public void AddField(string name, float value) => AddField(name, Number(value.ToString("R", CultureInfo.InvariantCulture)));
    public void AddField(string name, string value) => AddField(name, new JSONObject(Type.STRING) { str = value });

    public void Add(JSONObject value)
    {
        type = Type.ARRAY;
        list.Add(value);
    }

    public void Add(int value) => Add(Number(value.ToString(CultureInfo.InvariantCulture)));

    public IEnumerator GetEnumerator() => list.GetEnumerator();

    public static implicit operator bool(JSONObject o) => (object)o != null;

    /// <summary>
    /// There is no pretty flag here; the library's print can indent its output.
    /// </summary>
    public string print() => ToString();

    // Compact JSON on one line.
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                sb.Append(JsonSerializer.Serialize(str, quoting));
                break;
            case Type.NUMBER:
                sb.Append(number);
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                sb.Append(type == Type.OBJECT ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    if (type == Type.OBJECT)
                    {
                        sb.Append(JsonSerializer.Serialize(keys[i], quoting)).Append(':');
                    }
                    list[i].Print(sb);
                }
                sb.Append(type == Type.OBJECT ? '}' : ']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }
}
