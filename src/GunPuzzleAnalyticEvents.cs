/*
 * Names of the game's own analytics events.
 */
public static class GunPuzzleAnalyticEvents
{
    public const string GAME_OVER_STATS = "game_over_stats";
    public const string SKIP_LEVEL = "skip_level";
    public const string ONE_LAST_CHANCE = "one_last_chance";
    public const string COSMETIC_UNLOCKED = "cosmetic_unlocked";
}
