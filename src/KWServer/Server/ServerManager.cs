/*
 * The request queue behind Umbrella.Server. Requests go to the server (the ServerInterface URL)
 * one at a time, from a coroutine, over HTTP (WWW: a GET, or a POST of the arguments as JSON);
 * each ends in its success callback with the answer or in its error callback with
 * {"code": HTTP status (0 when no answer came), "message"}. Answers of
 * cacheToDisk requests are kept in a cache file under the persistent data path: a later
 * AddRequest of the same request hands the cached objects to its cache callback at once, before
 * it returns, and an answer younger than the request's cache time answers it without a call to
 * the server. The player is made by the server on the first boot and kept in PlayerPrefs; its
 * answer also brings the player's GDPR consent record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DradaVia.Utils;
using KWServer.Events;
using KWServer.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace KWServer.Server
{
    public class ServerManager
    {
        /// <summary>
        /// One queue entry, built by AddRequest and consumed by RunQueue. When freshCache is set,
        /// RunQueue answers from it without sending anything.
        /// </summary>
        private class QueuedRequest
        {
            public Request request;
            public string group;
            public Action<Hashtable> errorCallback;
            public Action<ResponseObjectHandler> successCallback;
            public float timeout;
            /// <summary>
            /// Method, endpoint and serialized arguments joined by spaces, so a request with no
            /// arguments ends in " {}". Two requests share a cache entry only when all three match
            /// as text.
            /// </summary>
            public string cacheKey;
            public JObject freshCache;
            /// <summary>
            /// Moves from NEW_REQUEST to IN_PROGRESS, then to FINISHED, TIMEOUT or ERROR. It is
            /// read only by the warning log.
            /// </summary>
            public QueueStatus status;
        }

        private const string PLAYER_ID_KEY = "server_player_id";
        private const string PLAYER_HEADER = "X-Player-ID";
        private const string CACHE_FILE = "server_cache.json";
        private const float DEFAULT_TIMEOUT = 10f;

        private readonly string m_serverURL;
        private readonly bool m_liveEnvironment;
        /// <summary>
        /// The head is the request in flight. It stays in the list until it ends, so
        /// HasPendingRequests counts it.
        /// </summary>
        private readonly List<QueuedRequest> m_queue = new List<QueuedRequest>();
        /// <summary>
        /// Maps each cache key to {"time": epoch ms, "response": answer}. It is read from the file
        /// once here and written back whole after each cached server answer.
        /// </summary>
        private readonly JObject m_cache;
        private string m_playerID;
        private GDPRConsentRecord m_gdprConsentRecord;
        /// <summary>
        /// Set while a RunQueue coroutine runs, so AddRequest starts at most one at a time.
        /// </summary>
        private bool m_queueRunning = false;

        public ServerManager(string serverURL, bool liveEnvironment)
        {
            m_serverURL = serverURL;
            m_liveEnvironment = liveEnvironment;
            // Empty when no player was stored, which GetHasAuthPlayer reads as having no player
            // yet.
            m_playerID = PlayerPrefs.GetString(PLAYER_ID_KEY, "");

            string cachePath = Path.Combine(UnityEngine.Application.persistentDataPath, CACHE_FILE);
            m_cache = File.Exists(cachePath) ? JObject.Parse(File.ReadAllText(cachePath)) : new JObject();

            // The factory stores types by name, so a later RegisterType under the same name
            // replaces the type.
            ServerObjectFactory.RegisterType<Player>("player");
            ServerObjectFactory.RegisterType<MelneZo.GameSettings.GameSettings>("game_settings");
            ServerObjectFactory.RegisterType<Product>("product");
            ServerObjectFactory.RegisterType<ProductCategory>("product_category");
            ServerObjectFactory.RegisterType<ProductSpecialOffer>("product_special_offer");
            ServerObjectFactory.RegisterType<Purchase>("purchase");
            ServerObjectFactory.RegisterType<SubscriptionRecord>("subscription_record");
            ServerObjectFactory.RegisterType<CrossPromotionAd>("cross_promotion_ad");
            ServerObjectFactory.RegisterType<CrossPromotionLocationInfo>("cross_promotion_location");
            ServerObjectFactory.RegisterType<GDPRConsentRecord>("gdpr_consent_record");
        }

        public string GetPlayerID()
        {
            return m_playerID;
        }

        public bool GetHasAuthPlayer()
        {
            return !string.IsNullOrEmpty(m_playerID);
        }

        public bool GetIsLiveEnvironment()
        {
            return m_liveEnvironment;
        }

        public bool HasPendingRequests()
        {
            return m_queue.Count > 0;
        }

        /// <summary>
        /// Matches the group name exactly, and includes the request in flight.
        /// </summary>
        public bool HasPendingRequests(string requestGroup)
        {
            return m_queue.Exists(queued => queued.group == requestGroup);
        }

        // The player's consent record, from the last player answer (null when none).
        public GDPRConsentRecord GetGDPRConsentRecord()
        {
            return m_gdprConsentRecord;
        }

        // The first boot has the server make a player (POST); later boots fetch the one they keep (GET).
        public void RequestPlayer()
        {
            Request request = new Request()
            {
                method = GetHasAuthPlayer() ? "GET" : "POST",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/player",
            };
            // The error callback is null, so a failed player request is only logged as a warning.
            // It is not disk cached, so it goes to the server each time.
            AddRequest(request, "ServerManager", null, PlayerReceived, null, 0, -1f);
        }

        private void PlayerReceived(ResponseObjectHandler objHandler)
        {
            // Read before the player check, so even an answer without a player replaces the
            // consent record, with null if the answer has none.
            m_gdprConsentRecord = objHandler.GetHelperObject<GDPRConsentRecord>();
            // The count check keeps index 0 in range; a first hit of another type gives null.
            Player player = objHandler.GetNumHits() > 0 ? objHandler.GetHitFromIndex<Player>(0) : null;
            if (player == null)
            {
                return;
            }

            // On the first boot the stored id is empty, so the new id is saved and the new player
            // event is sent. A repeat GET returning the same id does neither.
            if (player.objectID != m_playerID)
            {
                m_playerID = player.objectID;
                PlayerPrefs.SetString(PLAYER_ID_KEY, m_playerID);
                PlayerPrefs.Save();
                ServerEvents.SendNewPlayerEvent(player);
            }

            // Sent on every player answer that has a country code, not only the first one.
            if (!string.IsNullOrEmpty(player.countryCode))
            {
                ServerEvents.SendServerRecievedCountryCodeEvent();
            }
        }

        /// <param name="cacheTime">ms for which a cached answer answers the request without the server.</param>
        /// <param name="timeout">seconds to wait for the server; 0 or less for the default.</param>
        public void AddRequest(Request request, string requestGroup, Action<Hashtable> errorCallback,
            Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback,
            int cacheTime, float timeout)
        {
            QueuedRequest queued = new QueuedRequest()
            {
                request = request,
                group = requestGroup,
                errorCallback = errorCallback,
                successCallback = successCallback,
                timeout = (timeout > 0f) ? timeout : DEFAULT_TIMEOUT,
                cacheKey = request.method + " " + request.endpoint + " " + JsonConvert.SerializeObject(request.requestData.args),
                status = QueueStatus.NEW_REQUEST,
            };

            // Requests without cacheToDisk never read the cache, even when an entry for their key
            // exists.
            JObject cached = request.cacheToDisk ? (JObject)m_cache[queued.cacheKey] : null;
            if (cached != null)
            {
                // Runs synchronously, before the request is queued, with the cached answer cut
                // down by KeepSearched. The freshness check below runs whether or not there is a
                // cache callback.
                if (cacheCallback != null)
                {
                    ResponseObjectHandler cachedHandler = new ResponseObjectHandler((JObject)cached["response"]);
                    cachedHandler.KeepSearched(request.hitCacheSearch, request.helperCacheSearch);
                    cacheCallback(cachedHandler);
                }

                // Compares the answer's age with cacheTime in ms. With cacheTime 60000, an answer
                // stored 30000 ms ago is fresh (30000 < 60000) and one stored 90000 ms ago is not;
                // for any non-negative age, cacheTime 0 never counts as fresh. The success
                // callback later gets a fresh answer unfiltered.
                if (TimeUtils.GetEpochTimeMills() - cached.Value<long>("time") < cacheTime)
                {
                    queued.freshCache = (JObject)cached["response"];
                }
            }

            m_queue.Add(queued);
            // Requests added while the loop runs are picked up by the same loop.
            if (!m_queueRunning)
            {
                m_queueRunning = true;
                CoroutineHelper.Instance.StartCoroutine(RunQueue());
            }
        }

        public void WriteOutCache()
        {
            // The directory is created first so the write does not fail when it is missing.
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(Path.Combine(UnityEngine.Application.persistentDataPath, CACHE_FILE), m_cache.ToString(Formatting.None));
        }

        private IEnumerator RunQueue()
        {
            // The finally clears m_queueRunning when the loop ends, throws, or the coroutine's
            // iterator is disposed, so the next AddRequest can start a new run.
            try
            {
                while (m_queue.Count > 0)
                {
                    QueuedRequest queued = m_queue[0];
                    queued.status = QueueStatus.IN_PROGRESS;

                    // A fresh cached answer is handed over without a yield and is not written
                    // back, so its stored time does not move.
                    if (queued.freshCache != null)
                    {
                        m_queue.RemoveAt(0);
                        queued.status = QueueStatus.FINISHED;
                        queued.successCallback?.Invoke(new ResponseObjectHandler(queued.freshCache));
                        continue;
                    }

                    WWW www = Send(queued.request);
                    float startTime = Time.realtimeSinceStartup;
                    // Polls once a frame on real time, so a timeout of 10 gives up after 10 s
                    // whatever the game's time scale is.
                    while (!www.isDone && Time.realtimeSinceStartup - startTime < queued.timeout)
                    {
                        yield return null;
                    }

                    // The entry is removed before any callback runs, so a callback that calls
                    // AddRequest appends its request behind the remaining ones in this same loop.
                    m_queue.RemoveAt(0);
                    if (www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        JObject response = JObject.Parse(www.text);
                        if (queued.request.cacheToDisk)
                        {
                            // Overwrites any earlier entry for this key, stamping it with the time
                            // of this answer.
                            m_cache[queued.cacheKey] = new JObject
                            {
                                { "time", TimeUtils.GetEpochTimeMills() },
                                { "response", response },
                            };
                            // The whole cache is written out after every cached server answer.
                            WriteOutCache();
                        }

                        queued.status = QueueStatus.FINISHED;
                        queued.successCallback?.Invoke(new ResponseObjectHandler(response));
                        continue;
                    }

                    Hashtable error = new Hashtable();
                    if (!www.isDone)
                    {
                        // The unfinished download is disposed and reported with code 0 and a
                        // timed-out message.
                        www.Dispose();
                        queued.status = QueueStatus.TIMEOUT;
                        error["code"] = 0;
                        error["message"] = "timed out after " + queued.timeout + " s";
                    }
                    else
                    {
                        // An HTTP error reads "<status> <reason>"; one without a status (no server) gives 0.
                        int code;
                        // For example, "404 Not Found" gives 404. If the first word is not a
                        // number, TryParse leaves code at 0.
                        int.TryParse(www.error.Split(' ')[0], out code);
                        queued.status = QueueStatus.ERROR;
                        error["code"] = code;
                        // The response body, when there is one, is preferred to the WWW error
                        // text.
                        error["message"] = (www.text.Length > 0) ? www.text : www.error;
                    }

                    Debug.LogWarning("Server: " + queued.request.method + " " + queued.request.endpoint + " (" + queued.group + ") "
                        + queued.status + ": " + error["code"] + " " + error["message"]);
                    // Null-conditional because some requests, such as RequestPlayer, pass no error
                    // callback.
                    queued.errorCallback?.Invoke(error);
                }
            }
            finally
            {
                m_queueRunning = false;
            }
        }

        private WWW Send(Request request)
        {
            // Trimming first gives exactly one slash between the server URL and the endpoint,
            // whether or not the URL ends in one.
            string url = m_serverURL.TrimEnd('/') + "/" + request.endpoint;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // No player header is sent until an id is known, so the first player POST goes without
            // it.
            if (GetHasAuthPlayer())
            {
                headers[PLAYER_HEADER] = m_playerID;
            }

            if (request.method == "GET")
            {
                // A null body makes WWW send a GET.
                return new WWW(url, null, headers);
            }

            // Every method other than GET goes out with the arguments as a UTF-8 JSON body, which
            // WWW sends as a POST.
            headers["Content-Type"] = "application/json";
            return new WWW(url, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request.requestData.args)), headers);
        }
    }
}
