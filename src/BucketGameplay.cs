/*
 * The game's own save bucket: gems, the gem multiplier and unlock counters, and the unlocked and
 * the equipped cosmetics.
 */
using System.Collections.Generic;
using DradaVia.SaveData;

public class BucketGameplay : BucketBase
{
    /// <summary>
    /// The PlayerPrefs key under which BucketBase.Load and Save read and write this bucket's whole
    /// JSON object of values.
    /// </summary>
    const string BUCKET_KEY = "BUCKET_GAMEPLAY";

    /// <summary>
    /// These value keys are registered in AddKeys, so SaveDataManager routes each of them here,
    /// along with any longer key that starts with one of them and has no longer registered match.
    /// </summary>
    public const string GEMS = "GEMS";
    public const string LEVELS_WITHOUT_GEM_MULTIPLIER = "LEVELS_WITHOUT_GEM_MULTIPLIER";
    public const string GAMES_BETWEEN_UNLOCKS = "GAMES_BETWEEN_UNLOCKS";
    public const string UNLOCKED_ITEMS = "UNLOCKED_ITEMS";
    public const string CURRENT_COSMETIC_ITEM = "CURRENT_COSMETIC_ITEM";

    public BucketGameplay()
        :   base()
    {
    }

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        // Dictionary.Add throws on a key already present, so none of these names may also be
        // registered by another bucket.
        keyBucketDict.Add(GEMS, this);
        keyBucketDict.Add(LEVELS_WITHOUT_GEM_MULTIPLIER, this);
        keyBucketDict.Add(GAMES_BETWEEN_UNLOCKS, this);
        keyBucketDict.Add(UNLOCKED_ITEMS, this);
        keyBucketDict.Add(CURRENT_COSMETIC_ITEM, this);
    }
}
