// Replacement for SimpleJSON's node classes (SimpleJSON is not here): JSONNode, JSONClass, JSONArray and JSONData, written from the game's calls.
// As in the library the game was written against, every scalar is kept as its text, and a missing key reads as a node equal to null.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } }
        public virtual JSONNode this[int index] { get { return null; } }
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public int AsInt
        {
            get
            {
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                    return i;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
        }

        public float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
        }

        public bool AsBool
        {
            get { return bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value); }
        }

        public virtual void Add(string key, JSONNode item)
        {
        }

        public virtual void Add(JSONNode item)
        {
            Add("", item);
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONData(value);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONLazyCreator;
            bool bNull = b is null || b is JSONLazyCreator;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static string Quote(string text)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in text)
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
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    public class JSONData : JSONNode
    {
        readonly string m_Value;

        public JSONData(string value)
        {
            m_Value = value ?? "";
        }

        public override string Value { get { return m_Value; } }

        public override string ToString()
        {
            return Quote(m_Value);
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> m_Items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return m_Items.TryGetValue(key, out JSONNode node) ? node : new JSONLazyCreator(); }
        }

        public override int Count { get { return m_Items.Count; } }

        public override void Add(string key, JSONNode item)
        {
            m_Items[key ?? ""] = item;
        }

        public override string ToString()
        {
            return "{" + string.Join(",", m_Items.Select(p => Quote(p.Key) + ":" + Write(p.Value))) + "}";
        }

        internal static string Write(JSONNode node)
        {
            return node is null || node is JSONLazyCreator ? "null" : node.ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_Items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_Items.Count ? m_Items[index] : new JSONLazyCreator(); }
        }

        public override int Count { get { return m_Items.Count; } }

        public override void Add(string key, JSONNode item)
        {
            m_Items.Add(item);
        }

        public override string ToString()
        {
            return "[" + string.Join(",", m_Items.Select(JSONClass.Write)) + "]";
        }
    }

    // What a missing key or index reads as: equal to null, empty text, empty containers.
    internal class JSONLazyCreator : JSONNode
    {
        public override JSONArray AsArray { get { return new JSONArray(); } }
        public override JSONClass AsObject { get { return new JSONClass(); } }

        public override string ToString()
        {
            return "";
        }
    }
}
