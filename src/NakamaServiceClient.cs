/*
 * Wraps a Nakama client for device login, account, RPC, storage and leaderboard calls, and picks
 * the server by editor, development or release build. The constructor stores itself in the static
 * instance and subscribes to connectivity changes. When the network is verified, it authenticates
 * by restoring a stored unexpired token or by device login, then starts the sync service if a
 * session exists. Every server call reads the shared _session, so callers need authentication to
 * have finished first. The two fallback write methods try the server only when connected with an
 * unexpired session; when offline or on error they hand the payload to the sync service's table.
 */
using Nakama;
using Sirenix.OdinInspector;
using System;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using UnityEngine;

public class NakamaServiceClient : IDisposable
{
  const string PrefKeyName = "nakama.session";
  const string PrefKeyGameNamespace = "lullo";
  IClient _client;
  /// <summary>
  /// Stays null until authentication succeeds; most server calls below dereference it without a
  /// check.
  /// </summary>
  ISession _session;
  ISocket _socket;

  public static NakamaServiceClient instance;
  
  public NakamaServiceClient()
  {
    // Each construction replaces the static instance with the newest object.
    instance = this;
    if (Application.isEditor)
    {
      _client = new Client("http", "127.0.0.1", 7350, "EDITOR_SERVER_KEY") { Logger = new UnityLogger () };
    }    
    else
    {      
      if (DevelopmentBuild.instance.IsDevelopmentBuild)
      {
        _client = new Client("http", "203.0.113.10", 7350, "DEV_SERVER_KEY");
      }
      else
      {       
        _client = new Client("http", "203.0.113.20", 7350, "PROD_SERVER_KEY");
      }
    }

    // Connectivity changes drive authentication; nothing else in this class starts it.
    ConnectionChecker.instance.OnConnectionStatusChanged += OnConnectionStatusChanged;
  }

  void Socket_OnNotification(object sender, IApiNotification e)
  {
    Debug.Log(string.Format("Nakama Socket Notification: Code: {0} Content:{1} Subject:{2}.", e.Code, e.Content, e.Subject));
  }

  void Socket_OnError(object sender, Exception e)
  {
    Debug.LogError(string.Format("Nakama Socket Error: {0}", e.Message));
  }

  void Socket_OnDisconnect(object sender, EventArgs e)
  {
    Debug.Log("Nakama Socket Disconnected.");
  }

  void Socket_OnConnect(object sender, EventArgs e)
  {
    Debug.Log("Nakama Socket Connected.");
  }

  /// <summary>
  /// Errors from authentication are caught and logged here. A failed attempt leaves any earlier
  /// session in place, so syncing can still start with it.
  /// </summary>
  async void OnConnectionStatusChanged(InternetReachabilityVerifier.Status connectionStatus)
  {
    if (connectionStatus == InternetReachabilityVerifier.Status.NetVerified)
    {
      try
      {
        await DoDeviceAuthentication();
      }
      catch (Exception e)
      {
        Debug.LogError(string.Format("NakamaController: DoAuthentication() Failed: {0}", e));
      }
      
      if (_session != null)
        NakamaSyncService.instance.StartSyncing();      
    }
  }

  public async Task DoDeviceAuthentication()
  {
    #region Try to Restore previous session or keep the same or Authenticate Device
    
    string prevAuthToken = ObscuredPrefs.GetString(PrefKeyName);
    if (!String.IsNullOrEmpty(prevAuthToken))
    {
      var pref_auth_session = Nakama.Session.Restore(prevAuthToken);
      // An expired token falls through to a fresh device login instead of being reused.
      if (!pref_auth_session.IsExpired)
      {
        _session = pref_auth_session;
        Debug.Log(_session);
        return;
      }
    }
        
    #endregion
    
    var deviceId = SystemInfo.deviceUniqueIdentifier;

    string username = ObscuredPrefs.GetString("nakama.username", String.Empty);
    // With no stored username, the username is null and the create flag is true, so the server may
    // make a new account. Once a username is stored, it is sent with create false, which only logs
    // into an existing account.
    _session = await _client.AuthenticateDeviceAsync(deviceId, string.IsNullOrEmpty(username) ? null : username, string.IsNullOrEmpty(username));

    // The token is saved so the next run can restore it without a network login.
    ObscuredPrefs.SetString(PrefKeyName, _session.AuthToken);
    ObscuredPrefs.SetString("nakama.userId", _session.UserId);

    // GetPlayerAccount also stores the account's username, which the retry below reads.
    var account = await GetPlayerAccount();
    if (_session.Username != account.User.Username)
    {
      // The token is deleted so the recursive call skips the restore step. It then logs in again
      // with the stored username and create false.
      ObscuredPrefs.DeleteKey(PrefKeyName);
      await DoDeviceAuthentication();
    }
  }

  public async void LinkToFacebook()
  {
    await _client.LinkFacebookAsync(_session, AccessToken.CurrentAccessToken.TokenString, true);
    // Runs only after the link call returns without throwing.
    CUtils.SetLoggedInFb(true);
  }

  public async Task<IApiAccount> GetPlayerAccount()
  {
    var account = await _client.GetAccountAsync(_session);
    ObscuredPrefs.SetString("nakama.username", account.User.Username);
    
    return account;
  }

  public string GetPlayerDisplayName()
  {
    // Holds only values that UpdatePlayerDisplayName saved after a server success; empty if none
    // was saved.
    string displayName = ObscuredPrefs.GetString("nakama.displayname", string.Empty);
    return displayName;
  }

  public async void UpdatePlayerDisplayName(string displayName)
  {
    try
    {
      await _client.UpdateAccountAsync(_session, string.Empty, displayName: displayName);
      // The local copy is written only after the server accepts the change.
      ObscuredPrefs.SetString("nakama.displayname", displayName);
    }
    catch (Exception)
    {
      Debug.LogError("Could not update the player display name.");
    }
  }

  public async Task<IApiRpc> NakamaRpcCall(string rpcName, string jsonPayload)
  {
    var rpcCallResult = await _client.RpcAsync(_session, rpcName, jsonPayload);
    return rpcCallResult;
  }

  /// <summary>
  /// Returns the RPC result, or null when the payload went to the sync table.
  /// </summary>
  public async Task<IApiRpc> NakamaRpcWriteWithFallback(
    NakamaTableSyncType syncTableFallback,
    string rpcName,
    string key,
    string jsonPayload,
    bool generateUniqueSyncTableKey = false)
  {
    IApiRpc response = null;
    if (IsConnectedAndHasValidSession())
    {
      try
      {
        response = await _client.RpcAsync(_session, rpcName, jsonPayload);
        return response;
      }
      catch (Exception exception)
      {
        Debug.LogError(exception);
      }
    }
    
    Debug.Log(String.Format("Could not save the {0} to server RPC. Using SYNC TABLE instead.", syncTableFallback.ToString()));
    // With the flag set, a new GUID is the key, so repeated saves become separate records and do
    // not overwrite one key.
    NakamaSyncService.instance.SaveRecordToSyncTable(syncTableFallback, generateUniqueSyncTableKey ? Guid.NewGuid().ToString() : key, jsonPayload);
    return response;
  }

  public async Task<IApiStorageObjectAcks> NakamaWriteStorageObjectWithFallback(
    NakamaTableSyncType syncTableFallback,
    string collection,
    string key,
    string jsonPayload,
    bool generateUniqueSyncTableKey = false)
  {
    IApiStorageObjectAcks response = null;
    if (IsConnectedAndHasValidSession())
    {
      try
      {
        response = await WriteStorageObject(collection, key, jsonPayload);
        return response;
      }
      catch (Exception exception)
      {
        Debug.LogError(exception);
      }
    }
    
    Debug.Log(String.Format("Could not save the {0} to server. Using SYNC TABLE instead.", syncTableFallback.ToString()));
    // Same key rule as the RPC fallback: a GUID when the flag is set, otherwise the given key.
    NakamaSyncService.instance.SaveRecordToSyncTable(syncTableFallback, generateUniqueSyncTableKey ? Guid.NewGuid().ToString() : key, jsonPayload);
    return response;
  }

  public async Task<IApiLeaderboardRecord> SaveScoreToLeaderboard(string leaderboardId, long score, int levelId)
  {
    if (IsConnectedAndHasValidSession())
    {
      // For levelId 7 this builds {"levelId": 7}.
      var metadata = "{\"levelId\": " + levelId + "}";
      try
      {
        // The subscore is always 0.
        var recordWriteResult = await _client.WriteLeaderboardRecordAsync(_session, leaderboardId, score, 0L, metadata);
        return recordWriteResult;
      }
      catch (Exception)
      {
        Debug.Log("Could not save the leaderboard record to the server. SYNC TABLE NOT SUPPORTED YET");
      }
    }

    // Null means offline or failed; unlike the writes above, nothing is queued.
    return null;
  }

  public async Task<IApiLeaderboardRecordList> GetLeaderboard(string leaderboardId)
  {
    // ownerIds asks for the player's own record alongside at most 50 listed records.
    var listLeaderboardRecordsResult = await _client.ListLeaderboardRecordsAsync(_session, leaderboardId, ownerIds: new[] { _session.UserId }, limit: 50);
    return listLeaderboardRecordsResult;
  }

  public async Task<IApiStorageObjects> GetStorageObject(string collection, string key)
  {
    var result = await _client.ReadStorageObjectsAsync(_session, new IApiReadStorageObjectId[]
    {
      new StorageObjectId
      {
        Collection = collection,
        Key = key,
        UserId = _session.UserId
      }
    });
    return result;
  }

  public async Task<IApiStorageObjectList> GetAllStorageObjectsFromCollection(string collection)
  {
    // At most 100 objects; no cursor is passed, so only the first page comes back.
    var storageObjectList = await _client.ListUsersStorageObjectsAsync(_session, collection, _session.UserId, 100);
    return storageObjectList;
  }
  
  public async Task<IApiStorageObjectAcks> WriteStorageObject(string collection, string key, string value)
  {
    var storageObjectWriteResult = await _client.WriteStorageObjectsAsync(_session,
      new IApiWriteStorageObject[]
      {
        new WriteStorageObject
        {
          Collection = collection,
          Key = key,
          Value = value
        }
      });
    return storageObjectWriteResult;
  }

  bool IsConnectedAndHasValidSession()
  {
    // The checks short-circuit in order, so the session is only tested when the network is
    // verified.
    return ConnectionChecker.instance.IsNetVerified() && _session != null && !_session.IsExpired;
  }

  public void Dispose()
  {
    // Only logs; it does not unsubscribe from the connection event or close anything.
    Debug.Log("NakamaServiceClient Dispose()");
  }
}
