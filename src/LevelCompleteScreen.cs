/*
 * Sets the menu state and shows boss portraits for the finished world and the next one. ResetGame
 * passes the current gem total to the cosmetics unlock flow, and when that finishes it changes to
 * the start screen and loads the new world.
 */
using DradaVia;
using DradaVia.Utils;
using UI;
using UnityEngine;

public class LevelCompleteScreen : UI.Screen
{
    [SerializeField]
    private MugShot m_mugShot;
    [SerializeField]
    private MugShot m_mugShotNext;

    private void Awake()
    {
        GameManager.Instance.GameState = GameStates.STATE_MENU;

        int nextWorldIndex = LevelManager.Instance.World;

        // World is treated as the next world here, so the finished one is one index lower.
        m_mugShot.TakePhoto(nextWorldIndex - 1);

        m_mugShotNext.TakePhoto(nextWorldIndex);
    }

    public void ResetGame()
    {
        int gemsGained         = GemManager.Instance.gems;

        ProjectCosmetics.Instance.TryGetNextUnlock(gemsGained, AfterUnlockingGems);
    }

    private static void AfterUnlockingGems()
    {
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN);
		
        LevelManager.Instance.LoadNewWorld();
    }

    public void CrossSound()
    {
        return;
    }
}
