/*
 * Abstract MonoBehaviour that acts as the SaveDataManager delegate; subclasses add their own
 * buckets to the list they are given.
 */
using DradaVia.SaveData;
using UnityEngine;

namespace DradaVia.Interface

{
    public abstract class SaveDataInterface : MonoBehaviour, SaveDataManager.IDelegate
    {
        public abstract void CreateProjectBuckets(System.Collections.Generic.List<BucketBase> bucketsToAdd);
    }

}
