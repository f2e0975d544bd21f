// Stand-in for the JSONObject library (global class JSONObject): a JSON tree that parses and prints JSON text.
// Strings are kept as written (escape sequences stay as text and are printed back unchanged), as the callers
// escape and unescape nested JSON themselves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum AbsType { NONE }

    enum Kind { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Kind kind = Kind.NULL;
    string s;
    double num;
    long integer;
    bool isInt;
    bool flag;

    public List<JSONObject> list;
    public List<string> keys;

    public static readonly JSONObject nullJO = new JSONObject();

    public JSONObject() { }

    public JSONObject(string str) : this(str, -2, false, false) { }

    public JSONObject(string str, AbsType maxDepth, bool storeExcessLevels, bool strict) : this(str, -2, storeExcessLevels, strict) { }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict are all ignored here, so the whole text is parsed at
    /// any depth, whereas the library stops at maxDepth and can keep deeper levels as unparsed
    /// text.
    /// </summary>
    public JSONObject(string str, int maxDepth, bool storeExcessLevels, bool strict)
    {
        if (string.IsNullOrWhiteSpace(str)) return;
        try
        {
            int pos = 0;
            JSONObject parsed = Parse(str, ref pos);
            SkipSpace(str, ref pos);
            if (pos < str.Length) throw new FormatException("Unexpected text at " + pos);
            CopyFrom(parsed);
        }
        catch (Exception e)
        {
            Console.WriteLine("JSONObject: improper JSON: " + e.Message);
            CopyFrom(new JSONObject());
        }
    }

    public JSONObject(Dictionary<string, string> dic)
    {
        MakeObject();
        foreach (KeyValuePair<string, string> kvp in dic) AddField(kvp.Key, kvp.Value);
    }

    public JSONObject(JSONObject[] objs)
    {
        MakeArray();
        list.AddRange(objs);
    }

    public static JSONObject CreateStringObject(string val)
    {
        return val == null ? new JSONObject() : new JSONObject { kind = Kind.STRING, s = val };
    }

    static JSONObject Number(double d) { return new JSONObject { kind = Kind.NUMBER, num = d, integer = (long)d }; }
    static JSONObject Number(float v) { return Number(double.Parse(v.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); }
    static JSONObject Number(long l) { return new JSONObject { kind = Kind.NUMBER, num = l, integer = l, isInt = true }; }

    void CopyFrom(JSONObject o)
    {
        kind = o.kind; s = o.s; num = o.num; integer = o.integer; isInt = o.isInt; flag = o.flag; list = o.list; keys = o.keys;
    }

    void MakeObject()
    {
        if (kind == Kind.OBJECT) return;
        kind = Kind.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
    }

    void MakeArray()
    {
        if (kind == Kind.ARRAY) return;
        kind = Kind.ARRAY; list = new List<JSONObject>(); keys = null;
    }

    public string str { get { return kind == Kind.STRING ? s : null; } }
    public float n { get { return (float)num; } }
    public float f { get { return (float)num; } }
    public long i { get { return integer; } }
    public bool b { get { return flag; } }
    public bool IsNull { get { return kind == Kind.NULL; } }
    public int Count { get { return list == null ? -1 : list.Count; } }

    // A form with one field per key: strings as they are, other values as printed JSON.
    public static explicit operator UnityEngine.WWWForm(JSONObject o)
    {
        var form = new UnityEngine.WWWForm();
        if (o != null && o.kind == Kind.OBJECT)
            for (int k = 0; k < o.keys.Count; k++)
                form.AddField(o.keys[k], o.list[k].kind == Kind.STRING ? o.list[k].s : o.list[k].Print(false));
        return form;
    }

    // Present is true, except a JSON false, which callers also cast to read its value.
    public static implicit operator bool(JSONObject o)
    {
        // A parsed JSON false converts to false here, unlike the library, whose cast is true for
        // every non-null object.
        return o != null && (o.kind != Kind.BOOL || o.flag);
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public JSONObject this[string index]
    {
        get { return GetField(index); }
        set { SetField(index, value); }
    }

    public List<JSONObject>.Enumerator GetEnumerator()
    {
        return (list ?? new List<JSONObject>()).GetEnumerator();
    }

    // ----- objects -----

    public bool HasField(string name)
    {
        return kind == Kind.OBJECT && keys.Contains(name);
    }

    public bool HasFields(string[] names)
    {
        foreach (string name in names) if (!HasField(name)) return false;
        return true;
    }

    public JSONObject GetField(string name)
    {
        if (kind != Kind.OBJECT) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public void AddField(string name, JSONObject obj)
    {
        if (kind != Kind.OBJECT && kind != Kind.NULL && kind != Kind.ARRAY) return;
        if (kind == Kind.ARRAY)
        {
            // An array that gets a named field becomes an object, its entries keyed by their index.
            List<JSONObject> old = list;
            MakeObject();
            for (int k = 0; k < old.Count; k++) { keys.Add(k.ToString()); list.Add(old[k]); }
        }
        MakeObject();
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
    public void AddField(string name, bool val) { AddField(name, new JSONObject { kind = Kind.BOOL, flag = val }); }
    public void AddField(string name, int val) { AddField(name, Number(val)); }
    public void AddField(string name, long val) { AddField(name, Number(val)); }
    public void AddField(string name, float val) { AddField(name, Number(val)); }

    public void SetField(string name, JSONObject obj)
    {
        if (HasField(name)) list[keys.IndexOf(name)] = obj ?? new JSONObject();
        else AddField(name, obj);
    }

    public void SetField(string name, string val) { SetField(name, CreateStringObject(val)); }
    public void SetField(string name, bool val) { SetField(name, new JSONObject { kind = Kind.BOOL, flag = val }); }
    public void SetField(string name, int val) { SetField(name, Number(val)); }
    public void SetField(string name, long val) { SetField(name, Number(val)); }
    public void SetField(string name, float val) { SetField(name, Number(val)); }

    public void RemoveField(string name)
    {
        if (kind != Kind.OBJECT) return;
        int index = keys.IndexOf(name);
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    // ----- arrays -----

    public void Add(JSONObject obj)
    {
        if (kind != Kind.ARRAY && kind != Kind.NULL) return;
        MakeArray();
        list.Add(obj ?? new JSONObject());
    }

    public void Add(string val) { Add(CreateStringObject(val)); }

    /// <summary>Strings, numbers and booleans of an object, as text; nested objects and arrays are left out.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (kind != Kind.OBJECT) return null;
        Dictionary<string, string> result = new Dictionary<string, string>();
        for (int k = 0; k < list.Count; k++)
        {
            JSONObject v = list[k];
            if (v.kind == Kind.STRING) result[keys[k]] = v.s;
            else if (v.kind == Kind.NUMBER) result[keys[k]] = v.NumberText();
            else if (v.kind == Kind.BOOL) result[keys[k]] = v.flag ? "true" : "false";
        }
        return result;
    }

    // ----- printing -----

    public string Print(bool pretty = false)
    {
        StringBuilder sb = new StringBuilder();
        Write(sb, pretty, 0, false);
        return sb.ToString();
    }

    /// <summary>Compact form with every object's keys in ordinal order, so a receiver can rebuild the same text.</summary>
    public string PrintHash()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb, false, 0, true);
        return sb.ToString();
    }

    public override string ToString() { return Print(); }

    string NumberText()
    {
        if (isInt) return integer.ToString(CultureInfo.InvariantCulture);
        if (double.IsNaN(num) || double.IsInfinity(num)) return "null";
        return num.ToString("R", CultureInfo.InvariantCulture);
    }

    void Write(StringBuilder sb, bool pretty, int depth, bool sorted)
    {
        switch (kind)
        {
            case Kind.STRING: sb.Append('"').Append(s).Append('"'); break;
            case Kind.NUMBER: sb.Append(NumberText()); break;
            case Kind.BOOL: sb.Append(flag ? "true" : "false"); break;
            case Kind.NULL: sb.Append("null"); break;
            case Kind.ARRAY:
            case Kind.OBJECT:
                bool isObj = kind == Kind.OBJECT;
                List<int> order = new List<int>();
                for (int k = 0; k < list.Count; k++) order.Add(k);
                if (isObj && sorted) order.Sort((x, y) => string.CompareOrdinal(keys[x], keys[y]));
                sb.Append(isObj ? '{' : '[');
                for (int k = 0; k < order.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    if (pretty) sb.Append('\n').Append('\t', depth + 1);
                    if (isObj) sb.Append('"').Append(keys[order[k]]).Append(pretty ? "\" : " : "\":");
                    list[order[k]].Write(sb, pretty, depth + 1, sorted);
                }
                if (pretty && order.Count > 0) sb.Append('\n').Append('\t', depth);
                sb.Append(isObj ? '}' : ']');
                break;
        }
    }

    // ----- parsing -----

    static void SkipSpace(string t, ref int pos)
    {
        while (pos < t.Length && char.IsWhiteSpace(t[pos])) pos++;
    }

    static string RawString(string t, ref int pos)
    {
        int start = ++pos;
        while (pos < t.Length && t[pos] != '"') pos += t[pos] == '\\' ? 2 : 1;
        if (pos >= t.Length) throw new FormatException("Unterminated string");
        return t.Substring(start, pos++ - start);
    }

    static void Expect(string t, ref int pos, char c)
    {
        SkipSpace(t, ref pos);
        if (pos >= t.Length || t[pos] != c) throw new FormatException("Expected '" + c + "' at " + pos);
        pos++;
    }

    static JSONObject Parse(string t, ref int pos)
    {
        SkipSpace(t, ref pos);
        if (pos >= t.Length) throw new FormatException("Unexpected end");
        char c = t[pos];
        if (c == '{' || c == '[')
        {
            JSONObject o = new JSONObject();
            bool isObj = c == '{';
            char close = isObj ? '}' : ']';
            if (isObj) o.MakeObject(); else o.MakeArray();
            pos++;
            SkipSpace(t, ref pos);
            if (pos < t.Length && t[pos] == close) { pos++; return o; }
            while (true)
            {
                if (isObj)
                {
                    SkipSpace(t, ref pos);
                    if (pos >= t.Length || t[pos] != '"') throw new FormatException("Expected a key at " + pos);
                    o.keys.Add(RawString(t, ref pos));
                    Expect(t, ref pos, ':');
                }
                o.list.Add(Parse(t, ref pos));
                SkipSpace(t, ref pos);
                if (pos < t.Length && t[pos] == ',') { pos++; continue; }
                Expect(t, ref pos, close);
                return o;
            }
        }
        if (c == '"') return CreateStringObject(RawString(t, ref pos));
        int begin = pos;
        while (pos < t.Length && "{}[],:\"".IndexOf(t[pos]) < 0 && !char.IsWhiteSpace(t[pos])) pos++;
        string word = t.Substring(begin, pos - begin);
        switch (word)
        {
            case "true": return new JSONObject { kind = Kind.BOOL, flag = true };
            case "false": return new JSONObject { kind = Kind.BOOL, flag = false };
            case "null": return new JSONObject();
        }
        long l;
        if (long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return Number(l);
        double d;
        if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return Number(d);
        throw new FormatException("Unexpected value '" + word + "' at " + begin);
    }
}
