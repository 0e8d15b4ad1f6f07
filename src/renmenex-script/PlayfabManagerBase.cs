/*
 * Wraps the PlayFab client API for a Unity game: it chooses a development or release title in
 * Awake, logs the player in, and exposes one asynchronous method per server call (cloud script
 * functions, user and title data, stores, catalog, inventory, leaderboards, time, save version).
 * Login first tries Facebook and falls back to an Android device-ID login when there is no
 * Facebook token or the Facebook login fails. Failed calls go to ErrorProcess, which queues a
 * retry closure when the error code is ServiceUnavailable. Most success callbacks then call
 * ProcessNextEnqueuedRequest, so each success replays at most one queued retry. Subclasses supply
 * the two title ids and may override Awake, UpdateLoggedIn and ErrorProcess.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System;
using Telvano.Debugging;
using Facebook.Unity;
using System.Linq;

namespace RenmeNex
{
    /// <summary>
    /// Abstract MonoBehaviour: a subclass must implement GetPlayfabDevelopmentId and
    /// GetPlayfabReleaseId, and Awake must run before any login so the requests carry the chosen
    /// title id.
    /// </summary>
    public abstract class PlayfabManagerBase : MonoBehaviour
    {
        /// <summary>
        /// Compared against the Result field of the standard response model returned by the coin
        /// and delete cloud script functions; only this value runs their onSuccess callbacks.
        /// </summary>
        public const int RESULT_OK = 200;
        /// <summary>
        /// Result value that those cloud script functions send back to refuse the call for a
        /// non-tester account; it is only logged as an error.
        /// </summary>
        public const int RESULT_NOT_TESTER = 405;

        [Space(10)]
        [Header("Manager internal variables (do not modify)")]
        public string PlayfabId;
        /// <summary>
        /// Filled by GetAccountInfo from the title-level display name.
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// Written by GetAccountInfo only when the server sends a first-login date; otherwise it
        /// keeps its previous value, which starts as DateTime's default.
        /// </summary>
        public DateTime FirstLogin;
        /// <summary>
        /// Cached by GetPlayerCountry from the read-only "UserCountry" user data entry.
        /// </summary>
        public string UserCountryCode;
        public string FirebasePushToken;
        bool m_registeredForPush;

        [Space(10)]
        [Header("State variables")]
        public bool LoggedIn;
        /// <summary>
        /// Checked by UpdateLoggedIn: when a successful login finds it true, it is cleared and
        /// OnReconnected fires.
        /// </summary>
        public bool ConnectionLost;


        [Space(10)]
        [Header("Versions")]
        public int LocalMajorVersion;
        [Space(10)]
        [Header("Versions")]
        public int LocalUpdateVersion;
        [Space(10)]
        [Header("Versions")]
        public int LocalInternalBuildVersion;

        /// <summary>
        /// The three Playfab* fields hold the server version string passed to CheckVersion, split
        /// the same way.
        /// </summary>
        public int PlayfabMajorVersion;
        public int PlayfabUpdateVersion;
        public int PlayfabInternalBuildVersion;

        [Space(10)]
        [Header("DEBUG")]
        public bool DebugImpossibleConnection = false;
        /// <summary>
        /// Awake turns this on in the editor or for listed test devices; a value already set in the
        /// Inspector is kept, because it is OR-ed into the result.
        /// </summary>
        public bool Testing;
        /// <summary>
        /// Optional: when null, the device check in Awake is skipped and Testing depends only on
        /// the editor flag and its own value.
        /// </summary>
        public TestingDevicesDataModel TestingDevicesDataModel;

        /// <summary>
        /// Callback from Login, kept in a field so the Facebook completion handlers and the
        /// device-ID fallback can reach it. It is cleared after a successful login so it runs only
        /// once.
        /// </summary>
        protected Action m_onLoggedInSuccessCallbackRef;

        // EVENTS ==============================================================

        /// <summary>
        /// Disparado si se pierde la conexión tras un login exitoso.
        /// </summary>
        public OnEvent OnDisconnected;
        /// <summary>
        /// Disparado si se recupera la conexión tras un login exitoso.
        /// </summary>
        public OnEvent OnReconnected;

        /// <summary>
        /// Disparado cada vez que se actualiza el estado de login.
        /// </summary>
        public OnEvent OnConnected;
        /// <summary>
        /// Disparado si el usuario ya se había autentificado antes y está suspendido y no puede entrar en el juego.
        /// </summary>
        public OnEvent OnUserBanned;
        /// <summary>
        /// Disparado al inicio de la aplicación si se está en período de mantenimiento.
        /// </summary>
        public OnFloatEvent OnMaintenanceEnabled;
        /// <summary>
        /// Disparado al inicio de la aplicación si la versión de la app instalada es incorrecta.
        /// </summary>
        public OnStringEvent OnIncorrectLocalVersion;

        /// <summary>
        /// FIFO queue of retry closures, created on the first ServiceUnavailable error that comes
        /// with a retry. ErrorProcess adds to its end and ProcessNextEnqueuedRequest takes from its
        /// front.
        /// </summary>
        List<Action> m_enqueuedPetitions;

        public delegate void OnEvent();
        public delegate void OnFloatEvent(float param);
        public delegate void OnStringEvent(string param1, string param2);

        /// <summary>
        /// Inspector default; Awake always overwrites it with one of the two abstract ids, and the
        /// Facebook and custom-ID login requests send it as TitleId.
        /// </summary>
        public string PlayfabTitleId = "PLAYFAB_TITLE_ID";
        /// <summary>
        /// User data key under which GetSaveVerion and SetSaveVerion store the save version as a
        /// decimal string.
        /// </summary>
        const string SaveVersionKey = "SaveVersion";

        public static string PlayfabDevelopmentId
        {
            get
            {
                return string.Empty;
            }
        }
        public static string PlayfabReleaseId
        {
            get
            {
                return string.Empty;
            }
        }

        protected abstract string GetPlayfabDevelopmentId();
        protected abstract string GetPlayfabReleaseId();

        public virtual void Awake()
        {
            // Testing is true in the editor, when already set, or when the device's unique id is
            // in the testing list; the list is never consulted in the editor because of
            // short-circuit evaluation.
            Testing = Application.isEditor || Testing || (TestingDevicesDataModel != null && TestingDevicesDataModel.IsTestingDevice(SystemInfo.deviceUniqueIdentifier));

            if (Testing)
            {
                UnityEngine.Debug.Log("Playfab en modo DEV");
                // The SDK setting and the public field are both assigned, so SDK calls and
                // requests that set TitleId explicitly use the same title.
                PlayFabSettings.TitleId = PlayfabTitleId = GetPlayfabDevelopmentId();
            }
            else
            {
                UnityEngine.Debug.Log("Playfab en modo RELEASE");
                PlayFabSettings.TitleId = PlayfabTitleId = GetPlayfabReleaseId();
            }
        }

        /// <summary>
        /// Entry point for a normal login. The callback is stored before the Facebook attempt so
        /// that either the Facebook handler or the device-ID fallback can run it once login
        /// succeeds.
        /// </summary>
        public void Login(Action onLoggedIn = null)
        {
            m_onLoggedInSuccessCallbackRef = onLoggedIn;
            PlayfabLoginWithFacebook();
        }

        /// <summary>
        /// Each login path calls this with true after success. OnReconnected fires only when a
        /// connection loss was flagged beforehand, and clearing the flag makes it fire once per
        /// loss. OnConnected fires on every call, whatever the value.
        /// </summary>
        public virtual void UpdateLoggedIn(bool value)
        {
            LoggedIn = value;

            if (LoggedIn && ConnectionLost)
            {
                ConnectionLost = false;
                if (OnReconnected != null) OnReconnected();
            }

            if (OnConnected != null) OnConnected();
        }

        #region USER EXISTANCE LOGIN AND CREATION

        /// <summary>
        /// Probes for an existing account by attempting an Android device-ID login with
        /// CreateAccount false. A success stores PlayfabId but does not call UpdateLoggedIn. On
        /// other platforms nothing is sent and onResult is never called.
        /// </summary>
        public void CheckIfUserExists(Action<bool> onResult)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest()
                {
                    AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                    CreateAccount = false
                };

                // The error branch reports false for any failure, so a network error looks the
                // same as a missing account.
                PlayFabClientAPI.LoginWithAndroidDeviceID(request, (result) =>
                {
                    PlayfabId = result.PlayFabId;
                    onResult(true);
                    Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab ID exists.");
                }, (error) =>
                {
                    onResult(false);
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "Playfab ID doesn't exist.");
                });
            }
        }

        /// <summary>
        /// Logs in with the device's unique id as the Android device id and creates the account if
        /// needed. The Facebook path uses it as its fallback and passes the stored login callback
        /// as onLoginSuccess.
        /// </summary>
        public void DeviceIdPlayfabLogin(Action onLoginSuccess = null)
        {
            LoginWithAndroidDeviceIDRequest loginRequest = new LoginWithAndroidDeviceIDRequest()
            {
                AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                CreateAccount = true
            };

            PlayFabClientAPI.LoginWithAndroidDeviceID(loginRequest, result =>
            {
                PlayfabId = result.PlayFabId;
                UpdateLoggedIn(true);

                // The stored callback is cleared before the one passed in runs. When the Facebook
                // fallback passed that same callback, it therefore still runs once.
                m_onLoggedInSuccessCallbackRef = null;
                if (onLoginSuccess != null)
                    onLoginSuccess();

                // A successful login replays the oldest retry that was queued while the service
                // was unavailable.
                ProcessNextEnqueuedRequest();

                Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab device ID login successful.");

            }, error =>
            {
                // No retry closure is passed, so a failed device login is never queued; the caller
                // has to call Login again.
                ErrorProcess(error.Error, null);
                Debugger.LogError(DebuggerCategories.PLAYFAB, "Playfab device ID login failed.");
            });
        }

        #endregion

        #region FACEBOOK
        /// <summary>
        /// Links the current Facebook token to the logged-in PlayFab account. ForceLink is set, so
        /// the link request is sent even if that Facebook account may already be linked elsewhere.
        /// Without a token it logs an error and sends nothing. Results are only logged.
        /// </summary>
        public void PlayfabLinkAccountWithFacebook()
        {
            if (AccessToken.CurrentAccessToken == null)
            {
                Debugger.LogError(DebuggerCategories.PLAYFAB, "There is no FB access token.");
                return;
            }

            PlayFab.ClientModels.LinkFacebookAccountRequest linkRequest = new PlayFab.ClientModels.LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = true
            };

            PlayFabClientAPI.LinkFacebookAccount(linkRequest, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab account linked with FB access token.");
            },
            error =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error linking Facebook account -> " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Sends an unlink request with no fields set, which targets the logged-in account's
        /// Facebook link; the outcome is only logged.
        /// </summary>
        public void PlayfabUnlinkAccountWithFacebook()
        {
            PlayFab.ClientModels.UnlinkFacebookAccountRequest linkRequest = new PlayFab.ClientModels.UnlinkFacebookAccountRequest
            {

            };

            PlayFabClientAPI.UnlinkFacebookAccount(linkRequest, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab account unlinked.");
            },
            error =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error unlinking Facebook account -> " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Checks for an existing Facebook-linked account by logging in with CreateAccount false. A
        /// missing token reports false at once. On success the login response is discarded:
        /// PlayfabId and LoggedIn are left unchanged.
        /// </summary>
        public void CheckIfPlayfabLoginWithFacebookExists(Action<bool> onResult)
        {
            try
            {
                if (AccessToken.CurrentAccessToken == null)
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "CheckIfPlayfabLoginWithFacebookExists -> There is no FB access token -> ESTO NO DEBERÍA PASAR.");
                    onResult(false);
                }
                else
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab TRYING to log in with FB access token.");

                    PlayFab.ClientModels.LoginWithFacebookRequest request = new PlayFab.ClientModels.LoginWithFacebookRequest
                    {
                        CreateAccount = false,
                        AccessToken = AccessToken.CurrentAccessToken.TokenString,
                        TitleId = PlayfabTitleId
                    };

                    PlayFabClientAPI.LoginWithFacebook(request,
                        (result) =>
                        {
                            onResult(true);
                        },
                        (error) =>
                        {
                            onResult(false);
                        });
                }
            }
            catch (Exception e)
            {
                Debugger.LogError(DebuggerCategories.PLAYFAB, "There was an exception trying to log-in to PlayFab using Facebook: " + e.Message);
            }
        }

        /// <summary>
        /// With a Facebook token this attempts a Facebook login without creating an account.
        /// Without one it goes straight to the device-ID login, which does create an account.
        /// Either way the callback stored by Login is carried along.
        /// </summary>
        public void PlayfabLoginWithFacebook()
        {
            try
            {
                if (AccessToken.CurrentAccessToken == null)
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "There is no FB access token. Logging in with DeviceId.");
                    DeviceIdPlayfabLogin(m_onLoggedInSuccessCallbackRef);
                }
                else
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "Playfab logged in with FB access token.");

                    PlayFab.ClientModels.LoginWithFacebookRequest request = new PlayFab.ClientModels.LoginWithFacebookRequest
                    {
                        CreateAccount = false,
                        AccessToken = AccessToken.CurrentAccessToken.TokenString,
                        TitleId = PlayfabTitleId
                    };

                    // Submit the Playfab log-in request
                    PlayFabClientAPI.LoginWithFacebook(request, OnPlayfabFacebookAuthComplete, OnPlayfabFacebookAuthFailed);
                }
            }
            catch (Exception e)
            {
                Debugger.LogError(DebuggerCategories.PLAYFAB, "There was an exception trying to log-in to PlayFab using Facebook: " + e.Message);
            }


        }

        /// <summary>
        /// Facebook login success: store the id, mark the player as logged in, run the stored
        /// callback once, then drain one queued retry. The callback runs before it is cleared, so a
        /// callback that calls Login again gets its new callback cleared here.
        /// </summary>
        private void OnPlayfabFacebookAuthComplete(PlayFab.ClientModels.LoginResult result)
        {
            Debugger.Log(DebuggerCategories.PLAYFAB, "PlayFab Facebook Auth Complete.");
            PlayfabId = result.PlayFabId;
            UpdateLoggedIn(true);

            if (m_onLoggedInSuccessCallbackRef != null)
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Callback de login llamado.");
                m_onLoggedInSuccessCallbackRef();
                m_onLoggedInSuccessCallbackRef = null;
            }

            ProcessNextEnqueuedRequest();
        }

        /// <summary>
        /// Any Facebook login failure, including a missing linked account since CreateAccount is
        /// false, drops back to the device-ID login with the same stored callback.
        /// </summary>
        private void OnPlayfabFacebookAuthFailed(PlayFabError error)
        {
            Debugger.LogError(DebuggerCategories.PLAYFAB, "PlayFab Facebook Auth Failed: " + error.GenerateErrorReport());
            DeviceIdPlayfabLogin(m_onLoggedInSuccessCallbackRef);
        }


        #endregion

        #region LOGIN & DATA

        /// <summary>
        /// Login used in the editor: a custom id equal to the device's unique id, creating the
        /// account on first use, so each editor machine keeps its own account.
        /// </summary>
        public void EditorPlayfabLogin(Action onLoginSuccess)
        {
            Debugger.Log(DebuggerCategories.PLAYFAB, "EditorPlayfabLogin with ID -> " + SystemInfo.deviceUniqueIdentifier);
            LoginWithCustomIDRequest loginRequest = new LoginWithCustomIDRequest()
            {
                CreateAccount = true,
                CustomId = SystemInfo.deviceUniqueIdentifier,
                TitleId = PlayfabTitleId
            };

            PlayFabClientAPI.LoginWithCustomID(loginRequest, result =>
            {
                // Simulated outage: the real login already succeeded on the server, but it is
                // treated as failed. PlayfabId and LoggedIn are not updated, and with no retry
                // passed nothing is queued.
                if (DebugImpossibleConnection)
                {
                    ErrorProcess(PlayFabErrorCode.ServiceUnavailable, null);
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "MODO DEBUG -> PlayFab Login FAIL PlayFabErrorCode.ServiceUnavailable DEBUG");
                }
                else
                {
                    PlayfabId = result.PlayFabId;
                    UpdateLoggedIn(true);

                    Debugger.Log(DebuggerCategories.PLAYFAB, "PlayFab Login SUCCESSFUL");

                    // The onLoginSuccess argument runs, not the stored callback, and the stored
                    // one is discarded.
                    m_onLoggedInSuccessCallbackRef = null;
                    if (onLoginSuccess != null)
                        onLoginSuccess();
                    ProcessNextEnqueuedRequest();
                }
            }, error =>
            {
                ErrorProcess(error.Error, null);
                Debugger.LogError(DebuggerCategories.PLAYFAB, "PlayFab Login FAIL " + error.Error + " " + error.ErrorDetails);
            });
        }

        /// <summary>
        /// Runs the "UploadDataModel" cloud script with the model serialized by JsonUtility. On a
        /// ServiceUnavailable error the retry closure captures the same model object, so a replay
        /// serializes it again as it is at replay time.
        /// </summary>
        protected void UploadDataModel(PlayfabDataModelBase.PlayfabModel model, Action onSuccess, Action onError)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UploadDataModel",
                FunctionParameter = JsonUtility.ToJson(model),
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "UploadDataModel SUCCESSFUL");

                if (onSuccess != null) onSuccess();
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { UploadDataModel(model, onSuccess, onError); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "UploadDataModel FAILED: " + error.ErrorMessage);
            });
        }
        /// <summary>
        /// Same cloud script as UploadDataModel, but the caller supplies the parameter string
        /// directly. The simulated-outage check comes after the server has already run the upload,
        /// so a queued replay sends it a second time.
        /// </summary>
        protected void UploadComplexDataModel(string model, Action onSuccess, Action onError)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UploadDataModel",
                FunctionParameter = model,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                if (PlayfabManager.Instance.DebugImpossibleConnection)
                {
                    ErrorProcess(PlayFabErrorCode.ServiceUnavailable,
                        () => { UploadComplexDataModel(model, onSuccess, onError); });
                    Debugger.Log(DebuggerCategories.PLAYFAB, "UploadDataModel FAILED: ");
                }
                else
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "UploadDataModel SUCCESSFUL");

                    if (onSuccess != null) onSuccess();
                    ProcessNextEnqueuedRequest();
                }

            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { UploadComplexDataModel(model, onSuccess, onError); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "UploadDataModel FAILED: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Runs the "GetDataModel" cloud script with data serialized as its parameter, asking the
        /// generic overload for a result of type T, and casts FunctionResult to T for onSuccess. In
        /// simulated-outage mode no request is sent; the retry is queued at once and waits for some
        /// other call to succeed.
        /// </summary>
        protected void GetDataModel<T>(T data, Action<T> onSuccess, Action onError)
        {
            if (DebugImpossibleConnection)
            {
                ErrorProcess(PlayFabErrorCode.ServiceUnavailable,
                    () => { GetDataModel<T>(data, onSuccess, onError); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel FAILED.");
            }
            else
            {
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "GetDataModel",
                    FunctionParameter = JsonUtility.ToJson(data),
                    GeneratePlayStreamEvent = true
                };

                PlayFabClientAPI.ExecuteCloudScript<T>(request, result =>
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel SUCCESSFUL");

                    if (onSuccess != null) onSuccess((T)result.FunctionResult);
                    ProcessNextEnqueuedRequest();
                }, error =>
                {
                    ErrorProcess(error.Error,
                        () => { GetDataModel<T>(data, onSuccess, onError); });
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel FAILED: " + error.ErrorMessage);
                });
            }
        }
        /// <summary>
        /// String variant of GetDataModel: the parameter is passed as given and onSuccess receives
        /// FunctionResult converted with ToString.
        /// </summary>
        protected void GetComplexDataModel(string data, Action<string> onSuccess, Action onError)
        {
            if (DebugImpossibleConnection)
            {
                ErrorProcess(PlayFabErrorCode.ServiceUnavailable,
                    () => { GetComplexDataModel(data, onSuccess, onError); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel FAILED.");
            }
            else
            {
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "GetDataModel",
                    FunctionParameter = data,
                    GeneratePlayStreamEvent = true
                };

                PlayFabClientAPI.ExecuteCloudScript(request, result =>
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel SUCCESSFUL");

                    if (onSuccess != null) onSuccess((result.FunctionResult).ToString());
                    ProcessNextEnqueuedRequest();
                }, error =>
                {
                    ErrorProcess(error.Error,
                        () => { GetComplexDataModel(data, onSuccess, onError); });
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GetDataModel FAILED: " + error.ErrorMessage);
                });
            }
        }


        /// <summary>
        /// Reads only the "UserCountry" key from the player's read-only data. If that key is
        /// missing, the dictionary indexer throws inside the callback. Errors are only logged:
        /// nothing is queued and onSuccess is not called.
        /// </summary>
        public void GetPlayerCountry(Action<string> onSuccess)
        {
            List<string> keys = new List<string>();
            keys.Add("UserCountry");

            PlayFab.ClientModels.GetUserDataRequest request = new PlayFab.ClientModels.GetUserDataRequest
            {
                Keys = keys
            };

            PlayFabClientAPI.GetUserReadOnlyData(request, result =>
            {
                UserCountryCode = result.Data["UserCountry"].Value;
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetPlayerCountry: UserCountry -> " + UserCountryCode);
                onSuccess(UserCountryCode);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetPlayerCountry: Error obteniendo UserCountry");
            });
        }

        /// <summary>
        /// Returns true when the local app version is at least the server version, comparing major,
        /// then update, then build. Examples: server "1.2.5" and local "1.3.0" give true at the
        /// update step; server "1.2.5" and local "1.2.4" give false at the build step; equal
        /// versions give true. Both strings need three dot-separated integers, otherwise indexing
        /// or int.Parse throws.
        /// </summary>
        public bool CheckVersion(string playfabVersion)
        {
            var versionValuesPlayfab = playfabVersion.Split(char.Parse("."));
            PlayfabMajorVersion = int.Parse(versionValuesPlayfab[0]);
            PlayfabUpdateVersion = int.Parse(versionValuesPlayfab[1]);
            PlayfabInternalBuildVersion = int.Parse(versionValuesPlayfab[2]);

            var versionValuesLocal = Application.version.Split(char.Parse("."));
            LocalMajorVersion = int.Parse(versionValuesLocal[0]);
            LocalUpdateVersion = int.Parse(versionValuesLocal[1]);
            LocalInternalBuildVersion = int.Parse(versionValuesLocal[2]);

            if (PlayfabMajorVersion < LocalMajorVersion)
                return true;

            if (PlayfabMajorVersion > LocalMajorVersion)
                return false;

            if (PlayfabUpdateVersion < LocalUpdateVersion)
                return true;

            if (PlayfabUpdateVersion > LocalUpdateVersion)
                return false;

            // Reached only when major and update are equal, so a server build that is equal or
            // lower falls through to true.
            if (PlayfabInternalBuildVersion > LocalInternalBuildVersion)
                return false;

            return true;
        }

        /// <summary>
        /// Requests the friends list including Facebook friends and maps each entry to a friend
        /// model. Friends without Facebook info keep FBid at its default value. Errors call onError
        /// without queuing a retry.
        /// </summary>
        public void GetFacebookFriends(Action<List<PlayfabDataModelBase.FacebookFriendModel>> onSuccess, Action onError)
        {
            PlayFab.ClientModels.GetFriendsListRequest request = new PlayFab.ClientModels.GetFriendsListRequest
            {
                IncludeFacebookFriends = true
            };

            PlayFabClientAPI.GetFriendsList(request, result =>
            {
                List<PlayfabDataModelBase.FacebookFriendModel> friends = new List<PlayfabDataModelBase.FacebookFriendModel>();

                foreach (FriendInfo item in result.Friends)
                {
                    PlayfabDataModelBase.FacebookFriendModel newFriend = new PlayfabDataModelBase.FacebookFriendModel();

                    if (item.FacebookInfo != null)
                        newFriend.FBid = item.FacebookInfo.FacebookId;

                    newFriend.PFid = item.FriendPlayFabId;
                    newFriend.Profile = item.Profile;

                    friends.Add(newFriend);
                }

                Debugger.Log(DebuggerCategories.PLAYFAB, "Lista de amigos obtenida correctamente. Total amigos = " + friends.Count);

                onSuccess(friends);
                ProcessNextEnqueuedRequest();
            },
            error =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error al obtener la lista de amigos.");
                onError();
            });
        }

        /// <summary>
        /// Requests another player's read-only data without a Keys filter. Errors are only logged
        /// and onSuccess is not called.
        /// </summary>
        public void GetOtherUserReadOnlyData(string pfid, Action<Dictionary<string, UserDataRecord>> onSuccess)
        {
            GetUserDataRequest request = new GetUserDataRequest();
            request.PlayFabId = pfid;

            PlayFabClientAPI.GetUserReadOnlyData(request, res =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Datos de otro usuario obtenidos correctamente.");
                onSuccess(res.Data);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error al obtener datos de otro usuario.");
            });
        }
        #endregion

        #region 6. GET VIRUTAL CURRENCIES

        /// <summary>
        /// Returns the currency balances and recharge times from the inventory call. On error
        /// onError runs right away even when a retry is queued, so a caller can get onError first
        /// and onSuccess later from the replay.
        /// </summary>
        public void GetVirtualCurrency(Action<Dictionary<string, int>, Dictionary<string, VirtualCurrencyRechargeTime>> onSuccess, Action onError)
        {
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
            {
                onSuccess(result.VirtualCurrency, result.VirtualCurrencyRechargeTimes);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GetVirtualCurrency(onSuccess, onError); });
                onError();
            });
        }

        /// <summary>
        /// Same inventory call as GetVirtualCurrency, but returns the item instances; the same rule
        /// holds that onError runs even when a retry is queued.
        /// </summary>
        public void GetUserInventory(Action<List<ItemInstance>> onSuccess, Action onError)
        {
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
            {
                onSuccess(result.Inventory);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error, () => { GetUserInventory(onSuccess, onError); });
                onError();
            });
        }

        #endregion

        /// <summary>
        /// Fetches all title data key/value pairs, with no key filter; a ServiceUnavailable failure
        /// is replayed with the same callback.
        /// </summary>
        public void GetTitleData(Action<Dictionary<string, string>> onSuccess)
        {
            GetTitleDataRequest request = new GetTitleDataRequest();

            PlayFabClientAPI.GetTitleData(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetTitleData SUCCESS");

                onSuccess(result.Data);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GetTitleData(onSuccess); });
                Debugger.LogError(DebuggerCategories.PLAYFAB, "GetTitleData FAILED: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Looks up the account for the stored PlayfabId, caches the display name and, when
        /// present, the first-login date, then passes the display name on. The cached name is
        /// whatever the server returns, possibly null.
        /// </summary>
        public void GetAccountInfo(Action<string> onDisplayNameReturned)
        {
            GetAccountInfoRequest request = new GetAccountInfoRequest
            {
                PlayFabId = this.PlayfabId
            };

            PlayFabClientAPI.GetAccountInfo(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetDisplayName SUCCESSFUL");

                DisplayName = result.AccountInfo.TitleInfo.DisplayName;
                if (result.AccountInfo.TitleInfo.FirstLogin == null)
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "La fecha de primer login es nula.");
                    Debug.Log("La fecha de primer login es nula.");
                }
                else
                {
                    FirstLogin = System.Convert.ToDateTime(result.AccountInfo.TitleInfo.FirstLogin.Value);
                    Debug.Log("FirstLogin: " + FirstLogin.ToString());
                }
                onDisplayNameReturned(DisplayName);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error, () => { GetAccountInfo(onDisplayNameReturned); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetDisplayName FAILED: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Sets the title display name. On success the callback receives the name the server echoes
        /// back; the queued retry passes only the name, so the callback does not run on a replay.
        /// </summary>
        public void UpdateDisplayName(string name, Action<string> onSuccess = null)
        {
            UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest
            {
                DisplayName = name
            };

            PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "UpdateDisplayName successful.");

                if (onSuccess != null) onSuccess(result.DisplayName);

                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { UpdateDisplayName(name); });
                Debugger.LogError(DebuggerCategories.PLAYFAB, "UpdateDisplayName FAILED: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Central error handler: only ServiceUnavailable with a non-null retry is queued; every
        /// other code, or a null retry, is dropped here. Overrides can add more handling, but
        /// queuing happens only when they call the base method.
        /// </summary>
        public virtual void ErrorProcess(PlayFabErrorCode error, Action cancelledRequest)
        {
            if (error == PlayFabErrorCode.ServiceUnavailable)
            {
                if (cancelledRequest != null)
                {
                    if (m_enqueuedPetitions == null)
                        m_enqueuedPetitions = new List<Action>();
                    m_enqueuedPetitions.Add(cancelledRequest);
                }
            }
        }

        /// <summary>
        /// Runs the oldest queued retry and then removes index 0. Because the retried call is
        /// asynchronous, its own retry is appended to the end before the removal, so index 0 is
        /// still the one just run. With [A, B] queued, one success runs A; A's success then runs B,
        /// so the queue drains as a chain.
        /// </summary>
        protected void ProcessNextEnqueuedRequest()
        {
            if (m_enqueuedPetitions != null)
            {
                if (m_enqueuedPetitions.Count > 0)
                {
                    m_enqueuedPetitions[0]();
                    m_enqueuedPetitions.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// NOTA: SE DEBE LLAMAR TRAS HABER CARGADO EL CATÁLOGO CON LOS TEAMPLATES DE TODOS LOS ITEMS.
        /// AL AÑADIR UN ITEM AL INVENTARIO DEL JUGADOR SE DEBE ELIMINAR DE LA TIENDA ASOCIADA.
        /// AL AÑADIR UN ITEM AL CATÁLOGO SE DEBE AÑADIR A SU TIENDA CORRESPONDIENTE.
        /// </summary>
        public void GetStore(string storeId, Action<PlayfabDataModelBase.StoreModel> onSuccess, Action onError)
        {
            // Builds a store model from the store items response; the summary above lists what
            // callers must ensure around catalog loading.
            GetStoreItemsRequest request = new GetStoreItemsRequest()
            {
                StoreId = storeId
            };

            PlayFabClientAPI.GetStoreItems(request, result =>
            {
                // Error handling matches the inventory methods: a retry may be queued and onError
                // still fires at once.
                PlayfabDataModelBase.StoreModel storeRecovered = new PlayfabDataModelBase.StoreModel(result);

                Debugger.Log(DebuggerCategories.PLAYFAB, "Tienda obtenida correctamente.");

                onSuccess(storeRecovered);
                ProcessNextEnqueuedRequest();
            },
            error =>
            {
                ErrorProcess(error.Error, () => { GetStore(storeId, onSuccess, onError); });
                onError();
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error obteniendo tienda de Playfab: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Same store request as GetStore, wrapped in the ads store model instead.
        /// </summary>
        public void GetAdsStore(string storeId, Action<PlayfabDataModelBase.AdsStoreModel> onSuccess, Action onError)
        {
            GetStoreItemsRequest request = new GetStoreItemsRequest()
            {
                StoreId = storeId
            };

            PlayFabClientAPI.GetStoreItems(request, result =>
            {
                PlayfabDataModelBase.AdsStoreModel storeRecovered = new PlayfabDataModelBase.AdsStoreModel(result);
                Debugger.Log(DebuggerCategories.PLAYFAB, "Tienda obtenida correctamente.");

                onSuccess(storeRecovered);
                ProcessNextEnqueuedRequest();
            },
            error =>
            {
                ErrorProcess(error.Error, () => { GetAdsStore(storeId, onSuccess, onError); });
                onError();
                Debugger.Log(DebuggerCategories.PLAYFAB, "Error obteniendo tienda de Playfab: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Catálogo de items BASE de Playfab para chequear su estado (enable/disable)
        /// </summary>
        public void GetCatalog(Action<List<CatalogItem>> onSuccess, Action onError)
        {
            // Fetches the catalog with no version set. On success the queued-retry chain is not
            // advanced here.
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(),
               result =>
               {
                   Debugger.Log(DebuggerCategories.PLAYFAB, "Catálogo obtenido correctamente.");
                   onSuccess(result.Catalog);
               },
               error =>
               {
                   // On failure a retry may be queued and onError runs at once.
                   ErrorProcess(error.Error, () =>
                   {
                       GetCatalog(onSuccess, onError);
                   });
                   onError();
                   Debugger.Log(DebuggerCategories.PLAYFAB, "Error obteniendo catálogo de Playfab: " + error.ErrorMessage);
               });
        }

        #region GET TIME
        /// <summary>
        /// Returns the server's current time as result.Time; a ServiceUnavailable failure replays
        /// the call with the same callback.
        /// </summary>
        public void GetTime(Action<DateTime> onSuccess)
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetTime SUCCESS");
                onSuccess(result.Time);
                ProcessNextEnqueuedRequest();
            }, error =>
            {

                ErrorProcess(error.Error, () => { GetTime(onSuccess); });
                Debugger.LogError(DebuggerCategories.PLAYFAB, "GetTime FAILED: " + error.ErrorMessage);
            });
        }
        #endregion

        #region GET LOCAL PLAYFAB TIME
        /// <summary>
        /// Same time request as GetTime. Convert.ToDateTime on a DateTime returns the same value,
        /// and a queued retry of this method goes through GetTime with the same callback.
        /// </summary>
        public void GetLocalPlayfabTime(Action<DateTime> onSuccess)
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetTime SUCCESS");
                onSuccess(System.Convert.ToDateTime(result.Time));
                ProcessNextEnqueuedRequest();

            }, error =>
            {

                ErrorProcess(error.Error, () => { GetTime(onSuccess); });
                Debugger.LogError(DebuggerCategories.PLAYFAB, "GetTime FAILED: " + error.ErrorMessage);
            });
        }
        #endregion


        #region SAVE VERSION

        /// <summary>
        /// Recupera la versión de savepoint almacenado en Playfab.
        /// </summary>
        public void GetSaveVerion(Action<int> onSuccess)
        {
            // Reads the save version. When the key is absent the caller gets 0, so a player
            // without a save version counts as version 0. A stored value that is not an integer
            // makes Int32.Parse throw. Errors are only logged.
            var key = SaveVersionKey;

            PlayFabClientAPI.GetUserData(new GetUserDataRequest
            {
                Keys = new List<string> { key }
            },
                result =>
                {
                    if (result.Data.ContainsKey(key))
                    {
                        Debugger.Log(DebuggerCategories.PLAYFAB, "Versión de savegame: " + result.Data[key].Value);
                        onSuccess(Int32.Parse(result.Data[key].Value));
                    }
                    else
                    {
                        Debugger.Log(DebuggerCategories.PLAYFAB, "SIN Versión de savegame");
                        onSuccess(0);
                    }
                },
                error => {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "Error obteniendo versión de savegame: " + error.ErrorMessage);
                });
        }

        /// <summary>
        /// Almacena la versión de savepoint almacenado en Playfab.
        /// </summary>
        public void SetSaveVerion(int saveVersion, Action onSuccess)
        {
            // Writes the save version as a decimal string under the shared key; onSuccess is
            // required because it is called without a null check. Errors are only logged and never
            // retried.
            var saveVersionKey = SaveVersionKey;
            var saveVersionData = new Dictionary<string, string> { { saveVersionKey, saveVersion.ToString() } };
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
            {
                Data = saveVersionData
            },
            result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Versión de savegame establecida -> " + saveVersion);
                onSuccess();
            },
            error => {
                Debugger.LogError(DebuggerCategories.PLAYFAB, "Error estableciendo versión de savegame: " + error.ErrorMessage);
            });
        }
        #endregion

        #region MANTEINANCE
        /// <summary>
        /// Runs the "GetMaintenanceInfo" cloud script. The result is cast with "as", so onSuccess
        /// gets null when FunctionResult is not that model type.
        /// </summary>
        public void GetMaintenanceInfo(Action<PlayfabDataModelBase.MaintenanceInfo> onSuccess, Action onError)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetMaintenanceInfo",
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript<PlayfabDataModelBase.MaintenanceInfo>(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetMaintenanceInfo SUCCESSFUL");

                if (onSuccess != null) onSuccess(result.FunctionResult as PlayfabDataModelBase.MaintenanceInfo);
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GetMaintenanceInfo(onSuccess, onError); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetMaintenanceInfo FAILED: " + error.ErrorMessage);
            });
        }
        #endregion

        #region TAGS

        /// <summary>
        /// Runs the "GetTags" cloud script, reads FunctionResult's string form as JSON into the
        /// tags model, and hands a new list copied from its Tags array to the callback.
        /// </summary>
        public void GetTags(Action<List<string>> onSuccess)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetTags",
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                // Parsing happens before the onSuccess null check, so a result that cannot be
                // converted still throws even when no callback is given.
                PlayfabDataModelBase.TagsListModel tagsList = JsonUtility.FromJson<PlayfabDataModelBase.TagsListModel>(result.FunctionResult.ToString());
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetTags SUCCESSFUL");
                if (onSuccess != null) onSuccess(new List<string>(tagsList.Tags));
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GetTags(onSuccess); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GetTags FAILED: " + error.ErrorMessage);
            });
        }

        #endregion

        #region LEADERBOARD
        /// <summary>
        /// Requests up to amount entries starting at startPosition, with tags, display names and
        /// locations included in each profile. Each entry is wrapped in a leaderboard entry model.
        /// Errors are only logged, and success does not advance the retry queue.
        /// </summary>
        public void GetLeaderboard(int startPosition, int amount, string statisticName, Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
        {
            GetLeaderboardRequest request = new GetLeaderboardRequest
            {
                StartPosition = startPosition,
                MaxResultsCount = amount,
                StatisticName = statisticName,
                ProfileConstraints = new PlayerProfileViewConstraints
                {
                    ShowTags = true,
                    ShowDisplayName = true,
                    ShowLocations = true
                }
            };

            PlayFabClientAPI.GetLeaderboard(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Ranking request successful. ");
                onSuccess(result.Leaderboard.Select(item => new PlayfabDataModelBase.LeaderboardEntryModel(item)).ToList());
            },
                error =>
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "Ranking request FAILED successful. ");
                });
        }

        /// <summary>
        /// Same as GetLeaderboard, but centred on the logged-in player, so there is no start
        /// position.
        /// </summary>
        public void GetLeaderboardAroundPlayer(int amount, string statisticName, Action<List<PlayfabDataModelBase.LeaderboardEntryModel>> onSuccess)
        {
            GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest
            {
                MaxResultsCount = amount,
                StatisticName = statisticName,
                ProfileConstraints = new PlayerProfileViewConstraints
                {
                    ShowTags = true,
                    ShowDisplayName = true,
                    ShowLocations = true
                }
            };

            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "Ranking request successful. ");
                onSuccess(result.Leaderboard.Select(item => new PlayfabDataModelBase.LeaderboardEntryModel(item)).ToList());
            },
                error =>
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "Ranking request FAILED successful. ");
                });
        }

        #endregion

        #region Update extra data
        /// <summary>
        /// Runs the "UpdateExtraData" cloud script with no parameter. The typed overload requests
        /// the maintenance model, but the result is ignored: only success or failure matters.
        /// </summary>
        public void UpdateExtraData()
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateExtraData",
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript<PlayfabDataModelBase.MaintenanceInfo>(request, result =>
            {
                Debugger.Log(DebuggerCategories.PLAYFAB, "UpdateExtraData SUCCESSFUL");
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { UpdateExtraData(); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "UpdateExtraData FAILED: " + error.ErrorMessage);
            });
        }

        #endregion

        #region GIVE HARDCOINS

        /// <summary>
        /// Runs the "GiveHardCoins" cloud script with the amount as its parameter. onSuccess runs
        /// only when the returned Result is RESULT_OK; a not-tester reply is logged and other
        /// values are ignored, though the retry queue advances in every case.
        /// </summary>
        public void GiveHardCoins(int amount, Action onSuccess)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "GiveHardCoins",
                FunctionParameter = amount,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript<PlayfabDataModelBase.PlayfabStandardResponseModel>(request, result =>
            {
                // If FunctionResult is not the standard response model, "as" yields null and
                // reading Result throws.
                PlayfabDataModelBase.PlayfabStandardResponseModel responseModel = result.FunctionResult as PlayfabDataModelBase.PlayfabStandardResponseModel;
                if (responseModel.Result == RESULT_OK)
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GiveHardCoins SUCCESSFUL");
                    if (onSuccess != null)
                        onSuccess();
                }
                else if (responseModel.Result == RESULT_NOT_TESTER)
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "GiveHardCoins ERROR - Not tester");
                }
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GiveHardCoins(amount, onSuccess); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GiveHardCoins FAILED: " + error.ErrorMessage);
            });
        }
        #endregion

        #region GIVE SOFT COINS

        /// <summary>
        /// Same flow as GiveHardCoins against the "GiveSoftCoins" cloud script.
        /// </summary>
        public void GiveSoftCoins(int amount, Action onSuccess)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "GiveSoftCoins",
                FunctionParameter = amount,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript<PlayfabDataModelBase.PlayfabStandardResponseModel>(request, result =>
            {
                PlayfabDataModelBase.PlayfabStandardResponseModel responseModel = result.FunctionResult as PlayfabDataModelBase.PlayfabStandardResponseModel;
                if (responseModel.Result == RESULT_OK)
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "GiveSoftCoins SUCCESSFUL");
                    if (onSuccess != null)
                        onSuccess();
                }
                else if (responseModel.Result == RESULT_NOT_TESTER)
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "GiveSoftCoins ERROR - Not tester");
                }
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { GiveSoftCoins(amount, onSuccess); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "GiveSoftCoins FAILED: " + error.ErrorMessage);
            });
        }

        #endregion

        #region DELETE PLAYER - FOR TESTING

        /// <summary>
        /// Runs the "DeletePlayer" cloud script for the logged-in player and only logs the result
        /// code. Local fields such as PlayfabId and LoggedIn are left as they were.
        /// </summary>
        public void DeletePlayer()
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "DeletePlayer",
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript<PlayfabDataModelBase.PlayfabStandardResponseModel>(request, result =>
            {
                PlayfabDataModelBase.PlayfabStandardResponseModel responseModel = result.FunctionResult as PlayfabDataModelBase.PlayfabStandardResponseModel;
                if (responseModel.Result == RESULT_OK)
                {
                    Debugger.Log(DebuggerCategories.PLAYFAB, "DeletePlayer SUCCESSFUL");
                }
                else if (responseModel.Result == RESULT_NOT_TESTER)
                {
                    Debugger.LogError(DebuggerCategories.PLAYFAB, "DeletePlayer ERROR - Not tester");
                }
                ProcessNextEnqueuedRequest();
            }, error =>
            {
                ErrorProcess(error.Error,
                    () => { DeletePlayer(); });
                Debugger.Log(DebuggerCategories.PLAYFAB, "DeletePlayer FAILED: " + error.ErrorMessage);
            });
        }
        #endregion
    }
}
