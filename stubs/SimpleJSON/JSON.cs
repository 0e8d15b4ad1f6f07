// Replacement for SimpleJSON's JSON.Parse (SimpleJSON is not here): a real JSON reader building JSONClass, JSONArray and JSONData nodes.
using System;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            int pos = 0;
            JSONNode node = ReadValue(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos != json.Length)
                throw Error(json, pos);
            return node;
        }

        static JSONNode ReadValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw Error(s, pos);
            switch (s[pos])
            {
                case '{':
                    var obj = new JSONClass();
                    pos++;
                    if (Next(s, ref pos) == '}')
                    {
                        pos++;
                        return obj;
                    }
                    while (true)
                    {
                        if (Next(s, ref pos) != '"')
                            throw Error(s, pos);
                        string key = ReadString(s, ref pos);
                        if (Next(s, ref pos) != ':')
                            throw Error(s, pos);
                        pos++;
                        obj.Add(key, ReadValue(s, ref pos));
                        char c = Next(s, ref pos);
                        pos++;
                        if (c == '}')
                            return obj;
                        if (c != ',')
                            throw Error(s, pos - 1);
                    }
                case '[':
                    var array = new JSONArray();
                    pos++;
                    if (Next(s, ref pos) == ']')
                    {
                        pos++;
                        return array;
                    }
                    while (true)
                    {
                        array.Add(ReadValue(s, ref pos));
                        char c = Next(s, ref pos);
                        pos++;
                        if (c == ']')
                            return array;
                        if (c != ',')
                            throw Error(s, pos - 1);
                    }
                case '"':
                    return new JSONData(ReadString(s, ref pos));
                default:
                    int start = pos;
                    while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
                        pos++;
                    if (pos == start)
                        throw Error(s, pos);
                    return new JSONData(s.Substring(start, pos - start));
            }
        }

        static string ReadString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                    break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)Convert.ToInt32(s.Substring(pos, 4), 16));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            if (pos >= s.Length)
                throw Error(s, pos);
            pos++;
            return sb.ToString();
        }

        static char Next(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            return pos < s.Length ? s[pos] : '\0';
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        static Exception Error(string s, int pos)
        {
            return new FormatException("JSON parse error at character " + pos + " of " + s.Length);
        }
    }
}
