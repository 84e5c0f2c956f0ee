// Stand-in for the SimpleJSON library (not served by a package registry): a small working JSON
// parser and writer with the members the game's scripts use. A missing key reads as a node that
// equals null and converts to 0 or an empty value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return string.Empty; } set { } }
        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }

        public virtual int AsInt
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0; }
        }
        public virtual bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value) && Value != "0"; }
        }
        public JSONObject AsObject { get { return this as JSONObject; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static JSONNode Parse(string text)
        {
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            return node;
        }

        /// <summary>
        /// Only string, int and bool conversions exist here. The SimpleJSON library also converts
        /// to and from double, float and long.
        /// </summary>
        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
        public static implicit operator string(JSONNode d) { return (d == null || d is JSONLazyCreator || d is JSONNull) ? null : d.Value; }
        public static implicit operator JSONNode(int n) { return new JSONNumber(n); }
        public static implicit operator int(JSONNode d) { return d == null ? 0 : d.AsInt; }
        public static implicit operator JSONNode(bool b) { return new JSONBool(b); }
        public static implicit operator bool(JSONNode d) { return d != null && d.AsBool; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a is JSONNull || a is JSONLazyCreator;
            bool bNull = b == null || b is JSONNull || b is JSONLazyCreator;
            return aNull && bNull;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        static void SkipWhite(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipWhite(s, ref pos);
            if (pos >= s.Length) return null;
            char c = s[pos];
            if (c == '{')
            {
                JSONObject obj = new JSONObject();
                pos++;
                SkipWhite(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (pos < s.Length)
                {
                    SkipWhite(s, ref pos);
                    string key = ParseString(s, ref pos);
                    SkipWhite(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipWhite(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    break;
                }
                return obj;
            }
            if (c == '[')
            {
                JSONArray arr = new JSONArray();
                pos++;
                SkipWhite(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
                while (pos < s.Length)
                {
                    arr.Add(ParseValue(s, ref pos));
                    SkipWhite(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    break;
                }
                return arr;
            }
            if (c == '"') return new JSONString(ParseString(s, ref pos));
            int start = pos;
            while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string token = s.Substring(start, pos - start);
            switch (token)
            {
                case "true": return new JSONBool(true);
                case "false": return new JSONBool(false);
                case "null": return new JSONNull();
            }
            double d;
            // An unquoted token that is neither true, false, null nor a number throws here. The
            // SimpleJSON library instead keeps such a token as a string.
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("JSON: unexpected '" + token + "' at " + start);
            return new JSONNumber(d);
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c) throw new FormatException("JSON: expected '" + c + "' at " + pos);
            pos++;
        }

        static string ParseString(string s, ref int pos)
        {
            Expect(s, ref pos, '"');
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber)); pos += 4; break;
                    default: sb.Append(e); break;
                }
            }
            Expect(s, ref pos, '"');
            return sb.ToString();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> mItems = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key)
        {
            for (int i = 0; i < mItems.Count; i++)
                if (mItems[i].Key == key) return i;
            return -1;
        }

        public override JSONNode this[string key]
        {
            get { int i = IndexOf(key); return i >= 0 ? mItems[i].Value : new JSONLazyCreator(this, key); }
            set { Add(key, value); }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mItems.Count ? mItems[index].Value : new JSONLazyCreator(this, null); }
            set { if (index >= 0 && index < mItems.Count) mItems[index] = new KeyValuePair<string, JSONNode>(mItems[index].Key, value); }
        }
        public override int Count { get { return mItems.Count; } }

        public override void Add(string key, JSONNode item)
        {
            if (ReferenceEquals(item, null)) item = new JSONNull();
            if (key == null) key = Guid.NewGuid().ToString();
            int i = IndexOf(key);
            if (i >= 0) mItems[i] = new KeyValuePair<string, JSONNode>(key, item);
            else mItems.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < mItems.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, mItems[i].Key);
                sb.Append(':');
                mItems[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> mItems = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mItems.Count ? mItems[index] : new JSONLazyCreator(this, null); }
            set { if (index >= 0 && index < mItems.Count) mItems[index] = value; else mItems.Add(value); }
        }
        public override JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { mItems.Add(value); } }
        public override int Count { get { return mItems.Count; } }
        public override void Add(string key, JSONNode item) { mItems.Add(ReferenceEquals(item, null) ? new JSONNull() : item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mItems.Count; i++)
            {
                if (i > 0) sb.Append(',');
                mItems[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        string mData;
        public JSONString(string data) { mData = data; }
        public override string Value { get { return mData; } set { mData = value; } }
        internal override void Write(StringBuilder sb) { WriteString(sb, mData); }
    }

    public class JSONNumber : JSONNode
    {
        double mData;
        public JSONNumber(double data) { mData = data; }
        public override string Value
        {
            get { return mData.ToString(CultureInfo.InvariantCulture); }
            set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out mData); }
        }
        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONBool : JSONNode
    {
        bool mData;
        public JSONBool(bool data) { mData = data; }
        public override string Value { get { return mData ? "true" : "false"; } set { bool.TryParse(value, out mData); } }
        public override bool AsBool { get { return mData; } }
        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONNull : JSONNode
    {
        public override string Value { get { return "null"; } set { } }
        public override int AsInt { get { return 0; } }
        public override bool AsBool { get { return false; } }
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    // A key that is not there: equals null, reads as 0 or empty; setting through it adds it to its parent.
    internal class JSONLazyCreator : JSONNode
    {
        readonly JSONNode mParent;
        readonly string mKey;
        public JSONLazyCreator(JSONNode parent, string key) { mParent = parent; mKey = key; }
        public override string Value { get { return string.Empty; } set { mParent.Add(mKey, new JSONString(value)); } }
        public override int AsInt { get { return 0; } }
        public override bool AsBool { get { return false; } }
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }
}
