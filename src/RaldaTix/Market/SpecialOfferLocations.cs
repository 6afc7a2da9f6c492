/*
 * Fixed location keys where a special offer can appear: home, level complete and game over.
 */
namespace RaldaTix.Market
{
    public static class SpecialOfferLocations
    {
        public const string LOCATION_HOME = "home";
        public const string LOCATION_LEVEL_COMPLETE = "level_complete";
        public const string LOCATION_GAME_OVER = "game_over";
    }
}
