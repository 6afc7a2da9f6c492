/*
 * Runs the game-over sequence. On Awake it sets the menu state, sends failure analytics and plays
 * the hit animation. After that animation, if settings enable one last chance and the level is
 * high enough, a countdown offers a rewarded ad to retry the level. Otherwise, or when the
 * countdown ends without opt-in, the lose path runs. That path checks for a cosmetic unlock with
 * the current gems, shows an interstitial ad, then returns to gameplay and resets the world or the
 * level as settings say.
 */
using UnityEngine;

using DradaVia;
using DradaVia.Audio;
using DradaVia.UI;

using MelneZo.GameSettings;

using FensaTec;
using FensaTec.Ads;

using KWAnalytics;
using KWAnalytics.Analytics;

using UI;




public class GameOverScreen : UI.Screen
{
	[SerializeField] private GameObject m_youWereHit;
	[SerializeField] private UIAnimator m_youWereHitAnim;
	[SerializeField] private GameObject m_oneLastChance;
	[SerializeField] private UIAnimator m_OLCTimer;

	private const string ANIM_YOUWEREHIT = "YouWereHit";
	private const string ANIM_COUNTDOWN = "Countdown";


	void Awake()
	{
		GameManager.Instance.GameState = GameStates.STATE_MENU;
		GameOverAnalytics();
        m_oneLastChance.SetActive( false );
        m_youWereHit.SetActive( true );
		m_youWereHitAnim.PlayAnimation( ANIM_YOUWEREHIT, AfterYouWereHitAnim, 0, false );
	}


	public void OutOfBullets()
	{
		
	}


	public void PlayerHit()
	{
		
	}


    private void AfterYouWereHitAnim()
    {
        GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();


        bool oneLastChanceActive = gameSettings.gameplaySettings.oneLastChanceActive;
        int oneLastChanceMinLevel = gameSettings.gameplaySettings.oneLastChanceMinLevel;

        // The raw Level is compared here, while the failure analytics report it plus one.
        if ( oneLastChanceActive && LevelManager.Instance.Level >= oneLastChanceMinLevel )
        {

            long timerMilliseconds = gameSettings.gameplaySettings.oneLastChanceTimer;

            // The setting is in milliseconds, so 5000 gives 5 seconds.
            float timerSeconds = timerMilliseconds / 1000f;

            m_oneLastChance.SetActive( true );
            m_youWereHit.SetActive( false );
            m_youWereHitAnim.gameObject.SetActive( false );
            m_OLCTimer.PlayAnimation( ANIM_COUNTDOWN, AfterGameOverAnim, 0, false );

            // The animator speed is the inverse of the timer, so a 5 second timer gives 0.2 and a
            // longer timer slows the countdown in proportion.
            m_OLCTimer.SetAnimatorSpeed( 1 / timerSeconds );
        }
        else
        {
            m_oneLastChance.SetActive( false );
            m_youWereHit.SetActive( false );
            m_youWereHitAnim.gameObject.SetActive( false );
            OnLose();
        }
    }


	/// <summary>
	/// Runs when the countdown animation ends. With oneLastChanceOptIn set, the reward ad is
	/// offered automatically instead of losing.
	/// </summary>
	private void AfterGameOverAnim()
	{
		GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
		if (gameSettings.gameplaySettings.oneLastChanceOptIn)
		{
			OnOneLastChancePressed();
		}
		else
		{
			OnLose();
		}
	}


	private void OnLose()
	{
		int gems = GemManager.Instance.gems;
		// The current gem count goes to the unlock check, and the lose flow continues in
		// AfterUnlockingGems.
		ProjectCosmetics.Instance.TryGetNextUnlock(gems, AfterUnlockingGems);
	}

	void AfterUnlockingGems()
	{
		GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

        // The screen change and the reset happen only inside the ad callback, so the flow waits
        // until the ad module calls back.
        Umbrella.Instance.Ads.ShowInterstitialAd("interstitial_level_failed", () => 
		{
			GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN);
			
			bool resetWorld = gameSettings.gameplaySettings.onLoseResetWorld;
			if (resetWorld){
				LevelManager.Instance.ResetCurrentWorld();
			}
			else
			{
				LevelManager.Instance.ResetCurrentLevel();
			}
		});
	}

	public void OnOneLastChancePressed()
	{
		// Connectivity is checked before ad readiness, and each failure shows a different popup.
		bool isConnected = UnityEngine.Application.internetReachability != NetworkReachability.NotReachable;
		bool isRewardAdReady = Umbrella.Instance.Ads.CanShowRewardAd("reward_one_last_chance");
		
		if (!isConnected)
		{
			Umbrella.Instance.Core.ShowPopUpInfo(null, null);
		}
		else if (!isRewardAdReady) 
		{
			Umbrella.Instance.Core.ShowPopUpInfo(null, Umbrella.Instance.Localisation.GetLocalisedString("PopupNoConnection.NoAdToShow"));
		} 
		else 
		{
			// The countdown is paused at speed 0 while the ad plays, and the saved speed is
			// restored only for results other than Finished or FailedNoInternet. A finished ad
			// retries the level, while no internet shows a popup and leaves the timer paused.
			float timerSpeed = m_OLCTimer.GetAnimator().speed;
			m_OLCTimer.GetAnimator().speed = 0;
		   
			Umbrella.Instance.Ads.ShowRewardAd("reward_one_last_chance", (AdsManager.VideoResult result) => {

			   if (result == AdsManager.VideoResult.Finished)
			   {
				   GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN);
				   LevelManager.Instance.ResetCurrentLevel();
				   OneLastChanceAnalytics();
			   }
			   else if (result == AdsManager.VideoResult.FailedNoInternet)
			   {
				   Umbrella.Instance.Core.ShowPopUpInfo(null, null);
			   }
			   else
			   {
				   m_OLCTimer.GetAnimator().speed = timerSpeed;
			   }
			});
		}
	}

	/// <summary>
	/// Declining hides the offer and goes straight to the lose path.
	/// </summary>
	public void OnNotThanksPressed()
	{
		m_oneLastChance.SetActive( false );
		OnLose();
	}

	private void GameOverAnalytics()
	{
		// World and level are sent plus one here, unlike OneLastChanceAnalytics, which sends the
		// raw values.
		int worldId = LevelManager.Instance.World + 1;
		int levelId = LevelManager.Instance.Level + 1;
		bool isBoss = LevelManager.Instance.IsLevelBoss;
		int totalEnemies = LevelManager.Instance.CountLevelEnemies();
		int totalPlayers = LevelManager.Instance.CountLevelPlayers();
		float timeLasted = LevelManager.Instance.TimeSinceLevelLoaded();
		ProjectCosmeticScriptable cosmetic = ProjectCosmetics.Instance.GetEquippedCosmetic();

	   Debug.Log( "Boss" + isBoss );

	   // world_id is sent as a string and world_number as an int. The time is cut to whole
	   // seconds, and currency_earned is always 0 on failure.
	   AnalyticsHandler.Param[] analyticsData = new AnalyticsHandler.Param[12] {
			new AnalyticsHandler.Param("world_id", (worldId).ToString()),
			new AnalyticsHandler.Param("level_id", (levelId)),
			new AnalyticsHandler.Param("status", "fail"),
			new AnalyticsHandler.Param("level_type", (isBoss? "boss" : "normal")),
			new AnalyticsHandler.Param("total_enemies", (totalEnemies)),
			new AnalyticsHandler.Param("total_players", (totalPlayers)),
			new AnalyticsHandler.Param("time", (int)timeLasted ),
			new AnalyticsHandler.Param("level_description", LevelManager.Instance.GetLevelClientID()),
			new AnalyticsHandler.Param("world_number", (worldId)),
			new AnalyticsHandler.Param("level_number", (levelId)),
			new AnalyticsHandler.Param("cosmetic_id", (cosmetic.clientID)),
			new AnalyticsHandler.Param("currency_earned", (0)),
	   };

		Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.GAME_OVER_STATS, analyticsData);
   }

	private void OneLastChanceAnalytics()
	{
		// These are raw values with no plus one, and the time below stays a float.
		int worldId = LevelManager.Instance.World;
		int levelId = LevelManager.Instance.Level;
		bool isBoss = LevelManager.Instance.IsLevelBoss;
		float time = LevelManager.Instance.TimeSinceLevelLoaded();
		
		AnalyticsHandler.Param[] analyticsData = {
			new AnalyticsHandler.Param("world_id", (worldId).ToString()),
			new AnalyticsHandler.Param("level_id", (levelId)),
			new AnalyticsHandler.Param("level_type", (isBoss? "boss" : "normal")),
			new AnalyticsHandler.Param("time", time )
		};
		

		Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.ONE_LAST_CHANCE, analyticsData);
   }
}
