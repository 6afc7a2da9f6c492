/*
 * Takes the top screen off: PopScreen destroys the screen opened last that is still open.
 */
using UnityEngine;

namespace UI
{
    public class ScreenManager
    {
        public static readonly ScreenManager Instance = new ScreenManager();

        public void PopScreen()
        {
            Screen[] screens = Object.FindObjectsOfType<Screen>();
            if (screens.Length > 0)
            {
                Object.Destroy(screens[screens.Length - 1].gameObject);
            }
        }
    }
}
