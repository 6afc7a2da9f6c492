/*
 * Base of the framework's behaviours. Images it requests are fetched by the behaviour itself, so a
 * request ends with it and never calls back into a destroyed object.
 */
using System;
using UnityEngine;

namespace DradaVia.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }

        protected void ImageRequest(string url, Action<WebImage.ServerImage> onSuccess, Action<string> onFail, Action<ProgressResponse> onProgress, string group, long timeout = 0)
        {
            StartCoroutine(WebImage.Download(url, onSuccess, onFail, onProgress, group, timeout));
        }
    }
}
