/*
 * Holds one named location: its ordered ad list, its server-side settings
 * (CrossPromotionLocationInfo) and an index into the list. The index is persisted in the Core
 * store, scoped by location name. Init restores the index, resets it to 0 when the ads' content
 * hash changes or a daily reset applies, picks the current ad and asks the shared cache to
 * download its video. BumpIndex followed by UpdateAd moves on to the next ad, and CacheNext
 * prefetches that ad's video. The CanShow_* methods apply frequency rules read from named extra
 * params. They use per-location counters stored in the Core store ("interstitial_boot_counter",
 * "banner_counter") together with public s_ fields that live only in this object.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.Networking;

using KWServer.Requests;
using KWServer.Server;

using DradaVia.Utils;

namespace KWCrossPromotion.CrossPromotion
{
	public class CrossPromotionLocation
	{
		//Extra param strings
		public const string EXTRAPARAM_BOOTSBETWEEN               = "bootsBetween";
		public const string EXTRAPARAM_BOOTSBEFOREFIRST           = "bootsBeforeFirst";
		public const string EXTRAPARAM_ADSBETWEEN                 = "adsBetween";
		public const string EXTRAPARAM_TIMEBEFORE                 = "timeBefore";
		public const string EXTRAPARAM_ADSBEFOREFIRST             = "adsBeforeFirst";
		public const string EXTRAPARAM_COOLDOWN                   = "coolDown";
		public const string EXTRAPARAM_MINIMUNADSBEFOREPERSESSION = "minimumAdsBeforePerSession";
		public const string EXTRAPARAM_DELAYBEFORECLOSE           = "delayBeforeClose";
        public const string EXTRAPARAM_LOOPLIST                   = "loopList";


        private List<CrossPromotionAd> m_ads;
		private CrossPromotionAd m_currentAd;
		private CrossPromotionLocationInfo m_locationInfo;
		private int m_index;
		private string m_name;
		private CrossPromotionCache m_cache;


		//Session variables:
		public bool s_hasCounterIncreased;
		public bool s_canShowCrossPromotionBootsBetween;
        public int s_adsThisSession;

		public CrossPromotionLocation( String name, CrossPromotionLocationInfo info, List<CrossPromotionAd> ads, CrossPromotionCache cache)
		{
			m_name = name;
			m_locationInfo = info;
			m_ads = ads;
			m_cache = cache;
		}
		
		#region Getters and Setters
		public int AdsCount
		{
			get 
			{
				return m_ads.Count;
			}
		}
		
		public bool ShowAds
		{
			get 
			{
				return m_locationInfo.showAds; 
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}
		
		public int Index
		{
			get 
			{
				return m_index;
			}
		}
		
		public bool Muted
		{
			get 
			{
				return m_locationInfo.mute;
			}
		}
		
		#endregion
		
		
		public void Init()
		{
			// Both the index and the content hash are stored under keys scoped by m_name, so each
			// location keeps its own position.
			m_index = DradaVia.Umbrella.Instance.Core.GetInt("CrossPromotionLocIndex", 0, m_name);
			
			// Without loopList an index past the end stays out of range. Example with 3 ads and a
			// stored index of 3: with looping it becomes 0; without looping it stays 3, and
			// CanShow returns false.
			TryWrapIndexInLimits();

			DradaVia.Umbrella.Instance.Core.SetInt("CrossPromotionLocIndex", m_index, m_name);
			
			// Runs after the wrapped index is saved. It may reset the index to 0 and persist that
			// value too.
			CheckExpiracy();

			if (IsIndexInLimits())
			{
				// An ad already chosen by an earlier Init is kept. UpdateAd is what re-reads the
				// list at m_index.
				if ( m_currentAd == null )
				{
					m_currentAd = m_ads[m_index];
				}
				
				//Cache the video
				m_cache.CacheVideo(m_currentAd.videoUrl);
			}
		}
		
		public void AddAd( CrossPromotionAd ad)
		{
			m_ads.Add(ad);
		}
		
		public void ClearAds()
		{
			m_ads.Clear();
		}
		
		public CrossPromotionAd GetAd()
		{	
			return m_currentAd;
		}
		
		public bool IsEmptyAd()
		{
			// This and the other current-ad getters dereference m_currentAd, so they need an ad
			// chosen by Init or UpdateAd.
			return (m_currentAd.status == "empty");
		}
		
		public int GetLoopCount()
		{
			return m_currentAd.loopCount;
		}
		
		public long GetTimer()
		{
			return m_currentAd.timer;
		}

		public string GetActionUrl()
		{
			return m_currentAd.actionUrl;
		}
		
		public void CacheNext()
		{
			int nextIndex = m_index + 1;
			// Example with 3 ads at index 2: the next index is 3. With loopList it wraps to 0 and
			// that ad is prefetched; without it nothing is cached.
			if (nextIndex >= m_ads.Count)
            {
                if(GetBoolParam(EXTRAPARAM_LOOPLIST))
                {
                    nextIndex = 0;
                }
			}
			if(nextIndex < m_ads.Count)
            {
                m_cache.CacheVideo(m_ads[nextIndex].videoUrl);
            }
		}
		
		public string GetVideoPath()
		{
			string url = m_currentAd.videoUrl;
			
			if (!string.IsNullOrEmpty(url))
			{
				return m_cache.GetCachedVideo(url);
			}
			
			return null;
		}
		
		public string GetImage()
		{
			string url = m_currentAd.backupImageUrl;
			if (!string.IsNullOrEmpty(url))
			{
				// The stored value is a relative path. A fixed host prefix is prepended, and null
				// is returned when no backup image is set.
				return "cdn.example/"+url;
			}

			return null;
		}
		
		public void CheckExpiracy()
		{
			string cachedHash = DradaVia.Umbrella.Instance.Core.GetString("CrossPromotionLocHash", null, m_name);
			
			// Every ad is serialized and the results are joined. Any change in ad content or order
			// yields a new hash and restarts the list at index 0.
			string adsJson = string.Join(",", m_ads.ConvertAll(ad => JsonUtility.ToJson(ad)));
			
			string hash = Encryption.CalculateMD5Hash(adsJson);
			
			// IsNewDay is evaluated only when the hash is unchanged and dailyReset is on, so the
			// day key is updated only then.
			if ( cachedHash != hash || (m_locationInfo.dailyReset && IsNewDay()))
			{
				DradaVia.Umbrella.Instance.Core.SetString("CrossPromotionLocHash", hash, m_name);
				
				DradaVia.Umbrella.Instance.Core.SetInt("CrossPromotionLocIndex", 0, m_name);
				m_index = 0;
			}
		}
		
		private bool IsNewDay()
		{
			string dayKey = "CrossPromotionLocDay"+Name;
			// Local day of the year. The first call stores today and reports no new day. Example:
			// stored 45 and today 46 stores 46 and returns true.
			int today = DateTime.Now.DayOfYear;
			int cachedToday = DradaVia.Umbrella.Instance.Core.GetInt(dayKey, -1);
			
			if ( cachedToday == -1 )
			{
				cachedToday = today;
				DradaVia.Umbrella.Instance.Core.SetInt(dayKey, today);
			}
			
			if ( today != cachedToday )
			{
				DradaVia.Umbrella.Instance.Core.SetInt(dayKey, today);
				return true;
			}
			
			return false;
		}
		
		public void UpdateAd()
		{
			if (IsIndexInLimits())
			{
				m_currentAd = m_ads[m_index];
			}
		}
		
		public int BumpIndex()
		{
			// Only the index moves here. m_currentAd stays the same until UpdateAd is called.
			m_index = m_index + 1;
			
			TryWrapIndexInLimits();
			DradaVia.Umbrella.Instance.Core.SetInt("CrossPromotionLocIndex", m_index, m_name);
			
			return m_index;
		}
		
		private void TryWrapIndexInLimits()
		{
            if (GetBoolParam(EXTRAPARAM_LOOPLIST))
            {
                if (m_index >= m_ads.Count)
                {
                    m_index = 0;
                }
            }
		}
		
		public bool IsIndexInLimits()
		{
			return m_index < m_ads.Count;
		}

		public int GetIntParam(String param )
		{
			// Missing params read as 0 (or false in GetBoolParam), so unset thresholds always
			// pass.
			return m_locationInfo.GetParam<int>(param, 0);
		}
		
		public bool GetBoolParam(string param)
		{
			return m_locationInfo.GetParam<bool>(param, false);
		}

		#region trigger setting counters.
		public bool CanShow()
		{
			if(AdsCount > 0 && ShowAds && IsIndexInLimits())
			{
				return true;
			}
			
			return false;
		}

		public bool CanShow_TimeBefore()
		{			
			long timeBefore = GetIntParam(EXTRAPARAM_TIMEBEFORE);
			
			// realtimeSinceStartup is in seconds and is scaled to milliseconds. Example:
			// timeBefore 30000, 31 s after start, gives 31000 > 30000, so true.
			if (Time.realtimeSinceStartup * 1000 > timeBefore)
			{
				return true;
			}
			
			return false;
		}
		
		public float GetDelayBeforeClose()
		{
			long delayBeforeClose = GetIntParam(EXTRAPARAM_DELAYBEFORECLOSE);
			// Milliseconds to seconds as a float: 2500 gives 2.5.
			return (float) (delayBeforeClose / 1000d);
		}

        public bool CanShow_BootsBetween()
        {
            string locationName = this.Name;

            // The counter is advanced only on the first call for this object; later calls return
            // the stored result. Example with bootsBeforeFirst 2: boots at counter 0 and 1 refuse
            // and increment, and the boot at counter 2 shows, sets "interstitial_boot_first" and
            // resets the counter to 0. Afterwards, with bootsBetween 3, every fourth boot shows.
            if(!this.s_hasCounterIncreased){
                int counter = DradaVia.Umbrella.Instance.Core.GetInt("interstitial_boot_counter", 0, locationName);
                bool canShow = false;

                if(!DradaVia.Umbrella.Instance.Core.GetBool("interstitial_boot_first", false, locationName))
                {
                    //Doesn't have the boot first yet
                    if(counter >= GetIntParam(EXTRAPARAM_BOOTSBEFOREFIRST))
                    {
                        DradaVia.Umbrella.Instance.Core.SetBool("interstitial_boot_first", true, locationName);
                        canShow = true;
                    }

                }else{
                    if(counter >= GetIntParam(EXTRAPARAM_BOOTSBETWEEN)){
                        canShow = true;
                    }
                }

                //Sets the current boot between status.
                if(canShow)
                {
                    this.s_canShowCrossPromotionBootsBetween = true;
                    counter = 0;
                }
                else
                {
                    counter = counter + 1;
                }

                //Saves the boot counter status.
                DradaVia.Umbrella.Instance.Core.SetInt("interstitial_boot_counter", counter, locationName);

                //Saves if the counter for this session has been increased.
                s_hasCounterIncreased = true;
            }

            return this.s_canShowCrossPromotionBootsBetween;
        }

        public void IncreaseAdsBetweenCounter()
        {
            string locationName = this.Name;
            // The same "banner_counter" key is used by banner and interstitial locations,
            // separated only by location name.
            int counter = DradaVia.Umbrella.Instance.Core.GetInt("banner_counter", 0, locationName);
            DradaVia.Umbrella.Instance.Core.SetInt("banner_counter", counter + 1, locationName);

            IncreaseAdsThisSession();
        }

        public bool CanShow_AdsBetween()
        {
			//AD trigger:
			string locationName = this.Name;
            bool canShow = false;

            int counter = DradaVia.Umbrella.Instance.Core.GetInt("banner_counter", 0, locationName);
            
            // Until the first ad has been shown, only adsBeforeFirst applies. Afterwards both the
            // adsBetween gap and the per-session minimum must be met. A refusal does not increment
            // here; callers do that through IncreaseAdsBetweenCounter.
            if(!DradaVia.Umbrella.Instance.Core.GetBool("banner_first", false, locationName))
            { 
                //Doesn't have the first ad yet
                if(counter >= m_locationInfo.GetParam<int>(EXTRAPARAM_ADSBEFOREFIRST, 0))
                {
                    DradaVia.Umbrella.Instance.Core.SetBool("banner_first", true, locationName);
                    DradaVia.Umbrella.Instance.Core.SetInt("banner_counter", 0, locationName);
                    canShow = true;
                }

            }else{
                int adsBetween = m_locationInfo.GetParam<int>(EXTRAPARAM_ADSBETWEEN, 0);
                int minimunAdsBeforePerSession = m_locationInfo.GetParam<int>(EXTRAPARAM_MINIMUNADSBEFOREPERSESSION, 0);
                if (counter >= adsBetween)
                {
                    if (GetAdsThisSession() >= minimunAdsBeforePerSession)
                    {
                        canShow = true;
                        DradaVia.Umbrella.Instance.Core.SetInt("banner_counter", 0, locationName);
                    }
                }
            }

            return canShow;
		}

        #region Trigger setting counters general use methods.
        private void IncreaseAdsThisSession()
        {
            s_adsThisSession++;
        }

        private int GetAdsThisSession()
        {
            return s_adsThisSession;
        }
        #endregion
        #endregion
	}
}
