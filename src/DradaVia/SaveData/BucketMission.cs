/*
 * Save-data bucket storing the current quest index under the mission bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketMission : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_MISSION";
        public const string CURRENT_QUEST_INDEX = "current_quest_index";

        public BucketMission()
            : base()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// Adds one key on top of whatever the base class registers. A duplicate key string in
        /// another bucket makes Add throw.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(CURRENT_QUEST_INDEX, this);
        }
    }
}
