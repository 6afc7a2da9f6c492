/*
 * Keeps the delegate given to Initialise, which can supply the rating popup prefab as a
 * GameObject. The popup is shown once, when the game settings enable rating.
 */
using DradaVia.Utils;
using DradaVia;
using DradaVia.UI;
using MelneZo.GameSettings;
using UnityEngine;
using KWRating.UI;

namespace KWRating.Rating
{
    public class RatingsManager
    {
        public interface IDelegate
        {
            GameObject GetRatingPrefabObject();
        }

        private IDelegate m_delegate;

        /// <summary>
        /// A later call replaces any delegate stored earlier.
        /// </summary>
        public void Initialise(IDelegate del)
        {
            m_delegate = del;
        }

        public void TryShowRatingsPopUp()
        {
            var core = Umbrella.Instance.Core;
            if (m_delegate != null && m_delegate.GetRatingPrefabObject() != null && !core.GetBool("RATING_SHOWN", false) &&
                Umbrella.Instance.GameSettings.GetGameSettings().ratingsSettings.GetRatingEnabled())
            {
                PopUpBase.ShowPopup<PopUpBase>(m_delegate.GetRatingPrefabObject(), null);
                core.SetBool("RATING_SHOWN", true);
                core.SaveBucketData();
            }
        }
    }
}
