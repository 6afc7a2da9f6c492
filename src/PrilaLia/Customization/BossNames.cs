/*
 * The boss name shown on a world's portrait; the list repeats after its last name.
 */
namespace PrilaLia.Customization
{
    public static class BossNames
    {
        private static readonly string[] s_names =
        {
            "Rocco", "Big Sal", "Lefty Lou", "The Baron", "Mama Rosa", "Vinnie Two-Guns", "Dutch", "Frankie Fingers"
        };

        public static string GetNameForWorld(int world)
        {
            return s_names[world % s_names.Length];
        }
    }
}
