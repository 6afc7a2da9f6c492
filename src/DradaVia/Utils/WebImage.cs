/*
 * Downloads an image over the engine's web access. A url without a scheme ("cdn.example/a.png")
 * is fetched over http. The answer comes back on the main thread, as a ServerImage or as the
 * reason it failed (the server's error, or a timeout in seconds when one is given).
 */
using System;
using System.Collections;
using UnityEngine;

namespace DradaVia.Utils
{
    public static class WebImage
    {
        public class ServerImage
        {
            public Texture2D texture;
        }

        public static void Request(string url, Action<ServerImage> onSuccess, Action<string> onFail, Action<ProgressResponse> onProgress, string group, long timeout = 0)
        {
            CoroutineHelper.Instance.StartCoroutine(Download(url, onSuccess, onFail, onProgress, group, timeout));
        }

        internal static IEnumerator Download(string url, Action<ServerImage> onSuccess, Action<string> onFail, Action<ProgressResponse> onProgress, string group, long timeout)
        {
            WWW www = new WWW(url.Contains("://") ? url : "http://" + url);
            float waited = 0f;
            while (!www.isDone)
            {
                if (timeout > 0 && waited > timeout)
                {
                    Fail(onFail, group, url, "timed out");
                    yield break;
                }
                yield return null;
                waited += Time.unscaledDeltaTime;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Fail(onFail, group, url, www.error);
                yield break;
            }
            if (onProgress != null)
            {
                onProgress(new ProgressResponse { progress = 1f, isDone = true });
            }
            onSuccess(new ServerImage { texture = www.texture });
        }

        private static void Fail(Action<string> onFail, string group, string url, string reason)
        {
            Debug.LogWarning("WebImage (" + group + "): " + url + ": " + reason);
            onFail(reason);
        }
    }
}
