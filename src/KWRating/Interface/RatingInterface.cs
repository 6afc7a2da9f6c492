/*
 * Hands the rating popup prefab, assigned in the Unity inspector, to a RatingsManager through its
 * IDelegate interface.
 */
using DradaVia.UI;
using DradaVia.Utils;
using UnityEngine;
using KWRating.UI;
using KWRating.Rating;

namespace KWRating.Interface
{
    public class RatingInterface : MonoBehaviour, RatingsManager.IDelegate
    {
        [SerializeField]
        private GameObject m_prefabRatingPopUp;


        public GameObject GetRatingPrefabObject()
        {
            return m_prefabRatingPopUp;
        }

    }
}
