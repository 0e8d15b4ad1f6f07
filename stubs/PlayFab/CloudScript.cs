// Stand-in for the title's CloudScript (the game's server logic, not rebuilt): each function a job reaches answers in the shape its client reads,
// from the title's settings (title data, catalog and the CloudScript tables of PlayFabTitle.json) and the account's records, with the one change its
// name implies; no cycles, penalties or other rules of the real server. Every other function answers an empty result.
// The server's own marks (last likes collect, start of the energy recharge, claimed rewards) are kept in the account's read-only data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    internal static class CloudScript
    {
        const string Popularity = "PopularityValue";
        const string MediaAction = "PopularityConsumible";

        // The function's answer as JSON; error is set instead when the client's error callback is to be called.
        internal static string Run(StandInTitle title, StandInAccount account, string function, string parameter, out PlayFabError error)
        {
            error = null;
            JsonObject args = JsonNode.Parse(parameter) as JsonObject ?? new JsonObject();
            JsonObject tables = title.CloudScript;
            Dictionary<string, int> wallet = account.VirtualCurrency;
            int popularity = account.Statistics.GetValueOrDefault(Popularity);
            switch (function)
            {
                case "UploadDataModel":
                    account.Data[ModelKey(args.Select(p => p.Key))] = parameter;
                    return "{}";
                case "GetDataModel":
                    return account.Data.GetValueOrDefault(ModelKey(args.Select(p => p.Key)), "{}");
                case "GetPlayerOutfit":
                    return Model(Other(title, args, account), "Outfit");
                case "GetPlayerStyle":
                    return Model(Other(title, args, account), "Style");
                case "GetPlayerStats":
                    Dictionary<string, int> stats = Other(title, args, account).Statistics;
                    return Json(new[] { "TotalTrainings", "TotalStars", "CurrencySpent", "TotalBoughtItems", "Goals" }.ToDictionary(s => s, s => stats.GetValueOrDefault(s)));
                case "BuyWithCoins":
                    return Result(Purchase(title, account, (string)args["itemId"], "CO") ? 0 : 401);
                case "BuyWithPopularity":
                    if (!Purchase(title, account, (string)args["itemId"], "PO"))
                        error = new PlayFabError { Error = PlayFabErrorCode.InsufficientFunds, ErrorMessage = "Not enough PO." };
                    return "{}";
                case "PayForNewSeason":
                    int starsNeeded = Setting(title, "STARS_NEEDED_PER_SEASON") * (int)args["season"] - account.Statistics.GetValueOrDefault("TotalStars");
                    return Result(Pay(wallet, "CO", starsNeeded * Setting(title, "UNLOCK_NEW_SEASON_STAR_COST")) ? 0 : 401);
                case "PayForRetryNew":
                    return Result(Pay(wallet, "CO", (int)tables["RetryCost"]) ? 0 : 401);
                case "OnCoinsObtained":
                    Add(wallet, "CO", Setting(title, (string)args["reason"]));
                    return "{}";
                case "OnEnergyObtained":
                    Energy(title, account, 0);
                    int gained = (string)args["reason"] == "ENERGY_VIDEO_REWARD" ? Setting(title, "ENERGY_VIDEO_REWARD") : Setting(title, "MAX_ENERGY_UNITS");
                    Energy(title, account, Math.Min(gained, Setting(title, "MAX_ENERGY_UNITS") - wallet["EN"]));
                    return "{}";
                case "ConsumeEnergy":
                    Energy(title, account, 0);
                    if (wallet["EN"] == 0)
                        return Result(402);
                    Energy(title, account, -1);
                    return Result(0);
                case "GetEnergy":
                    int remaining = Energy(title, account, 0);
                    return Json(new { Energy = wallet["EN"], RemainingTime = remaining });
                case "GetPopularityRanges":
                    return Json(new { Ranges = tables["Ranges"] });
                case "GetPopularityRangesBonus":
                    return Json(new { BonusList = tables["BonusList"] });
                case "GetPopularityRangesRewards":
                    return Json(new { Rewards = tables["Rewards"], ClaimedRewards = Claimed(account) });
                case "ClaimPopularityRangeReward":
                    string rewardId = (string)args["rewardId"];
                    List<string> claimed = Claimed(account);
                    if (claimed.Contains(rewardId) || popularity < (int)tables["Rewards"].AsArray().First(r => (string)r["RewardId"] == rewardId)["MinPopularity"])
                    {
                        error = new PlayFabError { Error = PlayFabErrorCode.InvalidParams, ErrorMessage = "The reward is claimed or not reached." };
                        return "{}";
                    }
                    claimed.Add(rewardId);
                    account.ReadOnlyData["ClaimedRewards"] = Json(claimed);
                    Grant(wallet, title.Catalog.Find(i => i.ItemId == rewardId));
                    return "{}";
                // Popularity only rises here, so its highest value is the current one.
                case "GetCurrentPopularityValue":
                    return Json(new { CurrentPopularityValue = popularity, MaxPopularityReached = popularity });
                case "FinishLevel":
                    JsonNode bonus = Row(tables, "BonusList", popularity);
                    bool training = (bool)args["isTraining"];
                    int stars = (int)args["stars"];
                    int earn = (int)bonus[(training ? "TrainingLevelCompleted" : "LevelCompleted") + (stars == 3 ? "3Stars" : "")];
                    Add(account.Statistics, Popularity, earn);
                    Add(account.Statistics, "Goals", (int)args["goals"]);
                    Add(account.Statistics, "TotalStars", stars);
                    Add(account.Statistics, "TotalTrainings", training ? 1 : 0);
                    return Json(new { PopularityRangeEarn = earn, NewPrizes = bonus });
                case "UpdateReward":
                    return Json(new { CurrentPopularityReward = Reward(title, account, popularity) });
                case "GetCurrentPopularityReward":
                    return Json(Reward(title, account, popularity));
                // While a collect waits (or before the first) the next one is a whole period away, so the client's countdown does not end at once.
                case "GetNextCollectTime":
                    double wait = CollectWait(title, account);
                    return Json(new { RemainingCollectTimeInSeconds = wait > 0 ? Math.Ceiling(wait) : (int)tables["CollectSeconds"] });
                case "CollectPopularityCurrency":
                    JsonObject reward = Reward(title, account, popularity);
                    Add(wallet, "PO", (int)reward["TotalCurrencyEarn"]);
                    account.ReadOnlyData["LastCollect"] = DateTime.UtcNow.ToString("o");
                    return Json(reward);
                case "ConsumePopularityItems":
                    account.Inventory.RemoveAll(i => title.Catalog.Find(c => c.ItemId == i.ItemId)?.ItemClass == MediaAction);
                    return Json(new { AllConsumed = true });
                default:
                    Debug.Log("PlayFab stand-in: CloudScript " + function + " is not rebuilt here; it answers an empty result.");
                    return "{}";
            }
        }

        // A client's data model is kept under the names of its class's fields (every model's Id is the same).
        static string ModelKey(IEnumerable<string> fields)
        {
            return "DataModel:" + string.Join(",", fields.OrderBy(f => f, StringComparer.Ordinal));
        }

        // The stored model of that account that has the given field.
        static string Model(StandInAccount account, string field)
        {
            string key = account.Data.Keys.FirstOrDefault(k => k.StartsWith("DataModel:") && k.Substring(10).Split(',').Contains(field));
            return key == null ? "{}" : account.Data[key];
        }

        static StandInAccount Other(StandInTitle title, JsonObject args, StandInAccount account)
        {
            return StandInServer.Find(title, (string)args["playerId"]) ?? account;
        }

        static int Setting(StandInTitle title, string key)
        {
            return title.TitleData.TryGetValue(key, out string value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        // PlayFab's purchase of a catalog item: its price in that currency is checked and taken, the item granted, the currencies it bundles added.
        static bool Purchase(StandInTitle title, StandInAccount account, string itemId, string currency)
        {
            CatalogItem item = title.Catalog.Find(i => i.ItemId == itemId);
            int price = (int)item.VirtualCurrencyPrices[currency];
            if (!Pay(account.VirtualCurrency, currency, price))
                return false;
            account.Inventory.Add(new ItemInstance { ItemId = itemId, ItemClass = item.ItemClass, ItemInstanceId = Guid.NewGuid().ToString("N") });
            Grant(account.VirtualCurrency, item);
            Add(account.Statistics, "CurrencySpent", price);
            Add(account.Statistics, "TotalBoughtItems", 1);
            return true;
        }

        static bool Pay(Dictionary<string, int> wallet, string currency, int price)
        {
            if (wallet.GetValueOrDefault(currency) < price)
                return false;
            Add(wallet, currency, -price);
            return true;
        }

        static void Grant(Dictionary<string, int> wallet, CatalogItem item)
        {
            foreach (KeyValuePair<string, uint> currency in item.Bundle?.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                Add(wallet, currency.Key, (int)currency.Value);
        }

        static void Add(Dictionary<string, int> values, string key, int amount)
        {
            values[key] = values.GetValueOrDefault(key) + amount;
        }

        // PlayFab's currency recharge: below MAX_ENERGY_UNITS, EN gains a unit per ENERGY_UNIT_RECOVERY_TIME minutes from when it fell below.
        // Recharges, then changes EN; returns the seconds to the next unit (0 when full).
        static int Energy(StandInTitle title, StandInAccount account, int change)
        {
            int max = Setting(title, "MAX_ENERGY_UNITS");
            TimeSpan unit = TimeSpan.FromMinutes(double.Parse(title.TitleData["ENERGY_UNIT_RECOVERY_TIME"], CultureInfo.InvariantCulture));
            DateTime now = DateTime.UtcNow;
            DateTime from = account.ReadOnlyData.TryGetValue("EnergyRechargeFrom", out string mark) ? Time(mark) : now;
            int energy = account.VirtualCurrency.GetValueOrDefault("EN");
            if (energy < max)
            {
                int units = (int)((now - from).Ticks / unit.Ticks);
                energy = Math.Min(max, energy + units);
                from += TimeSpan.FromTicks(unit.Ticks * units);
            }
            if (energy >= max)
                from = now;
            account.VirtualCurrency["EN"] = energy += change;
            if (energy >= max)
            {
                account.ReadOnlyData.Remove("EnergyRechargeFrom");
                return 0;
            }
            account.ReadOnlyData["EnergyRechargeFrom"] = from.ToString("o");
            return (int)Math.Ceiling((from + unit - now).TotalSeconds);
        }

        static DateTime Time(string mark)
        {
            return DateTime.Parse(mark, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        // The seconds until a collect is due: CollectSeconds after the last one; none before the first.
        static double CollectWait(StandInTitle title, StandInAccount account)
        {
            if (!account.ReadOnlyData.TryGetValue("LastCollect", out string last))
                return 0;
            return Math.Max(0, (Time(last).AddSeconds((int)title.CloudScript["CollectSeconds"]) - DateTime.UtcNow).TotalSeconds);
        }

        // The likes of the current collect (none until it is due): the current range's CurrencyEarnBonus raised by the owned media actions' Bonus.
        static JsonObject Reward(StandInTitle title, StandInAccount account, int popularity)
        {
            if (CollectWait(title, account) > 0)
                return new JsonObject { ["TotalCurrencyEarn"] = 0 };
            double bonus = account.Inventory.Select(i => title.Catalog.Find(c => c.ItemId == i.ItemId))
                .Where(c => c?.ItemClass == MediaAction)
                .Sum(c => (double)JsonNode.Parse(c.CustomData)["Bonus"]);
            int earn = (int)Row(title.CloudScript, "Ranges", popularity)["CurrencyEarnBonus"];
            return new JsonObject { ["TotalCurrencyEarn"] = (int)Math.Round(earn * (1 + bonus)), ["TotalItemsMultiplier"] = 1 + bonus };
        }

        // The row of a range table for the range the popularity is in: the last whose MinPopularityRange it reaches.
        static JsonNode Row(JsonObject tables, string table, int popularity)
        {
            int range = tables["Ranges"].AsArray().Count(r => (int)r["MinPopularityRange"] <= popularity) - 1;
            return tables[table][range];
        }

        static List<string> Claimed(StandInAccount account)
        {
            return JsonSerializer.Deserialize<List<string>>(account.ReadOnlyData.GetValueOrDefault("ClaimedRewards", "[]"));
        }

        static string Result(int result)
        {
            return Json(new { Result = result });
        }

        static string Json(object value)
        {
            return JsonSerializer.Serialize(value);
        }
    }
}
