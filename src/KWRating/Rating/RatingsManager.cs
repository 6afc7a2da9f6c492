/*
 * Keeps the delegate given to Initialise, which can supply the rating popup prefab as a
 * GameObject.
 */
using DradaVia.Utils;
using DradaVia;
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
        }
    }
}
