/*
 * Tracks the current world and the level index within it, and drives level loading, completion,
 * reset and cleanup through ScenarioManager and the camera. The world number comes from
 * GameProgressManager.Level and its scene list from WorldsData; m_level indexes that list. Loading
 * a level clears the registered gunmen, asks ScenarioManager to generate the scene and remembers
 * which scenario index was generated, so the previous one can be cleaned after the camera
 * transition and the current one on reset. CompleteLevel advances m_level; NextLevel then loads
 * that level or, once past the last scene, completes the world.
 */
using DradaVia;
using DradaVia.Utils;
using PrilaLia;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoSingleton<LevelManager>
{
    WorldsData m_worldsData;
    WorldsData.World m_currentWorld;
    CameraController m_camera;
    int m_level;
    public int Level => m_level;
    public int World => GameProgressManager.Level;
    public int DisplayWorld => GameProgressManager.Level + 1;
    /// <summary>
    /// The last scene is the boss level, e.g. with 5 scenes, level 4.
    /// </summary>
    public bool IsLevelBoss => (m_level == m_currentWorld.Scenes.Count - 1);

    int m_levelSkipCount = 0;
    public int LevelSkipCount { get { return m_levelSkipCount; } set { m_levelSkipCount = value; } }

    Gunman m_boss;
    public Gunman LevelBoss 
    { 
        set 
        { 
            m_boss = value; 
        }
    }

    /// <summary>
    /// -2 marks that no scenario has been generated in that slot.
    /// </summary>
    int m_lastScenarioGenerated = -2;
    int m_currentScenarioGenerated = -2;

    List<Gunman> m_levelGunmen = new List<Gunman>();
    List<Gunman> m_levelPlayers = new List<Gunman>();

    protected override void Init()
    {
        m_camera = Camera.main.transform.GetComponentInParent<CameraController>();
        m_worldsData = new WorldsData();

        InitWorld();
        // The world must be set first, because LoadCurrentLevel indexes m_currentWorld.Scenes with
        // m_level.
        LoadCurrentLevel(true);
    }

    bool m_levelReset;

    //Timer of level (only started after loading is complete)
    float m_initLevelTimeStamp;
    public int TimeSinceLevelLoaded()
    {
        // Milliseconds since the load was requested, e.g. 2.5 s gives 2500.
        return (int)((Time.timeSinceLevelLoad - m_initLevelTimeStamp)*1000);
    }

    public void RegisterEnemyGunman(Gunman gunman)
    {
        m_levelGunmen.Add(gunman);
    }

    public void RegisterPlayerGunman(Gunman gunman)
    {
        m_levelPlayers.Add(gunman);
    }

    public int CountLevelPlayers()
    {
        return m_levelPlayers.Count;
    }

    public int CountLevelEnemies()
    {
        return m_levelGunmen.Count;
    }

    private void InitWorld()
    {
        int world = GameProgressManager.Level;
        m_currentWorld = m_worldsData.GetWorld(world);
        m_level = 0;
    }

    void GameplayEvents_LevelComplete()
    {
        InitWorld();
    }

    public void CompleteLevel()
    {
        //Record play
        DradaVia.Umbrella.Instance.Core.GetUseStats().RecordANewPlay();
        DradaVia.Umbrella.Instance.Rating.TryShowRatingPopUp();

        GameplayEvents.SendLevelCompleteEvent();
        // Incremented after the event is sent, so listeners still see the finished level's index.
        m_level++;
        m_levelSkipCount = 0;
    }

    public void NextLevel()
    {
        int world = GameProgressManager.Level;
        m_currentWorld = m_worldsData.GetWorld(world);

        // After CompleteLevel, m_level equal to the scene count means the world's last scene is
        // done.
        if (m_level == m_currentWorld.Scenes.Count)
        {
            CompleteWorld();
        }
        else
        {
            LoadCurrentLevel(false);

            bool isWorldBoss = m_level == (m_currentWorld.Scenes.Count - 1);

            // CleanPreviousLevel is handed to the camera transition as its callback, along with
            // whether the new level is the boss.
            m_camera.TransitionToNextLevel(CleanPreviousLevel, isWorldBoss);
        }
    }

    public int GetCurrentWorldLevelCount()
    {
        return m_currentWorld.Scenes.Count;
    }

    public void CompleteWorld()
    {
        GameplayEvents.SendWorldCompleteEvent();

        GameProgressManager.Instance.LevelCompleted();
        // Runs after LevelCompleted, rereading the world number and setting m_level back to 0.
        InitWorld();
        m_levelSkipCount = 0;
    }

    public void LoadNewWorld()
    {
        ResetCurrentLevel();
    }

    public void LoadCurrentLevel(bool resetPos)
    {
        m_levelGunmen.Clear();
        m_levelPlayers.Clear();

        // The current scenario becomes the previous one before generating, so CleanPreviousLevel
        // removes the scene left behind.
        m_lastScenarioGenerated = m_currentScenarioGenerated;
        string scene = m_currentWorld.Scenes[m_level];
        ScenarioManager.Instance.GenerateSceneByName(m_level, scene, FinishedLoadingLevel, resetPos);
        m_currentScenarioGenerated = m_level;
        m_initLevelTimeStamp = Time.timeSinceLevelLoad;
    }

    public string GetCurrentSceneName()
    {
        return m_currentWorld.Scenes[m_level];
    }

    private void FinishedLoadingLevel()
    {
        GameplayEvents.SendFinishedLoadingLevelEvent();

        //Clean up method after reset
        if (m_levelReset)
        {
            GameplayEvents.SendPostResetLevelEvent();
            m_levelReset = false;
        }
    }

    public void ResetCurrentWorld()
    {
        m_level = 0;
        ResetCurrentLevel();
    }

    public void ResetCurrentLevel()
    {
        m_levelReset = true;

        GameplayEvents.SendResetLevelEvent();
        // The current scenario is unloaded first; FinishedUnloadingCurrentLevel then resets the
        // camera and reloads the same level with resetPos true.
        ScenarioManager.Instance.CleanScenario(m_currentScenarioGenerated, FinishedUnloadingCurrentLevel);
    }

    void FinishedUnloadingCurrentLevel()
    {
        m_camera.ResetCamera();
        // Cleared so the reload records -2 as the previous scenario and nothing stale is cleaned
        // later.
        m_currentScenarioGenerated = -2;
        LoadCurrentLevel(true);
    }

    public void CleanPreviousLevel()
    {
        ScenarioManager.Instance.CleanScenario(m_lastScenarioGenerated, FinishedUnloadingPreviousLevel);
        // Play state is restored straight away, without waiting for the unload callback.
        GameManager.Instance.GameState = GameStates.STATE_PLAY;
    }

    void FinishedUnloadingPreviousLevel()
    {
    }

    public void HandleBossKilled()
    {
        m_camera.TransitionToBoss(m_boss);
    }

    public void SkipLevel()
    {
        m_levelSkipCount = 0;
        WipeOutAllEnemies();
    }

    public void WipeOutAllEnemies()
    {
        foreach(Gunman gunman in m_levelGunmen)
        {
            // Every registered enemy is hit, which relies on registrations since the last load.
            gunman.ReceiveRandomBullet();
        }
    }

    public string GetLevelClientID()
    {
        int world = GameProgressManager.Level;
        m_currentWorld = m_worldsData.GetWorld(world);
        // Uses the same level index as the scene list, so ObjectIDs is read in step with Scenes.
        return m_currentWorld.ObjectIDs[Level];
    }

}
