/*
 * Closes the popup from either button; OnRatePressed calls GoToRateUsPage first and then closes.
 */
using DradaVia.UI;
using UnityEngine;
using UnityEngine.UI;
using DradaVia;

namespace KWRating.UI
{
    public class RatingPopUp : PopUpBase
    {
        public void OnNotNowPressed()
        {
            Close();
        }

        public void OnRatePressed()
        {
            GoToRateUsPage();
            Close();
        }

        private void GoToRateUsPage()
        {
            var links = Umbrella.Instance.GameSettings.GetGameSettings().links;
            Application.OpenURL(Application.platform == RuntimePlatform.Android ? links.appstoreAndroidURL : links.appstoreIOSURL);
        }
    }
}
