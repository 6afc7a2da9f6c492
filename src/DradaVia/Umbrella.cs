/*
 * The framework's front: the one scene object that the game's code reaches through
 * Umbrella.Instance. It boots the framework once, in order: the core (save data, use stats,
 * localisation, audio, analytics), the server, the market and ads, then the services. Then it
 * loads the first scene, if one is set. Each part is booted in the file of its owner; this file
 * holds the core parts. The delegates that the parts need are components on this object or its
 * children. The object stays through scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CyviVio;
using DradaVia.Audio;
using DradaVia.Interface;
using DradaVia.SaveData;
using DradaVia.Stats;
using DradaVia.UI;
using DradaVia.Utils;
using KWAnalytics.Analytics;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DradaVia
{
    public partial class Umbrella : MonoSingleton<Umbrella>
    {
        public enum DebugType
        {
            CODE
        }

        /// <summary>
        /// The save values: typed access by key (and storage key) to the save buckets.
        /// </summary>
        public class CoreAccess
        {
            private const string POPUP_INFO_PATH = "Prefabs/Popups/PopUpInfo";

            private readonly Umbrella m_umbrella;
            private readonly SaveDataManager m_saveData = new SaveDataManager();
            private readonly UseStatsManager m_useStats;

            public CoreAccess(Umbrella umbrella)
            {
                m_umbrella = umbrella;
                m_saveData.Initialise(umbrella.GetComponentInChildren<SaveDataInterface>());
                m_useStats = new UseStatsManager(this);
            }

            public int GetInt(string key, int defaultValue = 0, string storageKey = null)
            {
                return (int)GetNumber(key, defaultValue, storageKey);
            }

            public void SetInt(string key, int value, string storageKey = null)
            {
                m_saveData.SetValue(key, storageKey, value.ToString(CultureInfo.InvariantCulture));
            }

            public long GetLong(string key, long defaultValue = 0, string storageKey = null)
            {
                return GetNumber(key, defaultValue, storageKey);
            }

            public void SetLong(string key, long value, string storageKey = null)
            {
                m_saveData.SetValue(key, storageKey, value.ToString(CultureInfo.InvariantCulture));
            }

            public bool GetBool(string key, bool defaultValue = false, string storageKey = null)
            {
                return GetNumber(key, defaultValue ? 1 : 0, storageKey) != 0;
            }

            public void SetBool(string key, bool value, string storageKey = null)
            {
                m_saveData.SetValue(key, storageKey, value ? "1" : "0");
            }

            public string GetString(string key, string defaultValue = null, string storageKey = null)
            {
                return m_saveData.TryGetValue(key, storageKey, out string value) ? value : defaultValue;
            }

            public void SetString(string key, string value, string storageKey = null)
            {
                m_saveData.SetValue(key, storageKey, value);
            }

            public List<T> GetList<T>(string key)
            {
                string json = GetString(key);
                return json != null ? JsonConvert.DeserializeObject<List<T>>(json) : new List<T>();
            }

            public void SetList<T>(string key, List<T> list)
            {
                SetString(key, JsonConvert.SerializeObject(list));
            }

            public void SaveBucketData()
            {
                m_saveData.Save();
            }

            public UseStatsManager GetUseStats()
            {
                return m_useStats;
            }

            /// <summary>
            /// The info popup has no title of its own: only the body text can be replaced.
            /// </summary>
            public void ShowPopUpInfo(string titleOverride = null, string bodyOverride = null)
            {
                PopUpBase.ShowPopup<PopUpInfo>(POPUP_INFO_PATH).Init(bodyOverride);
            }

            public Canvas GetCanvas()
            {
                return FindObjectOfType<Canvas>();
            }

            /// <summary>
            /// The region of the device's culture (e.g. "GB"), or empty when it names none.
            /// </summary>
            public string DeviceGetRegion()
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                return culture.IsNeutralCulture || culture.Name.Length == 0 ? string.Empty : new RegionInfo(culture.Name).TwoLetterISORegionName;
            }

            public bool CheckForConnectionToPlay()
            {
                return m_umbrella.NetworkSettings.CheckCanPlay();
            }

            private long GetNumber(string key, long defaultValue, string storageKey)
            {
                string value = GetString(key, null, storageKey);
                return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? number : defaultValue;
            }
        }

        /// <summary>
        /// The game's texts, from the strings file that ships with it; a key it lacks answers itself.
        /// </summary>
        public class LocalisationAccess
        {
            private const string STRINGS_PATH = "Localisation/English";

            private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

            public LocalisationAccess()
            {
                TextAsset strings = Resources.Load<TextAsset>(STRINGS_PATH);
                if (strings != null)
                {
                    m_strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(strings.text);
                }
            }

            public string GetLocalisedString(string key)
            {
                return m_strings.TryGetValue(key, out string text) ? text : key;
            }
        }

        /// <summary>
        /// Sound effects, played on numbered channels (an AudioSource each, on the Umbrella) while
        /// they are enabled.
        /// </summary>
        public class AudioAccess
        {
            private readonly Umbrella m_umbrella;
            private readonly List<AudioSource> m_channels = new List<AudioSource>();

            public AudioAccess(Umbrella umbrella)
            {
                m_umbrella = umbrella;
                AudioSoundList = new AudioSoundList();
            }

            public AudioSoundList AudioSoundList { get; private set; }

            public bool SFXEnabled
            {
                get { return m_umbrella.Core.GetBool(BucketAudio.SFX_ENABLED, true); }
                set
                {
                    m_umbrella.Core.SetBool(BucketAudio.SFX_ENABLED, value);
                    m_umbrella.Core.SaveBucketData();
                }
            }

            /// <summary>
            /// Plays the sound on the channel after delay (in samples at 44.1 kHz). A channel that
            /// is still playing is cut off only when interrupt is set; otherwise the sound is not
            /// played. onFinished is called when the channel has stopped playing it.
            /// </summary>
            public void PlaySFX(AudioClipReference sound, ulong delay = 0, bool interrupt = false, bool loop = false, Action onFinished = null, int channel = 0, float pitch = 1f)
            {
                AudioSource source = GetChannel(channel);
                if (!SFXEnabled || (source.isPlaying && !interrupt))
                {
                    return;
                }
                source.clip = sound.audioClip;
                source.volume = sound.volume;
                source.loop = loop;
                source.pitch = pitch;
                source.Play(delay);
                if (onFinished != null)
                {
                    m_umbrella.StartCoroutine(WaitForChannel(source, onFinished));
                }
            }

            public void PlayOneShotSFX(AudioClipReference sound, float volume = 1f, int channel = 0, float pitch = 1f)
            {
                if (SFXEnabled)
                {
                    AudioSource source = GetChannel(channel);
                    source.pitch = pitch;
                    source.PlayOneShot(sound.audioClip, sound.volume * volume);
                }
            }

            private AudioSource GetChannel(int channel)
            {
                while (m_channels.Count <= channel)
                {
                    m_channels.Add(m_umbrella.gameObject.AddComponent<AudioSource>());
                }
                return m_channels[channel];
            }

            private IEnumerator WaitForChannel(AudioSource source, Action onFinished)
            {
                yield return new WaitWhile(() => source.isPlaying);
                onFinished();
            }
        }

        /// <summary>
        /// The game's analytics events, handed to the analytics handler.
        /// </summary>
        public class AnalyticsAccess
        {
            private readonly AnalyticsHandler m_handler;

            public AnalyticsAccess(AnalyticsHandler handler)
            {
                m_handler = handler;
            }

            public void SendEvent(string eventName)
            {
                m_handler.SendEvent(eventName);
            }

            public void SendEvent(string eventName, string key, string value)
            {
                m_handler.SendEvent(eventName, new AnalyticsHandler.Param(key, value));
            }

            public void SendEvent(string eventName, params AnalyticsHandler.Param[] parameters)
            {
                m_handler.SendEvent(eventName, parameters);
            }
        }

        [SerializeField] private string m_firstScene;

        private AnalyticsHandler m_analyticsHandler;

        public CoreAccess Core { get; private set; }
        public LocalisationAccess Localisation { get; private set; }
        public AudioAccess Audio { get; private set; }
        public AnalyticsAccess Analytics { get; private set; }
        public MelneZo.GameSettings.GameSettingsManager GameSettings { get; private set; }
        public KWServer.Server.ServerManager Server { get; private set; }
        public AdsAccess Ads { get; private set; }
        public MarketAccess Market { get; private set; }
        public RatingAccess Rating { get; private set; }
        public CrossPromotionAccess CrossPromotion { get; private set; }
        public bool IsBooted { get; private set; }

        protected override void Init()
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(Boot());
        }

        private IEnumerator Boot()
        {
            BootCore();
            yield return BootServer();
            BootMarket();
            BootServices();
            yield return new WaitWhile(() => Server.HasPendingRequests("GameSettingsServer") || Server.HasPendingRequests("LevelServer"));
            IsBooted = true;
            if (!string.IsNullOrEmpty(m_firstScene))
            {
                SceneManager.LoadScene(m_firstScene);
            }
        }

        private void BootCore()
        {
            Core = new CoreAccess(this);
            Core.GetUseStats().RecordABoot();
            Localisation = new LocalisationAccess();
            Audio = new AudioAccess(this);
            m_analyticsHandler = new AnalyticsHandler();
            Analytics = new AnalyticsAccess(m_analyticsHandler);
        }

        private partial IEnumerator BootServer();
        private partial void BootMarket();
        private partial void BootServices();

        private void OnApplicationPause(bool paused)
        {
            Core.GetUseStats().OnApplicationPause(paused);
            // The ads and GDPR are booted after the server has answered: a pause can come before.
            m_adsManager?.DoOnApplicationPause(paused);
            m_gdprManager?.DoOnApplicationPause(paused);
            if (paused)
            {
                Core.SaveBucketData();
            }
        }

        private void OnApplicationQuit()
        {
            Core.SaveBucketData();
        }
    }
}
