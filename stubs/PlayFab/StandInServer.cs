// Stand-in for the game's PlayFab server (not rebuilt, never reached over the network): one JSON file beside PlayerPrefs keeps the title data,
// catalog, stores, the CloudScript tables (written by hand or by tests; the game cannot write them; a new server starts from PlayFabTitle.json, the title's settings) and each player's account, user data, read-only data,
// inventory, virtual currencies and statistics. Every client call reads the file, and calls that change an account write it back.
using System;
using System.Collections.Generic;
using System.IO;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    internal class StandInTitle
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<CatalogItem> Catalog = new List<CatalogItem>();
        public Dictionary<string, List<StoreItem>> Stores = new Dictionary<string, List<StoreItem>>();
        public Dictionary<string, int> VirtualCurrencyDefaults = new Dictionary<string, int>();
        public System.Text.Json.Nodes.JsonObject CloudScript = new System.Text.Json.Nodes.JsonObject();
        public List<StandInAccount> Accounts = new List<StandInAccount>();
    }

    internal class StandInAccount
    {
        public string PlayFabId;
        public string CustomId;
        public string AndroidDeviceId;
        public string DisplayName;
        public DateTime Created;
        public string CountryCode;
        public bool Banned;
        public List<string> Tags = new List<string>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    public static class StandInServer
    {
        // While set, the server cannot be reached: every call answers ServiceUnavailable (a test sets it, the player via GAME_PLAYFAB_UNAVAILABLE=1).
        public static bool Unavailable = Environment.GetEnvironmentVariable("GAME_PLAYFAB_UNAVAILABLE") == "1";

        // The player signed in on this client, if any.
        internal static string SessionPlayFabId;

        static string FilePath
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayFabStandIn.json"); }
        }

        internal static StandInTitle Load()
        {
            string path = FilePath;
            if (!File.Exists(path))
                path = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayFabTitle.json");
            return File.Exists(path) ? PlayFabSimpleJson.DeserializeObject<StandInTitle>(File.ReadAllText(path)) : new StandInTitle();
        }

        internal static void Save(StandInTitle title)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, PlayFabSimpleJson.SerializeObject(title));
        }

        internal static StandInAccount Find(StandInTitle title, string playFabId)
        {
            return title.Accounts.Find(a => a.PlayFabId == playFabId);
        }

        internal static StandInAccount Create(StandInTitle title)
        {
            var account = new StandInAccount
            {
                PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
                Created = DateTime.UtcNow,
                VirtualCurrency = new Dictionary<string, int>(title.VirtualCurrencyDefaults)
            };
            title.Accounts.Add(account);
            return account;
        }

        // A copy, so that what the game does with an answer does not change the server's records.
        internal static T Copy<T>(T value)
        {
            return PlayFabSimpleJson.DeserializeObject<T>(PlayFabSimpleJson.SerializeObject(value));
        }
    }
}
