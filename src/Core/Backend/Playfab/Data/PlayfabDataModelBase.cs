/*
 * Defines the plain data shapes exchanged with the PlayFab backend, and the wrappers that turn
 * PlayFab client results into game-side models. The save, model and response classes form an
 * inheritance chain, so a save record also carries Id and Result. LeaderboardEntryModel wraps one
 * PlayerLeaderboardEntry, exposes its fields and derives ExtraValues from the profile tags when it
 * is constructed. StoreModel and AdsStoreModel each build a flat item list from a
 * GetStoreItemsResult by parsing every catalog item's CustomData as JSON with JsonUtility. The
 * remaining serializable classes hold store item rows, maintenance state and tag lists.
 */
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using RenmeNex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayfabDataModelBase
{
    /// <summary>
    /// Through inheritance a save record serializes SaveVersion together with Id from PlayfabModel
    /// and Result from PlayfabStandardResponseModel.
    /// </summary>
    [Serializable]
    public class PlayfabSavegameModel : PlayfabModel
    {
        public string SaveVersion;
    }

    [Serializable]
    public class PlayfabModel : PlayfabStandardResponseModel
    {
        public int Id;
    }

    [Serializable]
    public class PlayfabStandardResponseModel
    {
        public int Result;
    }

    /// <summary>
    /// Links a PlayFab profile with a Facebook id, a PlayFab id and a loaded avatar texture;
    /// callers set every field.
    /// </summary>
    public class FacebookFriendModel
    {
        public PlayerProfileModel Profile;
        public Texture2D Image;
        public string FBid;
        public string PFid;
    }

    public class LeaderboardEntryModel
    {
        /// <summary>
        /// Every property below reads from this entry, so an instance made with the parameterless
        /// constructor needs it set before any property is read.
        /// </summary>
        protected PlayerLeaderboardEntry m_originalEntry;

        public LeaderboardEntryModel()
        {

        }

        public LeaderboardEntryModel (PlayerLeaderboardEntry entry)
        {
            m_originalEntry = entry;
            ProcessTags();
        }

        /// <summary>
        /// Splits each tag value on dots and keeps the last segment, so a tag "a.b.c" adds "c" and
        /// a tag without dots adds its whole value. ExtraValues stays null when the profile has no
        /// tags, so callers must check for null before iterating.
        /// </summary>
        private void ProcessTags ()
        {
            if(m_originalEntry.Profile.Tags != null && m_originalEntry.Profile.Tags.Count > 0){
                ExtraValues = new List<string>();
                foreach (TagModel tag in m_originalEntry.Profile.Tags){
                    string[] separatedString = tag.TagValue.Split('.');

                    if (separatedString.Length > 0 && !separatedString.Contains(".")){
                        // Extra value is the last value of the separeted string.
                        ExtraValues.Add(separatedString[separatedString.Length - 1]);
                    }
                }
            }
        }

        public PlayerLeaderboardEntry OriginalEntry { get { return m_originalEntry; } }

        public string PlayerName { get { return m_originalEntry.DisplayName; } }

        public int Position { get { return m_originalEntry.Position; } }

        public string PlayfabId { get { return m_originalEntry.PlayFabId; } }

        public int StatValue { get { return m_originalEntry.StatValue; } }

        /// <summary>
        /// Returns the first location's country code as text, or "XX" when the profile has no
        /// locations; with several locations only index 0 is used.
        /// </summary>
        public string CountryCode
        {
            get {
                if (m_originalEntry.Profile.Locations == null || m_originalEntry.Profile.Locations.Count <= 0){
                    return "XX";
                }
                return m_originalEntry.Profile.Locations[0].CountryCode.Value.ToString();
            }
        }

        public List<string> ExtraValues { get; set; }
    }

    // Store: Creación del modelo a partir de la API de Playfab.
    [Serializable]
    public class StoreModel
    {
        /// <summary>
        /// Mirrors the JSON stored in each catalog item's CustomData; the field names must match
        /// the JSON keys for JsonUtility to fill them.
        /// </summary>
        [Serializable]
        private class StoreItemCustomDataModel {
            public string ItemId;
            public string ItemClass;
        }

        public string StoreId;
        public List<StoreItemModel> Store;

        public StoreModel(GetStoreItemsResult store)
        {
            StoreId = store.StoreId;
            Store = new List<StoreItemModel>();

            // The game item id and class come from CustomData, while the PlayFab catalog ItemId
            // becomes StoreId, so StoreId here holds the store-side product id rather than the
            // PlayFab store id.
            foreach (StoreItem item in store.Store){
                StoreItemCustomDataModel storeData = JsonUtility.FromJson<StoreItemCustomDataModel>(item.CustomData.ToString());

                StoreItemModel gameItem = new StoreItemModel();
                gameItem.ItemId = storeData.ItemId;
                gameItem.ItemClass = storeData.ItemClass;
                gameItem.StoreId = item.ItemId;

                Store.Add(gameItem);
            }
        }
    }

    // AdsStore: Creación del modelo a partir de la API de Playfab.
    [Serializable]
    public class AdsStoreModel
    {
        [Serializable]
        private class AdsStoreItemCustomDataModel {
            /// <summary>
            /// Kept as an int to match the JSON value; AdsStoreItemModel copies it unchanged.
            /// </summary>
            public int Enabled;
        }

        public string StoreId;
        public List<AdsStoreItemModel> Store;

        /// <summary>
        /// Unlike StoreModel, ItemId is the catalog item id and StoreId is the PlayFab store id;
        /// CustomData supplies only the Enabled flag.
        /// </summary>
        public AdsStoreModel(GetStoreItemsResult store)
        {
            StoreId = store.StoreId;
            Store = new List<AdsStoreItemModel>();

            foreach (StoreItem item in store.Store){
                AdsStoreItemCustomDataModel storeData = JsonUtility.FromJson<AdsStoreItemCustomDataModel>(item.CustomData.ToString());

                AdsStoreItemModel gameItem = new AdsStoreItemModel();
                gameItem.ItemId = item.ItemId;
                gameItem.StoreId = store.StoreId;
                gameItem.Enabled = storeData.Enabled;

                Store.Add(gameItem);
            }
        }
    }

    [Serializable]
    public class StoreItemModel
    {
        public string ItemId;
        public string StoreId;
        public string ItemClass;
    }

    [Serializable]
    public class AdsStoreItemModel
    {
        public string ItemId;
        public string StoreId;
        public int Enabled;
    }

    [Serializable]
    public class MaintenanceInfo {
        public bool Enabled;
        public bool EnabledByDate;
        public int RemainingSeconds;
    }

    [Serializable]
    public class TagsListModel
    {
        public string[] Tags;
    }
}
