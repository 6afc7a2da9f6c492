/*
 * Stands in for the game's backend server: a small HTTP server on 127.0.0.1 that answers the
 * requests of the game's server layer from the JSON files in its data folder, and keeps the
 * subscriptions and consent records posted to it in memory, answering from them. Players are not
 * kept: any player id is answered with the player.json template.
 * Every answer is {"hits":[...], "helpers":[...]}, each object with its "type" and "id"; a refused
 * request answers an HTTP error status with {"message": ...}. Files under data/files are served at
 * the root ("/img1.png"). Requests name their player in the X-Player-ID header.
 *
 *   POST gunpuzzle/player        a new player (hit "player", countryCode from player.json)
 *   GET  gunpuzzle/player        the template with the requesting player's id, and its
 *                                "gdpr_consent_record" helper
 *   GET  gunpuzzle/levels        levels.json: hits "gunpuzzle_level", helper "level_order"
 *   GET  gunpuzzle/settings      settings.json: hit "game_settings" with the id "settings"
 *   GET  gunpuzzle/products      products.json: hits "product", helpers "product_category",
 *                                "product_special_offer"
 *   GET  gunpuzzle/crosspromotion crosspromotion.json: hits "cross_promotion_ad", helpers
 *                                "cross_promotion_location"
 *   POST gunpuzzle/purchase      {productCode, receipt}: hit "purchase"; 404 unknown product,
 *                                403 no receipt
 *   POST gunpuzzle/subscription  {productCode, transactionID, receipt}: hit "subscription_record"
 *                                with the player's subscriptions; 404 unknown subscription,
 *                                424 no receipt
 *   POST gunpuzzle/gdpr          {consentID, agreed, deviceTime}: hit "gdpr_consent_record"
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GameServerHost
    {
        private const string PLAYER_HEADER = "X-Player-ID";

        private static readonly object s_lock = new object();
        private static HttpListener s_listener;
        private static string s_dataDir;

        // What was posted, by player id.
        private static readonly Dictionary<string, List<string>> s_subscriptions = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, JObject> s_consentRecords = new Dictionary<string, JObject>();
        private static int s_purchaseCount = 0;

        public static string BaseURL { get; private set; }

        // Starts the server on the port (0: a free one) with the data folder (null: the data folder
        // beside this assembly) and returns its base URL, e.g. "http://127.0.0.1:5080".
        public static string Start(int port, string dataDir = null)
        {
            Stop();

            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            s_dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            BaseURL = "http://127.0.0.1:" + port;
            s_listener = new HttpListener();
            s_listener.Prefixes.Add(BaseURL + "/");
            s_listener.Start();
            HttpListener listener = s_listener;
            Task.Run(() => Listen(listener));
            return BaseURL;
        }

        // Stops the server and forgets what was posted to it.
        public static void Stop()
        {
            if (s_listener == null)
            {
                return;
            }

            s_listener.Close();
            s_listener = null;
            lock (s_lock)
            {
                s_subscriptions.Clear();
                s_consentRecords.Clear();
            }
        }

        // The consent record the player's consents were posted into, or null.
        public static JObject GetConsentRecord(string playerID)
        {
            lock (s_lock)
            {
                JObject record;
                return s_consentRecords.TryGetValue(playerID ?? "", out record) ? (JObject)record.DeepClone() : null;
            }
        }

        private static async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            int status = 200;
            byte[] answer;
            string contentType = "application/json";

            string file = Path.Combine(s_dataDir, "files", path);
            if (request.HttpMethod == "GET" && path.Length > 0 && File.Exists(file))
            {
                answer = File.ReadAllBytes(file);
                contentType = "application/octet-stream";
            }
            else
            {
                JObject body = new JObject();
                if (request.HttpMethod == "POST")
                {
                    string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    body = text.Length > 0 ? JObject.Parse(text) : body;
                }

                JObject json;
                lock (s_lock)
                {
                    json = Answer(request.HttpMethod + " " + path, request.Headers[PLAYER_HEADER] ?? "", body, ref status);
                }
                answer = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        private static JObject Answer(string route, string player, JObject body, ref int status)
        {
            switch (route)
            {
                case "POST gunpuzzle/player":
                case "GET gunpuzzle/player":
                {
                    bool known = route.StartsWith("GET");
                    JObject answer = Typed("player", ReadData("player.json"));
                    answer["id"] = known ? player : "player_" + Guid.NewGuid().ToString("N").Substring(0, 12);
                    JArray helpers = new JArray();
                    JObject record;
                    if (known && s_consentRecords.TryGetValue(player, out record))
                    {
                        helpers.Add(Typed("gdpr_consent_record", record));
                    }
                    return Envelope(new JArray(answer), helpers);
                }

                case "GET gunpuzzle/levels":
                {
                    JObject levels = ReadData("levels.json");
                    JObject order = new JObject
                    {
                        { "id", "order" },
                        { "ordered_level_ids", levels["order"] },
                    };
                    return Envelope(TypedAll("gunpuzzle_level", levels["levels"]), new JArray(Typed("level_order", order)));
                }

                case "GET gunpuzzle/settings":
                {
                    JObject settings = Typed("game_settings", ReadData("settings.json"));
                    settings["id"] = "settings";
                    return Envelope(new JArray(settings), new JArray());
                }

                case "GET gunpuzzle/products":
                {
                    JObject products = ReadData("products.json");
                    JArray helpers = TypedAll("product_category", products["categories"]);
                    helpers.Merge(TypedAll("product_special_offer", products["specialOffers"]));
                    return Envelope(TypedAll("product", products["products"]), helpers);
                }

                case "GET gunpuzzle/crosspromotion":
                {
                    JObject crossPromotion = ReadData("crosspromotion.json");
                    return Envelope(TypedAll("cross_promotion_ad", crossPromotion["ads"]),
                        TypedAll("cross_promotion_location", crossPromotion["locations"]));
                }

                case "POST gunpuzzle/purchase":
                {
                    JObject product = FindProduct(body.Value<string>("productCode"), false);
                    if (product == null)
                    {
                        return Error(404, "no such product", ref status);
                    }
                    if (string.IsNullOrEmpty(body.Value<string>("receipt")))
                    {
                        return Error(403, "the purchase has no valid receipt", ref status);
                    }

                    s_purchaseCount++;
                    JObject purchase = new JObject
                    {
                        { "id", "purchase_" + s_purchaseCount },
                        { "productCode", product["code"] },
                    };
                    return Envelope(new JArray(Typed("purchase", purchase)), new JArray());
                }

                case "POST gunpuzzle/subscription":
                {
                    JObject product = FindProduct(body.Value<string>("productCode"), true);
                    if (product == null)
                    {
                        return Error(404, "no such subscription", ref status);
                    }
                    if (string.IsNullOrEmpty(body.Value<string>("receipt")))
                    {
                        return Error(424, "the store holds no active subscription", ref status);
                    }

                    List<string> subscriptions;
                    if (!s_subscriptions.TryGetValue(player, out subscriptions))
                    {
                        subscriptions = new List<string>();
                        s_subscriptions[player] = subscriptions;
                    }
                    if (!subscriptions.Contains((string)product["code"]))
                    {
                        subscriptions.Add((string)product["code"]);
                    }

                    JArray records = new JArray();
                    foreach (string code in subscriptions)
                    {
                        records.Add(new JObject { { "productCode", code } });
                    }
                    JObject record = new JObject
                    {
                        { "id", "subscriptions_" + player },
                        { "subscriptions", records },
                    };
                    return Envelope(new JArray(Typed("subscription_record", record)), new JArray());
                }

                case "POST gunpuzzle/gdpr":
                {
                    JObject record;
                    if (!s_consentRecords.TryGetValue(player, out record))
                    {
                        record = new JObject
                        {
                            { "id", "consents_" + player },
                            { "consents", new JArray() },
                        };
                        s_consentRecords[player] = record;
                    }

                    string consentID = body.Value<string>("consentID");
                    JArray consents = (JArray)record["consents"];
                    JObject consent = null;
                    foreach (JObject existing in consents)
                    {
                        if ((string)existing["consentID"] == consentID)
                        {
                            consent = existing;
                        }
                    }
                    if (consent == null)
                    {
                        consent = new JObject { { "consentID", consentID } };
                        consents.Add(consent);
                    }
                    consent["status"] = body.Value<bool>("agreed") ? "consented" : "refused";
                    consent["deviceTime"] = body.Value<long>("deviceTime");

                    return Envelope(new JArray(Typed("gdpr_consent_record", (JObject)record.DeepClone())), new JArray());
                }

                default:
                    return Error(404, "no such endpoint: " + route, ref status);
            }
        }

        private static JObject FindProduct(string code, bool subscription)
        {
            foreach (JObject product in ReadData("products.json")["products"])
            {
                if ((string)product["code"] == code && ((string)product["productType"] == "subscription") == subscription)
                {
                    return product;
                }
            }
            return null;
        }

        private static JObject ReadData(string name)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(s_dataDir, name)));
        }

        private static JObject Typed(string type, JObject obj)
        {
            JObject typed = new JObject { { "type", type } };
            typed.Merge(obj);
            return typed;
        }

        private static JArray TypedAll(string type, JToken objects)
        {
            JArray typed = new JArray();
            foreach (JObject obj in objects)
            {
                typed.Add(Typed(type, obj));
            }
            return typed;
        }

        private static JObject Envelope(JArray hits, JArray helpers)
        {
            return new JObject
            {
                { "hits", hits },
                { "helpers", helpers },
            };
        }

        private static JObject Error(int code, string message, ref int status)
        {
            status = code;
            return new JObject { { "message", message } };
        }
    }
}
