/*
 * Tests the online layer: authentication and session reuse, service calls that round-trip through
 * the server, and the sync table. The sync table holds writes made offline until the next sync
 * pushes them and pulls data back. Each test instance starts its own servers in a field
 * initializer and disposes them in Dispose, and some tests stop and restart them. Intercept swaps
 * the service's client for one built on Adapter, so later calls can be recorded, answered with
 * fixed text or held until the test releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Nakama;
using Newtonsoft.Json;
using SimpleSQL;
using UnityEngine;
using Xunit;

public class SyncTests : GameTest
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets servers of its own.
    /// </summary>
    Microsoft.AspNetCore.Builder.WebApplication servers = StandInServers.Start();

    /// <summary>
    /// The field is null when a test stopped the servers; the cast to IDisposable lets ?. skip the
    /// dispose then.
    /// </summary>
    public override void Dispose() { ((IDisposable)servers)?.Dispose(); base.Dispose(); }

    static long LastSync => ObscuredPrefs.GetLong("last_sync");
    static NakamaServiceClient Service => NakamaServiceClient.instance;
    /// <summary>
    /// Counts the rows waiting in the sync table.
    /// </summary>
    static int Pending => UnityEngine.Object.FindObjectOfType<SimpleSQLManager>().Table<NakamaSyncTable>().Count();

    static T Run<T>(Task<T> task)
    {
        // Waits for completion through WaitFor, failing with "no answer", so reading Result
        // afterwards does not block.
        Assert.True(WaitFor(() => task.IsCompleted), "no answer");
        return task.Result;
    }

    // Routes the service's calls through this adapter: it records RPC bodies, and answers with Held, else Answer, when set.
    class Adapter : IHttpAdapter
    {
        readonly IHttpAdapter real = new HttpRequestAdapter(new System.Net.Http.HttpClient());
        public string Answer;
        public Task<string> Held;
        public List<string> Rpcs = new List<string>();
        public ILogger Logger { get; set; }
        public TransientExceptionDelegate TransientExceptionDelegate => real.TransientExceptionDelegate;
        public Task<string> SendAsync(string method, Uri uri, IDictionary<string, string> headers, byte[] body, int timeout, CancellationToken? ct)
        {
            // Only RPC bodies are recorded, decoded as UTF-8.
            if (uri.AbsolutePath.Contains("/rpc/")) Rpcs.Add(Encoding.UTF8.GetString(body));
            // Held wins over Answer. With neither set, the request goes through the real adapter
            // to the server.
            return Held ?? (Answer != null ? Task.FromResult(Answer) : real.SendAsync(method, uri, headers, body, timeout, ct));
        }
    }

    static Adapter Intercept()
    {
        var a = new Adapter();
        // Replaces the service's private client through reflection, so only calls made after this
        // point go through the adapter.
        typeof(NakamaServiceClient).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Service, new Client("http", "127.0.0.1", 7350, "EDITOR_SERVER_KEY", a));
        return a;
    }

    /// <summary>
    /// Builds a JWT-shaped string: an alg none header, a payload with uid, usn and exp, and an
    /// empty signature, each base64url-encoded with padding removed.
    /// </summary>
    static string Token(string uid, long exp) => string.Join(".", new[] { "{\"alg\":\"none\"}", $"{{\"uid\":\"{uid}\",\"usn\":\"{uid}\",\"exp\":{exp}}}", "" }
        .Select(s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_')));

    [Fact]
    public void StartAuthenticatesSyncsAndServiceCallsComeBackWithWhatTheServerStored()
    {
        // Taken before boot so the recorded sync time can be checked to fall between this value
        // and now.
        var before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Boot();
        Assert.True(WaitFor(() => LastSync > 0));
        Assert.InRange(LastSync, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        Assert.False(Session.Restore(ObscuredPrefs.GetString("nakama.session")).IsExpired);

        // Neither call is awaited, so the test waits until the new display name and the
        // Facebook-linked flag both show up.
        Service.UpdatePlayerDisplayName("Ann");
        Facebook.Unity.AccessToken.CurrentAccessToken = new Facebook.Unity.AccessToken("fb-token");
        Service.LinkToFacebook();
        Assert.True(WaitFor(() => Service.GetPlayerDisplayName() == "Ann" && ObscuredPrefs.GetBool("logged_in_fb")));
        var user = Run(Service.GetPlayerAccount()).User;
        Assert.Equal("Ann", user.DisplayName);
        Assert.False(string.IsNullOrEmpty(user.FacebookId));

        // The leaderboard write returns the score as a string, and the stored record keeps level
        // id 3 in its metadata.
        Assert.Equal("120", Run(Service.SaveScoreToLeaderboard("weekly", 120, 3)).Score);
        var mine = Run(Service.GetLeaderboard("weekly")).OwnerRecords.Single();
        Assert.Equal(("120", user.Id), (mine.Score, mine.OwnerId));
        Assert.Contains("\"levelId\": 3", mine.Metadata);

        // Two writes go to one collection. One is read back by key, and listing the collection
        // returns both keys.
        Run(Service.WriteStorageObject("saves", "a", "{\"n\":1}"));
        Run(Service.WriteStorageObject("saves", "b", "{\"n\":2}"));
        Assert.Equal("{\"n\":1}", Run(Service.GetStorageObject("saves", "a")).Objects.Single().Value);
        Assert.Equal(new[] { "a", "b" }, Run(Service.GetAllStorageObjectsFromCollection("saves")).Objects.Select(o => o.Key).OrderBy(k => k));
    }

    [Fact]
    public void WritesWhileTheServerIsDownGoToTheSyncTableAndTheNextSyncPushesThem()
    {
        Boot();
        Assert.True(WaitFor(() => LastSync > 0));
        ((IDisposable)servers).Dispose();
        servers = null;
        Assert.True(WaitFor(() => !ConnectionChecker.instance.IsNetVerified()));

        var rec = new (NakamaTableSyncType type, string key, string json)[]
        {
            (NakamaTableSyncType.Wallet, "wallet", "{\"tokens\":250,\"lollies\":4}"),
            (NakamaTableSyncType.Progress, "progress", "{\"unlocked_world\":1,\"unlocked_level\":3}"),
            (NakamaTableSyncType.Achievements, "bonus1", "{\"achiv_id\":\"bonus1\",\"accu_count\":1,\"unlock_count\":1}"),
            (NakamaTableSyncType.Level, "1_2", "{\"world\":1,\"level\":2,\"stars\":3,\"score\":40}"),
            (NakamaTableSyncType.Purchase, "tx", "{\"transactionId\":\"T-1\",\"productId\":\"tokens_small\",\"price\":0.99}"),
            (NakamaTableSyncType.Properties, "sound", "{\"key\":\"sound\",\"value\":\"off\"}"),
        };
        // Each offline write returns null and leaves a row instead. The wallet goes through
        // storage and the rest through the RPC, with the last flag set only for the purchase.
        foreach (var r in rec)
            Assert.Null(r.type == NakamaTableSyncType.Wallet ? (object)Run(Service.NakamaWriteStorageObjectWithFallback(r.type, "wallet", r.key, r.json))
                : Run(Service.NakamaRpcWriteWithFallback(r.type, "lullo.sync", r.key, r.json, r.type == NakamaTableSyncType.Purchase)));
        Assert.Equal(6, Pending);

        // Intercepting before the restart lets the adapter record the push. The sync after the
        // restart drains all 6 rows in a single RPC.
        var adapter = Intercept();
        servers = StandInServers.Start();
        Assert.True(WaitFor(() => Pending == 0));
        // The recorded body is a JSON string that holds the push request's JSON, hence two
        // deserializations.
        var push = JsonConvert.DeserializeObject<NakamaSyncPushRequest>(JsonConvert.DeserializeObject<string>(adapter.Rpcs.Single()));
        Assert.Equal(("T-1", "tokens_small"), (push.Receipts.Single().TransactionId, push.Receipts[0].ProductId));

        NakamaSyncPullResponse pull = null;
        // A second sync pulls back what the push stored: the wallet, the progress, and one
        // achievement, level and property each.
        NakamaSyncService.instance.OnPullDataLoaded = p => pull = p;
        NakamaSyncService.instance.StartSyncing();
        Assert.True(WaitFor(() => pull != null));
        Assert.Equal((250, 4, 3), (pull.Wallet.Tokens, pull.Wallet.Lollies, pull.Progress.UnlockedLevel));
        Assert.Equal(("bonus1", 40, "off"), (pull.Achievements.Single().AchievementId, pull.Levels.Single().Score, pull.Properties.Single().Value));
    }

    [Fact]
    public void AnUnexpiredStoredSessionIsRestoredWithoutAuthenticating()
    {
        var token = Token("kept-user", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600);
        Scenes.Boot(Dir);
        // The token is stored after boot starts but before Home runs, so start-up finds a session
        // that expires in an hour.
        ObscuredPrefs.SetString("nakama.session", token);
        Host.Step(4f);
        Assert.True(WaitFor(() => LastSync > 0));
        // The stored token is unchanged and no user id was written, so no new authentication ran.
        Assert.Equal((token, ""), (ObscuredPrefs.GetString("nakama.session"), ObscuredPrefs.GetString("nakama.userId")));
        Assert.Equal("kept-user", Run(Service.GetPlayerAccount()).User.Id);
    }

    [Fact]
    public void AnEmptyPullAnswerLeavesLastSyncAloneAndStillEmptiesTheSyncTable()
    {
        Boot();
        Assert.True(WaitFor(() => LastSync > 0));
        ObscuredPrefs.SetLong("last_sync", 7);
        // Every call now gets a reply with an empty payload.
        Intercept().Answer = "{\"id\":\"lullo.sync\",\"payload\":\"{}\"}";
        NakamaSyncService.instance.SaveRecordToSyncTable(NakamaTableSyncType.Level, "1_1", "{\"world\":1,\"level\":1}");
        bool pulled = false;
        NakamaSyncService.instance.OnPullDataLoaded = p => pulled = true;
        NakamaSyncService.instance.StartSyncing();
        Assert.True(WaitFor(() => Pending == 0));
        // The empty payload leaves last_sync at 7 and never calls OnPullDataLoaded, yet the saved
        // row is gone.
        Assert.Equal((7L, false), (LastSync, pulled));
    }

    [Fact]
    public void AFailedPrepareLetsTheNextSyncRunAndRowsSavedDuringTheRpcStay()
    {
        Boot();
        Assert.True(WaitFor(() => LastSync > 0));
        var sync = NakamaSyncService.instance;
        // The first sync runs over a row whose world is text rather than a number, and the test
        // expects the next sync to run regardless.
        sync.SaveRecordToSyncTable(NakamaTableSyncType.Level, "1_1", "{\"world\":\"one\"}");
        sync.StartSyncing();
        sync.SaveRecordToSyncTable(NakamaTableSyncType.Level, "1_1", "{\"world\":1,\"level\":1}");

        var answer = new TaskCompletionSource<string>();
        // The next reply is held until the test releases it.
        Intercept().Held = answer.Task;
        NakamaSyncPullResponse pull = null;
        sync.OnPullDataLoaded = p => pull = p;
        sync.StartSyncing();
        // These two rows are saved while the RPC is still waiting for its answer.
        sync.SaveRecordToSyncTable(NakamaTableSyncType.Level, "1_1", "{\"world\":1,\"level\":1,\"stars\":2}");
        sync.SaveRecordToSyncTable(NakamaTableSyncType.Level, "1_2", "{\"world\":1,\"level\":2}");
        // Releasing the reply with a sync date of 9 sets last_sync to 9. The two rows saved during
        // the RPC are still pending.
        answer.SetResult("{\"id\":\"lullo.sync\",\"payload\":\"{\\\"server_sync_date\\\":9}\"}");
        Assert.True(WaitFor(() => pull != null));
        Assert.Equal((9L, 2), (LastSync, Pending));
    }
}
