/*
 * Swaps the game's full-screen UI screens. Each ScreenID has a prefab in Resources. Replacing a
 * screen destroys every open screen at once, so their event handlers are gone before the caller
 * goes on, and creates the new screen under the GameManager's screen container. With replace set
 * to false the open screens stay, so the game over screen opens over the game screen.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameScreenManager
{
    public enum ScreenID
    {
        START_SCREEN,
        GAMEPLAY_SCREEN,
        GAME_OVER,
        LEVEL_COMPLETE
    }

    private static readonly Dictionary<ScreenID, string> s_prefabPaths = new Dictionary<ScreenID, string>
    {
        { ScreenID.START_SCREEN, "Prefabs/Screens/StartScreen" },
        { ScreenID.GAMEPLAY_SCREEN, "Prefabs/Screens/GameScreen" },
        { ScreenID.GAME_OVER, "Prefabs/Screens/GameOverScreen" },
        { ScreenID.LEVEL_COMPLETE, "Prefabs/Screens/LevelCompleteScreen" }
    };

    private static readonly List<GameObject> s_openScreens = new List<GameObject>();

    public static UI.Screen ReplaceScreen(ScreenID id, bool replace = true)
    {
        if (replace)
        {
            foreach (GameObject screen in s_openScreens)
            {
                if (screen != null)
                {
                    Object.DestroyImmediate(screen);
                }
            }
            s_openScreens.Clear();
        }

        GameObject prefab = Resources.Load<GameObject>(s_prefabPaths[id]);
        GameObject next = Object.Instantiate(prefab, GameManager.Instance.ScreenContainer);
        s_openScreens.Add(next);

        return next.GetComponent<UI.Screen>();
    }
}
