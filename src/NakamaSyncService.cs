/*
 * Queues local changes as JSON rows in a SimpleSQL sync table, one row per sync type and key, and
 * exchanges them with the server in a single RPC. StartSyncing takes a snapshot of the table and
 * builds a push request from those rows and the last server sync date kept in ObscuredPrefs. It
 * sends the request through NakamaServiceClient, stores the new server sync date and hands the
 * pull data to OnPullDataLoaded subscribers. It then deletes the pushed rows that did not change
 * in the meantime. A flag stops runs from overlapping, and the constructor makes the newest
 * service the static instance.
 */
using Nakama;
using Nakama.TinyJson;
using SimpleSQL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class NakamaSyncService : IDisposable
{
    /// <summary>
    /// Each construction replaces this, so the last service created is the one reachable
    /// statically.
    /// </summary>
    public static NakamaSyncService instance = null;
    /// <summary>
    /// Raised only for a payload that is non-empty and not "{}", and only after the new sync date
    /// has been stored.
    /// </summary>
    public Action<NakamaSyncPullResponse> OnPullDataLoaded;

    private SimpleSQLManager _manager;
    /// <summary>
    /// Cleared both on success and in the catch, so a failed run does not block later ones.
    /// </summary>
    private bool isSyncingOngoing;

    public NakamaSyncService(SimpleSQLManager syncDbManager)
    {
        instance = this;
        this._manager = syncDbManager;
    }

    /// <summary>
    /// Callers cannot await this; a call made while a run is in progress returns at once and is not
    /// queued.
    /// </summary>
    public async void StartSyncing()
    {
        if (this.isSyncingOngoing)
            return;

        isSyncingOngoing = true;
        Debug.Log(">>>>> Nakama Sync Started... <<<<<");

        try
        {
            // This snapshot is what CleanupSyncingTable compares against when deciding which rows
            // to delete.
            var pushedItems = _manager.Table<NakamaSyncTable>().ToList();
            string json_push_request = PrepareRequest();
            var nakamaRpcResponse = await this.Sync(json_push_request);
            Debug.Log($"NakamaSync: PUSH/PULL Response Payload {nakamaRpcResponse}");

            // An empty or "{}" payload skips the timestamp update, so the next request sends the
            // same LastClientSync again.
            if (nakamaRpcResponse != null && !String.IsNullOrEmpty(nakamaRpcResponse.Payload) && !nakamaRpcResponse.Payload.Equals("{}"))
            {
                var nakamaPullResponse = JsonConvert.DeserializeObject<NakamaSyncPullResponse>(nakamaRpcResponse.Payload);
                this.SetLastSyncTimestamp(nakamaPullResponse.ServerSyncDate);
                
                if (OnPullDataLoaded != null)
                    OnPullDataLoaded(nakamaPullResponse);
            }

            // Reached only without an exception, so rows from a failed RPC stay queued for the
            // next attempt.
            this.CleanupSyncingTable(pushedItems);
            isSyncingOngoing = false;

            Debug.Log(">>>>> Nakama Sync Completed... <<<<<");
        }
        catch (Exception e)
        {
            // Any exception before cleanup leaves the table untouched, so the same rows are pushed
            // on the next call.
            ConsoleProDebug.LogToFilter($"NakamaSyncService Caught Exception: {e.Message}", "Handled Errors");
            this.isSyncingOngoing = false;
        }

    }//[END] StartSyncing

    public async Task<Nakama.IApiRpc> Sync(string json_sync_request)
    {
       return await NakamaServiceClient.instance.NakamaRpcCall("lullo.sync", json_sync_request);
    }

    /// <summary>
    /// LastClientSync is always sent; the record fields stay unset when the table is empty, and a
    /// type with no rows yields null.
    /// </summary>
    private string PrepareRequest()
    {
        NakamaSyncPushRequest req = new NakamaSyncPushRequest();
        req.LastClientSync = this.GetLastSyncTimestamp();

        // Counts rows of every sync type, not only the six read below.
        if (this.HasSyncItemsToPush() == false)
        {
            Debug.Log($"NakamaSync: Nothing to push.");
        }
        else
        {
            //get local syncing records
            NakamaWalletRecord[] wallet_items = this.GetRecordsToPush<NakamaWalletRecord>(NakamaTableSyncType.Wallet);
            // Progress is a single object, so only the first matching row is read.
            NakamaProgressRecord progress_item = this.GetRecordToPush<NakamaProgressRecord>(NakamaTableSyncType.Progress);
            NakamaAchievementRecord[] achievement_items = this.GetRecordsToPush<NakamaAchievementRecord>(NakamaTableSyncType.Achievements);
            NakamaLevelRecord[] level_items = this.GetRecordsToPush<NakamaLevelRecord>(NakamaTableSyncType.Level);
            NakamaPurchaseRecord[] receipt_items = this.GetRecordsToPush<NakamaPurchaseRecord>(NakamaTableSyncType.Purchase);
            NakamaPropertyRecord[] property_items = this.GetRecordsToPush<NakamaPropertyRecord>(NakamaTableSyncType.Properties);

            //assign records to nakama sync push request
            req.Wallet = wallet_items;
            req.Progress = progress_item;
            req.Achievements = achievement_items;
            req.Receipts = receipt_items;
            req.Levels = level_items;
            req.Properties = property_items;
        }

        //stringify nakama sync request
        string json_push_request = JsonConvert.SerializeObject(req);
        return json_push_request;

    }//[END] PrepareRequest

    /// <summary>
    /// Deserializes each matching row's Value as T; returns null rather than an empty array when no
    /// row matches.
    /// </summary>
    private T[] GetRecordsToPush<T>(NakamaTableSyncType syncType)
    {
        var syncTypeValue = GetSyncTypeValue(syncType);
        var records = _manager.Table<NakamaSyncTable>().Where(c => c.SyncTypeId == syncTypeValue).ToList();

        if (records != null && records.Count > 0)
        {
            List<T> itemsToPush = new List<T>();
            records.ForEach(lvl =>
            {
                var obj = JsonConvert.DeserializeObject<T>(lvl.Value);
                itemsToPush.Add(obj);
            });

            return itemsToPush.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Returns default(T), which is null for class types, when no row of this type exists.
    /// </summary>
    private T GetRecordToPush<T>(NakamaTableSyncType syncType)
    {
        var syncTypeValue = GetSyncTypeValue(syncType);
        var result = _manager.Table<NakamaSyncTable>().FirstOrDefault(c => c.SyncTypeId == syncTypeValue);

        if (result != null)
        {
            var item = JsonConvert.DeserializeObject<T>(result.Value);
            return item;
        }
        return default(T);
    }

    /// <summary>
    /// Upsert keyed by sync type plus key. For example, saving Level key "5" twice before a sync
    /// leaves one row holding the second JSON. A null or empty key is logged and rejected, and each
    /// save commits on its own.
    /// </summary>
    public void SaveRecordToSyncTable(NakamaTableSyncType syncType, string key, string json)
    {
        var syncTypeValue = GetSyncTypeValue(syncType);
        bool isEntryExisting = false;

        Debug.Log($"Saving to sync table. KEY:{key}\tVALUE:{json}");

        if (String.IsNullOrEmpty(key))
        {
            Debug.LogError($"Could not save NULL KEY object to sync table. KEY:{key}\tVALUE:{json}");
            return;
        }

        var item = _manager.Table<NakamaSyncTable>().FirstOrDefault(c => c.SyncTypeId == syncTypeValue && c.Key == key);
        if (item != null)
        {
            isEntryExisting = true;
        }
        else
        {
            isEntryExisting = false;
            item = new NakamaSyncTable();
        }

        // Refreshed on every save, in Unix seconds.
        item.CreatedOn = DateTimeOffset.Now.ToUnixTimeSeconds();
        item.Key = key;
        item.SyncTypeId = syncTypeValue;
        item.Value = json;

        if (isEntryExisting)
            _manager.UpdateTable(item);
        else
            _manager.Insert(item);
        
        _manager.Commit();
    }
    
    /// <summary>
    /// Rows store the enum's numeric value, so renumbering NakamaTableSyncType members changes
    /// which stored rows match each type.
    /// </summary>
    private int GetSyncTypeValue(NakamaTableSyncType syncType)
    {
        return (int)syncType;
    }

    /// <summary>
    /// For example, if row Id 7 was pushed with Value A and re-saved as B during the RPC, the
    /// upsert keeps Id 7, the Values differ, and the row survives.
    /// </summary>
    private void CleanupSyncingTable(List<NakamaSyncTable> pushedItems)
    {
        // Only rows that were pushed, unchanged since: a row saved or updated during the RPC stays for the next sync.
        var payloadItems = _manager.Table<NakamaSyncTable>().ToList().Where(c => pushedItems.Exists(p => p.Id == c.Id && p.Value == c.Value)).ToList();
        // All deletes share the single Commit below.
        int totalCount = payloadItems.Count;
        for (int c = 0; c < totalCount; c++)
        {
            _manager.Delete(payloadItems[c]);
        }
        _manager.Commit();

        Debug.Log($"NakamaSync: {totalCount} removed from sync table.");
    }
    
    private bool HasSyncItemsToPush()
    {
        var payloadItems = _manager.Table<NakamaSyncTable>().ToList();
        var count = payloadItems.Count;
        Debug.Log($"NakamaSync: Syncing table has {count} items to sync.");
        return count > 0;
    }
    
    private void OverwriteDatabase()
    {
        _manager.overwriteIfExists = true;
        _manager.Initialize(true);
        Debug.Log($">>>>> Nakama Syncing Database Overriden <<<<<");
    }

    /// <summary>
    /// Defaults to 0 when nothing is stored, so the first sync sends 0.
    /// </summary>
    private long GetLastSyncTimestamp()
    {
        var last_sync = ObscuredPrefs.GetLong("last_sync", 0);
        return last_sync;
    }

    /// <summary>
    /// Stores the server's date, not the device clock.
    /// </summary>
    private void SetLastSyncTimestamp(long serverSyncDate)
    {
        ObscuredPrefs.SetLong("last_sync", serverSyncDate);
        Debug.Log($"New server sync_date: {serverSyncDate}");
    }

    /// <summary>
    /// Closes and disposes the database manager; the static instance still refers to this object
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
        Debug.Log("NakamaSyncService Dispose()");
        _manager.Close();
        _manager.Dispose();
    }
}
