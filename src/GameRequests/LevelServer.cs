/*
 * Fetches levels from the server for a delegate. GetLevels sets a cache timeout of 5000 and its
 * own request group, searches the cache for Level documents with LevelOrder as a helper type, and
 * sends the request through LevelRequest. Failures go to GetLevelsFail, and both fresh and cached
 * responses go to GetLevelsSuccess.
 */
using System.Collections;
using KWServer.Requests;
using KWServer.Server;
using GameRequests;

namespace GameRequests
{
	public class LevelServer : BaseServer
	{
		public interface IDelegate
		{
			void GetLevelsSuccess(ResponseObjectHandler objHandler);
			void GetLevelsFail(Hashtable error);
		}


		private IDelegate m_delegate;


		/// <summary>
		/// The delegate is used without a null check in every callback, so it must be non-null.
		/// </summary>
		public LevelServer(IDelegate myDelegate)
		{
			m_delegate = myDelegate;
		}


		public void GetLevels()
		{
			BaseOptions options = new BaseOptions();
			options.cacheTimeOut = 5000;
			options.requestGroupId = GetRequestGroup();

			CacheSearchCriteria myCacheSearch = new CacheSearchCriteria();
			myCacheSearch.type = typeof(Level);

			CacheSearchCriteria[] helperCacheSearch =
			{
				new CacheSearchCriteria()
				{
					type = typeof(LevelOrder)
				},
			};

			GameRequests.LevelRequest.GetLevels(options, myCacheSearch, helperCacheSearch, GetLevelsFailedCallback, GetLevelsSuccessCallback, CacheCallBack);
		}


		// Callbacks
		public void GetLevelsSuccessCallback(ResponseObjectHandler objHandler)
		{
			m_delegate.GetLevelsSuccess(objHandler);
		}


		public void GetLevelsFailedCallback(Hashtable error)
		{
			m_delegate.GetLevelsFail(error);
		}


		/// <summary>
		/// Cached data goes to the same success method as a fresh response, so the delegate cannot
		/// tell the two apart.
		/// </summary>
		public void CacheCallBack(ResponseObjectHandler objHandler)
		{
			m_delegate.GetLevelsSuccess(objHandler);
		}
	}
}
