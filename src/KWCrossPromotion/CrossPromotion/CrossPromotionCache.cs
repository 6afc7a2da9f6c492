/*
 * Keeps a disk cache of promo videos keyed by URL. It stores a JSON list of entries (URL,
 * timestamp, file extension) under persistentDataPath, and each video file is named by the MD5
 * hash of its URL. Init loads the list. CacheVideo starts a coroutine download unless the URL is
 * already cached or already downloading. GetCachedVideo returns a local path only when both the
 * list entry and the file exist. Every change to the list is written straight back through
 * SaveListToDisk, and an entry whose file has gone missing is dropped during lookup so that a
 * later CacheVideo downloads it again.
 */
using UnityEngine;
using System; //serialization
using System.Collections.Generic;
using System.Collections;
using System.IO;

using DradaVia.Utils;

namespace KWCrossPromotion.CrossPromotion
{
	public class CrossPromotionCache
	{
		private const long MIN_EXPIRE_TIME_SECONDS = 3 * 24 * 3600; //3 days
		private const string LIST_PATH = "/crossPromoCachedList";
		private const string VIDEO_PATH = "/crossPromoCachedVideo";

		/// <summary>
		/// Expiry age in seconds. It is derived from the game settings and never below
		/// MIN_EXPIRE_TIME_SECONDS.
		/// </summary>
		private long m_expireTimeSeconds;

		private List<CPCacheData> m_knowUrls = new List<CPCacheData>();
		/// <summary>
		/// URLs whose download coroutine is still running. This stops a second CacheVideo call for
		/// the same URL from starting a parallel download.
		/// </summary>
		private List<string> m_downloadingVideos = new List<string>();

		#region init
		public CrossPromotionCache()
		{
		}

		public void Init()
		{
			LoadListFromDisk();	
		}
		#endregion

		#region private methods
		private void CleanOutDates()
		{
			CalculateExpireDate();
			bool cleaned = false;
			for ( int i = m_knowUrls.Count - 1; i >= 0; i--)
			{
				CPCacheData data = m_knowUrls[i];
				
				long duration = TimeUtils.GetEpochTimeSeconds() - data.timeStamp;
				if ( duration > m_expireTimeSeconds )
				{
					//Is expired
					DeleteFromDisk(data.URL);
					m_knowUrls.Remove(data);
					cleaned = true;
				}
			}
			
			if ( cleaned )
			{
				SaveListToDisk();
			}
		}
		
		private void CalculateExpireDate()
		{
			MelneZo.GameSettings.GameSettings gameSettings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();
			MelneZo.GameSettings.GameSettings.CrossPromotionSettings crossPromotionSettings = gameSettings.crossPromotionSettings;
			
			// The setting is in milliseconds. For example, 86400000 ms becomes 86400 s (1 day);
			// that is below the 259200 s minimum, so it is raised to 259200.
			m_expireTimeSeconds = crossPromotionSettings.videoCacheExpireTime / 1000L;
			
			if ( m_expireTimeSeconds < MIN_EXPIRE_TIME_SECONDS )
			{
				m_expireTimeSeconds = MIN_EXPIRE_TIME_SECONDS;
			}
		}
		
		private void PrintKnowUrls()
		{
			string msg = "know URLS\n";
			
			for ( int i = 0; i < m_knowUrls.Count; i++)
			{
				msg += m_knowUrls[i].URL + " - " + m_knowUrls[i].timeStamp + "\n";
			}
		}		

		public void CacheVideo( string url)
		{
            // Passing true refreshes the timestamp of an already cached entry, so videos that keep
            // being requested stay young.
            if (!string.IsNullOrEmpty(url) && !IsVideoCached(url, true))
            {
                // The query string is cut off before taking the extension. For example,
                // "clip.mp4?v=2" gives "mp4", which becomes the cached file's extension.
                string format = Path.GetExtension(url.Split('?')[0]).TrimStart('.');
                CoroutineHelper.Instance.StartCoroutine(DownloadVideo(url, format));
            }
		}
		
		private IEnumerator DownloadVideo( string url, string format)
		{
			if ( !m_downloadingVideos.Contains(url) )
			{
				m_downloadingVideos.Add(url);
				WWW www = new WWW(url);
				// Polls once per frame until the request finishes.
				while(!www.isDone)
				{
					yield return null;
				}
				
				if (string.IsNullOrEmpty(www.error))
				{
					string path = ComposeVideoPath(url, format);
					try
					{
						// The list entry is added only after the bytes are written. A failed
						// download or write therefore leaves no entry, and the exception is
						// swallowed.
						File.WriteAllBytes(path, www.bytes);
						
						CPCacheData data;
						data.timeStamp = TimeUtils.GetEpochTimeSeconds();
						data.URL = url;
						data.format = format;
						m_knowUrls.Add(data);
						
						SaveListToDisk();
					}
					catch (Exception)
					{
					}
				}
				
				www.Dispose();
				// Runs whether or not the download succeeded, so a failed URL can be requested
				// again.
				m_downloadingVideos.Remove(url);
			}
		}
		
		public string GetCachedVideo( string url)
		{
			if(IsVideoCached(url, false))
			{
				string path = GetVideoPath(url);
				if (File.Exists(path))
				{
					return path;	
				}
			}
			
			return null;
		}
		
		private bool IsVideoCached( string url, bool updateTimeStamp = false)
		{
			for ( int i = 0; i < m_knowUrls.Count; i++)
			{
				CPCacheData data = m_knowUrls[i];
				if(data.URL == url)
				{
					string path = GetVideoPath(url);
					if (File.Exists(path))
					{
						if ( updateTimeStamp )
						{
							// CPCacheData is a struct, so the changed copy must be written back
							// into the list for the new timestamp to stick.
							data.timeStamp = TimeUtils.GetEpochTimeSeconds();
							m_knowUrls[i] = data;
							
							SaveListToDisk();
						}
						
						return true;	
					}
					else
					{
						//Had the url but the file was missing => try to download it again
						RemoveUrlFromCachedList(url);
					}
				}
			}
			
			return false;
		}
		
		private string GetVideoPath( string url)
		{
			for ( int i = 0; i < m_knowUrls.Count; i++)
			{
				CPCacheData data = m_knowUrls[i];
				if(data.URL == url)
				{
					return ComposeVideoPath(data.URL, data.format);
				}
			}
			
			return null;
		}
		
		private string ComposeVideoPath( string url, string format)
		{
			string key = Encryption.CalculateMD5Hash(url);
			// The video name is appended directly to the data path with no directory separator,
			// giving persistentDataPath + "/crossPromoCachedVideo" + hash + "." + format.
			return UnityEngine.Application.persistentDataPath+VIDEO_PATH+key+"."+format;
		}
		
		private void RemoveUrlFromCachedList( string url)
		{
			for ( int i = 0; i < m_knowUrls.Count; i++)
			{
				CPCacheData data = m_knowUrls[i];
				if(data.URL == url)
				{
					m_knowUrls.Remove(data);
				}
			}
			
			SaveListToDisk();
		}
		
		private void DeleteFromDisk( string url)
		{
			if(IsVideoCached(url, false))
			{
				string path = GetVideoPath(url);
				if (File.Exists(path))
				{
					
					File.Delete(path);
				}
			}
		}
		
		private void LoadListFromDisk()
		{
			string path = UnityEngine.Application.persistentDataPath+LIST_PATH;
			
			if(File.Exists(path))
			{
				try
				{
					CPCacheList list = JsonUtility.FromJson<CPCacheList>(File.ReadAllText(path));
					if (list != null && list.items != null)
					{
						// The stored list replaces the in-memory one only when parsing yields a
						// non-null item list. An unreadable file leaves the list empty.
						m_knowUrls = list.items;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		private void SaveListToDisk()
		{
			CPCacheList list = new CPCacheList();
			list.items = m_knowUrls;
			
			File.WriteAllText(UnityEngine.Application.persistentDataPath+LIST_PATH, JsonUtility.ToJson(list));
		}
		
		#endregion
		
		#region serializing structure
		[Serializable]
		struct CPCacheData 
		{
			public string URL;
			public long timeStamp;
			public string format;
		};

		[Serializable]
		class CPCacheList
		{
			public List<CPCacheData> items;
		}
		#endregion	
	}
}
