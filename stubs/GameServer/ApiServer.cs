// Stand-in for the game's HTTP API server: the routes the lobby's WebRequestManager calls, on a loopback port, over a small in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Answers {"status":0,"message":"ok",...} on success and {"status":1,"message":reason} when a
    /// request is refused; both with HTTP 200. Unknown routes answer 404.
    /// </summary>
    public class ApiServer : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly int port;
        private readonly object gate = new object();
        private readonly Random random = new Random();
        private readonly HashSet<string> usedReceipts = new HashSet<string>();
        private HttpListener listener;
        private Thread loop;
        private int nextPlayerId = 1;

        public ApiServer(int port)
        {
            this.port = port;
        }

        public string Url { get { return "http://127.0.0.1:" + port + "/"; } }

        // Settings
        public int NewPlayerCoins { get; set; } = 1000;
        public bool InMaintenance { get; set; }
        public string MinVersion { get; set; } = "0.0.0";
        public int MaxLevel { get; set; } = 30;
        /// <summary>Null: the config carries no news.</summary>
        public NewsItem News { get; set; }
        public bool ShowFps { get; set; }
        /// <summary>Coins an already owned hero from a box pays instead.</summary>
        public int DuplicateHeroCoins { get; set; } = 100;
        /// <summary>The hero the next opened box gives (used once); null: a random hero that is not hidden.</summary>
        public string NextBoxHero { get; set; }

        // Catalog
        public List<HeroEntry> Heroes { get; } = new List<HeroEntry>
        {
            new HeroEntry { Id = "hero_001_soldier", Rank = "hero_normal", SkinId = 1, Bonus = { { "bonus_hp", 10 } } },
            new HeroEntry { Id = "hero_002_medic", Rank = "hero_rare", SkinId = 2, Bonus = { { "bonus_heal", 20 }, { "bonus_speed", 5 } } },
            new HeroEntry { Id = "hero_003_gunner", Rank = "hero_heroic", SkinId = 3, Bonus = { { "bonus_attack", 25 }, { "bonus_ammo_rifle", 10 } } },
            new HeroEntry { Id = "hero_004_pilot", Rank = "hero_legendary", SkinId = 4, Bonus = { { "bonus_mech_time", 5 }, { "bonus_ammo_mine", 1 } }, Hidden = true },
        };
        public List<BoxBundle> BoxBundles { get; } = new List<BoxBundle>
        {
            new BoxBundle { Id = "box_1", Count = 1, Bonus = 0, Price = 100 },
            new BoxBundle { Id = "box_10", Count = 12, Bonus = 2, Price = 1000 },
        };
        public List<CoinBundle> CoinBundles { get; } = new List<CoinBundle>
        {
            new CoinBundle { Id = "coins_600", Coins = 600, Price = "6", Channel = "TapTap" },
            new CoinBundle { Id = "coins_3300", Coins = 3300, Price = "30", Channel = "TapTap" },
            new CoinBundle { Id = "coins_12800", Coins = 12800, Price = "98", Channel = "TapTap", RemovesAds = true },
            new CoinBundle { Id = "gp_coins_600", Coins = 600, Price = "0.99", Channel = "GooglePlay" },
        };

        // State
        /// <summary>Players by uuid, which is also the auth key the client puts in its URLs.</summary>
        public Dictionary<string, Player> Players { get; } = new Dictionary<string, Player>();
        /// <summary>Every statistics post, as its form fields.</summary>
        public List<Dictionary<string, string>> Statistics { get; } = new List<Dictionary<string, string>>();
        /// <summary>Receipts (iPhone) and order ids (Android) the billing check accepts, once each. An iPhone receipt
        /// names its coin bundle by containing the bundle id.</summary>
        public HashSet<string> PaidReceipts { get; } = new HashSet<string>();

        /// <summary>When set, the players are read from this file at Start and written back after
        /// every request, so a later run of the caller finds them again.</summary>
        public string DataFile { get; set; }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public void Start()
        {
            if (listener != null)
            {
                return;
            }
            if (DataFile != null && File.Exists(DataFile))
            {
                foreach (Player player in JsonSerializer.Deserialize<List<Player>>(File.ReadAllText(DataFile), new JsonSerializerOptions { IncludeFields = true }))
                {
                    Players[player.Uuid] = player;
                }
            }
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            HttpListener own = listener;
            loop = new Thread(() => Loop(own)) { IsBackground = true, Name = "ApiServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            listener = null;
            loop.Join(2000);
            loop = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Loop(HttpListener own)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = own.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Serve(context);
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string[] path = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
                JsonObject answer;
                int code = 200;
                try
                {
                    lock (gate)
                    {
                        answer = Route(request.HttpMethod, path, body);
                        if (DataFile != null)
                        {
                            File.WriteAllText(DataFile, JsonSerializer.Serialize(Players.Values, new JsonSerializerOptions { IncludeFields = true }));
                        }
                    }
                    if (answer == null)
                    {
                        code = 404;
                        answer = Fail("not_found");
                    }
                }
                catch (Exception e)
                {
                    code = 500;
                    answer = Fail("server_error: " + e.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(JsonOut));
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        #region Routes

        private JsonObject Route(string method, string[] path, string body)
        {
            string joined = string.Join("/", path);
            if (method == "GET" && joined == "static/system_settings.json")
            {
                return Config();
            }
            if (method == "POST" && joined == "statistics")
            {
                Statistics.Add(ParseForm(body));
                return Ok();
            }
            if (path.Length < 2 || path[0] != "v1" || path[1] != "player")
            {
                return null;
            }
            string[] rest = path.Skip(2).ToArray();
            string route = method + " " + string.Join("/", rest);
            switch (route)
            {
                case "POST ": return NewPlayer(ParseObject(body));
                case "POST verify_login": return VerifyLogin(ParseObject(body));
                case "GET box_store": return Ok("data", new JsonArray(BoxBundles.Select(BoxJson).ToArray()));
                case "GET coin_store": return Ok("data", new JsonArray(CoinBundles.Select(CoinJson).ToArray()));
                case "POST pay_check_android": return PayCheckAndroid(ParseObject(body));
            }
            if (rest.Length == 0)
            {
                return null;
            }
            string action = rest.Length > 1 ? method + " " + rest[1] : method;
            if (!(action == "GET" && rest.Length == 1) &&
                !(action == "POST buy_boxes" && rest.Length == 3) &&
                !(rest.Length == 2 && new[] { "POST open_box", "PUT add_coins", "PUT avatars", "POST verify_purchase", "POST rename", "POST battle_result" }.Contains(action)))
            {
                return null;
            }
            Player player;
            if (!Players.TryGetValue(rest[0], out player))
            {
                return Fail("player_not_found");
            }
            JsonObject input = ParseObject(body);
            switch (action)
            {
                case "GET": return Ok("data", PlayerJson(player));
                case "POST buy_boxes": return BuyBoxes(player, rest[2]);
                case "POST open_box": return OpenBox(player);
                case "PUT add_coins": return AddCoins(player, input);
                case "PUT avatars": return SelectHero(player, input);
                case "POST verify_purchase": return VerifyPurchase(player, input);
                case "POST rename": return Rename(player, input);
                default: return BattleResult(player, input);
            }
        }

        private JsonObject Config()
        {
            JsonObject config = new JsonObject
            {
                ["max_level"] = MaxLevel,
                ["min_version"] = MinVersion,
                ["in_maintenance"] = InMaintenance ? 1 : 0,
                ["show_fps"] = ShowFps ? 1 : 0,
            };
            if (News != null)
            {
                config["news_version"] = News.Version;
                config["news_link"] = News.Url;
            }
            JsonArray avatars = new JsonArray();
            foreach (HeroEntry hero in Heroes)
            {
                // CustomData is a JSON text whose values are all strings: the skin and each bonus.
                Dictionary<string, string> custom = new Dictionary<string, string> { { "skin", hero.SkinId.ToString() } };
                foreach (KeyValuePair<string, int> bonus in hero.Bonus)
                {
                    custom[bonus.Key] = bonus.Value.ToString();
                }
                avatars.Add(new JsonObject
                {
                    ["ItemId"] = hero.Id,
                    ["ItemClass"] = hero.Rank,
                    ["CustomData"] = JsonSerializer.Serialize(custom),
                    ["IsHidden"] = hero.Hidden ? 1 : 0,
                });
            }
            config["avatars"] = avatars;
            return config;
        }

        private JsonObject NewPlayer(JsonObject device)
        {
            string uuid = Text(device, "uuid");
            if (string.IsNullOrEmpty(uuid))
            {
                return Fail("uuid_missing");
            }
            Player player;
            if (!Players.TryGetValue(uuid, out player))
            {
                player = new Player { Id = nextPlayerId++, Uuid = uuid, Coins = NewPlayerCoins, SelectedHero = "hero_001_soldier" };
                player.Avatars.Add("hero_001_soldier");
                foreach (KeyValuePair<string, JsonNode> field in device)
                {
                    player.Device[field.Key] = Text(device, field.Key);
                }
                Players[uuid] = player;
            }
            return Ok("data", PlayerJson(player));
        }

        private JsonObject VerifyLogin(JsonObject login)
        {
            if (string.IsNullOrEmpty(Text(login, "uid")) || string.IsNullOrEmpty(Text(login, "token")))
            {
                return Fail("invalid_login");
            }
            return Ok("data", new JsonObject { ["uid"] = Text(login, "uid") });
        }

        private JsonObject BuyBoxes(Player player, string id)
        {
            BoxBundle bundle = BoxBundles.FirstOrDefault(b => b.Id == id);
            if (bundle == null)
            {
                return Fail("unknown_bundle");
            }
            if (player.Coins < bundle.Price)
            {
                return Fail("insufficient_coins");
            }
            player.Coins -= bundle.Price;
            player.Boxes += bundle.Count;
            return Ok("data", PlayerJson(player));
        }

        private JsonObject OpenBox(Player player)
        {
            if (player.Boxes < 1)
            {
                return Fail("no_box");
            }
            HeroEntry hero = Heroes.FirstOrDefault(h => h.Id == NextBoxHero);
            NextBoxHero = null;
            if (hero == null)
            {
                List<HeroEntry> open = Heroes.Where(h => !h.Hidden).ToList();
                hero = open[random.Next(open.Count)];
            }
            player.Boxes--;
            bool owned = player.Avatars.Contains(hero.Id);
            if (owned)
            {
                player.Coins += DuplicateHeroCoins;
            }
            else
            {
                player.Avatars.Add(hero.Id);
            }
            JsonObject answer = Ok("data", PlayerJson(player));
            // type 0: the hero was owned already and paid coins; type 1: a new hero.
            answer["type"] = owned ? 0 : 1;
            answer["coins"] = owned ? DuplicateHeroCoins : 0;
            answer["avatar"] = new JsonObject { ["name"] = hero.Id };
            return answer;
        }

        private JsonObject AddCoins(Player player, JsonObject input)
        {
            int coins = Number(input, "coins");
            if (coins <= 0)
            {
                return Fail("invalid_amount");
            }
            player.Coins += coins;
            return Ok("data", PlayerJson(player));
        }

        private JsonObject SelectHero(Player player, JsonObject input)
        {
            string heroId = Text(input, "name");
            if (heroId == null || !player.Avatars.Contains(heroId))
            {
                return Fail("hero_not_owned");
            }
            player.SelectedHero = heroId;
            return Ok("data", PlayerJson(player));
        }

        private JsonObject Rename(Player player, JsonObject input)
        {
            string name = Text(input, "new_name");
            if (string.IsNullOrEmpty(name))
            {
                return Fail("invalid_name");
            }
            player.Nickname = name;
            return Ok("data", PlayerJson(player));
        }

        private JsonObject BattleResult(Player player, JsonObject input)
        {
            if (input == null)
            {
                return Fail("invalid_battle_result");
            }
            int rank = Number(input, "rank");
            int rewardExp = (rank == 1 ? 50 : rank == 2 ? 30 : rank == 3 ? 20 : 10) + 10 * Number(input, "kill") + 5 * Number(input, "assist");
            int previousLevel = player.Level;
            player.Exp += rewardExp;
            while (player.Level < MaxLevel && player.Exp >= ExpToNextLevel(player.Level))
            {
                player.Exp -= ExpToNextLevel(player.Level);
                player.Level++;
            }
            if (player.Level >= MaxLevel)
            {
                player.Exp = 0;
            }
            JsonObject answer = Ok("data", PlayerJson(player));
            answer["prevLevel"] = previousLevel;
            answer["currLevel"] = player.Level;
            answer["currExp"] = player.Exp;
            answer["nextExp"] = ExpToNextLevel(player.Level);
            answer["rewardExp"] = rewardExp;
            return answer;
        }

        private JsonObject VerifyPurchase(Player player, JsonObject input)
        {
            string receipt = Text(input, "receipt");
            CoinBundle bundle = receipt == null ? null : CoinBundles.Where(c => receipt.Contains(c.Id)).OrderByDescending(c => c.Id.Length).FirstOrDefault();
            return Credit(player, receipt, bundle);
        }

        private JsonObject PayCheckAndroid(JsonObject input)
        {
            Player player;
            if (!Players.TryGetValue(Text(input, "uuid") ?? string.Empty, out player))
            {
                return Fail("player_not_found");
            }
            string itemId = Text(input, "item_id");
            return Credit(player, Text(input, "order_id"), CoinBundles.FirstOrDefault(c => c.Id == itemId));
        }

        /// <summary>Billing: only a receipt in PaidReceipts, not used before, for a known bundle, credits the bundle's
        /// coins and answers pid and coins; anything else is processed as unpaid (no pid, no coins).</summary>
        private JsonObject Credit(Player player, string receipt, CoinBundle bundle)
        {
            if (receipt == null || bundle == null || !PaidReceipts.Contains(receipt) || usedReceipts.Contains(receipt))
            {
                return Ok("message", "unpaid");
            }
            usedReceipts.Add(receipt);
            player.Coins += bundle.Coins;
            JsonObject answer = Ok("data", PlayerJson(player));
            answer["pid"] = bundle.Id;
            answer["coins"] = bundle.Coins;
            return answer;
        }

        #endregion

        #region JSON

        private static int ExpToNextLevel(int level)
        {
            return 100 * level;
        }

        private JsonObject PlayerJson(Player player)
        {
            JsonObject json = new JsonObject { ["id"] = player.Id, ["uuid"] = player.Uuid };
            if (player.Nickname != null)
            {
                json["nickname"] = player.Nickname;
            }
            json["level"] = player.Level;
            json["experiences"] = player.Exp;
            json["maxExp"] = ExpToNextLevel(player.Level);
            json["coins"] = player.Coins;
            json["boxes"] = player.Boxes;
            // The selected hero comes first: the client takes the first avatar when it has no choice of its own.
            json["avatars"] = new JsonArray(player.Avatars.OrderBy(a => a == player.SelectedHero ? 0 : 1)
                .Select(a => (JsonNode)new JsonObject { ["name"] = a }).ToArray());
            return json;
        }

        private static JsonNode BoxJson(BoxBundle box)
        {
            return new JsonObject { ["id"] = box.Id, ["count"] = box.Count, ["bonus"] = box.Bonus, ["price"] = box.Price };
        }

        private static JsonNode CoinJson(CoinBundle coin)
        {
            return new JsonObject
            {
                ["id"] = coin.Id, ["coins"] = coin.Coins, ["price"] = coin.Price, ["channel"] = coin.Channel,
                ["remove_ads"] = coin.RemovesAds ? 1 : 0,
            };
        }

        private static JsonObject Ok(string key = null, JsonNode value = null)
        {
            JsonObject answer = new JsonObject { ["status"] = 0, ["message"] = "ok" };
            if (key != null)
            {
                answer[key] = value;
            }
            return answer;
        }

        private static JsonObject Fail(string reason)
        {
            return new JsonObject { ["status"] = 1, ["message"] = reason };
        }

        private static JsonObject ParseObject(string body)
        {
            try
            {
                return JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Text(JsonObject json, string key)
        {
            JsonNode node;
            if (json == null || !json.TryGetPropertyValue(key, out node) || node == null)
            {
                return null;
            }
            return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        private static int Number(JsonObject json, string key)
        {
            int value;
            return int.TryParse(Text(json, key), out value) ? value : 0;
        }

        /// <summary>The fields of a urlencoded form.</summary>
        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : string.Empty;
            }
            return fields;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        #endregion
    }
}
