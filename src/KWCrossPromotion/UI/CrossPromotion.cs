/*
 * Plays cross-promotion ads for one CrossPromotionLocation on a RawImage: a video through a
 * VideoPlayer added at runtime, a downloaded static image, or an empty slot that only waits.
 * Callers call Initialize, then PlayAd. PlayAdInternal picks the kind of ad and starts a
 * coroutine, then AfterPlayActions advances the loop counter or the location's index straight
 * away. When a coroutine finishes, it invokes the played callback and CheckWhatPlayNext, which
 * re-enters PlayAdInternal only under continued play. Show and Hide toggle the container and the
 * paired visual dependencies. Ad events raised elsewhere mute and unmute the video's audio.
 */
using FensaTec.Ads;
using KWAnalytics.Analytics;
using DradaVia;
using DradaVia.UI;
using DradaVia.Utils;
using static DradaVia.Utils.WebImage;
using KWCrossPromotion.CrossPromotion;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace KWCrossPromotion.UI
{
    public class CrossPromotion : BaseBehaviour
    {
        /// <summary>
        /// Pairs a GameObject with the active state it takes while the ad is shown; Hide gives it
        /// the opposite state.
        /// </summary>
        public struct VisualDependency
        {
            public bool show;
            public GameObject gameObject;

            public VisualDependency(bool s, GameObject g)
            {
                show = s;
                gameObject = g;
            }
        }

        private const string AUDIO_SFX_CONFIRM = "AUDIO_SFX_CONFIRM";
        private const float FADE_TIME = 0.5f;
        [SerializeField] private RawImage m_image;
        [SerializeField] private GameObject m_visualContainer;
        [SerializeField] private LoadingSpinnerWidget m_loadingSpinner;

        private VideoPlayer m_videoPlayer = null;
        private VideoSource m_videoSource;
        /// <summary>
        /// Number of times the current ad has repeated; nonzero makes the next play a replay, which
        /// skips reloading the image.
        /// </summary>
        private int m_currentLoopCounter;
        private AudioSource m_audioSource;

        private CrossPromotionLocation m_adLocation;
        private bool m_continuedPlay;

        private Action m_videoPlayedCallback;
        private Action m_videoErrorCallback;

        private Texture2D m_texture;

        /// <summary>
        /// True while an image download is pending; StartStaticAd polls it and PlayVideo reads it.
        /// </summary>
        private bool m_imageLoading;
        private List<VisualDependency> m_visualDependencies;

        private void Awake()
        {
            AdEvents.AdStartedShow += HandleAdStartedShow;
            AdEvents.AdShown += HandleAdShown;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AdEvents.AdStartedShow -= HandleAdStartedShow;
            AdEvents.AdShown -= HandleAdShown;
        }

        private void OnDisable()
        {
            // Stops any pending wait or video loop, so no callback fires and a continued-play
            // chain ends until PlayAd is called again.
            StopAllCoroutines();
        }

        public void Initialize(CrossPromotionLocation crossPromotionLocation, List<VisualDependency> visualDependencies = null)
        {
            m_visualDependencies = visualDependencies;

            m_adLocation = crossPromotionLocation;
            // This flag is application-wide, so Unity keeps updating, and these coroutines keep
            // running, while the app is unfocused.
            UnityEngine.Application.runInBackground = true;
        }

        public string GetCurrentAdAnalyticName()
        {
            // Requires Initialize to have set a location first.
            return m_adLocation.GetAd().name;
        }

        public bool HasVideosToShow()
        {

            return (m_adLocation != null && m_adLocation.CanShow());
        }
        /// <summary>
        /// Plays the actual ad.
        /// </summary>
        /// <param name="videoPlayedCallback">Called when the ad processs has been finished correctly after viewing it all (also for ads that don't show video)</param>
        /// <param name="videoErrorCallback">Called when we reach the end of the process and there is no ad to play</param>
        /// <param name="continuedPlay">If set to <c>true</c> continued play.</param>
        public void PlayAd(Action videoPlayedCallback = null, Action videoErrorCallback = null, bool continuedPlay = true)
        {
            bool deviceCanSeeContent = UnityEngine.Application.internetReachability != NetworkReachability.NotReachable;

            if (HasVideosToShow() && deviceCanSeeContent)
            {
                // Callbacks are stored only when an ad will actually play; the fallback branch
                // calls the error callback directly.
                m_continuedPlay = continuedPlay;
                m_videoPlayedCallback = videoPlayedCallback;
                m_videoErrorCallback = videoErrorCallback;
                PlayAdInternal();
            }
            else
            {

                // Hide ourselves instead of calling this action, as it causes
                // the calling code to call us again, and makes it an infinite loop
                if (m_visualContainer != null)
                {
                    Hide();
                }
                else
                {
                    Destroy(gameObject);
                }

                if (videoErrorCallback != null)
                {
                    videoErrorCallback();
                }
            }
        }

        private void HandleAdStartedShow()
        {
            Mute(true);
        }

        private void HandleAdShown(string location)
        {
            Mute(false);
        }

        private void Mute(bool mute)
        {
            if (m_audioSource != null)
            {
                m_audioSource.mute = mute;
            }
        }

        private void CheckWhatPlayNext()
        {
                if (m_continuedPlay)
                {
                    if (m_videoPlayer != null)
                    {
                        // The player is removed so that PlayVideo builds a fresh one, applying the
                        // location's Muted setting again.
                        Destroy(m_videoPlayer);
                        m_videoPlayer = null;
                    }
                    // AfterPlayActions has already run for the ad that just ended, so a nonzero
                    // counter means it chose to repeat that same ad.
                    bool replay = (m_currentLoopCounter != 0);
                    PlayAdInternal(replay);
                }
        }

        private void TryCacheNextVideo()
        {
            m_adLocation.CacheNext();
        }

        /// <summary>
        /// Main keystone function to make the cross promotions to appear on the screen
        /// </summary>
        /// <param name="replay">If set to <c>true</c> replay.</param>
        private void PlayAdInternal(bool replay = false)
        {
            if (m_adLocation.IsIndexInLimits())
            {
                m_adLocation.UpdateAd();

                if (m_adLocation.IsEmptyAd()) //if the ad location is an empty ad only wait and don't do anything
                {
                    Hide();
                    // The timer is in milliseconds, and WaitTime still fires the played callback
                    // and the next step when it ends.
                    long timeToWait = m_adLocation.GetTimer();
                    StartCoroutine(WaitTime(timeToWait));
                    TryCacheNextVideo();
                }
                else
                {
                    if (!replay)
                    {
                        Hide();
                        // The image download starts before the video path is checked, so it is
                        // ready as a fallback if the video times out.
                        LoadImage();
                        TryCacheNextVideo();
                    }

                    string fullPath = m_adLocation.GetVideoPath();
                    if (fullPath == null)
                    {
                        StartCoroutine(StartStaticAd());
                    }
                    else
                    {
                        StartCoroutine(PlayVideo(fullPath));
                    }
                }
            }
            else
            {
                // We are done with this location completely, so hide it forever
                Hide();
            }

            // This runs right after the coroutine is started, not when the ad ends, so the counter
            // and index already describe the next step by the time CheckWhatPlayNext reads them.
            AfterPlayActions();
        }

        /// <summary>
        /// Called always after the playing
        /// </summary>
        private void AfterPlayActions()
        {
            int loopCount = m_adLocation.GetLoopCount();
            bool loopInfinite = loopCount < 0;

            // With a loop count of 2, the counter goes 0→1→2 over the first two plays and the
            // third play bumps the index, so an ad plays loopCount+1 times. A count of 0 bumps
            // after every play, and a negative count repeats the ad without end.
            if (m_currentLoopCounter < loopCount || loopInfinite)
            {
                ++m_currentLoopCounter;
            }
            else
            {
                m_adLocation.BumpIndex();
                m_currentLoopCounter = 0;
            }
        }

        /// <summary>
        /// Shows images for static cross promotions by loading the image, waiting a bit while the load happens and then not playing any video.
        /// </summary>
        /// <returns>The static ad.</returns>
        private IEnumerator StartStaticAd()
        {
            // Polls once per frame until the download callback clears the flag.
            while (m_imageLoading)
            {
                yield return null;
            }

            if (m_loadingSpinner != null)
            {
                m_loadingSpinner.RemoveRequest();
            }

            if (m_texture != null)
            {
                Show();
                m_image.texture = m_texture;
                m_image.color = Color.white;
                StartWaitCoroutine();
            }
            else
            {
                // A missing texture covers both a failed download and a location with no image
                // URL.
                LoadImageError();
            }
        }

        /// <summary>
        /// Waits the time defined in m_adLocation
        /// </summary>
        private void StartWaitCoroutine()
        {
            long timeToWait = m_adLocation.GetTimer();
            // A timer of zero or less falls back to the ambient backup display time from the game
            // settings, which is also passed through WaitTime as milliseconds.
            if (timeToWait > 0)
            {
                StartCoroutine(WaitTime(timeToWait));
            }
            else
            {
                MelneZo.GameSettings.GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
                MelneZo.GameSettings.GameSettings.CrossPromotionSettings cpSettings = gameSettings.crossPromotionSettings;

                StartCoroutine(WaitTime(cpSettings.ambientImageBackupDisplayTime));
            }
        }

        private void LoadImage()
        {
            string imageUrl = m_adLocation.GetImage();

            m_texture = null;
            // The flag is raised before the request starts so that StartStaticAd cannot see a
            // stale false and skip waiting.
            m_imageLoading = true;
            if (imageUrl == null)
            {
                // Without an image URL the texture stays null, so a later static display goes to
                // LoadImageError.
                m_imageLoading = false;
                return;
            }

            if (m_loadingSpinner != null)
            {
                m_loadingSpinner.AddRequest();
            }

            ImageRequest(imageUrl,
                (ServerImage downloadedImage) =>
                {
                    m_texture = downloadedImage.texture;
                    m_imageLoading = false;
                    return;
                },
                (string reason) =>
                {
                    m_imageLoading = false;
                    m_texture = null;
                    return;
                },
                null,
                GetInstanceID().ToString(),
                CrossPromotionManager.MaxWaitTime);
        }

        private void LoadImageError()
        {
            Hide();
            if (m_videoErrorCallback != null)
            {
                m_videoErrorCallback();
            }
        }

        private IEnumerator WaitTime(long ms)
        {
            // Converts milliseconds to seconds, e.g. 5000 becomes 5 s. WaitForSeconds counts
            // scaled game time.
            float timeToWait = ms / 1000f;
            yield return new WaitForSeconds(timeToWait);

            if (m_videoPlayedCallback != null)
            {
                m_videoPlayedCallback();
            }

            CheckWhatPlayNext();
        }

        private IEnumerator PlayVideo(string videoPath)
        {
            // The player persists across replays without continued play; CheckWhatPlayNext
            // destroys it between continued plays.
            if (m_videoPlayer == null)
            {
                m_videoPlayer = gameObject.AddComponent<VideoPlayer>();
                m_videoPlayer.playOnAwake = false;

                if (m_adLocation.Muted)
                {
                    m_videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
                    m_videoPlayer.EnableAudioTrack(0, false);
                }
                else
                {
                    // Audio track 0 is routed into an AudioSource that is reused if present and
                    // otherwise added to this object.
                    if (m_audioSource == null)
                    {
                        m_audioSource = gameObject.AddComponent<AudioSource>();
                    }
                    m_audioSource.playOnAwake = false;
                    m_videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
                    m_videoPlayer.EnableAudioTrack(0, true);
                    m_videoPlayer.SetTargetAudioSource(0, m_audioSource);
                }
            }

            m_videoPlayer.source = VideoSource.Url;

            m_videoPlayer.url = videoPath;

            m_videoPlayer.Prepare();

            if (m_loadingSpinner != null && !m_imageLoading && m_image == null)
            {
                m_loadingSpinner.AddRequest();
            }

            //set timeout
            float videoCheckTime = 0f;

            while (!m_videoPlayer.isPrepared)
            {
                // Counts scaled frame time until preparation finishes. Past
                // CrossPromotionManager.MaxWaitTime seconds, the video stops and the static image
                // path takes over.
                videoCheckTime += Time.deltaTime;

                if (videoCheckTime > CrossPromotionManager.MaxWaitTime)
                {
                    m_videoPlayer.Stop();
                    StartCoroutine(StartStaticAd());
                    yield break;
                }

                yield return null;
            }

            Show();

            // Under continued play, the image starts transparent and Fade brings it in; otherwise
            // it appears at once.
            m_image.color = m_continuedPlay ? new Color(1f, 1f, 1f, 0f) : Color.white;
            // The RawImage displays the player's own output texture, so frames appear as the video
            // plays.
            m_image.texture = m_videoPlayer.texture;

            if (m_loadingSpinner != null)
            {
                m_loadingSpinner.RemoveRequest();
            }

            m_videoPlayer.Play();

            while (m_videoPlayer.isPlaying)
            {
                if (m_continuedPlay)
                {
                    Fade();
                }

                yield return null;
            }

            if (m_audioSource != null)
            {
                // The AudioSource is dropped after each playback, so the next PlayVideo adds a new
                // one.
                Destroy(m_audioSource);
                m_audioSource = null;
            }

            if (m_videoPlayedCallback != null)
            {
                m_videoPlayedCallback();
            }

            CheckWhatPlayNext();
        }

        public void Fade()
        {
            // framesToPause ends up as the distance in frames to the nearer end of the clip,
            // either elapsed or remaining.
            long framesToPause = (long)m_videoPlayer.frameCount - m_videoPlayer.frame;
            framesToPause = Mathf.Min((int)m_videoPlayer.frame, (int)framesToPause);
            // With a fixedDeltaTime of 0.02 this is 25 frames. At frame 10 of 300 the distance is
            // min(10, 290) = 10, giving alpha 0.4. The same alpha comes at frame 290, and mid-clip
            // the image is opaque.
            float framesInFadeTime = FADE_TIME / Time.fixedDeltaTime;

            if (framesToPause < framesInFadeTime)
            {
                float fade = Mathf.Clamp(framesToPause / (framesInFadeTime), 0f, 1f);
                m_image.color = new Color(1f, 1f, 1f, fade);
            }
            else
            {
                m_image.color = Color.white;
            }
        }

        public void Hide()
        {
            if (m_visualContainer != null)
            {
                m_visualContainer.SetActive(false);
            }

            if (m_visualDependencies != null)
            {
                foreach (VisualDependency dependency in m_visualDependencies)
                {
                    // Dependencies marked show are hidden along with the ad, and the others are
                    // activated.
                    dependency.gameObject.SetActive(!dependency.show);
                }
            }
        }

        public void Show()
        {
            if (m_visualContainer != null)
            {
                m_visualContainer.SetActive(true);
            }

            if (m_visualDependencies != null)
            {
                foreach (VisualDependency dependency in m_visualDependencies)
                {
                    dependency.gameObject.SetActive(dependency.show);
                }
            }
        }

        public void PressedAdd()
        {
            var audio = Umbrella.Instance.Audio;
            audio.PlaySFX(audio.AudioSoundList.ButtonNegative);
            // Opens the location's action URL with the platform's default handler.
            string actionUrl = m_adLocation.GetActionUrl();
            UnityEngine.Application.OpenURL(actionUrl);
        }
    }
}
