// Replacement for Facebook.MiniJSON (the Facebook SDK is not here): real JSON through System.Text.Json, as plain dictionaries, lists, long, double, string and bool.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return ToObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(ToPlain(obj));
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        static object ToPlain(object obj)
        {
            switch (obj)
            {
                case null:
                case string _:
                case bool _:
                    return obj;
                case IDictionary dict:
                    var map = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dict)
                        map[entry.Key.ToString()] = ToPlain(entry.Value);
                    return map;
                case IEnumerable list:
                    return list.Cast<object>().Select(ToPlain).ToList();
                case char c:
                    return c.ToString();
                default:
                    return obj.GetType().IsPrimitive || obj is decimal ? obj : obj.ToString();
            }
        }
    }
}
