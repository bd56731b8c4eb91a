/*
 * Builds the player's save from the live game objects, stores it as JSON under a verified local
 * key, and mirrors it to a Cognito Sync dataset opened for the signed-in identity. Save copies
 * game state into the cached GameSaveState and writes it locally only when its JSON changed, then
 * calls Sync; HandleSyncSuccess compares the remote copy with the local JSON and either adopts the
 * remote save or pushes the local one and syncs again. Credentials, sync manager and dataset are
 * built lazily, and every user null-checks the dataset. Static events report each sync outcome,
 * and a prefixed key/value API reads and writes single dataset records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrivoVex.Authentication;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync.SyncManager;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Static events let listeners subscribe without holding the instance; most are raised directly
    /// from the sync callbacks, while SyncConflicted from HandleSyncConflict is posted to the main
    /// thread.
    /// </summary>
    public static event Action SyncSucceeded;

    public static event Action SyncFailed;
    public static event Action SyncConflicted;
    public static event Action SyncDeleted;
    public static event Action LoggedOut;
    public static event Action SyncedToDifferentSaveInstance;
    public static event Action IdentityChanged;

    /// <summary>
    /// Backed by a static field, so the value is shared by every instance; only HandleSyncSuccess,
    /// Awake and Logout change it.
    /// </summary>
    public string IdentityId
    {
        get
        {
            return _identityId;
        }
        private set
        {
            // IdentityChanged fires only on a real change, so restoring the same stored id at
            // startup or receiving it again after a sync raises nothing.
            if(_identityId != value)
            {
                _identityId = value;

                if(IdentityChanged != null)
                    IdentityChanged();
            }
        }
    }

    /// <summary>
    /// Cached last successful sync time; null until GetLastSynced reads it from PlayerPrefs or a
    /// sync succeeds.
    /// </summary>
    private DateTime? _lastSynced;
    /// <summary>
    /// Starts at DateTime.MinValue rather than null, so on the first verified Update the elapsed
    /// time is huge, the five-minute test passes and Save runs at once.
    /// </summary>
    private DateTime? _lastSyncAttempt = DateTime.MinValue;

    /// <summary>
    /// Set in both Awake and OnEnable, so the most recently enabled component becomes Instance.
    /// </summary>
    private static SaveManager _instance;

    public static SaveManager Instance { get { return _instance; } }

    /// <summary>
    /// Dataset record key of the synced save; plain PlayerPrefs is also read under this key when no
    /// verified local copy exists.
    /// </summary>
    private const string saveKey = "GameState";
    /// <summary>
    /// Local key written through PlayerPrefsElite, whose VerifyString check guards the on-device
    /// copy.
    /// </summary>
    private const string saveKeyLocal = "GameStateLocal";

    /// <summary>
    /// Lazily loaded in-memory save; always read through SaveGameTemp so the first access loads it.
    /// </summary>
    private GameSaveState _saveGameTemp;
    /// <summary>
    /// JSON of the last state written locally or adopted from the remote; Save compares against it
    /// to detect changes and HandleSyncSuccess compares the remote string with it.
    /// </summary>
    private string saveGameJsonTemp = string.Empty;

    [SerializeField]
    private string IdentityPoolId;

    /// <summary>
    /// Built on first use of Credentials; the sync manager and dataset depend on it.
    /// </summary>
    private CognitoAWSCredentials _credentials;

    private static string _identityId;

    /// <summary>
    /// Record key prefixes for the generic datastore; Key joins a prefix and a key with a dash, and
    /// Datastore.None bypasses the table.
    /// </summary>
    public static readonly Dictionary<Datastore, string> dataStorePrefixes = new Dictionary<Datastore, string>()
    {
        { Datastore.General, "General"},
        { Datastore.PlayerData, "Player" },
        { Datastore.CharacterData, "Character" },
        { Datastore.CareerData, "Career" },
        { Datastore.Opponents, "Oppponent" },
        { Datastore.Gamestate, "State" },
        { Datastore.Stats, "Stats" },
    };

    /// <summary>
    /// Holds the message when the native sync library fails to load, and stays null otherwise.
    /// </summary>
    public static string DllNotFoundError = null;

    private string Region = RegionEndpoint.USEast1.SystemName;

    /// <summary>
    /// Resolved from the system name on every access; used both for credentials and for the sync
    /// manager config so they target the same region.
    /// </summary>
    private RegionEndpoint _Region
    {
        get
        {
            return RegionEndpoint.GetBySystemName(Region);
        }
    }

    private CognitoSyncManager _syncManager;
    private Dataset _dataset;

    /// <summary>
    /// Restores the identity id from the previous run, which raises IdentityChanged if it is
    /// non-empty, then attaches the AWS SDK's Unity support to this object before any lazily built
    /// credentials or sync manager are needed.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        IdentityId = PlayerPrefs.GetString("CognityIdentityId", null);

        UnityInitializer.AttachToGameObject(gameObject);
    }

    /// <summary>
    /// Polls every frame once the player is verified: saves and syncs at most every five minutes,
    /// and treats a sync still flagged after two minutes as stalled so Sync will accept a new
    /// request.
    /// </summary>
    private void Update()
    {
        if(Authenticator.IsInitialized && Authenticator.IsVerified)
        {
            if(_lastSyncAttempt == null)
            {
                // Only reached if the attempt time is ever null; with the MinValue start the next
                // branch handles the first save.
                Save();
            }
            else if((DateTime.UtcNow - (DateTime)_lastSyncAttempt).TotalMinutes > 5)
            {
                // Example: last attempt at 10:00, now 10:06, elapsed 6 minutes > 5, so Save runs,
                // and if it starts a sync the attempt time moves to 10:06.
                Save();
            }
            else if(IsSyncing)
            {
                if((DateTime.UtcNow - (DateTime)_lastSyncAttempt).TotalMinutes > 2)
                {
                    // Clears a flag no callback reset; without this a lost callback would only be
                    // bypassed by Sync's one-minute rule.
                    IsSyncing = false;
                }
            }
        }
    }

    /// <summary>
    /// On pause the app may be closed without further calls, so the state is written locally
    /// without starting a network sync and PlayerPrefs is flushed to disk.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            Save(false);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Subscribes to sign-in events so new provider tokens reach Cognito; OnDisable removes the
    /// same handlers to avoid duplicates on re-enable.
    /// </summary>
    void OnEnable()
    {
        _instance = this;

        Authenticator.ProviderTokenAcquired += Authenticator_ProviderTokenAcquired;
        Authenticator.ProviderDeAuthorized += Authenticator_ProviderDeAuthorized;
    }

    /// <summary>
    /// Flushes PlayerPrefs first, then saves with sync; Save writes and flushes again only if the
    /// JSON changed.
    /// </summary>
    void OnDisable()
    {
        Authenticator.ProviderTokenAcquired -= Authenticator_ProviderTokenAcquired;
        Authenticator.ProviderDeAuthorized -= Authenticator_ProviderDeAuthorized;

        PlayerPrefs.Save();
        Save();
    }

    void Authenticator_ProviderDeAuthorized(IAuthenticationProvider provider)
    {
        // Dropping the provider's login from the credentials means IsAuthenticated becomes false
        // once no provider remains.
        Credentials.RemoveLogin(provider.ProviderName);
    }

    void Authenticator_ProviderTokenAcquired(string providerName, string token)
    {
        AddLoginProviderToCognito(providerName, token);
    }

    /// <summary>
    /// Requires both a provider name and a token; anything else is only logged and nothing is
    /// synced.
    /// </summary>
    private void AddLoginProviderToCognito(string providerName, string accessToken)
    {
        if(!string.IsNullOrEmpty(providerName) && !string.IsNullOrEmpty(accessToken))
        {
            // An existing login for the same provider is removed first so the new token replaces
            // the old one instead of being added beside it.
            if(Credentials.ContainsProvider(providerName))
            {
                Credentials.RemoveLogin(providerName);
            }

            Credentials.AddLogin(providerName, accessToken);
            // Syncs straight away so the dataset is fetched under the newly linked identity.
            Sync();
        }
        else
        {
            Debug.LogError("Malformed AddLoginProviderToCognito: " + providerName);
        }
    }

    /// <summary>
    /// Lazy: the HTTP client option is set before the first credentials object is created so the
    /// SDK uses UnityWebRequest for its calls.
    /// </summary>
    private CognitoAWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
            {
                 AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

                _credentials = new DeveloperAuthenticatedCredentials(
                    IdentityPoolId,
                    _Region
                );

                _credentials.PreemptExpiryTime = TimeSpan.FromDays(7); // This will preemptively refresh the Cognito token 7 days before expiration.
            }
            return _credentials;
        }
    }

    /// <summary>
    /// Lazy; on any failure the field stays null, the error is logged and the next access tries
    /// again, so callers must treat null as "sync unavailable".
    /// </summary>
    private CognitoSyncManager SyncManager
    {
        get
        {
            if(_syncManager == null)
            {
                try
                {
                    _syncManager = new CognitoSyncManager(Credentials, new Amazon.CognitoSync.AmazonCognitoSyncConfig { RegionEndpoint = _Region });
                }
                catch(DllNotFoundException e)
                {
                    // Kept in a static field so other code can read why the sync library failed to
                    // load.
                    DllNotFoundError = e.Message;
                    Debug.LogError("Could not create sync manager: " + e.Message);
                }
                catch(Exception e)
                {
                    Debug.LogError("Could not create sync manager: " + e.Message);
                }
            }
            return _syncManager;
        }
    }

    /// <summary>
    /// Opens the dataset once and wires its callbacks; success and failure use += while the
    /// conflict, merge and delete hooks are single delegates assigned with =.
    /// </summary>
    private Dataset GameData
    {
        get
        {
            // Returns null while the sync manager cannot be built, and retries opening the dataset
            // on the next access after an exception.
            if(_dataset == null && SyncManager != null)
            {
                try
                {
                    _dataset = SyncManager.OpenOrCreateDataset("Game1");

                    _dataset.OnSyncSuccess += HandleSyncSuccess;
                    _dataset.OnSyncFailure += HandleSyncFailure;
                    _dataset.OnSyncConflict = HandleSyncConflict;
                    _dataset.OnDatasetMerged = HandleDatasetMerged;
                    _dataset.OnDatasetDeleted = HandleDatasetDeleted;
                }
                catch(Exception e)
                {
                    Debug.LogError("Could not create GameData: " + e.Message);
                }
            }
            return _dataset;
        }
    }

    /// <summary>
    /// True once at least one login provider has been added to the credentials; Sync only
    /// synchronizes in that case.
    /// </summary>
    public bool IsAuthenticated
    {
        get
        {
            return Credentials.CurrentLoginProviders != null && Credentials.CurrentLoginProviders.Length > 0;
        }
    }
    /// <summary>
    /// Set by Sync when a synchronize starts and cleared by every sync callback, or by Update after
    /// two minutes.
    /// </summary>
    public bool IsSyncing
    {
        get;
        private set;
    }

    /// <summary>
    /// Order matters: the stored identity id is cleared first, then the remote save record is
    /// optionally removed and the dataset released, then credentials and the sync manager's local
    /// data are wiped, and LoggedOut fires last.
    /// </summary>
    public void Logout(bool wipeSyncedData, bool wipeLocalData = false)
    {
        if(GameVersion.ShouldDebug())
        {
            Debug.Log("Logout");
        }

        PlayerPrefs.DeleteKey("CognityIdentityId");
        PlayerPrefs.Save();

        // Assigning null raises IdentityChanged when an id had been set.
        IdentityId = null;

        if(wipeSyncedData)
        {
            if(GameData != null)
            {
                GameData.Remove(saveKey);
                GameData.ClearAllDelegates();
                GameData.Dispose();
            }
            // Cleared even when GameData was null so the next access opens a fresh dataset.
            _dataset = null;
        }

        Credentials.ClearCredentials();

        if(SyncManager != null)
        {
            SyncManager.WipeData(true);
        }

        if(wipeLocalData)
        {
            // Only the in-memory save and its cached JSON are reset here; the stored local copy
            // changes on the next Save whose JSON differs from this blank state.
            SaveGameTemp = new GameSaveState();
            saveGameJsonTemp = JsonUtility.ToJson(SaveGameTemp);
        }

        if(LoggedOut != null)
            LoggedOut();
    }

    /// <summary>
    /// Public read access to the current local save, loading it on first use.
    /// </summary>
    public GameSaveState LocalSave
    {
        get
        {
            return SaveGameTemp;
        }
    }
    private GameSaveState SaveGameTemp
    {
        get
        {
            // Load order: the verified PlayerPrefsElite copy first; if that key is empty, the
            // plain PlayerPrefs value under saveKey; if both are empty or verification fails, a
            // new blank GameSaveState.
            if(_saveGameTemp == null)
            {
                saveGameJsonTemp = PlayerPrefsElite.GetString(saveKeyLocal);
                if(!string.IsNullOrEmpty(saveGameJsonTemp))
                {
                    if(!PlayerPrefsElite.VerifyString(saveKeyLocal, 0))
                    {
                        // A copy that fails verification is discarded, so the player starts from a
                        // blank state rather than from altered data.
                        saveGameJsonTemp = null;
                        Debug.LogError("Corrupt data");
                    }
                    else if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("Game loaded from PlayerPrefsElite");
                    }
                }
                else
                {
                    saveGameJsonTemp = PlayerPrefs.GetString(saveKey, string.Empty);
                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("Game loaded from PlayerPrefs");
                    }
                }

                if(string.IsNullOrEmpty(saveGameJsonTemp))
                {
                    _saveGameTemp = new GameSaveState();
                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("Create new GameSaveState");
                    }
                }
                else
                {
                    // Parsed once; later reads return this cached object until something assigns
                    // SaveGameTemp.
                    _saveGameTemp = JsonUtility.FromJson<GameSaveState>(saveGameJsonTemp);
                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("get saved SaveGameTemp with guid: " + _saveGameTemp.guid + " totalGlory: " + _saveGameTemp.totalStats.totalGlory);
                    }
                }
            }
            return _saveGameTemp;
        }
        // The setter only replaces the cached object; it does not touch saveGameJsonTemp or
        // storage, so callers that adopt new data set both.
        set
        {
            _saveGameTemp = value;
            if(_saveGameTemp == null)
            {
                if(GameVersion.ShouldDebug())
                {
                    Debug.Log("Setting SaveGameTemp to null");
                }
            }
            else if(GameVersion.ShouldDebug())
            {
                Debug.Log("set SaveGameTemp with guid: " + _saveGameTemp.guid + " totalGlory: " + SaveGameTemp.totalStats.totalGlory);
            }
        }
    }

    /// <summary>
    /// Parses the PlayerPrefs value written by HandleSyncSuccess on first call and caches it;
    /// returns null when no sync was ever recorded or the stored text does not parse.
    /// </summary>
    public DateTime? GetLastSynced()
    {
        if(this._lastSynced == null)
        {
            if(PlayerPrefs.HasKey("LastSynced"))
            {
                var lastSynced = PlayerPrefs.GetString("LastSynced");
                DateTime lastSyncDate = DateTime.MinValue;
                if(DateTime.TryParse(lastSynced, out lastSyncDate))
                {
                    this._lastSynced = lastSyncDate;
                }
            }
        }
        return this._lastSynced;
    }

    /// <summary>
    /// Returns the time Sync last started a synchronize; before any sync this is DateTime.MinValue,
    /// not null.
    /// </summary>
    public DateTime? GetLastSyncAttempt()
    {
        if(this._lastSyncAttempt == null)
        {
            this._lastSyncAttempt = this._lastSynced;
        }
        return this._lastSyncAttempt;
    }

    /// <summary>
    /// Raises SyncDeleted only when both our dataset and the deleted one have a non-empty name and
    /// the names match; any deletion also clears the syncing flag.
    /// </summary>
    bool HandleDatasetDeleted(Dataset dataset)
    {
        // DatasetName can sometimes be missing, so both names are null checked
        // before they are compared.

        string ourDatasetName = null;
        string remoteDatasetName = null;

        if(_dataset != null && _dataset.Metadata != null)
            ourDatasetName = _dataset.Metadata.DatasetName;

        if(dataset != null && dataset.Metadata != null)
            remoteDatasetName = dataset.Metadata.DatasetName;

        if(!string.IsNullOrEmpty(ourDatasetName) &&
            !string.IsNullOrEmpty(remoteDatasetName) &&
            ourDatasetName == remoteDatasetName)
        {
            if(SyncDeleted != null)
                SyncDeleted();
        }

        IsSyncing = false;
        // Returns false for every deletion, whichever dataset it names.
        return false;
    }

    /// <summary>
    /// Accepts every merge by returning true.
    /// </summary>
    bool HandleDatasetMerged(Dataset dataset, List<string> datasetNames)
    {
        return true;
    }

    /// <summary>
    /// Decides which save holds more progress by a fixed precedence: more purchases, then glory
    /// ahead by over 25000, then more deaths, then with equal deaths more victories, then equal
    /// victories and more glory, then equal glory and a higher saveCount; ties keep the local save.
    /// </summary>
    bool IsRemoteNewer(TotalStats remote, TotalStats local)
    {
        bool useRemote = false;

        if(remote.purchases.Count > local.purchases.Count)
        {
            useRemote = true;
        }
        else if(remote.totalGlory > local.totalGlory + 25000)
        {
            useRemote = true;
        }
        else if(remote.deaths > local.deaths)
        {
            useRemote = true;
        }
        else if(remote.deaths == local.deaths)
        {
             if(remote.victories > local.victories)
            {
                useRemote = true;
            }
            else if(remote.victories == local.victories)
            {
                if(remote.totalGlory > local.totalGlory)
                {
                    useRemote = true;
                }
                else if(remote.totalGlory == local.totalGlory)
                {
                    // Example: deaths 4/4, victories 9/9, glory 1200/1200, saveCount 12 vs 11, so
                    // the remote save is used.
                    if(remote.saveCount > local.saveCount)
                    {
                        useRemote = true;
                    }
                }
            }
        }
        // Else it is a tie, still false for use remote

        if(GameVersion.ShouldDebug())
        {
            Debug.Log("Resolving conflict, useRemote=" + useRemote);
        }
        return useRemote;
    }

    /// <summary>
    /// Accepts the remote record for every conflict so the synchronize can complete; which save the
    /// game keeps is decided afterwards in HandleSyncSuccess by comparing the two saves' contents.
    /// </summary>
    bool HandleSyncConflict(Dataset dataset, List<SyncConflict> conflicts)
    {
        var resolved = new List<Record>();
        foreach(var conflict in conflicts)
        {
            resolved.Add(conflict.ResolveWithRemoteRecord());
        }

        // Resolve must receive the chosen records before returning, otherwise the conflict stays
        // open.
        dataset.Resolve(resolved);

        var datasetName = dataset.Metadata != null ? dataset.Metadata.DatasetName : "Unknown";

        // The event and log are posted to Unity's main thread so listeners run there.
        MainThreadDispatcher.ExecuteActionOnMainThread(() =>
                                                       {
                                                           if(GameVersion.ShouldDebug())
                                                           {
                                                               Debug.Log("HandleSyncConflict " + datasetName + " " + conflicts.Count);
                                                           }
                                                           if(SyncConflicted != null)
                                                           {
                                                               SyncConflicted.Invoke();
                                                           }
                                                       });


        //No need to try to solve the conflict here. It should be handled in HandleSyncSuccess. 

        IsSyncing = false;
        // Returning true lets the synchronize continue with the resolved records.
        return true;
    }

    /// <summary>
    /// Clears the syncing flag, and when a network is reachable asks the Authenticator to refresh
    /// the Cognito token, marking it expired for a not-authorized error or a message containing
    /// "expired".
    /// </summary>
    void HandleSyncFailure(object sender, SyncFailureEventArgs e)
    {
        if(GameVersion.ShouldDebug())
        {
            Debug.Log("HandleSyncFailure");
        }

        if(e != null && e.Exception != null)
        {
            Debug.Log(e.Exception.Message);
        }

        IsSyncing = false;

        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            bool expired = (e.Exception as Amazon.CognitoIdentity.Model.NotAuthorizedException != null) || (e.Exception.Message.Contains("expired"));

            // Refresh requests are skipped during the first three seconds after startup.
            if(Time.realtimeSinceStartup > 3)
            {
                Authenticator.RefreshCognitoToken(expired);
            }
        }

        if(SyncFailed != null)
            SyncFailed();
    }

    /// <summary>
    /// Records the sync time, fetches the identity id in the background, then reconciles: equal
    /// JSON ends in SyncSucceeded; otherwise the remote save is adopted or the local one is pushed
    /// and synced again, unless the two belong to different save instances.
    /// </summary>
    void HandleSyncSuccess(object sender, SyncSuccessEventArgs e)
    {
        _lastSynced = DateTime.UtcNow;
        // Stored as text so GetLastSynced can restore it in a later session.
        PlayerPrefs.SetString("LastSynced", _lastSynced.ToString());

        // this will trigger the IdentityChanged event telling clients that we have successfully logged in anonymously
        Credentials.GetIdentityIdAsync((id) =>
                                       {
                                           if(id.Exception != null)
                                           {
                                               Debug.LogException(id.Exception);
                                           }
                                           else if(!string.IsNullOrEmpty(id.Response))
                                           {
                                               PlayerPrefs.SetString("CognityIdentityId", id.Response);
                                               IdentityId = id.Response;
                                           }
                                       });

        if(GameVersion.ShouldDebug())
        {
            Debug.Log("Sync success");
        }

        IsSyncing = false;
        var remoteSaveString = GameData != null ? GameData.Get(saveKey) : string.Empty;

        // This method does not perform a sync so we arent at risk of recursion.

        Save(false);
        // Identical JSON means both sides already agree, which is the only path that raises
        // SyncSucceeded.
        if(remoteSaveString != saveGameJsonTemp)
        {
            GameSaveState remoteSaveData = null;

            try
            {
                // Parse errors are logged and leave remoteSaveData null, in which case nothing is
                // pushed or adopted.
                remoteSaveData = JsonUtility.FromJson<GameSaveState>(remoteSaveString);
            }
            catch(Exception eee)
            {
                Debug.LogException(eee);
            }

            if(remoteSaveData != null || string.IsNullOrEmpty(remoteSaveString))
            {
                // An empty remote string means the dataset has no save yet, so the local JSON is
                // uploaded and synced at once.
                if(string.IsNullOrEmpty(remoteSaveString))
                {
                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("No data on remote.");
                    }
                    if(GameData != null)
                    {
                        GameData.Put(saveKey, saveGameJsonTemp);
                    }

                    //Foe some reason not doing this right away will cause data sync issues.
                    Sync();
                }
                else
                {
                    // Ignore incomplete saves when syncing to a new instance
                    if(!string.IsNullOrEmpty(remoteSaveData.guid) && !string.IsNullOrEmpty(SaveGameTemp.guid) && remoteSaveData.guid != SaveGameTemp.guid)
                    {
                        // A save counts as real progress only with at least one death or more than
                        // one victory; if both sides qualify, neither copy is changed here and
                        // SyncedToDifferentSaveInstance is raised, while
                        // OverwriteRemoteSaveWithLocalData and OverwriteLocalSaveWithRemoteData
                        // each apply one side.
                        if(remoteSaveData.totalStats.deaths > 0 || remoteSaveData.totalStats.victories > 1)
                        {
                            if(SaveGameTemp.totalStats.deaths > 0 || SaveGameTemp.totalStats.victories > 1)
                            {
                                if(GameVersion.ShouldDebug())
                                {
                                    Debug.Log("Syncing to different save instance.");
                                }
                                if(SyncedToDifferentSaveInstance != null)
                                {
                                    SyncedToDifferentSaveInstance();
                                }
                                return;
                            }
                        }
                    }


                    bool remoteNewer = false;

                    // Handle specific save guid with death
                    if(remoteSaveData != null)
                    {
                        var remoteCharacterData = remoteSaveData.characterData;
                        var localCharData = SaveGameTemp.characterData;
                        // Same guid and same nonzero character id with the character dead remotely
                        // but alive locally: the remote wins so an older local copy cannot bring
                        // the character back.
                        if(remoteSaveData.guid == SaveGameTemp.guid && remoteCharacterData.id != 0 && remoteCharacterData.id == localCharData.id &&
                           !remoteCharacterData.isAlive && localCharData.isAlive)
                        {
                            remoteNewer = true;
                        }
                        else
                        {
                            remoteNewer = IsRemoteNewer(remoteSaveData.totalStats, SaveGameTemp.totalStats);
                        }
                    }

                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("remoteNewer: " + remoteNewer);
                    }

                    if(remoteNewer)
                    {
                        saveGameJsonTemp = remoteSaveString;
                        // Both the cached JSON and the object are replaced together so later
                        // change detection compares against the adopted save.
                        SaveGameTemp = remoteSaveData;
                        // The adopted save is kept on the device and played from now on: the
                        // player is read from it, and outside the loader (whose start reads it
                        // anyway) the game starts again from the loader with it.
                        PlayerPrefsElite.SetString(saveKeyLocal, saveGameJsonTemp);
                        PlayerPrefs.Save();
                        Player.Load();
                        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "GameLoader")
                        {
                            UnityEngine.SceneManagement.SceneManager.LoadScene("GameLoader");
                        }

                        if(SyncConflicted != null)
                        {
                            SyncConflicted();
                        }
                    }
                    else
                    {
                        if(GameData != null)
                        {
                            // The local save wins: it is written into the dataset and synced,
                            // after which the remote string should match the local JSON and the
                            // next success raises SyncSucceeded.
                            GameData.Put(saveKey, saveGameJsonTemp);
                        }
                        Sync();
                    }
                }
            }
        }
        else if(SyncSucceeded != null)
            SyncSucceeded.Invoke();
    }

    /// <summary>
    /// Saves locally without syncing, writes that JSON over the remote record, then syncs to upload
    /// it.
    /// </summary>
    internal void OverwriteRemoteSaveWithLocalData()
    {
        if(GameVersion.ShouldDebug())
        {
            Debug.Log("OverwriteRemoteSaveWithLocalData");
        }

        Save(false);

        if(GameData != null)
        {
            GameData.Put(saveKey, saveGameJsonTemp);
        }

        Sync();
    }

    /// <summary>
    /// Replaces the local cache with the dataset's current save; does nothing when the dataset is
    /// unavailable.
    /// </summary>
    internal void OverwriteLocalSaveWithRemoteData()
    {
        if(GameVersion.ShouldDebug())
        {
            Debug.Log("OverwriteLocalSaveWithRemoteData");
        }

        if(GameData != null)
        {
            saveGameJsonTemp = GameData.Get(saveKey);
            SaveGameTemp = JsonUtility.FromJson<GameSaveState>(saveGameJsonTemp);
        }
    }

    /// <summary>
    /// Skips entirely until the player is loaded, then copies every subsystem's state into the
    /// cached save, writes it locally only if its JSON changed, and optionally starts a sync.
    /// </summary>
    public void Save(bool sync = true)
    {
		if (!Player.Instance || !Player.Instance.IsLoaded) {
			if (GameVersion.ShouldDebug ()) {
				Debug.Log ("Skip Save because player is not loaded");
			}
			return;
		}

		// Only a debug warning; the save still proceeds and overwrites the higher glory.
		if (SaveGameTemp.totalStats.totalGlory > Player.Instance.totalStats.totalGlory) {
			if (GameVersion.ShouldDebug ()) {
				Debug.LogWarning ("Overwriting " + SaveGameTemp.totalStats.totalGlory + " Glory with " + Player.Instance.totalStats.totalGlory);
			}
		}

        // Runs before persistentEquipment is copied below so currently equipped items are included
        // in the persistent unlock list.
        PersistCharacterEquipment();

        SaveGameTemp.careerData = Player.GetCareerData() != null ? Player.GetCareerData().GetSerializable() : new CareerData();
        SaveGameTemp.characterData = Player.GetCharacterData() ?? new CharacterData();
        SaveGameTemp.playerData = Player.GetPlayerData() ?? new PlayerData();

        // totalStats is only replaced while a Player instance exists; otherwise the previous stats
        // stay in the save.
        if(Player.Instance)
        {
            SaveGameTemp.totalStats = Player.Instance.totalStats ?? new TotalStats();
        }

        SaveGameTemp.unlocks = new UnlockedItemsContainer() { unlocks = UnlockManager.Instance.Unlocks ?? new List<UnlockManager.Unlockable>() };
        SaveGameTemp.persistentEquipment = new PersistentEquipmentContainer() { equipment = EquipmentPersistentData.GetUnlocks() ?? new List<string>() };

        if(PriorityMessageManager.Instance)
        {
            SaveGameTemp.consumedMessageActions = new PriorityMessageConsumedContainer() { consumed = PriorityMessageManager.Instance.ConsumedActionIds ?? new List<string>() };
        }

        if(PriorityMessageManager.Instance)
        {
            SaveGameTemp.readMessages = new PriorityMessageReadContainer() { read = PriorityMessageManager.Instance.ReadMessageIds ?? new List<string>() };
        }

        SaveGameTemp.lastDevice = SystemInfo.deviceModel;
        SaveGameTemp.opponents = GenericOpponent.GetData() ?? new OpponentContainerList();

        SaveGameTemp.versionInfo = GameVersion.VersionInfo;

        // A zero id means no character was assigned one, so gamesStarted is used; for example
        // gamesStarted 7 gives id 7, which the death rule in HandleSyncSuccess needs to be
        // nonzero.
        if(SaveGameTemp.characterData.id == 0)
        {
            SaveGameTemp.characterData.id = SaveGameTemp.totalStats.gamesStarted;
        }

        // A guid is only created on a syncing save, so a save written only through Save(false) can
        // still have an empty guid.
        if(sync && string.IsNullOrEmpty(SaveGameTemp.guid))
        {
            var newGuid = System.Guid.NewGuid().ToString();
            if(GameVersion.ShouldDebug())
            {
                Debug.Log("Generated new guid: " + newGuid);
            }
            SaveGameTemp.guid = newGuid;
        }

        var newSaveGameJson = JsonUtility.ToJson(SaveGameTemp);

        // Comparing JSON with the last written JSON avoids rewriting storage when nothing changed.
        bool saveChanged = newSaveGameJson != saveGameJsonTemp;
        if(saveChanged)
        {
            saveGameJsonTemp = newSaveGameJson;
            PlayerPrefsElite.SetString(saveKeyLocal, saveGameJsonTemp);
            PlayerPrefs.Save();

            if(sync)
            {
                // The increment happens after the JSON was built, so it appears in the JSON
                // written by the next Save.
                SaveGameTemp.totalStats.saveCount++;
            }
        }

        if(sync)
        {
            Sync();
        }

        if(GameData != null)
        {
            // The record is written locally when the dataset has no records, or when the save
            // changed and the player has not logged in; otherwise remote writes happen in
            // HandleSyncSuccess after the two saves are compared.
            if(GameData.Records.Count == 0 || (saveChanged && !Authenticator.HasLoggedIn))
            {
                if(GameData != null)
                {
                    GameData.Put(saveKey, saveGameJsonTemp);
                }
            }
        }
    }

    /// <summary>
    /// Adds every equipped item of the current character to the persistent unlocks, skipping ones
    /// already present.
    /// </summary>
    private void PersistCharacterEquipment()
    {
        var charData = Player.GetCharacterData();
        var persistedEquips = EquipmentPersistentData.GetUnlocks();

        if(charData != null)
        {
            foreach(var equip in charData.equipment)
            {
                if(!persistedEquips.Contains(equip))
                {
                    EquipmentPersistentData.Unlock(equip);
                }
            }
        }
    }
    /// <summary>
    /// Does nothing until the Authenticator reports verified; without a login provider it requests
    /// a token refresh when online instead of syncing.
    /// </summary>
    public void Sync()
    {
        if(Authenticator.IsVerified)
        {
            if(IsAuthenticated)
            {
                // Starts a synchronize when none is running, or when the last one began over a
                // minute ago; example: attempt at 12:00:00, a call at 12:00:30 while syncing is
                // ignored, a call at 12:01:05 starts again.
                if(IsSyncing == false || (_lastSyncAttempt != null && (DateTime.UtcNow - (DateTime)_lastSyncAttempt).TotalMinutes > 1))
                {
                    _lastSyncAttempt = DateTime.UtcNow;
                    IsSyncing = true;

                    if(GameVersion.ShouldDebug())
                    {
                        Debug.Log("Syncing...");
                    }

                    if(GameData != null)
                    {
                        GameData.SynchronizeAsync();
                    }
                }
            }
            else
            {
                // If he/she can't log in we should periodically attempt login.
                if(Application.internetReachability != NetworkReachability.NotReachable)
                {
                    Authenticator.RefreshCognitoToken();
                }
            }
        }
    }

    /// <summary>
    /// Deletes the dataset, then every PlayerPrefs key rather than only the save keys, then
    /// disposes the sync manager.
    /// </summary>
    public void DestroySaves()
    {
        if(GameData != null)
        {
            GameData.Delete();
        }

        PlayerPrefs.DeleteAll();

        if(SyncManager != null)
        {
            SyncManager.Dispose();
        }
    }

  

    #region Generic datastore


    /// <summary>
    /// Example: Datastore.Stats with key "Kills" gives "Stats-Kills"; Datastore.None returns the
    /// key unchanged, and a store missing from the table throws KeyNotFoundException.
    /// </summary>
    private string Key(Datastore store, string key)
    {
        return store == Datastore.None ? key : dataStorePrefixes[store] + "-" + key;
    }

    public bool HasKey(Datastore store, string key)
    {
        key = Key(store, key);
        // Returns false when the dataset is unavailable.
        return GameData != null ? GameData.Records.Any(r => r.Key == key) : false;
    }

    /// <summary>
    /// Missing dataset, missing record or unparsable text all give false, because TryParse leaves
    /// the default on failure.
    /// </summary>
    public bool GetBool(Datastore store, string key)
    {
        key = Key(store, key);

        bool result = false;
        if(GameData != null)
        {
            bool.TryParse(GameData.Get(key), out result);
        }

        return result;
    }

    /// <summary>
    /// Missing dataset, missing record or unparsable text all give 0.
    /// </summary>
    public int GetInt(Datastore store, string key)
    {
        key = Key(store, key);

        int result = 0;
        if(GameData != null)
        {
            int.TryParse(GameData.Get(key), out result);
        }

        return result;
    }

    /// <summary>
    /// Missing dataset, missing record or unparsable text all give 0f.
    /// </summary>
    public float GetFloat(Datastore store, string key)
    {
        key = Key(store, key);

        float result = 0f;
        if(GameData != null)
        {
            float.TryParse(GameData.Get(key), out result);
        }

        return result;
    }

    public static string GetString(string key)
    {
        return Instance.GetString(Datastore.None, key);
    }

    public static void SetString(string key, string value)
    {
        if(Instance.GameData != null)
        {
            Instance.GameData.Put(key, value);
        }
    }

    public string GetString(Datastore store, string key)
    {
        key = Key(store, key);

        // Returns null when the dataset is unavailable.
        return GameData != null ? GameData.Get(key) : null;
    }

    /// <summary>
    /// Expects "x|y|z"; for example "1.5|0|-2" gives (1.5, 0, -2), a value without exactly three
    /// parts gives Vector3.zero, and an unparsable part becomes 0.
    /// </summary>
    public Vector3 GetVector3(Datastore store, string key)
    {
        key = Key(store, key);

        var result = Vector3.zero;

        var data = GameData != null ? GameData.Get(key) : null;

        if(data != null)
        {
            var split = data.Split('|');

            if(split.Length == 3)
            {
                float x;
                float y;
                float z;

                float.TryParse(split[0], out x);
                float.TryParse(split[1], out y);
                float.TryParse(split[2], out z);

                result = new Vector3(x, y, z);
            }
        }
        return result;
    }
    /// <summary>
    /// Reads a key with no datastore prefix.
    /// </summary>
    public T GetSerializable<T>(string key)
    {
        return GetSerializable<T>(Datastore.None, key);
    }
    /// <summary>
    /// Unlike the other getters this does not null-check the dataset; any exception, including one
    /// from a missing dataset or bad JSON, is logged and default(T) returned.
    /// </summary>
    public T GetSerializable<T>(Datastore store, string key)
    {
        key = Key(store, key);
        try
        {
            var jsonStr = GameData.Get(key);
            return JsonUtility.FromJson<T>(jsonStr);
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
        return default(T);
    }

    /// <summary>
    /// Removes the prefixed record when the dataset is available.
    /// </summary>
    public void RemoveKey(Datastore store, string key)
    {
        key = Key(store, key);

        if(GameData != null)
        {
            GameData.Remove(key);
        }
    }

    /// <summary>
    /// Removes every dataset record except the main save, including keys written through the
    /// generic datastore.
    /// </summary>
    public void ClearOldSave()
    {
        if(GameData == null)
            return;

        var records = GameData.Records;
        for(int i = 0; i < records.Count; ++i)
        {
            if(records[i].Key != saveKey)
            {
                GameData.Remove(records[i].Key);
            }
        }
    }
    #endregion

   #region Sync Verification
    /// <summary>
    /// True when the dataset holds an undeleted record named "TotalStats".
    /// </summary>
    internal bool HasSyncV1Save()
    {
        if(GameData != null)
        {
            var record = GameData.GetRecord("TotalStats");
            return record != null && !record.IsDeleted;
        }
        return false;
    }

    /// <summary>
    /// True when the dataset holds an undeleted record under saveKey.
    /// </summary>
    internal bool HasSyncV2Save()
    {
        if(GameData != null)
        {
            var record = GameData.GetRecord(saveKey);
            return record != null && !record.IsDeleted;
        }
        return false;
    }
    #endregion

    #region legacy
    /// <summary>
    /// Keyed values grouped by type, plus a checksum string.
    /// </summary>
    [Serializable]
    public class GameSaveData
    {
        public Dictionary<string, bool> booleans = new Dictionary<string, bool>();
        public Dictionary<string, int> integers = new Dictionary<string, int>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, Vector3> vector3s = new Dictionary<string, Vector3>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
        public string checksum = string.Empty;
    }

    /// <summary>
    /// Parallel arrays: each keys array pairs by index with the data array of the same type, for
    /// example booleanKeys[i] names booleanData[i].
    /// </summary>
    [Serializable]
    public class GameSaveDataNonGeneric
    {
        public string[] booleanKeys;
        public string[] integerKeys;
        public string[] floatKeys;
        public string[] vector3Keys;
        public string[] stringKeys;

        public bool[] booleanData;
        public int[] integerData;
        public float[] floatData;
        public Vector3[] vector3Data;
        public string[] stringData;

        public string checksum = string.Empty;

        /// <summary>
        /// Builds sections separated by '&gt;' in the fixed order keys then data for booleans,
        /// integers, floats, vectors and strings, then the checksum; items are joined with '&lt;'
        /// and vector parts with '|', so keys and string values must not contain those characters.
        /// </summary>
        public string ToString()
        {
            string stringData = string.Empty;

            stringData += string.Join<string>("<", booleanKeys) + ">";
            for(int i = 0; i < booleanData.Length - 1; i++)
            {
                // Booleans are written as "1" or "0"; for example keys a,b with true,false start
                // the string as "a<b>1<0>".
                stringData += (booleanData[i] ? "1" : "0") + "<";
            }
            if(booleanData.Length > 0)
            {
                stringData += (booleanData[booleanData.Length - 1] ? "1" : "0");
            }
            stringData += ">";

            stringData += string.Join<string>("<", integerKeys) + ">";
            for(int i = 0; i < integerData.Length - 1; i++)
            {
                stringData += (integerData[i].ToString()) + "<";
            }
            if(integerData.Length > 0)
            {
                stringData += integerData[integerData.Length - 1].ToString();
            }
            stringData += ">";

            stringData += string.Join<string>("<", floatKeys) + ">";
            for(int i = 0; i < floatData.Length - 1; i++)
            {
                stringData += floatData[i].ToString() + "<";
            }
            if(floatData.Length > 0)
            {
                stringData += floatData[floatData.Length - 1].ToString();
            }
            stringData += ">";

            stringData += string.Join<string>("<", vector3Keys) + ">";

            for(int i = 0; i < vector3Data.Length - 1; i++)
            {
                stringData += vector3Data[i].x + "|" + vector3Data[i].y + "|" + vector3Data[i].z + "<";
            }
            if(vector3Data.Length > 0)
            {
                stringData += vector3Data[vector3Data.Length - 1].x + "|" + vector3Data[vector3Data.Length - 1].y + "|" + vector3Data[vector3Data.Length - 1].z;
            }

            stringData += ">";

            stringData += string.Join<string>("<", stringKeys) + ">";
            for(int i = 0; i < this.stringData.Length - 1; i++)
            {
                stringData += (this.stringData[i]) + "<";
            }
            if(this.stringData.Length > 0)
            {
                stringData += this.stringData[this.stringData.Length - 1];
            }
            stringData += ">";

            stringData += checksum;

            return stringData;
        }

        /// <summary>
        /// Reverses ToString by splitting on '&gt;' and then '&lt;', reading the checksum from the
        /// last section; an empty section splits to one empty entry, so its array comes back with a
        /// single false, 0, zero vector or empty string.
        /// </summary>
        public static GameSaveDataNonGeneric FromString(string stringData)
        {
            GameSaveDataNonGeneric gameSave = new GameSaveDataNonGeneric();

            var splitArrays = stringData.Split(new char[] { '>' });

            // Fewer than eleven sections returns an object whose arrays are all null.
            if(splitArrays.Length < 11)
            {
                return gameSave;
            }

            gameSave.booleanKeys = splitArrays[0].Split(new char[] { '<' });
            var values = splitArrays[1].Split(new char[] { '<' });
            gameSave.booleanData = new bool[values.Length];
            for(int i = 0; i < values.Length; i++)
            {
                // Any value other than "1" reads as false.
                gameSave.booleanData[i] = values[i] == "1";
            }

            gameSave.integerKeys = splitArrays[2].Split(new char[] { '<' });
            values = splitArrays[3].Split(new char[] { '<' });

            gameSave.integerData = new int[values.Length];

            for(int i = 0; i < values.Length; i++)
            {
                // Unparsable integers become 0; floats below follow the same rule.
                int.TryParse(values[i], out gameSave.integerData[i]);
            }

            gameSave.floatKeys = splitArrays[4].Split(new char[] { '<' });
            values = splitArrays[5].Split(new char[] { '<' });

            gameSave.floatData = new float[values.Length];

            for(int i = 0; i < values.Length; i++)
            {
                float.TryParse(values[i], out gameSave.floatData[i]);
            }

            gameSave.vector3Keys = splitArrays[6].Split(new char[] { '<' });
            values = splitArrays[7].Split(new char[] { '<' });

            gameSave.vector3Data = new Vector3[values.Length];
            for(int i = 0; i < values.Length; i++)
            {
                // Blank or unparsable vector entries are skipped, leaving Vector3.zero at that
                // index so indexes still line up with vector3Keys.
                if(values[i].Trim().Length == 0)
                {
                    continue;
                }

                var vectorParts = values[i].Split(new char[] { '|' });
                float x;
                float y;
                float z;
                if(!float.TryParse(vectorParts[0], out x))
                {
                    continue;
                }
                if(!float.TryParse(vectorParts[1], out y))
                {
                    continue;
                }
                if(!float.TryParse(vectorParts[2], out z))
                {
                    continue;
                }
                gameSave.vector3Data[i] = new Vector3(x, y, z);

            }

            gameSave.stringKeys = splitArrays[8].Split(new char[] { '<' });
            values = splitArrays[9].Split(new char[] { '<' });

            gameSave.stringData = new string[values.Length];
            for(int i = 0; i < values.Length; i++)
            {
                gameSave.stringData[i] = values[i];
            }

            gameSave.checksum = splitArrays[10];

            return gameSave;

        }
    }

    #endregion
}
