/*
 * The game's own start and its state. Once the Umbrella has booted it has the first level loaded,
 * so that its gunmen are there to hear the game start, and then opens the start screen. When
 * a world is complete it opens the level complete screen one frame later, after LevelManager has
 * moved the world counter on, since that screen reads the next world. Screens are created under
 * the screen container.
 */
using System.Collections;
using DradaVia;
using DradaVia.Utils;
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
    [SerializeField] private Transform m_screenContainer = null;

    private bool m_levelLoaded;

    public GameStates GameState { get; set; }

    public Transform ScreenContainer
    {
        get { return m_screenContainer; }
    }

    protected override void Init()
    {
    }

    private void Start()
    {
        GameplayEvents.WorldCompleteEvent += GameplayEvents_WorldCompleteEvent;
        GameplayEvents.FinishedLoading += GameplayEvents_FinishedLoading;
        StartCoroutine(OpenStartScreen());
    }

    protected override void OnDestroy()
    {
        GameplayEvents.WorldCompleteEvent -= GameplayEvents_WorldCompleteEvent;
        GameplayEvents.FinishedLoading -= GameplayEvents_FinishedLoading;
        base.OnDestroy();
    }

    private IEnumerator OpenStartScreen()
    {
        yield return new WaitUntil(() => Umbrella.Instance.IsBooted);
        // The first LevelManager.Instance loads the current level.
        yield return new WaitUntil(() => LevelManager.Instance != null && m_levelLoaded);

        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN);
    }

    private void GameplayEvents_FinishedLoading()
    {
        m_levelLoaded = true;
    }

    private void GameplayEvents_WorldCompleteEvent()
    {
        StartCoroutine(OpenLevelCompleteScreen());
    }

    private IEnumerator OpenLevelCompleteScreen()
    {
        yield return null;

        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.LEVEL_COMPLETE);
    }
}
