/*
 * Drives the in-game screen overlay. It listens to static gameplay events and touch input to show
 * per-scene tutorial and tip panels, a delayed skip-level button backed by a rewarded ad, and
 * stage or level completion sequences. Scene-specific behaviour comes from comparing "SceneName:"
 * plus the current scene name against configured trigger strings. A skip timer starts in Start on
 * non-tutorial scenes; after a retry or level transition it is re-armed and then started by the
 * next touch or tutorial close. Level completion and skips also send analytics events.
 */
using System.Collections;
using FensaTec.Ads;
using DradaVia;
using DradaVia.UI;
using PrilaLia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When the game is running.
/// </summary>
public class GameScreen : DradaVia.UI.Screen
{
    /// <summary>
    /// Animation names played on the passive tutorial animator, one per configured tutorial trigger
    /// scene.
    /// </summary>
    private const string ANIM_FTUE01 = "FTUE01";
    private const string ANIM_FTUE02 = "FTUE02";
    private const string ANIM_FTUE03 = "FTUE03";
    private const string ANIM_FTUE04 = "FTUE04";

    [SerializeField] private UIAnimator m_pasiveFTUEAnimator;
    [SerializeField] private GameObject m_FTUE;
    [SerializeField] private FTUEinteractive m_FTUE_interactive;
    [SerializeField] private GameObject m_continueButton;
    [SerializeField] private GameObject m_level3Tip;
    [SerializeField] private GameObject m_bossKillFlash;
    [SerializeField] private Text m_levelNumber;
    [SerializeField] private GameObject m_skipLevelButton;
    [SerializeField] private GameObject m_bossLevelIntro;
    [SerializeField] private StageComplete m_stageComplete;
    [SerializeField] private LevelComplete m_levelComplete;
    [SerializeField] private Button m_retryButton;
    [SerializeField] private Text m_tip;
    
    /// <summary>
    /// Fade clips on this screen's own UIAnimator; fade-in covers a retry and fade-out reveals the
    /// level again.
    /// </summary>
    private const string ANIM_GAMESCREENFADEOUT = "GameScreenFadeOut";
    private const string ANIM_GAMESCREENFADEIN = "GameScreenFadeIn";

    /// <summary>
    /// When clear, the next touch or tutorial close may start the skip timer; it is set again as
    /// soon as one starts, and retry and level transition clear it.
    /// </summary>
    private bool m_skipThisLevel = true;
    private UIAnimator m_animator;
    private Animator m_retryButtonAnim;
    /// <summary>
    /// Handle of the running RunTimeOut coroutine, kept so it can be stopped before a new one
    /// starts or when a level is retried.
    /// </summary>
    private Coroutine m_timeout;

    private bool m_ftue = false;
    private bool m_levelCompleted = false;
    private bool m_ftue01 = false;

    /// <summary>
    /// Static so it outlives this screen. It is set when a level fails, then read and cleared in
    /// Start to offer the skip button and play the fade-out.
    /// </summary>
    private static bool s_failed = false;

    private void Awake()
    {
        m_animator = GetComponent<UIAnimator>();

        // Animator under the retry button; its speed is set to 0 on stage completion and back to 1
        // after the level transition.
        m_retryButtonAnim = m_retryButton.gameObject.GetComponentInChildren<Animator>();

        m_levelNumber.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"),
            LevelManager.Instance.DisplayWorld);

        // Subscribes to static events. Each one is removed in OnDestroy, since a static event
        // would otherwise keep calling this destroyed screen.
        GameplayEvents.BossKilledEvent += GameplayEvents_BossKilledEvent;
        GameplayEvents.LevelFailedEvent += GameplayEvents_LevelFailedEvent;
        GameplayEvents.BossLevelEvent += GameplayEvents_BossLevelEvent;
        GameplayEvents.InputOverridePopup += GameplayEvents_InputOverridePopup;
        GameplayEvents.ResetLevelEvent += GameplayEvents_ResetLevel;
        GameplayEvents.LevelComplete += GameplayEvents_LevelComplete;
        GameplayEvents.LevelTransitionFinished += GameplayEvents_LevelTransitionFinished;
        TouchArea.Input += Started;
        GameplayEvents.FTUEClosed += FTUEClosed;
    }

    private void FTUEClosed()
    {
        TryShowTimeOut();
    }

    /// <summary>
    /// Shared by touch input and tutorial close. It stops any running skip timer, then starts a
    /// fresh one only if m_skipThisLevel is clear, setting the flag so later calls in the same
    /// level start no new timer.
    /// </summary>
    private void TryShowTimeOut()
    {
        if (m_timeout != null)
        {
            StopCoroutine(m_timeout);
        }

        if (!m_skipThisLevel)
        {
            m_skipThisLevel = true;
            m_timeout = StartCoroutine(RunTimeOut());
        }
    }

    private void Started(TouchArea.PressType press)
    {
        TryShowTimeOut();
    }

    /// <summary>
    /// Shows a localised tip when the current scene matches one of two configured trigger strings.
    /// Otherwise the tip is left as it is; it is only hidden on level fail or completion.
    /// </summary>
    private void CheckTips()
    {
        var tipTriggers = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.tipTriggers;
        // Triggers are stored as "SceneName:" followed by the scene name, so the prefix is added
        // before comparing.
        string sceneName = "SceneName:" + LevelManager.Instance.GetCurrentSceneName();

        if (sceneName == tipTriggers.tipMultiEnemy)
        {
            m_tip.gameObject.SetActive(true);
            m_tip.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.UnlimitedBullets");
        }
        else if (sceneName == tipTriggers.tipSelfShot)
        {
            m_tip.gameObject.SetActive(true);
            m_tip.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.EnemiesHitThemselves");
        }
    }

    /// <summary>
    /// Decides whether the current scene is one of four tutorial scenes, stores the answer in
    /// m_ftue for ShowSkipButton and returns it. On a match it sets the game state to STATE_MENU,
    /// shows the tutorial panel, plays that scene's clip and hides the input hand; HideFTUE later
    /// returns to STATE_PLAY.
    /// </summary>
    private bool CheckFTUE(bool showInputFTUEHand = true)
    {
        // Assumed true and cleared in the final else, so m_ftue always reflects the latest scene
        // checked.
        m_ftue = true;
        var ftueTriggers = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.ftueTriggers;
        string sceneName = "SceneName:" + LevelManager.Instance.GetCurrentSceneName();
        string animationToPlay = null;

        if (sceneName == ftueTriggers.FTUE1)
        {
            m_ftue01 = true;
            animationToPlay = ANIM_FTUE01;
        }
        else if (sceneName == ftueTriggers.FTUE2)
        {
            animationToPlay = ANIM_FTUE02;
        }
        else if (sceneName == ftueTriggers.FTUE3)
        {
            animationToPlay = ANIM_FTUE03;
        }
        else if (sceneName == ftueTriggers.FTUE4)
        {
            animationToPlay = ANIM_FTUE04;
        }
        else
        {
            m_ftue = false;
        }

        if (m_ftue)
        {
            GameManager.Instance.GameState = GameStates.STATE_MENU;
            m_FTUE.SetActive(true);
            m_pasiveFTUEAnimator.PlayAnimation(animationToPlay, null, 0);
            GameplayEvents.SendShowFTUEHand(false);
        }

        // When asked, the input hand is shown only on non-tutorial scenes; Start passes false to
        // leave the hand alone.
        if (showInputFTUEHand)
        {
            GameplayEvents.SendShowFTUEHand(!m_ftue);
        }

        return m_ftue;
    }

    /// <summary>
    /// On a non-tutorial scene, hands control to play after 0.1 seconds and starts the skip timer
    /// at once; tutorial scenes wait for HideFTUE.
    /// </summary>
    private void Start()
    {
        bool isFTUE = CheckFTUE(false);

        if (!isFTUE)
        {
            m_FTUE.SetActive(false);
            StartCoroutine(DelayControl(0.1f));

            m_timeout = StartCoroutine(RunTimeOut());
        }

        CheckTips();

        // After a failure the static flag carries into this Start. SkipCheck may show the skip
        // button at once, the screen fades out, and the flag is cleared so this runs once.
        if (s_failed)
        {
            SkipCheck();
            FadeOut();
            s_failed = false;
        }
    }

    /// <summary>
    /// timeUntilSkip is in milliseconds, so 30000 waits 30 seconds of scaled time, and zero or less
    /// skips the wait. The button then appears only if skipping is enabled and, through
    /// ShowSkipButton, the scene is not a tutorial.
    /// </summary>
    private IEnumerator RunTimeOut()
    {
        var gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

        if (gameSettings.gameplaySettings.timeUntilSkip > 0)
        {
            yield return new WaitForSeconds(gameSettings.gameplaySettings.timeUntilSkip / 1000f);
        }

        if (gameSettings.gameplaySettings.skipEnabled)
        {
            ShowSkipButton();
        }
    }

    /// <summary>
    /// Offers the skip button without waiting once the level has been reset at least skipFailCount
    /// times, as counted in GameplayEvents_ResetLevel; with a cap of 3, the third reset qualifies.
    /// </summary>
    private void SkipCheck()
    {
        int skipCap = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.skipFailCount;
        if (LevelManager.Instance.LevelSkipCount >= skipCap &&
            Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.skipEnabled)
        {
            ShowSkipButton();
        }
    }

    public void OnSettingsPressed()
    {
        // Settings stay blocked from completion until LevelTransitionFinished clears
        // m_levelCompleted.
        if (!m_levelCompleted)
        {
            PopUpBase.ShowPopup<PopUpSettings>("Prefabs/Popups/PopUpSettings", null);
        }
    }

    private void OnDestroy()
    {
        GameplayEvents.BossKilledEvent -= GameplayEvents_BossKilledEvent;
        GameplayEvents.LevelFailedEvent -= GameplayEvents_LevelFailedEvent;
        GameplayEvents.BossLevelEvent -= GameplayEvents_BossLevelEvent;
        GameplayEvents.InputOverridePopup -= GameplayEvents_InputOverridePopup;
        GameplayEvents.ResetLevelEvent -= GameplayEvents_ResetLevel;
        GameplayEvents.LevelComplete -= GameplayEvents_LevelComplete;
        GameplayEvents.LevelTransitionFinished -= GameplayEvents_LevelTransitionFinished;
        TouchArea.Input -= Started;
        GameplayEvents.FTUEClosed -= FTUEClosed;
    }

    /// <summary>
    /// Locks the level for the results. It disables retry and, on normal stages, stops its
    /// animation; the skip button is hidden and completion analytics are sent at once, while the
    /// results sequence waits for DelaySuccess.
    /// </summary>
    private void GameplayEvents_LevelComplete()
    {
        GameManager.Instance.GameState = GameStates.INBETWEEN_STAGES;

        m_levelCompleted = true;
        m_tip.gameObject.SetActive(false);
        m_retryButton.interactable = false;

        if (!LevelManager.Instance.IsLevelBoss)
        {
            m_retryButtonAnim.speed = 0;

            // On a normal stage, StageComplete plays the win animation, then an interstitial, then
            // advances; boss levels show LevelComplete instead.
            StartCoroutine(DelaySuccess(StageComplete));
        }
        else
        {
            StartCoroutine(DelaySuccess(LevelComplete));
        }

        HideSkipButton();
        LevelCompleteAnalytics();
    }

    private void LevelComplete()
    {
        m_levelComplete.gameObject.SetActive(true);
        // NextLevel is handed to the level-complete animation, unlike StageComplete, which calls
        // it itself after an interstitial.
        m_levelComplete.PlayLevelCompleteAnimation(LevelManager.Instance.NextLevel);
    }

    private void StageComplete()
    {
        m_stageComplete.gameObject.SetActive(true);
        m_stageComplete.PlayStageWinAnimation(delegate()
        {
            // Runs after the win animation: shows the end-of-level interstitial, hides the panel
            // and advances to the next level.
            Umbrella.Instance.Ads.ShowInterstitialAd("interstitial_end_level");
            m_stageComplete.gameObject.SetActive(false);
            LevelManager.Instance.NextLevel();
        });
    }

    private IEnumerator DelaySuccess(System.Action callBack)
    {
        var gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
        // endOfStageDelay is in milliseconds truncated to whole seconds, so 1500 waits 1 second
        // and 900 waits none. The wait uses real time, ignoring Time.timeScale.
        var delay = (int) (gameSettings.gameplaySettings.endOfStageDelay / 1000);
        yield return new WaitForSecondsRealtime(delay);

        callBack();
    }

    private void GameplayEvents_BossKilledEvent()
    {
    }

    public void EnableContinueButton()
    {
        m_continueButton.SetActive(true);    
    }

    /// <summary>
    /// Switches to STATE_PLAY after a short scaled-time wait; used when gameplay begins or a
    /// tutorial closes.
    /// </summary>
    private IEnumerator DelayControl(float delay)
    {
        yield return new WaitForSeconds(delay);

        GameManager.Instance.GameState = GameStates.STATE_PLAY;
    }

    /// <summary>
    /// Closes the tutorial from the UI. Raising FTUEClosed runs FTUEClosed here, which may start
    /// the skip timer, and play resumes after 0.1 seconds.
    /// </summary>
    public void HideFTUE()
    {
        GameplayEvents.SendFTUEClosed();
        m_continueButton.SetActive(false);
        StartCoroutine(DelayControl(0.1f));
        m_FTUE.SetActive(false);
    }

    /// <summary>
    /// Retry flow: fade in, then show the retry interstitial. Only from its callback does it reset
    /// the level, fade out, rerun the tutorial and skip checks, re-arm the skip timer flag and stop
    /// any running timer, so the next touch starts a fresh one.
    /// </summary>
    public void ReloadScene()
    {
        FadeIn(delegate()
        {
            Umbrella.Instance.Ads.ShowInterstitialAd("interstitial_retry", delegate()
            {
                LevelManager.Instance.ResetCurrentLevel();
                GameplayEvents.SendShowFTUEHand(true);
                FadeOut();
                // CheckFTUE runs before SkipCheck so ShowSkipButton sees whether the reset level
                // is a tutorial; it may also override the hand shown just above.
                CheckFTUE();
                SkipCheck();

                m_skipThisLevel = false;

                if (m_timeout != null)
                {
                    StopCoroutine(m_timeout);
                }
            });
        });
    }

    public void FadeIn(System.Action callback)
    {
        m_animator.PlayAnimation(ANIM_GAMESCREENFADEIN, callback);
    }

    private void FadeOut()
    {
        m_animator.PlayAnimation(ANIM_GAMESCREENFADEOUT, null);
    }

    private void GameplayEvents_LevelFailedEvent()
    {
        // Only recorded here; the flag is acted on in Start.
        s_failed = true;
        m_tip.gameObject.SetActive(false);
    }

    private void GameplayEvents_ResetLevel()
    {
        // Each reset counts toward the skipFailCount threshold checked by SkipCheck.
        LevelManager.Instance.LevelSkipCount += 1;
        GameplayEvents.SendShowFTUEHand(true);
    }

    /// <summary>
    /// Tutorial scenes never show the skip button, whichever path asks for it.
    /// </summary>
    private void ShowSkipButton()
    {
        if (!m_ftue)
        {
            m_skipLevelButton.SetActive(true);
        }
    }

    private void HideSkipButton()
    {
        m_skipLevelButton.SetActive(false);
    }

    /// <summary>
    /// Checks in order. With no network the default info popup shows, with no rewarded ad ready a
    /// "no ad" message shows, and otherwise the rewarded ad plays and its result goes to
    /// HandleAfterSkipReward.
    /// </summary>
    public void SkipButtonPressed()
    {
        bool isOnline = UnityEngine.Application.internetReachability != NetworkReachability.NotReachable;
        bool canShowRewarded = Umbrella.Instance.Ads.CanShowRewardAd("reward_skip");

        if (!isOnline)
        {
            Umbrella.Instance.Core.ShowPopUpInfo();
        }
        else if (!canShowRewarded)
        {
            Umbrella.Instance.Core.ShowPopUpInfo(null, Umbrella.Instance.Localisation.GetLocalisedString("PopupNoConnection.NoAdToShow"));
        }
        else
        {
            Umbrella.Instance.Ads.ShowRewardAd("reward_skip", HandleAfterSkipReward);
        }
    }

    /// <summary>
    /// Only a finished video skips the level. A no-internet failure shows the info popup, and any
    /// other result does nothing, leaving the skip button visible.
    /// </summary>
    private void HandleAfterSkipReward(AdsManager.VideoResult result)
    {
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
            {
                LevelManager.Instance.SkipLevel();
                HideSkipButton();
                GameplayEvents.SendShowFTUEHand(false);
                SkipLevelAnalytics();
                break;
            }
            case AdsManager.VideoResult.FailedNoInternet:
            {
                Umbrella.Instance.Core.ShowPopUpInfo();
                break;
            }
        }
    }

    private void GameplayEvents_BossLevelEvent()
    {
        m_bossLevelIntro.SetActive(true);
        Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Pompopom, 1f, 2, 1f);     
    }

    private void GameplayEvents_InputOverridePopup()
    {
        // Hides the skip button when an input-override popup appears; nothing here shows it again.
        m_skipLevelButton.SetActive(false);        
    }

    /// <summary>
    /// Resets per-level state for the new level: settings open again, the tutorial and tip checks
    /// rerun, the skip timer is re-armed for the next touch, and retry works again.
    /// </summary>
    private void GameplayEvents_LevelTransitionFinished()
    {
        m_levelCompleted = false;

        CheckFTUE();
        CheckTips();

        m_skipThisLevel = false;

        m_retryButtonAnim.speed = 1;
        m_retryButton.interactable = true;
    }

    /// <summary>
    /// Reports World and Level unchanged, while LevelCompleteAnalytics adds one to each.
    /// </summary>
    private void SkipLevelAnalytics()
    {
        var world = LevelManager.Instance.World;
        var level = LevelManager.Instance.Level;
        var bossLevel = LevelManager.Instance.IsLevelBoss;
        var time = LevelManager.Instance.TimeSinceLevelLoaded();

        Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.SKIP_LEVEL,
            new KWAnalytics.Analytics.AnalyticsHandler.Param("world_id", world.ToString()),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_id", level),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_type",
                bossLevel ? "boss" : "normal"),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("time", time));
    }

    private void LevelCompleteAnalytics()
    {
        // Both ids are sent plus one, so World 0 Level 4 is reported as 1 and 5.
        var world = LevelManager.Instance.World + 1;
        var level = LevelManager.Instance.Level + 1;
        var bossLevel = LevelManager.Instance.IsLevelBoss;
        var enemies = LevelManager.Instance.CountLevelEnemies();
        var players = LevelManager.Instance.CountLevelPlayers();
        var time = LevelManager.Instance.TimeSinceLevelLoaded();

        var gameSettings = Ellavio.GetGameSettings();

        var gemSettings = gameSettings.gemSettings;

        // The gems reported are the configured reward for this kind of completion, boss or stage,
        // or 0 when gems are disabled; they are not read from GemManager.
        int gemsEarned = 0;

        if (gemSettings.gemsEnabled)
        {
            if (bossLevel)
            {
                gemsEarned = gemSettings.levelCompleteGems;
            }
            else
            {
                gemsEarned = gemSettings.stageCompleteGems;
            }
        }

        var cosmetic = ProjectCosmetics.Instance.GetEquippedCosmetic();

        Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.GAME_OVER_STATS,
            new KWAnalytics.Analytics.AnalyticsHandler.Param("world_id", world.ToString()),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_id", level),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("status",
                "complete"),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_type",
                bossLevel ? "boss" : "normal"),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("total_enemies", enemies),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("total_players", players),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("time", time),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_description",
                LevelManager.Instance.GetLevelClientID()),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("world_number",
                world),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("level_number", level),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("cosmetic_id",
                cosmetic.clientID),
            new KWAnalytics.Analytics.AnalyticsHandler.Param("currency_earned",
                gemsEarned));
    }
}
