// Stand-in for the SimpleJSON library (not its code): a JSON tree (JSONNode, JSONClass, JSONArray, JSONData),
// a parser (JSON.Parse) and a writer (ToString) with the members the game calls.
// A key or index that is missing reads as a "lazy" node: it equals null, its Value is "", its As* give 0/false,
// and writing through it (node["a"]["b"] = x, .AsInt = 1, .Add(...)) creates it in its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// JSON.Parse hands the text to JSONNode.Parse, whose Parser builds JSONClass, JSONArray,
    /// JSONData and JSONNull nodes and throws FormatException on text it cannot read, and ToString
    /// walks a tree back out through each node's WriteTo. Writes through a JSONLazy, or the first
    /// Add into a container it gave out, go through Place into the parent it was read from.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public class JSONNode : IEnumerable
    {
        // ---- tree access ----

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazy(null, aKey, -1); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazy(null, null, aIndex); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual void Add(JSONNode aItem) { Add(null, aItem); }

        public virtual JSONNode Remove(string aKey) { return null; }


        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public virtual IEnumerable<string> Keys { get { yield break; } }

        public virtual IEnumerator GetEnumerator() { yield break; }

        // True for a missing key/index and for a JSON null: such a node compares equal to null.
        internal virtual bool IsNullish { get { return false; } }

        // ---- conversions of the value ----

        public virtual int AsInt
        {
            get
            {
                string v = Value;
                int i;
                if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                // Text such as "2.7" is read as a double here and cut to 2; SimpleJSON's AsInt
                // tries only int.TryParse and gives 0 for it.
                double d;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
            set { SetValue(new JSONData(value)); }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
            set { SetValue(new JSONData(value)); }
        }

        public virtual double AsDouble
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                return 0.0;
            }
            set { SetValue(new JSONData(value)); }
        }

        public virtual bool AsBool
        {
            get
            {
                string v = Value;
                bool b;
                if (bool.TryParse(v, out b)) return b;
                // Numeric text counts here as well, so "0" gives false; SimpleJSON, once
                // bool.TryParse fails, gives true for any non-empty text, "0" included.
                double d;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0.0;
                return !string.IsNullOrEmpty(v);
            }
            set { SetValue(new JSONData(value)); }
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        // Replaces this node's value in place (a JSONData changes itself, a lazy node creates itself in its parent).
        internal virtual void SetValue(JSONData aData) { }

        // ---- writing ----

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        // A bare JSONNode holds nothing: it reads as "" and writes as null.
        internal virtual void WriteTo(StringBuilder sb) { sb.Append("null"); }

        public T ToEnum<T>()
        {
            return (T)Enum.Parse(typeof(T), Value, true);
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
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    // AppAPI posts the text as a form field turned to ASCII bytes ("data=<json>"): characters
                    // outside ASCII and those a form decoder reads (& + % =) go as \uXXXX, which any JSON reader
                    // turns back.
                    case '&': case '+': case '%': case '=':
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                    default:
                        if (c < 0x20 || c > 0x7e) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- operators ----

        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONData(s); }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        /// <summary>
        /// A string, bool or other IConvertible is compared with the node's Value text here, so
        /// node == "abc" or node == 5 can be true; SimpleJSON's operator compares such a value only
        /// by reference and so gives false.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsNullish;
            if (b == null) return aNull;
            var bn = b as JSONNode;
            if (!ReferenceEquals(bn, null)) return (aNull && bn.IsNullish) || ReferenceEquals(a, bn);
            if (aNull) return false;
            var bs = b as string;
            if (bs != null) return a.Value == bs;
            if (b is bool) return a.Value == ((bool)b ? "true" : "false");
            var bc = b as IConvertible;
            if (bc != null) return a.Value == bc.ToString(CultureInfo.InvariantCulture);
            return false;
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public static bool operator ==(JSONNode a, string b) { return a == (object)b; }

        public static bool operator !=(JSONNode a, string b) { return !(a == (object)b); }

        public override bool Equals(object obj) { return this == obj; }

        public override int GetHashCode() { return base.GetHashCode(); }

        // ---- parsing ----

        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) return null;
            var p = new Parser(aJSON);
            p.SkipSpace();
            if (p.AtEnd) return null;
            JSONNode node = p.ReadValue();
            p.SkipSpace();
            if (!p.AtEnd) throw new FormatException("JSON: unexpected text at " + p.Pos);
            return node;
        }

        private sealed class Parser
        {
            private readonly string mText;
            public int Pos;

            public Parser(string text) { mText = text; }

            public bool AtEnd { get { return Pos >= mText.Length; } }

            public void SkipSpace()
            {
                while (Pos < mText.Length && char.IsWhiteSpace(mText[Pos])) Pos++;
                if (Pos == 0 && mText.Length > 0 && mText[0] == '\uFEFF') { Pos++; SkipSpace(); }
            }

            private char Peek()
            {
                if (AtEnd) throw new FormatException("JSON: unexpected end");
                return mText[Pos];
            }

            public JSONNode ReadValue()
            {
                SkipSpace();
                char c = Peek();
                if (c == '{') return ReadObject();
                if (c == '[') return ReadArray();
                if (c == '"' || c == '\'') return new JSONData(ReadString());
                string token = ReadToken();
                if (token.Length == 0) throw new FormatException("JSON: unexpected '" + c + "' at " + Pos);
                if (token == "null") return new JSONNull();
                if (token == "true") return new JSONData(true);
                if (token == "false") return new JSONData(false);
                double d;
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return JSONData.Number(token);
                return new JSONData(token);
            }

            // An unquoted word: a number, true/false/null, or (leniently) a bare string.
            private string ReadToken()
            {
                int start = Pos;
                while (Pos < mText.Length)
                {
                    char c = mText[Pos];
                    if (c == ',' || c == ':' || c == '}' || c == ']' || c == '{' || c == '[' || char.IsWhiteSpace(c)) break;
                    Pos++;
                }
                return mText.Substring(start, Pos - start);
            }

            private string ReadString()
            {
                char quote = mText[Pos++];
                var sb = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    Pos++;
                    if (c == quote) break;
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = Peek();
                    Pos++;
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (Pos + 4 > mText.Length) throw new FormatException("JSON: bad \\u escape");
                            sb.Append((char)int.Parse(mText.Substring(Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            Pos += 4;
                            break;
                        default: sb.Append(e); break; // \" \\ \/ and anything else stand for themselves
                    }
                }
                return sb.ToString();
            }

            private JSONClass ReadObject()
            {
                Pos++; // {
                var obj = new JSONClass();
                SkipSpace();
                if (Peek() == '}') { Pos++; return obj; }
                while (true)
                {
                    SkipSpace();
                    char c = Peek();
                    string key = (c == '"' || c == '\'') ? ReadString() : ReadToken();
                    SkipSpace();
                    if (Peek() != ':') throw new FormatException("JSON: ':' expected at " + Pos);
                    Pos++;
                    obj[key] = ReadValue();
                    SkipSpace();
                    c = Peek();
                    Pos++;
                    if (c == '}') return obj;
                    if (c != ',') throw new FormatException("JSON: ',' or '}' expected at " + (Pos - 1));
                    SkipSpace();
                    if (Peek() == '}') { Pos++; return obj; } // trailing comma
                }
            }

            private JSONArray ReadArray()
            {
                Pos++; // [
                var arr = new JSONArray();
                SkipSpace();
                if (Peek() == ']') { Pos++; return arr; }
                while (true)
                {
                    arr.Add(ReadValue());
                    SkipSpace();
                    char c = Peek();
                    Pos++;
                    if (c == ']') return arr;
                    if (c != ',') throw new FormatException("JSON: ',' or ']' expected at " + (Pos - 1));
                    SkipSpace();
                    if (Peek() == ']') { Pos++; return arr; } // trailing comma
                }
            }
        }
    }

    // A container made by reading AsArray/AsObject of a missing key joins its parent when something is put in it.
    public abstract class JSONContainer : JSONNode
    {
        internal JSONLazy mPending;

        protected void Attach()
        {
            if (!ReferenceEquals(mPending, null))
            {
                var lazy = mPending;
                mPending = null;
                lazy.Place(this);
            }
        }
    }

    public class JSONArray : JSONContainer
    {
        private readonly List<JSONNode> mList = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= mList.Count) return new JSONLazy(this, null, aIndex);
                return mList[aIndex];
            }
            set
            {
                if (ReferenceEquals(value, null)) value = new JSONNull();
                if (aIndex >= 0 && aIndex < mList.Count) mList[aIndex] = value;
                else Add(value);
                Attach();
            }
        }

        public override int Count { get { return mList.Count; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            mList.Add(ReferenceEquals(aItem, null) ? new JSONNull() : aItem);
            Attach();
        }

        /// <summary>
        /// Childs and GetEnumerator hand out a copy of the list, so the array can be changed while
        /// it is looped over; SimpleJSON yields from its live list, where such a change throws.
        /// </summary>
        public override IEnumerable<JSONNode> Childs { get { return mList.ToList(); } }

        public override IEnumerator<JSONNode> GetEnumerator() { return mList.ToList().GetEnumerator(); }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mList.Count; i++)
            {
                if (i > 0) sb.Append(',');
                mList[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONContainer
    {
        private readonly List<string> mKeys = new List<string>();
        private readonly Dictionary<string, JSONNode> mDict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && mDict.TryGetValue(aKey, out node)) return node;
                return new JSONLazy(this, aKey, -1);
            }
            set { Add(aKey, value); }
        }

        /// <summary>
        /// With no setter here, assigning by position on a JSONClass falls to JSONNode's empty
        /// setter and is dropped, where SimpleJSON replaces the value at that position; an
        /// out-of-range read yields a JSONLazy with no key and index -1, so writing through it
        /// places nothing.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= mKeys.Count) return new JSONLazy(this, null, -1);
                return mDict[mKeys[aIndex]];
            }
        }

        public override int Count { get { return mKeys.Count; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            // Only a null key gets a generated name here and an empty key is stored as it is;
            // SimpleJSON gives a generated name to an empty key too.
            if (aKey == null) aKey = Guid.NewGuid().ToString();
            if (ReferenceEquals(aItem, null)) aItem = new JSONNull();
            if (!mDict.ContainsKey(aKey)) mKeys.Add(aKey);
            mDict[aKey] = aItem;
            Attach();
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (aKey == null || !mDict.TryGetValue(aKey, out node)) return null;
            mDict.Remove(aKey);
            mKeys.Remove(aKey);
            return node;
        }

        public override IEnumerable<JSONNode> Childs { get { return mKeys.Select(k => mDict[k]).ToList(); } }

        public override IEnumerable<string> Keys { get { return mKeys.ToList(); } }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return mKeys.Select(k => new KeyValuePair<string, JSONNode>(k, mDict[k])).ToList().GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < mKeys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, mKeys[i]);
                sb.Append(':');
                mDict[mKeys[i]].WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    // A plain value: a string, a number (kept as its text) or a boolean.
    public class JSONData : JSONNode
    {
        private enum Kind { String, Number, Bool }

        private string mData;
        private Kind mKind;

        public JSONData(string aData) { mData = aData ?? ""; mKind = Kind.String; }
        public JSONData(int aData) { mData = aData.ToString(CultureInfo.InvariantCulture); mKind = Kind.Number; }
        public JSONData(float aData) { mData = aData.ToString("R", CultureInfo.InvariantCulture); mKind = Kind.Number; }
        public JSONData(double aData) { mData = aData.ToString("R", CultureInfo.InvariantCulture); mKind = Kind.Number; }
        public JSONData(bool aData) { mData = aData ? "true" : "false"; mKind = Kind.Bool; }

        internal static JSONData Number(string text)
        {
            var d = new JSONData(text);
            d.mKind = Kind.Number;
            return d;
        }

        public override string Value
        {
            get { return mData; }
        }

        internal override void SetValue(JSONData aData)
        {
            mData = aData.mData;
            mKind = aData.mKind;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            // Numbers and booleans are written bare here, so 5 and true stay unquoted;
            // SimpleJSON's JSONData always writes its value as a quoted string.
            if (mKind == Kind.String) WriteString(sb, mData);
            else if (mKind == Kind.Number && (mData == "NaN" || mData.Contains("Infinity"))) WriteString(sb, mData);
            else sb.Append(mData);
        }
    }

    // JSON's null: equals null, reads as "" and writes as null.
    public class JSONNull : JSONNode
    {
        internal override bool IsNullish { get { return true; } }

        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }

    // What a missing key or index reads as; writing through it puts a node at that place of its parent.
    public class JSONLazy : JSONNode
    {
        private readonly JSONNode mParent;
        private readonly string mKey;
        private readonly int mIndex;

        internal JSONLazy(JSONNode aParent, string aKey, int aIndex)
        {
            mParent = aParent;
            mKey = aKey;
            mIndex = aIndex;
        }

        internal override bool IsNullish { get { return true; } }

        internal void Place(JSONNode aNode)
        {
            if (ReferenceEquals(mParent, null)) return;
            if (mParent is JSONArray) mParent.Add(aNode);
            else if (mKey != null) mParent[mKey] = aNode;
            else if (mIndex >= 0) mParent[mIndex] = aNode;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazy(this, aKey, -1); }
            set
            {
                var obj = new JSONClass();
                obj[aKey] = value;
                Place(obj);
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazy(this, null, aIndex); }
            set
            {
                var arr = new JSONArray();
                arr.Add(value);
                Place(arr);
            }
        }

        public override string Value
        {
            get { return ""; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
            {
                var arr = new JSONArray();
                arr.Add(aItem);
                Place(arr);
            }
            else
            {
                var obj = new JSONClass();
                obj.Add(aKey, aItem);
                Place(obj);
            }
        }

        public override JSONArray AsArray
        {
            get { return new JSONArray { mPending = this }; }
        }

        public override JSONClass AsObject
        {
            get { return new JSONClass { mPending = this }; }
        }

        internal override void SetValue(JSONData aData) { Place(aData); }

        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }
}
