/*
 * PlayfabManager wraps the PlayFab client API for the game on top of PlayfabManagerBase and is
 * reached as a scene singleton. Startup goes through SSHeroLogin: it logs in, checks maintenance,
 * loads title data and compares versions before it reports to the caller. Every other game action
 * (saves, seasons, energy, coins, popularity, leaderboards, outfits, stats, retries) becomes a
 * request, mostly an ExecuteCloudScript call that names a server function and sends its arguments
 * as an anonymous object. Results come back asynchronously through callbacks. A failed call goes
 * to ErrorProcess together with a closure that repeats the same call, and ErrorProcess updates the
 * shared LoggedIn and ConnectionLost flags and raises the disconnect or ban events. Many success
 * handlers then call the base ProcessNextEnqueuedRequest.
 */
using System;
using System.Collections.Generic;
using RenmeNex;
using PlayFab.ClientModels;
using UnityEngine;
using PlayFab;
using Firebase.Crashlytics;
using Telvano;
using Telvano.Debugging;
using Telvano.CharacterCustomization;

/// <summary>
/// Login, UploadDataModel, GetDataModel, GetLeaderboard, GetLeaderboardAroundPlayer, the base
/// GetVirtualCurrency, CheckVersion, the LoggedIn and ConnectionLost flags and the On... events are
/// used here unqualified, so they are inherited from PlayfabManagerBase. This class adds the
/// game-specific cloud script calls on top of them.
/// </summary>
public class PlayfabManager : PlayfabManagerBase
{
    #region Singleton
    /// <summary>
    /// This is the cached instance. UnityEngine.Object overloads == null, so a destroyed manager
    /// compares equal to null and the getter searches the scene again on the next access.
    /// </summary>
    private static PlayfabManager m_instance;
    public static PlayfabManager Instance
    {
        get
        {
            // This is a lazy lookup. The first access scans loaded objects with FindObjectOfType.
            // If none exists, an error is logged and null is returned, and because the cache stays
            // null, every later access repeats the search until a manager appears.
            if (m_instance == null) 
            { 
                m_instance = FindObjectOfType<PlayfabManager>();
                if (!m_instance)
                    Debug.LogError("Instance of PlayfabManager not found.");
            }
            return m_instance;
        }
    }
    #endregion

    #region Variables
    /// <summary>
    /// This is the statistic name used as the key by every leaderboard method in this class, so
    /// renaming it on the server means changing it here.
    /// </summary>
    private const string POPULARITY_VALUE = "PopularityValue";

    /// <summary>
    /// SSHeroLogin assigns this public flag false when the server version is compatible with the
    /// local build.
    /// </summary>
    public bool UpdateNeeded;

    /// <summary>
    /// These are constant title ids that the base class reads through GetPlayfabDevelopmentId and
    /// GetPlayfabReleaseId. Which of the two is used is decided by PlayfabManagerBase, not here.
    /// </summary>
    public static string PlayfabDevelopmentId
    {
        get
        {
            return "YOUR_PLAYFAB_DEVELOPMENT_TITLE_ID";
        }
    }
    public static string PlayfabReleaseId
    {
        get
        {
            return "YOUR_PLAYFAB_RELEASE_TITLE_ID";
        }
    }
    #endregion

    /// <summary>
    /// Both overrides only forward the static properties above, so a title id is changed in one
    /// place.
    /// </summary>
    protected override string GetPlayfabDevelopmentId()
    {
        return PlayfabDevelopmentId;
    }

    protected override string GetPlayfabReleaseId()
    {
        return PlayfabReleaseId;
    }

    #region Unity methods

    /// <summary>
    /// base.Awake runs first so the base setup is done before this object subscribes. The
    /// subscription lets the Crashlytics user id be set even when Crashlytics finishes starting
    /// after the login.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        CrashlyticsInit.Instance.OnInitializedEvent += OnCrashlyticsInitialized;
    }

    void OnDestroy()
    {
        // CrashlyticsInit.Instance can already be gone during scene teardown, so it is checked
        // before the handler is removed.
        if (CrashlyticsInit.Instance != null)
        {
            CrashlyticsInit.Instance.OnInitializedEvent -= OnCrashlyticsInitialized;
        }
    }

    //Called when crashlytic is initialized
    void OnCrashlyticsInitialized()
    {
        // This covers the order where Crashlytics starts after login. If login has not finished
        // yet, PlayfabId is still empty here, and SSHeroLogin sets the id later because by then
        // Initialized is true. Between them, both orders of startup are handled.
        if (!string.IsNullOrEmpty(PlayfabId))
        {
            // Set userId if it is available
            Crashlytics.SetUserId(PlayfabId);
        }
    }

    #endregion


    /// <summary>
    /// This is the startup chain. Login, then preload a rewarded video, tag Crashlytics, check
    /// maintenance, load title data and compare versions. onSuccess receives true when the game
    /// must be updated and false when it can continue. It is not called at all while maintenance is
    /// active, and the second callback given to GetMaintenanceInfo is empty, so nothing reaches the
    /// caller from that path either.
    /// </summary>
    public void SSHeroLogin(System.Action<bool> onSuccess)
    {
		Login(() => 
		{
            Telvano.Ads.AdsManager.Instance.PreloadRewardedVideo();

            // The id is set here only if Crashlytics is already up. Otherwise
            // OnCrashlyticsInitialized does it when the event fires.
            if (CrashlyticsInit.Instance.Initialized)
            {
                // Set userId if it is available
                Crashlytics.SetUserId(PlayfabId);
            }

            Instance.GetMaintenanceInfo((maintenance) =>
            {
                // Maintenance applies when the flag is on, or when the date-based mode is on and
                // time still remains. Example: EnabledByDate true with RemainingSeconds 0 counts
                // as finished, so startup continues to the title data and version check.
                if (maintenance.Enabled || (maintenance.EnabledByDate && maintenance.RemainingSeconds > 0))
                {
                    Debug.LogError("Juego en modo mantenimiento, aquí nos quedamos."); 

                    // Listeners receive RemainingSeconds, and the login flow stops in this branch
                    // without calling onSuccess.
                    if (OnMaintenanceEnabled != null)
                        OnMaintenanceEnabled.Invoke(maintenance.RemainingSeconds);
                }
                else
                {
                    // Obtenemos mediante Playfab un titleData con los parámetros que estimemos oportunos: Versión del juego, etc.
                    SSHeroValues values = new SSHeroValues();

                    // SetGameConfig is passed the SSHeroValues type, and the platform version
                    // below is read from static members of SSHeroValues, so the title data has to
                    // be applied before that read. When result is null, SetGameConfig is skipped,
                    // the null is reported to Crashlytics, and the static members keep whatever
                    // they already held.
                    Instance.GetTitleData(result =>
                    {
                        if (result != null)
                        {
                            values.SetGameConfig(typeof(SSHeroValues), result);
                        }
                        else
                        {
                            Crashlytics.LogException(new Exception("GetTitleData -> result, es nulo por algún motivo."));
                        }

                        bool versionsCompatibles = false;
                        // This picks which server version to compare against. A device that is not
                        // Android uses IOS_VERSION; the Editor, whatever its build target, and
                        // Android devices use ANDROID_VERSION. Example: running in the Editor
                        // while targeting iOS still compares against ANDROID_VERSION.
                        string playfabVersion = !Application.isEditor && Application.platform != RuntimePlatform.Android ? SSHeroValues.IOS_VERSION : SSHeroValues.ANDROID_VERSION;

                        // The boolean returned by CheckVersion alone decides the two branches
                        // below.
                        versionsCompatibles = Instance.CheckVersion(playfabVersion);

                        if (versionsCompatibles)
                        {
                            UpdateNeeded = false;
                            onSuccess.Invoke(false);
                        }
                        else
                        {
                            // Listeners get the local Application.version and the server version.
                            // Then onSuccess(true) tells the caller an update is needed, and the
                            // error log is written after that callback has run.
                            if (OnIncorrectLocalVersion != null)
                                OnIncorrectLocalVersion.Invoke(Application.version, playfabVersion);

                            onSuccess.Invoke(true);
                            Debug.LogError(string.Format("Version local [{0}] - Versión de Playfab [{1}]. Hay que actualizar el juego.", Application.version, playfabVersion));
                        }
                    });
                }
            }, () =>
            {
            });
		});
    }

    /// <summary>
    /// This is a two-step save. The save model is uploaded first, then currentLevel is pushed
    /// through the UpdatePlayerLevel cloud script. onSuccess runs only after both steps succeed. If
    /// the upload fails, only an error is logged and onSuccess is never called.
    /// </summary>
    public void SetGameState(SSHProgressDataModels.SSHSaveData saveData, int currentLevel, System.Action onSuccess)
    {
        UploadDataModel(saveData,
        () =>
        {
            // Los datos de juego se han subido correctamente, los cogemos de nuevo 
            Debugger.Log("PLAYFAB", "Los datos se subieron a Playfab correctamente.");

            UploadPlayerLevelAsStatistic(currentLevel, onSuccess);
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error obteniendo los datos de Playfab.");
        });
    }

    /// <summary>
    /// This loads the stored save in saveData's type and routes it by its SaveVersion. The
    /// incorrect-version callback still receives the loaded data, so the caller decides what to do
    /// with a save from another version. If loading fails, only a log line is written and neither
    /// callback runs.
    /// </summary>
    public void GetGameState(SSHProgressDataModels.SSHSaveData saveData, System.Action<SSHProgressDataModels.SSHSaveData> onSuccess, System.Action<SSHProgressDataModels.SSHSaveData> onSucessIncorrectVersion)
    {
        GetDataModel(saveData,
        (data) =>
        {
            // The condition reduces to: SaveVersion is null or empty, or CheckVersion accepts it.
            // Example: a save with an empty version goes to onSuccess; a save whose version
            // CheckVersion rejects goes to onSucessIncorrectVersion.
            if ((!string.IsNullOrEmpty(data.SaveVersion) && CheckVersion(data.SaveVersion)) || string.IsNullOrEmpty(data.SaveVersion))
            {
                Debugger.Log("PLAYFAB", "La versión de cliente y save son iguales.");

                onSuccess.Invoke(data);
            }
            else
            {
                Debugger.Log("PLAYFAB", "La versión de cliente y save son diferentes.");
                onSucessIncorrectVersion.Invoke(data);
            }
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error obteniendo los datos de Playfab.");
        });
    }

    /// <summary>
    /// This asks for 100 entries starting at position 0 of the PopularityValue statistic, which is
    /// the same request GetLeaderboardTop100 makes.
    /// </summary>
    public void GetGlobalLeaderBoard(System.Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
    {
        GetLeaderboard(0, 100, POPULARITY_VALUE, onSuccess);
    }

    /// <summary>
    /// This asks for 100 entries around the current player; GetLeaderboardAroundMe asks for 50.
    /// </summary>
    public void GetLocalLeaderBoard(System.Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
    {
        GetLeaderboardAroundPlayer(100, POPULARITY_VALUE, onSuccess);
    }

    /// <summary>
    /// This requests a single entry around the player and hands back the first element. If the
    /// returned list is empty, indexing it throws and onSuccess does not run.
    /// </summary>
    public void GetPlayerLeaderBoardEntry(System.Action<PlayfabDataModelBase.LeaderboardEntryModel> onSuccess)
    {
        GetLeaderboardAroundPlayer(1, POPULARITY_VALUE, (list) =>
        {
            onSuccess(list[0]);
        });
    }

    /// <summary>
    /// This sends the season numbers to the GetSeasons script. The generic overload deserializes
    /// FunctionResult as SSHRawSeasons. The as-cast then yields null instead of throwing if the
    /// object is of another type, so onSuccess can receive null.
    /// </summary>
    public void GetSeasons(int[] seasons, System.Action<SSHProgressDataModels.SSHRawSeasons> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetSeasons";
        // The anonymous object's property names become the JSON keys the server function reads.
        // Renaming seasons here, or the same kind of property in any request below, changes what
        // the server receives.
        request.FunctionParameter = new { seasons = seasons };
        // Every request in this class sets this flag, so each cloud script call also asks PlayFab
        // to emit a PlayStream event.
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHRawSeasons>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetSeasons SUCCESSFUL");
            if (onSuccess != null)
            {
                onSuccess(result.FunctionResult as SSHProgressDataModels.SSHRawSeasons);
            }

            // This runs only after onSuccess has returned, so whatever the callback does
            // synchronously happens before the next enqueued request is processed.
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            // ErrorProcess receives the failure code and a closure that reissues GetSeasons with
            // the same arguments. The override further down then reacts to service-unavailable and
            // ban codes.
            ErrorProcess(error.Error, () => GetSeasons(seasons, onSuccess, onError));
            Debugger.Log("PLAYFAB", "GetSeasons FAILED: " + error.ErrorMessage);
        });
    }
    
    /// <summary>
    /// This pushes one season record under the key season. The result body is not read, so success
    /// only means the script ran without a call-level error.
    /// </summary>
    public void UpdateSeason(SSHProgressDataModels.SSHRawSeason seasonData, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "UpdateSeason";
        request.FunctionParameter = new { season = seasonData };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "UpdateSeason SUCCESSFUL");
            if (onSuccess != null)
            {
                onSuccess();
            }

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => UpdateSeason(seasonData, onSuccess, onError));
            Debugger.Log("PLAYFAB", "UpdateSeason FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This is the batch form of UpdateSeason: the whole list travels in one request under the key
    /// seasons, to the UpdateSeasons script.
    /// </summary>
    public void UpdateSeasons(List<SSHProgressDataModels.SSHRawSeason> seasonsData, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "UpdateSeasons";
        request.FunctionParameter = new { seasons = seasonsData };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "UpdateSeason SUCCESSFUL");
            if (onSuccess != null)
            {
                onSuccess();
            }

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => UpdateSeasons(seasonsData, onSuccess, onError));
            Debugger.Log("PLAYFAB", "UpdateSeason FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This is the second step of SetGameState. onSuccess defaults to null, which is why the
    /// success path checks it before invoking. The level is sent under the key level.
    /// </summary>
    private void UploadPlayerLevelAsStatistic(int level, System.Action onSuccess = null)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "UpdatePlayerLevel";
        request.FunctionParameter = new { level = level };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "UploadPlayerLevelAsStatistic SUCCESSFUL");
            if (onSuccess != null)
                onSuccess.Invoke();

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => UploadPlayerLevelAsStatistic(level, onSuccess));
            Debugger.Log("PLAYFAB", "UploadPlayerLevelAsStatistic FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This holds the three currencies built by GetVirtualCurrency. Its fields stay null until that
    /// method fills them.
    /// </summary>
    public class SSHVirtualCurrencies
    {
        public VirtualCurrency Coins;
        public VirtualCurrency Energy;
        public VirtualCurrency PopularityVC;
    }

    /// <summary>
    /// Name holds the currency code. GetVirtualCurrency fills only Name and Value, so
    /// SecondsToRecharge and MaxValue stay at 0 in the objects it builds.
    /// </summary>
    public class VirtualCurrency
    {
        public string Name;
        public int SecondsToRecharge;
        public int Value;
        public int MaxValue;
    }

    /// <summary>
    /// This calls the base overload and maps its currency lookup into SSHVirtualCurrencies by
    /// reading the codes CO, EN and PO with the indexer. The second value the base callback passes
    /// is not used here. On failure only an error is logged and onSuccess is not called.
    /// </summary>
    public void GetVirtualCurrency(System.Action<SSHVirtualCurrencies> onSuccess)
    {
        GetVirtualCurrency((vc, vcTime) =>
        {
            SSHVirtualCurrencies virtualCurrenciesData = new SSHVirtualCurrencies();
            virtualCurrenciesData.Coins = new VirtualCurrency();
            virtualCurrenciesData.Coins.Name = "CO";
            virtualCurrenciesData.Coins.Value = vc["CO"];

            virtualCurrenciesData.Energy = new VirtualCurrency();
            virtualCurrenciesData.Energy.Name = "EN";
            virtualCurrenciesData.Energy.Value = vc["EN"];

            virtualCurrenciesData.PopularityVC = new VirtualCurrency();
            virtualCurrenciesData.PopularityVC.Name = "PO";
            virtualCurrenciesData.PopularityVC.Value = vc["PO"];

            Debugger.Log("PLAYFAB", "Monedas obtenidas correctamente.");

            onSuccess(virtualCurrenciesData);
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Error obtenido las monedas virtuales.");
        });
    }

    /// <summary>
    /// This is the JSON shape of the GetEnergy script result. JsonUtility matches fields by name,
    /// so the field names here must match the keys the script returns.
    /// </summary>
    public class SSHEnergyResponse
    {
        public int Energy;
        public int RemainingTime;
        public bool ShieldObtained;
    }

    /// <summary>
    /// Unlike the typed calls, this uses the non-generic overload and parses
    /// FunctionResult.ToString() with JsonUtility. Fields missing from that JSON keep their
    /// defaults, 0 and false. onSuccess may be null, and the response is parsed only when it is
    /// given.
    /// </summary>
    public void GetEnergy(System.Action<SSHEnergyResponse> onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetEnergy";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetPlayerEnergy SUCCESSFUL");

            if (onSuccess != null)
                onSuccess(JsonUtility.FromJson<SSHEnergyResponse>(result.FunctionResult.ToString()));

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetEnergy(onSuccess));

            Debugger.Log("PLAYFAB", "GetEnergy FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This buys the item id EnergyRefill through BuyWithCoins, so it follows that method's rule
    /// that only a not-enough-currency result calls onError.
    /// </summary>
    public void BuyEnergyRefill(System.Action onSuccess, System.Action onError)
    {
        BuyWithCoins("EnergyRefill", onSuccess, onError);
    }

    /// <summary>
    /// These are the result codes the cloud scripts place in PlayfabStandardResponseModel.Result.
    /// Only NOT_ENOUGH_CURRENCY and NOT_ENOUGH_ENERGY are compared in this class, and the numbers
    /// must match the ones the server returns.
    /// </summary>
    public enum ReturnedErrors
    {
        NOT_ENOUGH_CURRENCY = 401,
        NOT_ENOUGH_ENERGY = 402,
        EMPTY_PROFILE = 403,
    }

    /// <summary>
    /// This is a server-side purchase by item id. The response text is parsed with JsonUtility, and
    /// only Result 401 counts as a refusal. Example: Result 401 calls onError, while 0, 402 or any
    /// other value calls onSuccess. A call-level failure goes to ErrorProcess and calls neither
    /// callback.
    /// </summary>
    public void BuyWithCoins(string itemId, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "BuyWithCoins";
        request.FunctionParameter = new { itemId = itemId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "BuyItem SUCCESSFUL");
            var Data = JsonUtility.FromJson<PlayfabDataModelBase.PlayfabStandardResponseModel>(result.FunctionResult.ToString());

            if (Data.Result == (int)ReturnedErrors.NOT_ENOUGH_CURRENCY)
            {
                onError.Invoke();
            }
            else
            {
                onSuccess.Invoke();
            }

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => BuyWithCoins(itemId, onSuccess, onError));

            Debugger.Log("PLAYFAB", "BuyItem FAILED: " + error.ErrorMessage);
        });
    }

    
    /// <summary>
    /// Each reason is sent as its enum name through ToString, for example ENERGY_VIDEO_REWARD, so
    /// renaming a member changes the string the server receives.
    /// </summary>
    public enum EnergyGainReason
    {
        LOCAL_TEST,
        ENERGY_REFILL,
        ENERGY_REFILL_SHOP,
        ENERGY_VIDEO_REWARD
    }
    /// <summary>
    /// This reports an energy gain with its reason. It has no callback, and the result body is not
    /// inspected.
    /// </summary>
    public void OnEnergyObtained(EnergyGainReason reason)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "OnEnergyObtained";
        request.FunctionParameter = new { reason = reason.ToString() };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "OnEnergyObtained SUCCESSFUL");
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => OnEnergyObtained(reason));
            Debugger.Log("PLAYFAB", "OnEnergyObtained FAILED: " + error.ErrorMessage);
        });
    }



    /// <summary>
    /// As with EnergyGainReason, the member names themselves are sent to the server, so they must
    /// stay in step with what the OnCoinsObtained script expects.
    /// </summary>
    public enum CoinsGainReason
    {
        LOCAL_TEST,
        COINS_FACEBOOK_REWARD,
        COINS_CHOOSE_TEAM_REWARD,
        COINS_FIRST_REWARD,
        COINS_VIDEO_REWARD_PER_SEASON,
        COINS_VIDEO_REWARD,
        IAP
    }

    /// <summary>
    /// This reports a coin gain with the reason name and a season number, sent together in one
    /// anonymous object. The result body is not inspected.
    /// </summary>
    public void OnCoinsObtained(CoinsGainReason reason, int season)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "OnCoinsObtained";
        request.FunctionParameter = new
        { 
            reason = reason.ToString(),
            season = season
        };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "OnCoinsObtained SUCCESSFUL");
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => OnCoinsObtained(reason, season));
            Debugger.Log("PLAYFAB", "OnCoinsObtained FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This mirrors BuyWithCoins but tests a different code: only Result 402 (NOT_ENOUGH_ENERGY)
    /// calls onError, and any other Result calls onSuccess. A call-level failure calls neither
    /// callback.
    /// </summary>
    public void ConsumeEnergy(System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "ConsumeEnergy";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "ConsumeEnergy SUCCESSFUL");
            var Data = JsonUtility.FromJson<PlayfabDataModelBase.PlayfabStandardResponseModel>(result.FunctionResult.ToString());

            if (Data.Result == (int)ReturnedErrors.NOT_ENOUGH_ENERGY)
            {
                onError.Invoke();
            }
            else
            {
                onSuccess.Invoke();
            }

            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => ConsumeEnergy(onSuccess, onError));

            Debugger.Log("PLAYFAB", "ConsumeEnergy FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This is the typed result of FinishLevel: PopularityRangeEarn plus NewPrizes.
    /// </summary>
    [System.Serializable]
    public class SSHFinishLevelResponse
    {
        public int PopularityRangeEarn;
        public SSHNewPrizes NewPrizes;
    }

    /// <summary>
    /// This holds one integer per star tier, Star1 to Star3, inside SSHFinishLevelResponse.
    /// </summary>
    [System.Serializable]
    public class SSHNewPrizes
    {
        public int Star1;
        public int Star2;
        public int Star3;
    }

    /// <summary>
    /// This calls the UpdateReward script and passes its SSHPopularityInitialInfo to onSuccess. On
    /// failure the repeat closure goes to ErrorProcess and onError is also invoked straight away,
    /// so onError must not be null here.
    /// </summary>
    public void UpdateReward(System.Action<SSHProgressDataModels.SSHPopularityInitialInfo> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "UpdateReward";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHPopularityInitialInfo>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "OnGameEnter SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHPopularityInitialInfo);
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => UpdateReward(onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "OnGameEnter FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This is a purchase paid with popularity. Unlike BuyWithCoins, the response is not parsed, so
    /// any script run without a call error counts as success. A call failure invokes onError after
    /// ErrorProcess.
    /// </summary>
    public void BuyWithPopularity(string itemId, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "BuyWithPopularity";
        request.FunctionParameter = new { itemId = itemId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "BuyPopularityItem SUCCESSFUL");
            onSuccess();
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => BuyWithPopularity(itemId, onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "BuyPopularityItem FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This calls the GetNextCollectTime script and passes the typed collect-time result on. It
    /// also calls onError on a call failure.
    /// </summary>
    public void GetNextCollectTime(System.Action<SSHProgressDataModels.SSHNextPopularityCollectTime> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetNextCollectTime";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHNextPopularityCollectTime>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetNextCollectTime SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHNextPopularityCollectTime);
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetNextCollectTime(onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "GetNextCollectTime FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// The server function called is GetNextPopularity, which differs from this method's name. The
    /// typed result is passed on through an as-cast.
    /// </summary>
    public void GetNextPopularityCycleInfo(System.Action<SSHProgressDataModels.SSHNextPopularity> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetNextPopularity";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHNextPopularity>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetNextPopularityCycleInfo SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHNextPopularity);
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetNextPopularityCycleInfo(onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "GetNextPopularityCycleInfo FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// The script called is GetCurrentPopularityReward, and its result is delivered as
    /// SSHCurrentPopularity.
    /// </summary>
    public void GetCurrentPopularityCycleReward(System.Action<SSHProgressDataModels.SSHCurrentPopularity> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetCurrentPopularityReward";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHCurrentPopularity>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetCurrentPopularityCycleInfo SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHCurrentPopularity);
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetCurrentPopularityCycleReward(onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "GetCurrentPopularityCycleInfo FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This sends the same GetNextCollectTime script with the same result type as
    /// GetNextCollectTime above. The two methods differ only in their log text.
    /// </summary>
    public void GetNextPopularityCollectTime(System.Action<SSHProgressDataModels.SSHNextPopularityCollectTime> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetNextCollectTime";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHNextPopularityCollectTime>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetNextPopularityCollectTime SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHNextPopularityCollectTime);
            ProcessNextEnqueuedRequest();
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetNextPopularityCollectTime(onSuccess, onError));

            onError();

            Debugger.Log("PLAYFAB", "GetNextPopularityCollectTime FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This is a two-stage collect. The collect script runs, then ConsumePopularityItems repeats
    /// until everything is consumed, and only then does onSuccess get the collect result. onError
    /// defaults to null, so each place that uses it checks for null, including inside
    /// ConsumePopularityItems.
    /// </summary>
    public void CollectPopularityCurrency(System.Action<SSHProgressDataModels.SSHCurrentPopularity> onSuccess, System.Action onError = null)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "CollectPopularityCurrency";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHCurrentPopularity>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "CollectPopularityCurrency SUCCESSFUL");

            //La ejecución del script de collect NO consuma los items, nosotros no tenemos que avisar al cliente ni a playfab de que 
            //recibirlos, ya que se dan automáticamente. Hacemos un consume de una de las divisas de popularidad
            ConsumePopularityItems(() =>
            {
                // result is captured from the collect call, not from the consume calls.
                // ProcessNextEnqueuedRequest therefore runs only after the whole consume chain has
                // finished.
                onSuccess(result.FunctionResult as SSHProgressDataModels.SSHCurrentPopularity);
                ProcessNextEnqueuedRequest();
            },
            onError);
        },
        error =>
        {
            ErrorProcess(error.Error, () => CollectPopularityCurrency(onSuccess, onError));

            if (onError != null)
                onError();

            Debugger.Log("PLAYFAB", "CollectPopularityCurrency FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This reports a watched popularity video. No result data is read, and onError may be null, so
    /// it is checked before being called.
    /// </summary>
    public void WatchPopularityVideo(System.Action onSuccess, System.Action onError = null)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "WatchPopularityVideo";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "WatchPopularityVideo SUCCESSFUL");
            onSuccess();
        },
        error =>
        {
            ErrorProcess(error.Error, () => WatchPopularityVideo(onSuccess, onError));

            if (onError != null)
                onError();

            Debugger.Log("PLAYFAB", "WatchPopularityVideo FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This loops by recursion. Each successful round checks AllConsumed and, if it is false, sends
    /// another request with the same callbacks. Example: if the first two rounds report false and
    /// the third reports true, the script runs three times and onSuccess runs once. A failed round
    /// hands a repeat closure to ErrorProcess and calls onError when it is given.
    /// </summary>
    public void ConsumePopularityItems(System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "ConsumePopularityItems";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHConsumeItemsResult>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "ConsumePopularityItems SUCCESSFUL");

            // This is a direct cast rather than as, so a result of another type throws here
            // instead of becoming null.
            SSHProgressDataModels.SSHConsumeItemsResult apiExecutionResult = (SSHProgressDataModels.SSHConsumeItemsResult)result.FunctionResult;

            if (apiExecutionResult.AllConsumed)
            {
                Debugger.Log("PLAYFAB", "No quedan items por consumir. Proceso finalizado.");

                onSuccess();
            }
            else
            {
                Debugger.Log("PLAYFAB", "Quedan items por consumir, llamamos de nuevo ...");
                ConsumePopularityItems(onSuccess, onError);
            }
        },
        error =>
        {
            ErrorProcess(error.Error, () => ConsumePopularityItems(onSuccess, onError));

            Debugger.Log("PLAYFAB", "ConsumePopularityItems FAILED: " + error.ErrorMessage);

            if (onError != null)
                onError();
        });
    }

    /// <summary>
    /// This reads the current popularity value. The typed result is direct-cast before onSuccess,
    /// and onError is invoked after ErrorProcess on a call failure.
    /// </summary>
    public void GetCurrentPopularityValue(System.Action<SSHProgressDataModels.SSHPopularity> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetCurrentPopularityValue";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHPopularity>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetCurrentPopularityValue SUCCESSFUL");

            SSHProgressDataModels.SSHPopularity apiExecutionResult = (SSHProgressDataModels.SSHPopularity)result.FunctionResult;

            onSuccess(apiExecutionResult);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetCurrentPopularityValue(onSuccess, onError));
            Debugger.Log("PLAYFAB", "GetCurrentPopularityValue FAILED: " + error.ErrorMessage);
            onError();
        });
    }

    /// <summary>
    /// This fetches the bonus table for popularity ranges. On a call failure onError is invoked
    /// unconditionally, so it must be supplied.
    /// </summary>
    public void GetPopularityRangesBonus(System.Action<SSHProgressDataModels.SSHPopularityRangesBonus> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPopularityRangesBonus";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHPopularityRangesBonus>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetCurrentPopularityRangesStats SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHPopularityRangesBonus);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPopularityRangesBonus(onSuccess, onError));
            Debugger.Log("PLAYFAB", "GetCurrentPopularityRangesStats FAILED: " + error.ErrorMessage);

            onError();
        });
    }

    /// <summary>
    /// This claims one range reward by rewardId. The result body is ignored, so success only means
    /// the call itself worked.
    /// </summary>
    public void ClaimPopularityRangeReward(string rewardId, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "ClaimPopularityRangeReward";
        request.FunctionParameter = new { rewardId = rewardId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "ClaimPopularityRangeReward SUCCESSFUL");

            onSuccess();
        },
        error =>
        {
            ErrorProcess(error.Error, () => ClaimPopularityRangeReward(rewardId, onSuccess, onError));
            Debugger.Log("PLAYFAB", "ClaimPopularityRangeReward FAILED: " + error.ErrorMessage);

            onError();
        });
    }

    /// <summary>
    /// The typed result is direct-cast, so a mismatched type throws instead of yielding null.
    /// </summary>
    public void GetPopularityRangesRewards(System.Action<SSHProgressDataModels.SSHPopularityRangesRewards> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPopularityRangesRewards";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHPopularityRangesRewards>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetPopularityRangesRewards SUCCESSFUL");

            onSuccess((SSHProgressDataModels.SSHPopularityRangesRewards)result.FunctionResult);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPopularityRangesRewards(onSuccess, onError));
            Debugger.Log("PLAYFAB", "GetPopularityRangesRewards FAILED: " + error.ErrorMessage);

            onError();
        });
    }

    /// <summary>
    /// This fetches the popularity ranges, delivered through an as-cast that yields null for a
    /// mismatched result type.
    /// </summary>
    public void GetPopularityRanges(System.Action<SSHProgressDataModels.SSHPopularityRanges> onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPopularityRanges";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHProgressDataModels.SSHPopularityRanges>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetPopularityRangesEarnings SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHProgressDataModels.SSHPopularityRanges);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPopularityRanges(onSuccess, onError));
            Debugger.Log("PLAYFAB", "GetPopularityRangesEarnings FAILED: " + error.ErrorMessage);

            onError();
        });
    }

    /// <summary>
    /// This reports the end of a level. All seven values go in one anonymous object whose property
    /// names are the JSON keys. onSuccess receives the SSHFinishLevelResponse, or null if the
    /// result is another type. On failure the repeat closure goes to ErrorProcess and then onError
    /// is called.
    /// </summary>
    public void FinishLevel(int stars,
                            int season,
                            bool isTraining,
                            bool seasonFinished,
                            bool seasonAllStarsCompleted,
                            int seasonLevel,
                            int goals,
                            System.Action<SSHFinishLevelResponse> onSuccess, System.Action onError)
    {
        var cloudScriptParameters = new
        {
            stars = stars,
            season = season,
            isTraining = isTraining,
            seasonFinished = seasonFinished,
            seasonAllStarsCompleted = seasonAllStarsCompleted,
            seasonLevel = seasonLevel,
            goals = goals
        };

        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "FinishLevel";
        request.FunctionParameter = cloudScriptParameters;
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHFinishLevelResponse>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "FinishLevel SUCCESSFUL");

            onSuccess(result.FunctionResult as SSHFinishLevelResponse);
        },
        error =>
        {
            ErrorProcess(error.Error, () => FinishLevel(stars, season, isTraining, seasonFinished, seasonAllStarsCompleted, seasonLevel, goals, onSuccess, onError));
            Debugger.Log("PLAYFAB", "FinishLevel FAILED: " + error.ErrorMessage);

            onError();
        });
    }

    /// <summary>
    /// The base handling runs first, then two codes add session effects here. Every other code gets
    /// only the base handling.
    /// </summary>
    public override void ErrorProcess(PlayFabErrorCode error, System.Action cancelledRequest)
    {
        base.ErrorProcess(error, cancelledRequest);

        switch (error)
        {
            case PlayFabErrorCode.ServiceUnavailable:
                // ConnectionLost is raised only if a session was active. Example: with LoggedIn
                // true, a ServiceUnavailable sets ConnectionLost true and LoggedIn false and fires
                // OnDisconnected. A second one while already logged out leaves ConnectionLost as
                // it was and just fires OnDisconnected again.
                if (LoggedIn == true)
                    ConnectionLost = true;

                LoggedIn = false;

                if (OnDisconnected != null)
                    OnDisconnected.Invoke();

                break;

            // A ban clears LoggedIn without touching ConnectionLost and raises OnUserBanned if
            // anything is subscribed.
            case PlayFabErrorCode.AccountBanned:
                LoggedIn = false;

                if (OnUserBanned != null)
                    OnUserBanned.Invoke();

                break;

            default:
                break;
        }
    }

    #region game specific

    /// <summary>
    /// This is the same request as GetGlobalLeaderBoard; the lambda only forwards the list.
    /// </summary>
    public void GetLeaderboardTop100(System.Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
    {
        GetLeaderboard(0, 100, POPULARITY_VALUE, (result) =>
        {
            onSuccess(result);
        });
    }

    /// <summary>
    /// This asks for 50 entries around the player, half the count GetLocalLeaderBoard requests.
    /// </summary>
    public void GetLeaderboardAroundMe(System.Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
    {
        GetLeaderboardAroundPlayer(50, POPULARITY_VALUE, (result) =>
        {
            onSuccess(result);
        });
    }

    /// <summary>
    /// This sends the chosen characterId to the GrantInitialPersonalization script. onSuccess gets
    /// no data, and on failure it is not called.
    /// </summary>
    public void SetInitialPersonalization(int characterId, System.Action onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GrantInitialPersonalization";
        request.FunctionParameter = new { characterId = characterId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "SetInitialPersonalization SUCCESSFUL");

            onSuccess();
        },
        error =>
        {
            ErrorProcess(error.Error, () => SetInitialPersonalization(characterId, onSuccess));
            Debugger.Log("PLAYFAB", "SetInitialPersonalization FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This wrapper lets an outfit be stored and loaded with UploadDataModel and GetDataModel,
    /// which take PlayfabModel subclasses. It is also the typed result of GetPlayerOutfit. The
    /// empty constructor lets a blank instance be created as the model passed to GetDataModel.
    /// </summary>
    [System.Serializable]
    public class PlayfabCustomizationOutfit : PlayfabDataModelBase.PlayfabModel
    {
        public CustomizationOutFit Outfit;

        public PlayfabCustomizationOutfit()
        {
        }
    }

    /// <summary>
    /// This is the same kind of wrapper for AgentStyleAndColor, used by SaveAgentStyleAndColor,
    /// GetAgentStyleAndColor and GetPlayerStyle.
    /// </summary>
    [System.Serializable]
    public class PlayfabAgentStyleAndColor : PlayfabDataModelBase.PlayfabModel
    {
        public AgentStyleAndColor Style;

        public PlayfabAgentStyleAndColor()
        {
        }
    }

    /// <summary>
    /// This is fire-and-forget: it wraps the outfit and uploads it. The caller gets no completion
    /// callback, only log lines on success or failure.
    /// </summary>
    public void SaveCustomizationOutfit(CustomizationOutFit outfit)
    {
        PlayfabCustomizationOutfit playfabCustomizationOutfit = new PlayfabCustomizationOutfit();
        playfabCustomizationOutfit.Outfit = outfit;

        UploadDataModel(playfabCustomizationOutfit,
        () =>
        {
            Debugger.Log("PLAYFAB", "Datos de apariencia subidos.");
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error subiendo datos de apariencia.");
        });
    }

    /// <summary>
    /// Like SaveCustomizationOutfit, this uploads without a completion callback. Success and
    /// failure only write log lines.
    /// </summary>
    public void SaveAgentStyleAndColor(AgentStyleAndColor style)
    {
        PlayfabAgentStyleAndColor playfabAgentStyleAndColor = new PlayfabAgentStyleAndColor();
        playfabAgentStyleAndColor.Style = style;

        UploadDataModel(playfabAgentStyleAndColor,
        () =>
        {
            Debugger.Log("PLAYFAB", "Datos de estilo y color subidos.");
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error subiendo datos de estilo y color.");
        });
    }

    /// <summary>
    /// GetDataModel is given a blank wrapper and returns the loaded one, whose Outfit is then
    /// unwrapped. On failure only an error is logged and onSuccess is not called.
    /// </summary>
    public void GetCustomizationOufit(System.Action<CustomizationOutFit> onSuccess)
    {
        GetDataModel(new PlayfabCustomizationOutfit(),
        (data) =>
        {
            Debugger.Log("PLAYFAB", "Datos de apariencia obtenidos.");
            onSuccess(data.Outfit);
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error obteniendo los datos de apariencia.");
        });
    }

    /// <summary>
    /// This loads the local player's stored style through a blank PlayfabAgentStyleAndColor
    /// wrapper, then passes on its Style field.
    /// </summary>
    public void GetAgentStyleAndColor(System.Action<AgentStyleAndColor> onSuccess)
    {
        GetDataModel(new PlayfabAgentStyleAndColor(),
        (data) =>
        {
            Debugger.Log("PLAYFAB", "Datos de estilo y color obtenidos.");
            onSuccess(data.Style);
        },
        () =>
        {
            Debugger.LogError("PLAYFAB", "Hubo un error obteniendo los datos de estilo y color.");
        });
    }

    /// <summary>
    /// This reads another player's outfit by id through a cloud script. A result that is null or of
    /// another type gives onSuccess(null), so callers must accept null.
    /// </summary>
    public void GetPlayerOutfit(string playerId, System.Action<CustomizationOutFit> onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPlayerOutfit";
        request.FunctionParameter = new { playerId = playerId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<PlayfabCustomizationOutfit>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetPlayerOutfit SUCCESSFUL");

            var data = result.FunctionResult as PlayfabCustomizationOutfit;

            if (data == null)
            {
                onSuccess(null);
            }
            else
            {
                onSuccess(data.Outfit);
            }
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPlayerOutfit(playerId, onSuccess));
            Debugger.Log("PLAYFAB", "GetPlayerOutfit FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This works the same way as GetPlayerOutfit, written as a conditional expression: a missing
    /// or mistyped result passes null to onSuccess.
    /// </summary>
    public void GetPlayerStyle(string playerId, System.Action<AgentStyleAndColor> onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPlayerStyle";
        request.FunctionParameter = new { playerId = playerId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<PlayfabAgentStyleAndColor>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetPlayerStyle SUCCESSFUL");

            var data = result.FunctionResult as PlayfabAgentStyleAndColor;

            onSuccess(data == null ? null : data.Style);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPlayerStyle(playerId, onSuccess));
            Debugger.Log("PLAYFAB", "GetPlayerStyle FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// These are the totals returned by the GetPlayerStats script for any player id.
    /// </summary>
    [System.Serializable]
    public class SSHStats
    {
        public int TotalTrainings;
        public int TotalStars;
        public int CurrencySpent;
        public int TotalBoughtItems;
        public int Goals;
    }

    /// <summary>
    /// This fetches stats for any player id. The as-cast can pass null to onSuccess.
    /// </summary>
    public void GetPlayerStats(string playerId, System.Action<SSHStats> onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPlayerStats";
        request.FunctionParameter = new { playerId = playerId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHStats>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetStats SUCCESSFUL");

            var data = result.FunctionResult as SSHStats;

            onSuccess(data);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetPlayerStats(playerId, onSuccess));
            Debugger.Log("PLAYFAB", "GetStats FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This calls the same GetPlayerStats script with the local PlayfabId, which is read when the
    /// request is built. That makes it meaningful only after login has set the id.
    /// </summary>
    public void GetMyStats(System.Action<SSHStats> onSuccess)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "GetPlayerStats";
        request.FunctionParameter = new { playerId = PlayfabId };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHStats>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "GetStats SUCCESSFUL");

            var data = result.FunctionResult as SSHStats;

            onSuccess(data);
        },
        error =>
        {
            ErrorProcess(error.Error, () => GetMyStats(onSuccess));
            Debugger.Log("PLAYFAB", "GetStats FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This adds goals to the local player's stats, sending both PlayfabId and goals. The result is
    /// typed as SSHStats but never read.
    /// </summary>
    public void AddGoalsStat(int goals)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "AddGoalsStat";
        request.FunctionParameter = new { playerId = PlayfabId, goals = goals };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript<SSHStats>(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "AddGoalsStat SUCCESSFUL");
        },
        error =>
        {
            ErrorProcess(error.Error, () => AddGoalsStat(goals));
            Debugger.Log("PLAYFAB", "AddGoalsStat FAILED: " + error.ErrorMessage);
        });
    }

    #region Retry
    /// <summary>
    /// This asks the server to reset the retry state. It sends no parameters and takes no
    /// callbacks.
    /// </summary>
    public void ResetRetries()
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "ResetRetries";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "ResetRetries SUCCESSFUL");
        },
        error =>
        {
            ErrorProcess(error.Error, () => ResetRetries());
            Debugger.Log("PLAYFAB", "ResetRetries FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This pays for a retry through the PayForRetryNew script. Only Result 401 calls onError, and
    /// any other Result calls onSuccess. A call failure goes to ErrorProcess and calls neither
    /// callback.
    /// </summary>
    public void PayForRetry(int season, System.Action onSuccess, System.Action onError)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "PayForRetryNew";
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "PayForRetry SUCCESSFUL");
            var Data = JsonUtility.FromJson<PlayfabDataModelBase.PlayfabStandardResponseModel>(result.FunctionResult.ToString());

            if (Data.Result == (int)ReturnedErrors.NOT_ENOUGH_CURRENCY)
            {
                onError();
            }
            else
            {
                onSuccess();
            }
        },
        error =>
        {
            ErrorProcess(error.Error, () => PayForRetry(season, onSuccess, onError));
            Debugger.Log("PLAYFAB", "PayForRetry FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This holds one SSHRetry per retry, each with its own Cost array.
    /// </summary>
    [System.Serializable]
    public class SSHRetriesCost
    {
        public List<SSHRetry> Retries;
    }

    public class SSHRetry
    {
        public int[] Cost;
    }

    /// <summary>
    /// This reports 10 synchronously through onSuccess without contacting the server. onError is
    /// never called.
    /// </summary>
    public void GetRetriesCost(System.Action<int> onSuccess, System.Action onError)
    {
        onSuccess(10);
    }
    #endregion

    #region New seasons
    /// <summary>
    /// This unlocks a season by number. As in the other purchases, only Result 401 calls onError;
    /// every other Result calls onSuccess.
    /// </summary>
    public void UnlockNewSeason(int season, System.Action onSuccess, System.Action onError)
    {
        ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "UnlockNewSeason";
        request.FunctionParameter = new { season = season };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "UnlockNewSeason SUCCESSFUL");
            var Data = JsonUtility.FromJson<PlayfabDataModelBase.PlayfabStandardResponseModel>(result.FunctionResult.ToString());

            if (Data.Result == (int)ReturnedErrors.NOT_ENOUGH_CURRENCY)
            {
                onError();
            }
            else
            {
                onSuccess();
            }
        },
        error =>
        {
            ErrorProcess(error.Error, () => UnlockNewSeason(season, onSuccess, onError));
            Debugger.Log("PLAYFAB", "UnlockNewSeason FAILED: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// This has the same request and response handling as UnlockNewSeason but calls the
    /// PayForNewSeason script.
    /// </summary>
    public void PayForNewSeason(int season, System.Action onSuccess, System.Action onError)
    {
        ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "PayForNewSeason";
        request.FunctionParameter = new { season = season };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "PayForNewSeason SUCCESSFUL");
            var Data = JsonUtility.FromJson<PlayfabDataModelBase.PlayfabStandardResponseModel>(result.FunctionResult.ToString());

            if (Data.Result == (int)ReturnedErrors.NOT_ENOUGH_CURRENCY)
            {
                onError();
            }
            else
            {
                onSuccess();
            }
        },
        error =>
        {
            ErrorProcess(error.Error, () => PayForNewSeason(season, onSuccess, onError));
            Debugger.Log("PLAYFAB", "PayForNewSeason FAILED: " + error.ErrorMessage);
        });
    }
    #endregion

    /// <summary>
    /// This sends points to the SetPlayerAsSpecial script as fire-and-forget. No callback runs and
    /// the result is not read.
    /// </summary>
    public void SetPlayerAsSpecial(int points)
    {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = "SetPlayerAsSpecial";
        request.FunctionParameter = new { points = points };
        request.GeneratePlayStreamEvent = true;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debugger.Log("PLAYFAB", "SetPlayerAsSpecial SUCCESSFUL");
        },
        error =>
        {
            ErrorProcess(error.Error, () => SetPlayerAsSpecial(points));
            Debugger.Log("PLAYFAB", "SetPlayerAsSpecial FAILED: " + error.ErrorMessage);
        });
    }
    #endregion
}
