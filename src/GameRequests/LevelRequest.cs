/*
 * Builds a GET request for the gunpuzzle/levels endpoint, cached to disk and matched against the
 * given main and helper cache criteria. It queues the request with the shared server, so results
 * come back through the error, success and cache callbacks.
 */
using System;
using System.Collections;
using DradaVia;
using KWServer.Requests;
using KWServer.Server;

namespace GameRequests
{
	public static class LevelRequest
	{
		public static void GetLevels(
			BaseOptions options,
			CacheSearchCriteria cacheSearch,
			CacheSearchCriteria[] helperCacheSearch,
			System.Action<System.Collections.Hashtable> errorCallback,
			System.Action<ResponseObjectHandler> successCallback,
			System.Action<ResponseObjectHandler> cacheCallback)
		{
			Request request = new Request()
			{
				method = "GET",
				endpoint = "gunpuzzle/levels",
				cacheToDisk = true,
				hitCacheSearch = cacheSearch,
				helperCacheSearch = helperCacheSearch,
			};

			// The caller's options add their arguments to the request before it is queued.
			options.UpdateArgs(request.requestData.args);

			Umbrella.Instance.Server.AddRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, -1f);
		}
	}
}
