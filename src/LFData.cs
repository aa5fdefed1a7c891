/*
 * Holds one tagged value: kind says which field is valid, and the others stay at their defaults. A
 * table is a list of pairs searched in order, so insertion order is kept and lookups are linear.
 * Implicit conversions build values from C# primitives, and the explicit casts, asDouble and
 * asString read them back. ReadFromJson parses with System.Text.Json through From and then copies
 * the result into this instance. ToJson writes the value back out through the recursive Write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// A JSON value: null, a bool, a number, a string or a table whose pairs keep their order. A
/// missing key reads as null.
/// </summary>
public class LFData : IEnumerable<KeyValuePair<string, LFData>>
{
    private enum Kind { Null, Bool, Long, Double, String, Table }

    private Kind kind;
    private bool boolValue;
    private long longValue;
    private double doubleValue;
    private string stringValue;
    private List<KeyValuePair<string, LFData>> table;

    /// <summary>
    /// Any earlier pairs are dropped, since a new list replaces the old one.
    /// </summary>
    public void MakeTable()
    {
        kind = Kind.Table;
        table = new List<KeyValuePair<string, LFData>>();
    }

    public bool IsTable() => kind == Kind.Table;

    /// <summary>
    /// A table, or null, which becomes a table when a pair is added.
    /// </summary>
    public bool IsTableAble() => kind == Kind.Table || kind == Kind.Null;

    public bool IsString() => kind == Kind.String;

    public void Add(string key, LFData value)
    {
        this[key] = value;
    }

    /// <summary>
    /// A missing key or a non-table gives a new null value that is not stored. So on a table
    /// without "a", data["a"]["b"] = 1 sets "b" on a value that is then discarded.
    /// </summary>
    public LFData this[string key]
    {
        get
        {
            if (kind == Kind.Table)
                foreach (var pair in table)
                    if (pair.Key == key) return pair.Value;
            return new LFData();
        }
        set
        {
            // A null value becomes a table on its first write, while a bool, number or string
            // throws. An existing key is replaced in its old position, and a new key is appended.
            if (kind == Kind.Null) MakeTable();
            if (kind != Kind.Table) throw new InvalidOperationException("LFData is not a table");
            int index = table.FindIndex(p => p.Key == key);
            var pair = new KeyValuePair<string, LFData>(key, value ?? new LFData());
            if (index < 0) table.Add(pair);
            else table[index] = pair;
        }
    }

    public static implicit operator LFData(int value) => new LFData { kind = Kind.Long, longValue = value };
    public static implicit operator LFData(long value) => new LFData { kind = Kind.Long, longValue = value };
    public static implicit operator LFData(double value) => new LFData { kind = Kind.Double, doubleValue = value };
    public static implicit operator LFData(bool value) => new LFData { kind = Kind.Bool, boolValue = value };
    public static implicit operator LFData(string value) => value == null ? new LFData() : new LFData { kind = Kind.String, stringValue = value };

    /// <summary>
    /// Reads through long, so 2.9 gives 2 and "3.5" gives 3. Null, bool and table values throw
    /// InvalidCastException.
    /// </summary>
    public static explicit operator int(LFData data) => (int)data.asLong();
    public static explicit operator double(LFData data) => data.asDoubleStrict();
    /// <summary>
    /// Null gives null. Numbers, bools and tables give their JSON text, so a table comes back as
    /// "{...}".
    /// </summary>
    public static explicit operator string(LFData data) => data.kind == Kind.Null ? null : data.asString();

    private long asLong()
    {
        if (kind == Kind.Long) return longValue;
        return (long)asDoubleStrict();
    }

    private double asDoubleStrict()
    {
        switch (kind)
        {
            case Kind.Long: return longValue;
            case Kind.Double: return doubleValue;
            case Kind.String: return double.Parse(stringValue, CultureInfo.InvariantCulture);
            default: throw new InvalidCastException("LFData is not a number");
        }
    }

    /// <summary>
    /// The number, a numeric string read as one, else 0.
    /// </summary>
    public double asDouble()
    {
        // The lenient reader: "1e3" gives 1000, while "abc", a bool, null or a table give 0.
        if (kind == Kind.String)
            return double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        return kind == Kind.Long || kind == Kind.Double ? asDoubleStrict() : 0;
    }

    /// <summary>
    /// The string, a number or bool as text, a table as JSON, null for null.
    /// </summary>
    public string asString()
    {
        switch (kind)
        {
            case Kind.Null: return null;
            case Kind.String: return stringValue;
            default: return ToJson();
        }
    }

    public string ToJson()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (kind)
        {
            case Kind.Null: sb.Append("null"); break;
            case Kind.Bool: sb.Append(boolValue ? "true" : "false"); break;
            case Kind.Long: sb.Append(longValue.ToString(CultureInfo.InvariantCulture)); break;
            // "R" formats the double so the text parses back to the same value.
            case Kind.Double: sb.Append(doubleValue.ToString("R", CultureInfo.InvariantCulture)); break;
            // Strings and keys go through JsonSerializer, so quotes and control characters are
            // escaped.
            case Kind.String: sb.Append(JsonSerializer.Serialize(stringValue)); break;
            case Kind.Table:
                sb.Append('{');
                for (int i = 0; i < table.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(JsonSerializer.Serialize(table[i].Key)).Append(':');
                    table[i].Value.Write(sb);
                }
                sb.Append('}');
                break;
        }
    }

    /// <summary>
    /// Replaces this value with the JSON text; returns 0, or -1 when the text is not JSON. An
    /// array reads as a table keyed "0", "1", ...
    /// </summary>
    public int ReadFromJson(string json)
    {
        // A null or unparsable text returns -1 and leaves this value unchanged, because fields are
        // copied only after From has finished.
        if (json == null) return -1;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                LFData read = From(doc.RootElement);
                kind = read.kind; boolValue = read.boolValue; longValue = read.longValue;
                doubleValue = read.doubleValue; stringValue = read.stringValue; table = read.table;
            }
            return 0;
        }
        catch (JsonException)
        {
            return -1;
        }
    }

    private static LFData From(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            case JsonValueKind.String: return e.GetString();
            // Whole numbers that fit a long stay Long. Values such as 1.5 or 1e20 become Double.
            case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (LFData)l : e.GetDouble();
            case JsonValueKind.Object:
            {
                var data = new LFData();
                data.MakeTable();
                // If the JSON repeats a key, the indexer keeps the first position and the last
                // value.
                foreach (JsonProperty p in e.EnumerateObject()) data[p.Name] = From(p.Value);
                return data;
            }
            case JsonValueKind.Array:
            {
                var data = new LFData();
                data.MakeTable();
                int i = 0;
                // An array becomes a table keyed by index, so [7,8] writes back through ToJson as
                // {"0":7,"1":8}.
                foreach (JsonElement item in e.EnumerateArray()) data[(i++).ToString()] = From(item);
                return data;
            }
            default: return new LFData();
        }
    }

    public IEnumerator<KeyValuePair<string, LFData>> GetEnumerator()
    {
        // A non-table enumerates as empty.
        return (table ?? new List<KeyValuePair<string, LFData>>()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
