/*
 * Supplies the project's save-data buckets by adding one BucketGameplay to the caller's list.
 */
using DradaVia.Interface;
using DradaVia.SaveData;
using System.Collections.Generic;

public class GameSaveDataInterface : SaveDataInterface
{
    public override void CreateProjectBuckets(List<BucketBase> bucketsToAdd)
    {
        bucketsToAdd.Add(new BucketGameplay());
    }
}
