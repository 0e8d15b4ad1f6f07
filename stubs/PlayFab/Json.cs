// Stand-in for PlayFab.Json (the PlayFab SDK is not here): its JSON wrapper, handing on to System.Text.Json over public fields and properties.
using System.Text.Json;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static string SerializeObject(object json)
        {
            return JsonSerializer.Serialize(json, json?.GetType() ?? typeof(object), s_Options);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, s_Options);
        }

        internal static object DeserializeObject(string json, System.Type type)
        {
            return JsonSerializer.Deserialize(json, type, s_Options);
        }
    }
}
