// Stand-in for PlayFab's client API (the PlayFab SDK and server are not here): answers each call from what the client stored in the stand-in server's file.
// Callbacks run at the end of the frame, as the SDK's come back on a later frame; an exception thrown by a callback is logged, as the SDK does.
// CloudScript (the title's own server logic) is answered by the CloudScript stand-in (CloudScript.cs).
// While StandInServer.Unavailable is set (by a test, or GAME_PLAYFAB_UNAVAILABLE=1 for the player), every call answers ServiceUnavailable.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(a => a.CustomId == request.CustomId, a => a.CustomId = request.CustomId, request.CreateAccount == true, resultCallback, errorCallback);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(a => a.AndroidDeviceId == request.AndroidDeviceId, a => a.AndroidDeviceId = request.AndroidDeviceId, request.CreateAccount == true, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Fail(errorCallback, PlayFabErrorCode.InvalidFacebookToken, "Facebook sign-in is not available here.");
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Fail(errorCallback, PlayFabErrorCode.InvalidFacebookToken, "Facebook sign-in is not available here.");
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new UnlinkFacebookAccountResult()));
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ExecuteCloudScript(request, typeof(System.Text.Json.Nodes.JsonObject), resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ExecuteCloudScript(request, typeof(TOut), resultCallback, errorCallback);
        }

        // The title's own functions run in the CloudScript stand-in, on the client's account; what they change is saved.
        static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Type resultType, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                string parameter = request.FunctionParameter as string ?? (request.FunctionParameter == null ? "{}" : PlayFabSimpleJson.SerializeObject(request.FunctionParameter));
                string json = CloudScript.Run(title, account, request.FunctionName, parameter, out PlayFabError error);
                StandInServer.Save(title);
                if (error != null)
                {
                    Answer(errorCallback, error);
                    return;
                }
                object result = resultType.IsAbstract ? null : PlayFabSimpleJson.DeserializeObject(json, resultType);
                Answer(resultCallback, new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = result });
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, request.PlayFabId, (title, account) => Answer(resultCallback, new GetUserDataResult { Data = Records(account.Data, request.Keys) }));
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, request.PlayFabId, (title, account) => Answer(resultCallback, new GetUserDataResult { Data = Records(account.ReadOnlyData, request.Keys) }));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                foreach (var pair in request.Data ?? new Dictionary<string, string>())
                {
                    if (pair.Value == null)
                        account.Data.Remove(pair.Key);
                    else
                        account.Data[pair.Key] = pair.Value;
                }
                StandInServer.Save(title);
                Answer(resultCallback, new UpdateUserDataResult());
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new GetTitleDataResult { Data = new Dictionary<string, string>(title.TitleData) }));
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new GetUserInventoryResult
            {
                Inventory = StandInServer.Copy(account.Inventory),
                VirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency),
                VirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>()
            }));
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, request.PlayFabId, (title, account) => Answer(resultCallback, new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = account.PlayFabId,
                    TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName, FirstLogin = account.Created }
                }
            }));
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                account.DisplayName = request.DisplayName;
                StandInServer.Save(title);
                Answer(resultCallback, new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName });
            });
        }

        // There are no friends on the stand-in server.
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new GetFriendsListResult { Friends = new List<FriendInfo>() }));
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                title.Stores.TryGetValue(request.StoreId ?? "", out List<StoreItem> store);
                Answer(resultCallback, new GetStoreItemsResult { StoreId = request.StoreId, Store = StandInServer.Copy(store ?? new List<StoreItem>()) });
            });
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new GetCatalogItemsResult { Catalog = StandInServer.Copy(title.Catalog) }));
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) => Answer(resultCallback, new GetTimeResult { Time = DateTime.UtcNow }));
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                List<PlayerLeaderboardEntry> board = Ranking(title, request.StatisticName, null, request.ProfileConstraints);
                int count = request.MaxResultsCount ?? 10;
                Answer(resultCallback, new GetLeaderboardResult { Leaderboard = board.Skip(Math.Max(0, request.StartPosition)).Take(count).ToList() });
            });
        }

        // The player is on the board around them even without a value for the statistic (as 0).
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                List<PlayerLeaderboardEntry> board = Ranking(title, request.StatisticName, account, request.ProfileConstraints);
                int count = request.MaxResultsCount ?? 10;
                int mine = board.FindIndex(e => e.PlayFabId == account.PlayFabId);
                int start = Math.Max(0, Math.Min(mine - (count - 1) / 2, board.Count - count));
                Answer(resultCallback, new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(count).ToList() });
            });
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Validate(request.ReceiptJson, () => Answer(resultCallback, new ValidateGooglePlayPurchaseResult()), errorCallback);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Validate(request.ReceiptData, () => Answer(resultCallback, new ValidateIOSReceiptResult()), errorCallback);
        }

        // A receipt is valid only if the billing stand-in issued it.
        static void Validate(string receipt, System.Action onValid, Action<PlayFabError> errorCallback)
        {
            WithAccount(errorCallback, null, (title, account) =>
            {
                if (UnityEngine.Purchasing.StandInStore.Issued(receipt, out _))
                    onValid();
                else
                    Fail(errorCallback, PlayFabErrorCode.InvalidReceipt, "The receipt was not issued by the store.");
            });
        }

        static void Login(Predicate<StandInAccount> match, Action<StandInAccount> setKey, bool create, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (Unreachable(errorCallback))
                return;
            StandInTitle title = StandInServer.Load();
            StandInAccount account = title.Accounts.Find(match);
            bool created = false;
            if (account == null)
            {
                if (!create)
                {
                    Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found.");
                    return;
                }
                account = StandInServer.Create(title);
                setKey(account);
                StandInServer.Save(title);
                created = true;
            }
            if (account.Banned)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountBanned, "The account is banned.");
                return;
            }
            StandInServer.SessionPlayFabId = account.PlayFabId;
            Answer(resultCallback, new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created });
        }

        // Runs a call for a signed-in client, on the account named by playFabId or else the client's own.
        static void WithAccount(Action<PlayFabError> errorCallback, string playFabId, Action<StandInTitle, StandInAccount> call)
        {
            if (Unreachable(errorCallback))
                return;
            if (StandInServer.SessionPlayFabId == null)
            {
                Fail(errorCallback, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method.");
                return;
            }
            StandInTitle title = StandInServer.Load();
            StandInAccount account = StandInServer.Find(title, playFabId ?? StandInServer.SessionPlayFabId);
            if (account == null)
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found.");
            else
                call(title, account);
        }

        static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data, List<string> keys)
        {
            return data.Where(p => keys == null || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value });
        }

        static List<PlayerLeaderboardEntry> Ranking(StandInTitle title, string statistic, StandInAccount always, PlayerProfileViewConstraints constraints)
        {
            constraints = constraints ?? new PlayerProfileViewConstraints();
            return title.Accounts
                .Where(a => a.Statistics.ContainsKey(statistic ?? "") || a == always)
                .Select(a => (account: a, value: a.Statistics.TryGetValue(statistic ?? "", out int v) ? v : 0))
                .OrderByDescending(p => p.value)
                .Select((p, i) => new PlayerLeaderboardEntry
                {
                    PlayFabId = p.account.PlayFabId,
                    DisplayName = p.account.DisplayName,
                    Position = i,
                    StatValue = p.value,
                    Profile = new PlayerProfileModel
                    {
                        PlayerId = p.account.PlayFabId,
                        DisplayName = constraints.ShowDisplayName ? p.account.DisplayName : null,
                        Tags = constraints.ShowTags ? p.account.Tags.Select(t => new TagModel { TagValue = t }).ToList() : null,
                        Locations = constraints.ShowLocations
                            ? (Enum.TryParse(p.account.CountryCode, out CountryCode code) ? new List<LocationModel> { new LocationModel { CountryCode = code } } : new List<LocationModel>())
                            : null
                    }
                })
                .ToList();
        }

        static void Answer<T>(Action<T> callback, T result)
        {
            if (callback == null)
                return;
            EngineLoop.Delay(0f, () =>
            {
                try
                {
                    callback(result);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        static bool Unreachable(Action<PlayFabError> errorCallback)
        {
            if (StandInServer.Unavailable)
                Fail(errorCallback, PlayFabErrorCode.ServiceUnavailable, "The service is unavailable.");
            return StandInServer.Unavailable;
        }

        static void Fail(Action<PlayFabError> errorCallback, PlayFabErrorCode code, string message)
        {
            Answer(errorCallback, new PlayFabError { Error = code, ErrorMessage = message });
        }
    }
}
