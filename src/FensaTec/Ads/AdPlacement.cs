/*
 * Pairs a placement name with the reward name and amount it grants. The constructor sets all three
 * once, and the getters only read them.
 */
using UnityEngine;

namespace FensaTec.Ads
{
    public class AdPlacement
    {
        private string rewardName = null;
        private int rewardAmount = 0;
        private string placementName = null;

        public AdPlacement(string placementName, string rewardName, int rewardAmount)
        {
            this.placementName = placementName;
            this.rewardName = rewardName;
            this.rewardAmount = rewardAmount;
        }

        public string getRewardName()
        {
            return rewardName;
        }

        public int getRewardAmount()
        {
            return rewardAmount;
        }

        public string getPlacementName()
        {
            return placementName;
        }

        /// <summary>
        /// For placement shop, reward coins and amount 50, this gives "shop : coins : 50".
        /// </summary>
        public override string ToString()
        {
            return placementName + " : " + rewardName + " : " + rewardAmount;
        }
    }

}
