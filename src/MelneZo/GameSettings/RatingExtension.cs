/*
 * Returns the Android rating flag as the rating-enabled value.
 */
namespace MelneZo.GameSettings
{
    public static class RatingExtension
    {
        public static bool GetRatingEnabled(this GameSettings.RatingsSettings obj)
        {
            return obj.androidEnabled;
        }
    }
}
