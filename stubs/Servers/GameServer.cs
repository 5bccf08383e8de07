// Stand-in for the Nakama game server's REST API (the paths NakamaClient 3.23.0 calls), state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public class GameServer
{
    class User
    {
        public string Id, Name, DisplayName, FacebookId, DeviceId, Created = Now();
        public JsonNode Wallet, Progress;
        public Dictionary<string, JsonNode> Achievements = new(), Levels = new(), Properties = new();
        public List<JsonNode> Receipts = new();
    }
    record Obj(string UserId, string Collection, string Key, string Value, string Version, int Read, int Write, string Created, string Updated);
    record Rec(string Owner, string Username, long Score, long Subscore, string Metadata, int NumScore, string Created, string Updated);

    readonly Dictionary<string, User> users = new(), byDevice = new();
    readonly Dictionary<(string, string, string), Obj> storage = new();
    readonly Dictionary<string, Dictionary<string, Rec>> boards = new();

    static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
    static IResult Json(object o, int status = 200) => Results.Text(JsonSerializer.Serialize(o), "application/json", null, status);
    static IResult Err(int status, int code, string message) => Json(new { code, message }, status);
    static async Task<JsonNode> Body(HttpRequest r) => await JsonNode.ParseAsync(r.Body);
    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    // Bearer auth: the token's payload names the user (uid, usn); a user unknown here (server restarted) is taken as it is.
    User Auth(HttpRequest r)
    {
        var h = (string)r.Headers.Authorization;
        if (h == null || !h.StartsWith("Bearer ")) return null;
        try
        {
            // Only the payload segment is decoded, and the signature and exp claim are not checked
            // in this stub, unlike Nakama, which refuses tokens it did not sign or that have
            // expired.
            var p = h.Substring(7).Split('.')[1].Replace('-', '+').Replace('_', '/');
            var claims = JsonNode.Parse(Convert.FromBase64String(p.PadRight((p.Length + 3) / 4 * 4, '=')));
            var uid = (string)claims["uid"];
            if (!users.TryGetValue(uid, out var u)) users[uid] = u = new User { Id = uid, Name = (string)claims["usn"] };
            return u;
        }
        catch (Exception) { return null; }
    }

    // Every handler runs under one lock, with the caller (null = 401).
    Delegate Authed(Func<User, HttpContext, JsonNode, IResult> f, bool body = false) => async (HttpContext c) =>
    {
        var b = body ? await Body(c.Request) : null;
        lock (this)
        {
            var u = Auth(c.Request);
            return u == null ? Err(401, 16, "Auth token invalid") : f(u, c, b);
        }
    };

    public void Map(RouteGroupBuilder g)
    {
        g.MapGet("/healthcheck", () => Json(new { }));

        g.MapPost("/v2/account/authenticate/device", async (HttpContext c) =>
        {
            var device = (string)(await Body(c.Request))["id"];
            lock (this)
            {
                // Any device id is accepted and a new one always gets an account, unlike Nakama,
                // which rejects ids outside 10 to 128 bytes and honours create=false.
                var created = !byDevice.TryGetValue(device, out var u);
                if (created)
                {
                    string name = c.Request.Query["username"];
                    if (string.IsNullOrEmpty(name)) name = new string(Enumerable.Range(0, 10).Select(_ => (char)('a' + Random.Shared.Next(26))).ToArray());
                    u = new User { Id = Guid.NewGuid().ToString(), Name = name, DeviceId = device };
                    byDevice[device] = users[u.Id] = u;
                }
                var exp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7200;
                // Only an unsigned token (alg none) is returned, unlike Nakama, which signs it
                // with its server key and also returns a refresh token.
                var token = B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64(JsonSerializer.Serialize(new { uid = u.Id, usn = u.Name, exp, iat = exp - 7200 })) + ".";
                return Json(new { token, created });
            }
        });
        // wallet is always an empty object here, unlike Nakama, which returns the account's
        // wallet.
        g.MapGet("/v2/account", Authed((u, c, b) => Json(new
        {
            user = new { id = u.Id, username = u.Name, display_name = u.DisplayName, facebook_id = u.FacebookId, create_time = u.Created, update_time = u.Created },
            wallet = "{}",
            devices = u.DeviceId == null ? new object[0] : new[] { new { id = u.DeviceId } }
        })));
        g.MapPut("/v2/account", Authed((u, c, b) =>
        {
            var name = (string)b["username"];
            if (!string.IsNullOrEmpty(name)) u.Name = name;
            if (b["display_name"] != null) u.DisplayName = (string)b["display_name"];
            return Json(new { });
        }, true));
        g.MapPost("/v2/account/link/facebook", Authed((u, c, b) =>
        {
            // The id is derived from a hash of the token, unlike Nakama, which asks Facebook which
            // account the token belongs to.
            u.FacebookId = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes((string)b["token"] ?? ""))).Substring(0, 16).ToLowerInvariant();
            return Json(new { });
        }, true));
        g.MapPost("/v2/rpc/{id}", Authed((u, c, b) =>
        {
            var id = (string)c.Request.RouteValues["id"];
            if (id != "lullo.sync") return Err(404, 5, "RPC function not found");
            // The client sends the payload as a JSON string holding the JSON.
            var push = b is JsonValue v && v.TryGetValue(out string s) ? JsonNode.Parse(s) : b;
            return Json(new { id, payload = Sync(u, push).ToJsonString() });
        }, true));

        g.MapPut("/v2/storage", Authed((u, c, b) => Json(new
        {
            acks = b["objects"].AsArray().Select(o =>
            {
                string col = (string)o["collection"], key = (string)o["key"], value = (string)o["value"], now = Now();
                // Any version sent for a conditional write is ignored here, unlike Nakama, which
                // rejects a write whose version does not match.
                storage.TryGetValue((u.Id, col, key), out var old);
                var obj = new Obj(u.Id, col, key, value, Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant(),
                    (int?)o["permission_read"] ?? 1, (int?)o["permission_write"] ?? 1, old?.Created ?? now, now);
                storage[(u.Id, col, key)] = obj;
                return new { collection = col, key, version = obj.Version, user_id = u.Id, create_time = obj.Created, update_time = now };
            }).ToList()
        }), true));
        // Objects are returned whatever their read permission, unlike Nakama, which withholds
        // other users' objects unless they are public.
        g.MapPost("/v2/storage", Authed((u, c, b) => Json(new
        {
            objects = b["object_ids"].AsArray()
                .Select(o => storage.GetValueOrDefault(((string)o["user_id"] ?? "", (string)o["collection"], (string)o["key"])))
                .Where(o => o != null).Select(Out).ToList()
        }), true));
        g.MapGet("/v2/storage/{collection}/{userId}", Authed((u, c, b) =>
        {
            string col = (string)c.Request.RouteValues["collection"], uid = (string)c.Request.RouteValues["userId"];
            int.TryParse(c.Request.Query["limit"], out var limit);
            // No cursor is returned and read permissions are not applied, unlike Nakama, which
            // pages with a cursor and lists only other users' public objects.
            return Json(new { objects = storage.Values.Where(o => o.UserId == uid && o.Collection == col).Take(limit > 0 ? limit : 100).Select(Out).ToList() });
        }));

        g.MapPost("/v2/leaderboard/{id}", Authed((u, c, b) =>
        {
            var id = (string)c.Request.RouteValues["id"];
            // A leaderboard is created on its first write here, unlike Nakama, which rejects
            // writes to a leaderboard not created on the server.
            if (!boards.TryGetValue(id, out var board)) boards[id] = board = new();
            long score = Long(b["score"]), sub = Long(b["subscore"]);
            string now = Now();
            board.TryGetValue(u.Id, out var old);
            // Best score kept (the default operator); each submission counts.
            board[u.Id] = old == null ? new Rec(u.Id, u.Name, score, sub, (string)b["metadata"] ?? "{}", 1, now, now)
                : score > old.Score || (score == old.Score && sub > old.Subscore) ? new Rec(u.Id, u.Name, score, sub, (string)b["metadata"] ?? "{}", old.NumScore + 1, old.Created, now)
                : old with { NumScore = old.NumScore + 1, Updated = now };
            return Json(Ranked(id).First(r => r.owner_id == u.Id));
        }, true));
        g.MapGet("/v2/leaderboard/{id}", Authed((u, c, b) =>
        {
            var all = Ranked((string)c.Request.RouteValues["id"]);
            int.TryParse(c.Request.Query["limit"], out var limit);
            var owners = c.Request.Query["owner_ids"].ToArray();
            return Json(new
            {
                records = all.Take(limit > 0 ? limit : 10).ToList(),
                owner_records = all.Where(r => owners.Contains(r.owner_id)).ToList(),
                rank_count = all.Count.ToString()
            });
        }));
    }

    static object Out(Obj o) => new
    {
        collection = o.Collection, key = o.Key, user_id = o.UserId, value = o.Value, version = o.Version,
        permission_read = o.Read, permission_write = o.Write, create_time = o.Created, update_time = o.Updated
    };
    static long Long(JsonNode n) => n == null ? 0 : n.GetValueKind() == JsonValueKind.String ? long.Parse((string)n) : (long)n;

    record RecOut(string leaderboard_id, string owner_id, string username, string score, string subscore, int num_score, string metadata, string create_time, string update_time, string rank);
    List<RecOut> Ranked(string id) => (boards.GetValueOrDefault(id)?.Values ?? Enumerable.Empty<Rec>())
        .OrderByDescending(r => r.Score).ThenByDescending(r => r.Subscore).ThenBy(r => r.Updated)
        .Select((r, i) => new RecOut(id, r.Owner, r.Username, r.Score.ToString(), r.Subscore.ToString(), r.NumScore, r.Metadata, r.Created, r.Updated, (i + 1).ToString())).ToList();

    // lullo.sync: keep what the user pushes (latest wallet and progress; achievements, levels, properties by their key; receipts appended), answer what is held.
    static JsonObject Sync(User u, JsonNode push)
    {
        if (push?["wallet"] is JsonArray w && w.Count > 0) u.Wallet = w[^1]?.DeepClone();
        if (push?["progress"] != null) u.Progress = push["progress"].DeepClone();
        Merge(push?["achievements"], u.Achievements, a => (string)a["achiv_id"]);
        Merge(push?["levels"], u.Levels, l => $"{l["world"]}/{l["level"]}");
        Merge(push?["properties"], u.Properties, p => (string)p["key"]);
        if (push?["receipts"] is JsonArray r) u.Receipts.AddRange(r.Select(x => x?.DeepClone()));
        return new JsonObject
        {
            ["server_sync_date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["wallet"] = u.Wallet?.DeepClone(),
            ["progress"] = u.Progress?.DeepClone(),
            ["achievements"] = new JsonArray(u.Achievements.Values.Select(x => x.DeepClone()).ToArray()),
            ["levels"] = new JsonArray(u.Levels.Values.Select(x => x.DeepClone()).ToArray()),
            ["properties"] = new JsonArray(u.Properties.Values.Select(x => x.DeepClone()).ToArray()),
        };
    }
    static void Merge(JsonNode items, Dictionary<string, JsonNode> held, Func<JsonNode, string> key)
    {
        if (items is JsonArray a) foreach (var x in a.Where(x => x != null)) held[key(x)] = x.DeepClone();
    }
}
