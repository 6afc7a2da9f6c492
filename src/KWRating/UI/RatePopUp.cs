/*
 * Asks the player for a star rating, then sends them either to the store or to a feedback e-mail.
 * ShowStarCoroutine fills the star animations, and ShowButtonsCoroutine reveals the confirm button
 * after a delay and sends the rating analytics. OnConfirmPressed compares m_rating with the game
 * settings' review threshold. A rating at or above the threshold locks input and opens the
 * platform's store page, and OnApplicationPause later removes the lock and closes the popup. A
 * lower rating opens a mailto link and closes the popup at once, and with no connection only the
 * info popup is shown.
 */
using DradaVia;
using DradaVia.UI;
using MelneZo.GameSettings;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;

namespace KWRating.UI
{
    public class RatePopUp : PopUpBase
    {
        private const string TEXT_TITLE = "RatingWidget.Title";
        protected const string TEXT_RATE = "RatingWidget.Rate";
		private const string TEXT_GAMENAME = "Generic.GameName";
        private const string TEXT_PLEASERATE = "RatingWidget.PleaseRate";
        private const string TEXT_FEEDBACK = "RatingWidget.Feedback";
        protected const string ANIM_EMPTY = "Empty";
        private const string ANIM_FILLEDIN = "FilledIn";
        private const string ANIM_FILLEDLOOP = "FilledLoop";
        private const string PRIZE_CATEGORY = "beat";
        private const string RATING_LOW = "RatingWidget.Low";
        private const string RATING_HIGH = "RatingWidget.HighPrize";
        private const string RATING_THANKS = "RatingWidget.Thanks";
        private const string RATING_DISMISS = "RatingWidget.Dismiss";

        [SerializeField]
        protected Animator[] m_stars;
        [SerializeField]
        protected Text m_title;
        [SerializeField]
        protected Text m_content;
        [SerializeField]
        protected Text m_buttonText;
        [SerializeField]
        protected Button m_button;
        [SerializeField]
        protected Button m_closeButton;
        [SerializeField]
        private GameObject m_lockInputLayer;

        /// <summary>
        /// Compared with ratingReviewThreshold in OnConfirmPressed; it is 0 until set. m_rated
        /// becomes true only once the button is revealed.
        /// </summary>
        protected int m_rating;
        protected bool m_rated;
        /// <summary>
        /// Delays in seconds; SHOW_BUTTON_DELAY is the wait inside ShowButtonsCoroutine.
        /// </summary>
        protected const float STAR_DELAY = 0.1f;
        protected const float SHOW_BUTTON_DELAY = 1.5f;
        protected Coroutine m_showButtonsCoroutine;
        /// <summary>
        /// Set only after the store page is opened, and it is the only condition that lets
        /// OnApplicationPause close the popup.
        /// </summary>
        private bool m_leftFeedback = false;

        protected void Start()
        {
			// The title's format placeholder receives the localised game name.
			m_title.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString(RatePopUp.TEXT_TITLE), Umbrella.Instance.Localisation.GetLocalisedString(RatePopUp.TEXT_GAMENAME));
			m_content.text = Umbrella.Instance.Localisation.GetLocalisedString(RatePopUp.TEXT_PLEASERATE);
            // The confirm button stays hidden until ShowButtonsCoroutine turns it on.
            m_button.gameObject.SetActive(false);
        }

        public void OnStarPressed(int number)
        {
            m_rating = number;
            for (int i = 0; i < m_stars.Length; i++)
            {
                if (i < number)
                {
                    StartCoroutine(ShowStarCoroutine(i, i * STAR_DELAY));
                }
                else
                {
                    m_stars[i].Play(ANIM_EMPTY);
                }
            }

            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }
            m_showButtonsCoroutine = StartCoroutine(ShowButtonsCoroutine());
        }

        /// <summary>
        /// Coroutine for showing a star.
        /// </summary>
        protected IEnumerator ShowStarCoroutine(int starIndex, float delay)
        {
            yield return new WaitForSeconds(delay);

            // starIndex must lie within m_stars; the wait before it staggers the stars when
            // several coroutines start together.
            m_stars[starIndex].Play(ANIM_FILLEDIN);
        }

        /// <summary>
        /// Coroutine for showing the buttons a few seconds after clicking in a star.
        /// </summary>
        protected IEnumerator ShowButtonsCoroutine()
        {
            yield return new WaitForSeconds(SHOW_BUTTON_DELAY);

            m_buttonText.text = Umbrella.Instance.Localisation.GetLocalisedString(RatePopUp.TEXT_FEEDBACK);
            m_button.gameObject.SetActive(true);
            // m_rated and the analytics event happen only after the delay, so if the popup's
            // object is destroyed first, neither takes place.
            m_rated = true;

            //Send anyalytics
            Umbrella.Instance.Analytics.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
        }

        public void OnNotNowPressed()
        {
            Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);
            Close();
        }
        
        /// <summary>
        /// Pops the top screen from the ScreenManager instead of closing this popup.
        /// </summary>
        protected void RewardScreenClose()
        {
            global::UI.ScreenManager.Instance.PopScreen();
        }
        

		public void OnConfirmPressed()
		{
			Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);

            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            if (reachable)
            {
                GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

                // For example, with a threshold of 4, ratings 4 and 5 open the store page and a
                // rating of 3 opens the feedback e-mail.
                if (m_rating >= gameSettings.ratingsSettings.ratingReviewThreshold)
                {
                    // The lock goes up before the player leaves the app, so nothing can be pressed
                    // until OnApplicationPause removes it.
                    CreateLockInputLayer();
                    OpenReviewPage();
                }
                else
                {
                    LeaveFeedback();
                    Close();
                }
            }
            else
            {
                Umbrella.Instance.Core.ShowPopUpInfo();
            }
		}

		private void OpenReviewPage()
		{
			Application.OpenURL(AppStoreURL());
            // After this flag is set, the next pause callback removes the lock and closes the
            // popup.
            m_leftFeedback = true;
		}

        private string AppStoreURL()
        {
            string retVal;
            GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
            if (Application.platform == RuntimePlatform.Android)
            {
                retVal = gameSettings.links.appstoreAndroidURL;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                retVal = gameSettings.links.appstoreIOSURL;
            }
            else
            {
                // Every other platform, such as the editor, falls back to the iOS store URL.
                retVal = gameSettings.links.appstoreIOSURL;
            }
            

            return retVal;
        }

		private void OnApplicationPause(bool paused)
		{
			// Unity calls this both when the app goes to the background and when it returns; the
			// paused value is ignored, so either call closes the popup once feedback was left.
			if (m_leftFeedback)
			{
				RemoveLockInputLayer ();
				Close ();
			}
		}

		/// <summary>
		/// Static, so it works without a popup instance, and it plays its own button sound.
		/// </summary>
		public static void LeaveFeedback()
		{
			Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);
			string playerId = Umbrella.Instance.Server.GetPlayerID();
			string appVersion = DradaVia.Utils.Application.GetApplicationVersion();

			string gameName = Umbrella.Instance.Localisation.GetLocalisedString(RatePopUp.TEXT_GAMENAME);

			// The recipient is inserted as it is, while the subject and body are escaped.
			string recipient = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Feedback.EmailRecipient"), gameName);
			string subject = EscapeURL(string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Feedback.EmailSubject"), gameName));
			string body = EscapeURL(string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Feedback.EmailBody"), playerId));

			string mail = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;

			Application.OpenURL (mail);
		}

		private static string EscapeURL(string url)
		{
			// UnityWebRequest.EscapeURL turns spaces into "+", which mail clients show literally,
			// so "Hi there" becomes "Hi+there" and then "Hi%20there".
			return UnityWebRequest.EscapeURL(url).Replace("+","%20");
		}

		private void CreateLockInputLayer()
		{
			m_lockInputLayer.SetActive(true);
		}

		private void RemoveLockInputLayer()
		{
			m_lockInputLayer.SetActive (false);
		}
    }
}
