// Stand-in for the game's server: the /api/v1/ routes the game's Valvirex.API classes call, state in memory.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

sealed class User
{
    public string user_id, created, updated;
    public int gems = 15, shards;
    public bool premium;
    public Dictionary<string, string> difficulties = new();
    public string google_id, facebook_id, apple_id, user_name, advertiser_id;
    public bool app_tracking_enabled, ad_tracking_enabled;
    public string play_games_id, config;
    public List<string> lootbox_ids = new();
}

sealed class Played { public string cr_id, t_id, lvl_id, stars, score; [System.Text.Json.Serialization.JsonIgnore] public string locale; }

sealed class Api
{
    internal static readonly JsonSerializerOptions O = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly Dictionary<string, int> Prices = new() { ["moves"] = 2, ["magnet-booster"] = 1, ["reroll-booster"] = 1, ["lives"] = 10 };
    // Gem packs: backend item id (IAPPurchaser's analytics id), store product ids, gems.
    static readonly (string item, string sku, string sku2, int gems, string name)[] Packs =
    {
        ("5677071464398848", "consumable.gempack.small", "se.dortetix.valvirex.small_gem_pack", 20, "small"),
        ("5722939567636480", "consumable.gempack.medium", "se.dortetix.valvirex.medium_gem_pack", 60, "medium"),
        ("5196008283701248", "consumable.gempack.large", "se.dortetix.valvirex.large_gem_pack", 150, "large"),
    };

    readonly Data data;
    readonly object gate = new();
    readonly Dictionary<string, User> users = new();
    readonly Dictionary<string, string> localOwner = new(), localPass = new(), fbOwner = new();
    readonly Dictionary<string, HashSet<string>> tokens = new();
    readonly Dictionary<string, List<Played>> played = new();
    int nextUser = 100000, nextId = 1;

    public Api(string dataDir) { data = new Data(dataDir); }

    static string J(object o) => JsonSerializer.Serialize(o, O);
    static string Now => DateTime.UtcNow.ToString("s");
    static (int, string) Err(int code, string msg) => (code, J(new { error = msg }));
    static readonly (int, string) NotFound = Err(404, "not found");

    public async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        var path = req.Path.Value ?? "/";
        var body = await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync();
        (int code, string json) r;
        if (path != "/api" && !path.StartsWith("/api/")) r = (200, "{\"status\":\"ok\"}");   // connection check
        else if (!path.StartsWith("/api/v1/")) r = NotFound;
        else
        {
            var seg = path.Substring(8).TrimEnd('/').Split('/');
            lock (gate)
            {
                try { r = Route(req.Method, seg, req.Query, req.Headers.Authorization.ToString(), Parse(body)); }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidOperationException || e is JsonException) { r = Err(400, e.Message); }
            }
        }
        Console.WriteLine($"[server] {req.Method} {path}{req.QueryString} -> {r.code}");
        ctx.Response.StatusCode = r.code;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(r.json);
    }

    static JsonObject Parse(string body)
    {
        try { return string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body) as JsonObject; } catch (JsonException) { return null; }
    }

    static string Str(JsonNode n) => n is JsonValue v ? v.ToString() : null;
    static int Int(JsonNode n) => n is JsonValue v && (v.TryGetValue(out int i) || int.TryParse(v.ToString(), out i)) ? i : 0;
    static bool Bool(JsonNode n) => n is JsonValue v && v.TryGetValue(out bool b) && b;
    static List<string> Strs(JsonNode n) => n is JsonArray a ? a.Select(Str).Where(x => x != null).ToList() : new();

    (int, string) Route(string m, string[] s, IQueryCollection q, string auth, JsonObject b)
    {
        string pat = s[0] switch
        {
            "users" when s.Length == 2 => "users/*",
            "users" when s.Length == 3 => "users/*/" + s[2],
            "valvirex" or "tests" or "localizations" or "purchase" when s.Length == 2 => s[0] + "/*",
            "purchase" when s.Length == 3 && s[1] == "item" => "purchase/item/*",
            "config" when s.Length == 5 => "config",
            _ => string.Join("/", s),
        };
        string loc = q["locale"];
        User u;
        (int, string) e;
        switch (m + " " + pat)
        {
            case "POST users": return CreateUser(b);
            case "POST sessions": return CreateSession(b);
            case "GET users/*": return Auth(auth, s[1], out u, out e) ? (200, J(new { user = u })) : e;
            case "PUT users/*": return Auth(auth, s[1], out u, out e) ? PutUser(u, b) : e;
            case "DELETE users/*": return Auth(auth, s[1], out u, out e) ? DeleteUser(u) : e;
            case "GET users/*/progress":
                if (!Auth(auth, s[1], out u, out e)) return e;
                var games = played.GetValueOrDefault(u.user_id, new()).Where(g => loc == null || g.locale == loc);
                return (200, J(new { user = u, games, items = Array.Empty<object>() }));
            case "POST users/*/valvirex":
                if (!Auth(auth, s[1], out u, out e)) return e;
                var from = ParseLevel(q["level_id"]);
                return Boards(data.Boards.Where(x => !x.Reroll && x.Locale == loc && (x.Map > from.map || x.Map == from.map && x.Level >= from.level)));
            case "POST users/*/valvirex_reroll":
                if (!Auth(auth, s[1], out u, out e)) return e;
                if (b == null) return Err(400, "body required");
                var pool = Strs(b["topic_ids_in_pool"]); bool hard = Bool(b["is_extra_hard"]);
                // From every topic of the puzzle set, one board each, not only the bundled reroll pool's.
                return Boards(data.Boards.Where(x => x.Locale == loc && x.Hard == hard && !pool.Contains(x.Tid.ToString())).GroupBy(x => x.Tid).Select(t => t.First()));
            case "GET valvirex/*":
                var one = data.Boards.FirstOrDefault(x => x.Id.ToString() == s[1]);
                return one == null ? NotFound : (200, "{\"crozzle\":" + one.Json + "}");
            case "POST multiple-valvirex":
                var ids = Strs(b?["crozzle_ids"]);
                return Boards(ids.Select(id => data.Boards.FirstOrDefault(x => x.Id.ToString() == id)).Where(x => x != null));
            case "GET config":
                if (!int.TryParse(s[2], out _)) return Err(400, "invalid request (version is not an int)");
                if (s[1] != "ios" && s[1] != "android" && s[1] != "desktop") return Err(404, "non-existing platform");
                return (200, J(new
                {
                    global = new { allowRatePopup = true, maxLoadDurationSounds = 3000 },
                    ads = new { maxTimesShown = 9999, minDurationBetweenAds = 10f },
                    inAnyAbTest = new Dictionary<string, bool> { ["tile_colors"] = true },
                    wrong_version = false,
                }));
            case "POST games":
                if (!Auth(auth, null, out u, out e)) return e;
                if (b == null) return Err(400, "body required");
                if (Other(u, b)) return Err(403, "another user's game");
                return (200, J(new { user = u, game = Record(u, b) }));
            case "POST games_multi":
                if (!Auth(auth, null, out u, out e)) return e;
                if (b?["requests"] is not JsonArray rs) return Err(400, "requests required");
                var datas = rs.Select(x => x?["data"] as JsonObject).ToList();
                if (datas.Any(x => x == null)) return Err(400, "data required");
                if (datas.Any(x => Other(u, x))) return Err(403, "another user's game");
                object last = null;
                foreach (var d in datas) last = Record(u, d);
                return (200, J(new { user = u, game = last }));
            case "POST anon_games":
                if (b == null) return Err(400, "body required");
                return (200, J(new { user = (User)null, game = Game(b) }));
            case "GET purchase/*":
            case "POST purchase/*":
                if (!Auth(auth, null, out u, out e)) return e;
                if (!Prices.TryGetValue(s[1], out int price)) return NotFound;
                if (m == "POST")
                {
                    if (u.gems < price) return Err(402, "not enough gems");
                    u.gems -= price; u.updated = Now;
                }
                return Purchase(u, s[1], s[1]);
            case "POST purchase/item/*":
                if (!Auth(auth, null, out u, out e)) return e;
                var rc = b?["receipt"];
                var sku = Str(rc?["product_id"]);
                var pack = Packs.FirstOrDefault(p => p.item == s[2] || sku != null && (p.sku == sku || p.sku2 == sku));
                if (pack.item == null) return NotFound;
                if (!ServerStandIn.TakePaid(Str(rc?["token"]))) return Err(402, "receipt not paid");
                u.gems += pack.gems; u.updated = Now;
                return Purchase(u, "item", pack.sku);
            case "GET tests": return (200, J(new { tests = Tests() }));
            case "GET tests/*":
                var t = Tests(s[1]);
                return t.Length == 0 ? NotFound : (200, J(new { tests = t }));
            case "GET countries": return (200, J(new { countries = new[] { new { name = "United Kingdom", code = "GB" } } }));
            case "GET locales":
                return (200, J(new { locales = new[] { new { name = "English", code = "en_GB" }, new { name = "Svenska", code = "sv_SE" } } }));
            case "GET localizations/*":
                int col = data.Column(s[1]);
                if (col < 0) return NotFound;
                return (200, J(new { localizations = data.Sheet.Skip(1).Select(r => new { key = r[0], value = col < r.Length ? r[col] : "" }) }));
            case "GET maps":
                return (200, J(new { maps = new[] { new { link = "maps/1", order = 1, name = "Map 1" }, new { link = "maps/2", order = 2, name = "Map 2" } } }));
            case "GET items": return StoreItems(q["country"]);
            case "GET store-view": return StoreItems(q["country_code"]);
            case "POST events": return (200, "{}");
        }
        return NotFound;
    }

    static (int map, int level) ParseLevel(string id)
    {
        if (string.IsNullOrEmpty(id)) return (0, 0);
        var p = id.Split('-').Select(int.Parse).ToArray();
        if (p.Length < 2) throw new FormatException("level_id needs map-level[-sublevel]");
        return (p[0], p[1]);
    }

    static (int, string) Boards(IEnumerable<Board> list) => (200, "{\"valvirex\":[" + string.Join(",", list.Select(x => x.Json)) + "]}");

    (int, string) StoreItems(string cc) => (200, J(new
    {
        items = Packs.Select((p, i) => new { banner = p.name, country_code = cc ?? "", tier = i + 1, item_id = p.item, gems = p.gems, sku = p.sku })
    }));

    static object[] Tests(string id = null) =>
        new[] { new { testid = "1", name = "tile_colors", enabled = true, active = true, end_date = "2030-12-31", maximum_users = 10000, current_users = 0, test_group_ratio = 0.5f } }
        .Where(t => id == null || t.testid == id).ToArray();

    (int, string) Purchase(User u, string type, string name) => (200, J(new
    {
        purchase = new { purchase_id = (nextId++).ToString(), purchase_type = type, user_id = u.user_id, purchase_date = Now, name },
        user = u,
    }));

    // ---- users and sessions ----

    static IEnumerable<(string type, string a, string b)> Creds(JsonObject b) =>
        (b?["credentials"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(c => (Str(c["type"]), Str(c["type"]) == "facebook" ? Str(c["facebook_id"]) : Str(c["user_name"]), Str(c["password"])))
        .Where(c => c.Item1 == "facebook" && !string.IsNullOrEmpty(c.Item2) || c.Item1 == "local" && !string.IsNullOrEmpty(c.Item2) && c.Item3 != null);

    (int, string) CreateUser(JsonObject b)
    {
        var cs = Creds(b).ToList();
        if (cs.Count == 0) return Err(400, "credentials required");
        if (cs.Any(c => (c.type == "local" ? localOwner : fbOwner).ContainsKey(c.a))) return Err(409, "a user with the given credentials already exists");
        var u = new User { user_id = (nextUser++).ToString(), created = Now, updated = Now, advertiser_id = Str(b["advertiser_id"]),
            app_tracking_enabled = Bool(b["app_tracking_enabled"]), ad_tracking_enabled = Bool(b["ad_tracking_enabled"]) };
        if (Int(b["play_games_id"]) != 0) u.play_games_id = Str(b["play_games_id"]);
        users[u.user_id] = u; tokens[u.user_id] = new();
        Link(u, cs);
        return (201, Session(u));
    }

    (int, string) CreateSession(JsonObject b)
    {
        var cs = Creds(b).ToList();
        if (cs.Count == 0) return Err(400, "credentials required");
        foreach (var c in cs)
        {
            if (c.type == "facebook" && fbOwner.TryGetValue(c.a, out var id)) return (200, Session(users[id]));
            if (c.type == "local" && localOwner.TryGetValue(c.a, out id))
                return localPass[c.a] == c.b ? (200, Session(users[id])) : Err(401, "invalid credentials");
        }
        return Err(404, "user does not exist");
    }

    string Session(User u)
    {
        var token = Guid.NewGuid().ToString("N");
        tokens[u.user_id].Add(token);
        return J(new { session = new { session_id = Guid.NewGuid().ToString("N"), created = Now, token, user = u } });
    }

    void Link(User u, IEnumerable<(string type, string a, string b)> cs)
    {
        foreach (var c in cs)
            if (c.type == "facebook")
            {
                if (u.facebook_id != null) fbOwner.Remove(u.facebook_id);
                fbOwner[c.a] = u.user_id; u.facebook_id = c.a;
            }
            else if (!localOwner.ContainsKey(c.a))
            {
                localOwner[c.a] = u.user_id; localPass[c.a] = c.b; u.user_name ??= c.a;
            }
    }

    (int, string) PutUser(User u, JsonObject b)
    {
        if (b == null) return Err(400, "body required");
        var cs = Creds(b).ToList();
        // A Facebook id linked to another user is a conflict; a local name of another user is left alone.
        if (cs.Any(c => c.type == "facebook" && fbOwner.TryGetValue(c.a, out var o) && o != u.user_id)) return Err(409, "credential belongs to another user");
        Link(u, cs);
        u.gems = Math.Max(0, u.gems + Int(b["gems"]));
        u.shards += Int(b["shards"]);
        u.gems += u.shards / 10; u.shards %= 10;
        var box = Str(b["opened_lootbox_id"]);
        if (!string.IsNullOrEmpty(box) && !u.lootbox_ids.Contains(box)) u.lootbox_ids.Add(box);
        u.updated = Now;
        return (200, J(u));
    }

    (int, string) DeleteUser(User u)
    {
        users.Remove(u.user_id); tokens.Remove(u.user_id); played.Remove(u.user_id);
        foreach (var k in localOwner.Where(kv => kv.Value == u.user_id).Select(kv => kv.Key).ToList()) { localOwner.Remove(k); localPass.Remove(k); }
        foreach (var k in fbOwner.Where(kv => kv.Value == u.user_id).Select(kv => kv.Key).ToList()) fbOwner.Remove(k);
        return (200, J(u));
    }

    /// <summary>Basic user_id:token; 401 bad credentials, 403 when the path names another user.</summary>
    bool Auth(string header, string pathId, out User u, out (int, string) err)
    {
        u = null; err = Err(401, "invalid credentials");
        if (header == null || !header.StartsWith("Basic ")) return false;
        string pair;
        try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); } catch (FormatException) { return false; }
        int i = pair.IndexOf(':');
        if (i < 0) return false;
        string id = pair.Substring(0, i), token = pair.Substring(i + 1);
        if (!tokens.TryGetValue(id, out var ts) || !ts.Contains(token)) return false;
        if (pathId != null && pathId != id) { err = Err(403, "another user's data"); return false; }
        u = users[id];
        return true;
    }

    // ---- games ----

    static bool Other(User u, JsonObject g) { var id = Str(g["user_id"]); return !string.IsNullOrEmpty(id) && id != u.user_id; }

    object Game(JsonObject g) => new
    {
        game_id = (nextId++).ToString(), result = Int(g["score"]) > 0 ? "won" : "lost", play_time = Str(g["play_time"]) ?? Now,
        duration = Int(g["duration"]), crozzle_id = Str(g["crozzle_id"]), user_id = Str(g["user_id"]),
    };

    /// <summary>Records the result into progress: a later result for the same locale and level replaces the earlier one.</summary>
    object Record(User u, JsonObject g)
    {
        var lvl = Str(g["level_id"]);
        try { lvl = string.Join("-", lvl.Split('-').Select(x => int.Parse(x).ToString("d2"))); } catch (Exception) { }
        if (!string.IsNullOrEmpty(lvl))
        {
            var cr = Str(g["crozzle_id"]);
            var p = new Played
            {
                cr_id = cr, lvl_id = lvl, locale = Str(g["locale"]) ?? "en_GB", score = Int(g["score"]).ToString(),
                stars = (g["stars"] != null ? Int(g["stars"]) : Int(g["score"])).ToString(),
                t_id = data.Boards.FirstOrDefault(x => x.Id.ToString() == cr)?.Tid.ToString() ?? "0",
            };
            if (!played.TryGetValue(u.user_id, out var list)) played[u.user_id] = list = new();
            int at = list.FindIndex(x => x.locale == p.locale && x.lvl_id == p.lvl_id);
            if (at >= 0) list[at] = p; else list.Add(p);
        }
        u.updated = Now;
        return Game(g);
    }
}
