/*
 * The game's jobs through the real classes, on the scenes that the start builds and the server
 * stand-in's levels: aim and shoot, clear a stage, beat the boss and complete a world, lose and
 * retry, skip a level, the tutorial, hazards, cosmetics; then the PrilaLia pieces on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradaVia;
using Example;
using KWServer.Requests;
using MelneZo.GameSettings;
using Newtonsoft.Json.Linq;
using PrilaLia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots the game or a fresh host, drives it with queued pointer events, clicks and
/// frames, and asserts on its state, open screens and saved values.
/// </summary>
public class GameplayTests : TestGame
{
    /// <summary>
    /// This is the centre of the 1080 by 1920 screen that the Screen class reports, and every tap
    /// and drag starts here.
    /// </summary>
    private static readonly Vector3 CENTRE = new Vector3(540f, 960f, 0f);
    // dragSpeed 5: a drag across the whole screen (1080 pixels) turns the gunmen 500 degrees.
    private const float PIXELS_PER_DEGREE = 1080f / 500f;

    public override void Dispose()
    {
        // The paid flag set by the subscription test is cleared before the shared teardown, so no
        // later test boots with it.
        UnityEngine.Purchasing.StoreAccount.SetPaid(false);
        base.Dispose();
    }

    // ---------------------------------------------------------------------------------------
    // Helpers
    // ---------------------------------------------------------------------------------------

    // A fresh save on the given world, booted until the game has opened its first screen.
    private void Boot(int world = 0)
    {
        Host.Reset(m_save);
        // CurrentLevel is written and saved before StartGame so that the boot opens the given
        // world.
        PlayerPrefs.SetInt("CurrentLevel", world);
        PlayerPrefs.Save();
        StartGame();
        // World 0 is expected to open on the game screen with its tutorial and any other world on
        // its start screen, and the test fails if that screen is not open within 10 seconds.
        Assert.True(Host.RunUntil(() => GameScene.OpenScreens().Contains(world == 0 ? "GameScreen" : "StartScreen"), 10f));
        Host.Frame();
    }

    private static void Tap()
    {
        // Input takes one queued event per frame, so the press and the release reach the game on
        // two frames, and the 0.2 seconds that follow cover both and the shot.
        Host.Pointer(CENTRE, true);
        Host.Pointer(CENTRE, false);
        Host.Run(0.2f);
    }

    // Drags across the screen in steps of one frame each, holds still, then lets go.
    private static void Drag(float degrees, int steps = 1, int holdFrames = 4)
    {
        Host.Pointer(CENTRE, true);
        // Step i of n puts the pointer at i/n of the distance. For example, Drag(45f, 3) moves it
        // 32.4, 64.8 and 97.2 pixels right, since 45 degrees are 97.2 pixels.
        for (int i = 1; i <= steps; i++)
        {
            Host.Pointer(CENTRE + new Vector3(degrees * PIXELS_PER_DEGREE * i / steps, 0f, 0f), true);
        }
        // With the default 4, the hold outlasts the three frames whose rotation a release keeps,
        // so the final aim is the one kept.
        for (int i = 0; i < holdFrames; i++)
        {
            Host.Pointer(CENTRE + new Vector3(degrees * PIXELS_PER_DEGREE, 0f, 0f), true);
        }
        Host.Pointer(CENTRE + new Vector3(degrees * PIXELS_PER_DEGREE, 0f, 0f), false);
        // This runs one frame per queued event plus one more, so the default Drag runs 1 + 1 + 4 +
        // 1 + 1 = 8 frames.
        Host.Run((steps + holdFrames + 3) * Host.FRAME_TIME);
    }

    private static Gunman[] Gunmen()
    {
        return UnityEngine.Object.FindObjectsOfType<Gunman>();
    }

    private static Gunman Player()
    {
        return Gunmen().First(g => !g.IsEnemy);
    }

    // The gunman's turn, from -180 to 180 degrees.
    private static float Yaw(Gunman gunman)
    {
        float yaw = gunman.transform.localRotation.eulerAngles.y;
        // eulerAngles gives 0 to 360 degrees, so values above 180 are shifted down. For example,
        // 350 becomes -10 and 90 stays 90.
        return yaw > 180f ? yaw - 360f : yaw;
    }

    private static bool Dead(Gunman gunman)
    {
        // The tests take a gunman on layer 9 to be dead.
        return gunman.gameObject.layer == 9;
    }

    private static GameObject Find(string path)
    {
        // Each canvas's direct children are taken as screens and the path is looked up below each
        // one in turn. A path therefore starts below a screen's name, the first match wins and
        // null means none was found.
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
        {
            foreach (Transform screen in canvas.transform)
            {
                Transform found = screen.Find(path);
                if (found != null)
                {
                    return found.gameObject;
                }
            }
        }
        return null;
    }

    private static bool Shown(string path)
    {
        GameObject found = Find(path);
        return found != null && found.activeInHierarchy;
    }

    private static void Click(string path)
    {
        // The helper waits up to 10 seconds for the object to show and then clicks it, and either
        // failure fails the test with the path as its message.
        Assert.True(Host.RunUntil(() => Shown(path), 10f), path);
        Assert.True(Host.Click(Find(path)), path);
    }

    private static GameSettings Settings()
    {
        return Umbrella.Instance.GameSettings.GetGameSettings();
    }

    private static void CloseTutorial()
    {
        Click("FTUE/ContinueButton");
        Host.Run(0.2f);
    }

    // Shoots the stage clear, claims the gems and waits until the next stage can be played.
    private static void ClearStage()
    {
        // The tap relies on the player facing the enemies when a stage starts. The wait ends once
        // the game is back in play and the player can shoot.
        Tap();
        Click("StageComplete/ClaimButton");
        Assert.True(Host.RunUntil(() => GameManager.Instance.GameState == GameStates.STATE_PLAY && Player().CanShoot, 10f));
    }

    private static string Text(string key)
    {
        return Umbrella.Instance.Localisation.GetLocalisedString(key);
    }

    // ---------------------------------------------------------------------------------------
    // Jobs on the game's scenes
    // ---------------------------------------------------------------------------------------

    [Fact]
    public void AimingTurnsTheGunmenAndATapKillsTheEnemyInTheLineOfFire()
    {
        Boot();
        CloseTutorial();
        Gunman player = Player();
        Gunman enemy = Gunmen().Single(g => g.IsEnemy);

        // A drag turns in snap steps; on release the rotation held three frames before is kept.
        List<float> yaws = new List<float>();
        Host.Pointer(CENTRE, true);
        Host.Frame();
        for (int i = 1; i <= 6; i++)
        {
            // Six moves of 30 pixels each reach 30 to 180 pixels, one frame each, and yaws[k] is
            // the turn after the move to 30 times (k+1) pixels.
            Host.Pointer(CENTRE + new Vector3(30f * i, 0f, 0f), true);
            Host.Frame();
            yaws.Add(Yaw(player));
        }
        Host.Pointer(CENTRE + new Vector3(180f, 0f, 0f), false);
        Host.Frame();
        // Of six yaws, yaws[3] is the turn after the 120-pixel move. That frame comes three before
        // the release frame, and its turn is the one expected to be kept.
        Assert.Equal(yaws[yaws.Count - 3], Yaw(player), 2);
        // The first 30 pixels are about 13.9 degrees of drag, and the first turn must be a whole
        // multiple of 11.25 degrees.
        Assert.Equal(Mathf.Round(yaws[0] / 11.25f) * 11.25f, yaws[0], 2);

        // Turned back on target, one tap kills the enemy and clears the stage.
        Drag(-Yaw(player));
        Assert.Equal(0f, Yaw(player), 2);
        Tap();
        Assert.True(Dead(enemy));
        Assert.False(Dead(player));
        // The dead enemy's rigidbody is no longer kinematic, and Level is expected to be 1 once
        // the first stage is cleared.
        Assert.False(enemy.GetRigidbody().isKinematic);
        Assert.Equal(1, LevelManager.Instance.Level);
    }

    [Fact]
    public void ClearingAStagePaysGemsFillsAPipAndMovesOnToTheNextStage()
    {
        Boot();
        CloseTutorial();
        Chunk firstChunk = UnityEngine.Object.FindObjectOfType<Chunk>();
        Vector3 camera = Camera.main.transform.position;

        Tap();
        Assert.Equal(GameStates.INBETWEEN_STAGES, GameManager.Instance.GameState);
        // The stage-complete screen is still hidden 0.8 seconds after the shot, and Click then
        // waits up to 10 more seconds for it.
        Host.Run(0.8f);
        Assert.False(Shown("StageComplete"));
        Click("StageComplete/ClaimButton");
        Assert.Equal(5, GemManager.Instance.gems);

        Assert.True(Host.RunUntil(() => GameManager.Instance.GameState == GameStates.STATE_PLAY, 10f));
        Assert.Equal(camera + new Vector3(30f, 0f, 0f), Camera.main.transform.position);
        Host.Frame();
        // The old chunk is checked only after one more frame, and == null holds for a destroyed
        // object.
        Assert.True(firstChunk == null);
        Assert.Equal("Level_1_2", LevelManager.Instance.GetCurrentSceneName());
        Assert.True(Player().CanShoot);
        // The first pip is in its Fill state and the second in the state named Empy.
        Assert.True(Find("Pips").transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fill"));
        Assert.True(Find("Pips").transform.GetChild(1).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Empy"));

        // The enemy's own shot sets off the barrel behind it.
        ExplodingBarrel barrel = UnityEngine.Object.FindObjectOfType<ExplodingBarrel>();
        Tap();
        Assert.True(Gunmen().Where(g => g.IsEnemy).All(Dead));
        Assert.True(Host.RunUntil(() => barrel == null, 10f));
    }

    /// <summary>
    /// Two ClearStage calls take world 0 to its third stage, the boss stage.
    /// </summary>
    [Fact]
    public void BeatingTheBossCompletesTheWorldAndTheStartScreenOpensTheNext()
    {
        Boot();
        CloseTutorial();
        ClearStage();
        ClearStage();
        Assert.True(LevelManager.Instance.IsLevelBoss);
        Gunman boss = Gunmen().Single(g => g.IsBoss);
        Gunman other = Gunmen().Single(g => g.IsEnemy && !g.IsBoss);
        Assert.Equal(ProjectPaletteManager.Instance.GetBossColour(0), boss.Body.material);
        Assert.Equal(ProjectPaletteManager.Instance.GetEnemyColour(0), other.Body.material);

        // The boss's death takes the enemy left standing with it.
        Tap();
        Assert.True(Dead(boss));
        Assert.True(Dead(other));
        Click("LevelComplete/ClaimButton");
        Assert.True(Host.RunUntil(() => GameScene.OpenScreens().Contains("LevelCompleteScreen"), 10f));
        // The total of 35 gems comes from the two stage claims and the level claim, and the
        // earlier test shows that the first stage claim alone pays 5.
        Assert.Equal(35, GemManager.Instance.gems);
        // CurrentLevel is saved as 1, the next world, and the game goes back to the menu state.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(GameStates.STATE_MENU, GameManager.Instance.GameState);
        Host.Run(0.2f);
        Assert.Equal(PrilaLia.Customization.BossNames.GetNameForWorld(0), Find("MugShot/Name").GetComponent<Text>().text);
        Assert.NotNull(Find("MugShotNext/Photo").GetComponent<RawImage>().texture);

        // On to the start screen of the next world; a tap starts it, with its tip.
        Click("ContinueButton");
        Assert.True(Host.RunUntil(() => GameScene.OpenScreens().Contains("StartScreen"), 5f));
        Host.Run(0.5f);
        // The next world starts on Level_2_1, and its first chunk stands at the origin.
        Assert.Equal("Level_2_1", LevelManager.Instance.GetCurrentSceneName());
        Assert.Equal(Vector3.zero, UnityEngine.Object.FindObjectOfType<Chunk>().transform.position);
        Tap();
        Assert.Contains("GameScreen", GameScene.OpenScreens());
        Assert.True(Shown("Tip"));
        Assert.Equal(Text("Tutorial.UnlimitedBullets"), Find("Tip").GetComponent<Text>().text);
    }

    [Fact]
    public void HittingACivilianLosesAndOneLastChanceRetriesTheLevel()
    {
        Boot();
        CloseTutorial();
        // A minimum level of 0 lets the one-last-chance offer appear on this first level.
        Settings().gameplaySettings.oneLastChanceMinLevel = 0;
        Gunman player = Player();

        // Turned half round, the enemy's gun faces the player: a tap gets the player shot.
        Drag(180f);
        // The drag before this tap was 180 times 2.16 = 388.8 pixels, so the tap fires with the
        // player turned round.
        Tap();
        Assert.True(Dead(player));
        Assert.Contains("GameScreen", GameScene.OpenScreens());
        Assert.Contains("GameOverScreen", GameScene.OpenScreens());

        Click("OneLastChance/OneLastChanceButton");
        Assert.True(Host.RunUntil(() => !GameScene.OpenScreens().Contains("GameOverScreen"), 10f));
        Assert.Contains("GameScreen", GameScene.OpenScreens());
        Host.Run(0.5f);
        // The chance counts one skip and keeps Level at 0, so the same stage is played again with
        // a living player.
        Assert.Equal(1, LevelManager.Instance.LevelSkipCount);
        Assert.Equal(0, LevelManager.Instance.Level);
        Assert.False(Dead(Player()));
        Assert.True(Player().CanShoot);
    }

    /// <summary>
    /// In world 1 the first tap starts play from the start screen, and the retry then reloads the
    /// stage. Two seconds later no gunman may be dead, and a single tap clears it.
    /// </summary>
    [Fact]
    public void RetryReloadsTheStageWithItsEnemiesStandingUntilTheyAreShot()
    {
        Boot(1);
        Tap();
        Click("RetryButton");
        Host.Run(2f);
        Assert.Equal(0, LevelManager.Instance.Level);
        Assert.Equal(GameStates.STATE_PLAY, GameManager.Instance.GameState);
        Assert.DoesNotContain(Gunmen(), Dead);

        Tap();
        Assert.Equal(1, LevelManager.Instance.Level);
    }

    /// <summary>
    /// The button is expected within the 10 seconds run here plus Click's own 10-second wait.
    /// </summary>
    [Fact]
    public void TheSkipButtonSkipsTheLevelAfterAWatchedRewardAd()
    {
        Boot(1);
        Tap();
        Assert.False(Shown("SkipButton"));
        Host.Run(10f);

        Click("SkipButton");
        // A skip counts as a cleared stage, so Level becomes 1, every enemy is dead and the button
        // is hidden again.
        Assert.True(Host.RunUntil(() => LevelManager.Instance.Level == 1, 10f));
        Assert.True(Gunmen().Where(g => g.IsEnemy).All(Dead));
        Assert.False(Shown("SkipButton"));
    }

    [Fact]
    public void TheTutorialWaitsForItsContinueAndTheAimHintFollowsTheAim()
    {
        Boot();
        // While the tutorial is up the game stays in the menu state, and a tap kills nobody.
        Assert.Equal(GameStates.STATE_MENU, GameManager.Instance.GameState);
        Assert.True(Shown("FTUE"));
        Tap();
        Assert.DoesNotContain(Gunmen(), Dead);

        CloseTutorial();
        Assert.False(Shown("FTUE"));
        Assert.Equal(GameStates.STATE_PLAY, GameManager.Instance.GameState);
        Text hint = Find("FTUEInteractive/Text").GetComponent<Text>();
        // A 45-degree drag takes the aim off the enemy and brings up the drag hint, and turning
        // back by 45 degrees shows the tap hint.
        Drag(45f);
        Assert.Equal(Text("Tutorial.DragToAim"), hint.text);
        Drag(-45f);
        Assert.Equal(Text("Tutorial.TapToShoot"), hint.text);
    }

    [Fact]
    public void GemsUnlockACosmeticAtThePopupsCountdownAndTheCosmeticsSwap()
    {
        Boot();
        GemManager.Instance.AddGems(60);
        Umbrella.Instance.Core.SetInt("GAMES_BETWEEN_UNLOCKS", 1);
        bool closed = false;

        ProjectCosmetics.Instance.TryGetNextUnlock(GemManager.Instance.gems, () => closed = true);
        // The fire cosmetic is equipped at once while the 60 gems are still untouched.
        Assert.Equal("cosmetic_fire", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        Assert.Equal(60, GemManager.Instance.gems);
        GunManNewUnlock unlockGunman = UnityEngine.Object.FindObjectOfType<GunManNewUnlock>();
        Assert.Equal("Fire", UnityEngine.Object.FindObjectOfType<PopUpEffectUnlock>().transform.Find("CosmeticName").GetComponent<Text>().text);
        // Counting down from 60 to 10 takes 50 gems for the unlock, within 5 seconds.
        Assert.True(Host.RunUntil(() => GemManager.Instance.gems == 10, 5f));
        Assert.False(unlockGunman.GetComponentInChildren<Rigidbody>().isKinematic);
        Assert.True(Host.RunUntil(() => closed, 5f));
        Assert.Equal(1f, Time.timeScale);
        Host.Frame();
        // One frame after the close the unlock gunman is destroyed and compares equal to null.
        Assert.True(unlockGunman == null);

        // With default and fire owned, each backward step swaps between the two.
        ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();
        Assert.Equal("cosmetic_default", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();
        Assert.Equal("cosmetic_fire", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);

        // A saved unlock that the settings no longer name is left out of the swap.
        Umbrella.Instance.Core.SetList("UNLOCKED_ITEMS", new List<string> { "cosmetic_default", "cosmetic_fire", "cosmetic_retired" });
        // The list with an unknown id is saved before StartGame reads it. Two backward steps land
        // on fire again, so the cycle holds two cosmetics.
        Umbrella.Instance.Core.SaveBucketData();
        StartGame();
        ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();
        ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();
        Assert.Equal("cosmetic_fire", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
    }

    [Fact]
    public void ASubscriptionUnlocksTheVipCosmeticAlsoWhenItIsKnownAtStart()
    {
        // Paid is set before the boot so that the purchase below ends with the VIP cosmetic
        // equipped.
        UnityEngine.Purchasing.StoreAccount.SetPaid(true);
        Boot();
        Umbrella.MarketAccess market = Umbrella.Instance.Market;
        market.BuyProduct(market.GetProductWithCode("gunpuzzle_vip"), (product, result) => { });
        Host.Run(1f);
        Assert.Equal("cosmetic_vip", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        Assert.Equal(1, Player().GetComponentInChildren<VIPCosmetic>().transform.childCount);

        // The swap goes through each owned cosmetic once, VIP included, and back to the first.
        ProjectCosmetics.Instance.DebugUnlockAllCosmetics();
        // After unlocking all, gold is equipped, and five backward steps bring it back, so five
        // cosmetics are in the cycle.
        Assert.Equal("cosmetic_gold", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        for (int i = 0; i < 5; i++)
        {
            ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();
        }
        Assert.Equal("cosmetic_gold", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);

        // A lapse took only its ownership away; renewed, the subscription is known at the next start.
        Umbrella.Instance.Core.SetList("UNLOCKED_ITEMS", new List<string> { "cosmetic_default" });
        Umbrella.Instance.Core.SaveBucketData();
        StartGame();
        Host.Run(1f);
        // Only default is saved, yet after the next start and one second two are counted, with the
        // store still set to paid.
        Assert.Equal(2, ProjectCosmetics.Instance.NumberOfUnlockedCosmetics());
    }

    [Fact]
    public void WorldsFollowTheLevelOrderAndKeepTheLevelsAfterTheLastBoss()
    {
        Boot();
        WorldsData worlds = new WorldsData();

        // A level left out of the order, and a level after the last boss.
        worlds.GetLevelsSuccess(new ResponseObjectHandler(JObject.Parse(@"{
            ""hits"": [
                { ""type"": ""gunpuzzle_level"", ""id"": ""a"", ""client_id"": ""A"", ""level_type"": ""normal"" },
                { ""type"": ""gunpuzzle_level"", ""id"": ""b"", ""client_id"": ""B"", ""level_type"": ""boss"" },
                { ""type"": ""gunpuzzle_level"", ""id"": ""c"", ""client_id"": ""C"", ""level_type"": ""normal"" },
                { ""type"": ""gunpuzzle_level"", ""id"": ""d"", ""client_id"": ""D"", ""level_type"": ""normal"" } ],
            ""helpers"": [ { ""type"": ""level_order"", ""ordered_level_ids"": [ ""a"", ""b"", ""c"" ] } ] }")));
        // Traced, the order a, b, c gives A and boss B, which closes world 0. C after the last
        // boss forms world 1, and D, outside the order, is in no world. The names are the
        // client_id values.
        Assert.Equal(new List<string> { "A", "B" }, worlds.GetWorld(0).Scenes);
        Assert.Equal(new List<string> { "C" }, worlds.GetWorld(1).Scenes);
    }

    [Fact]
    public void AShotLogRollsIntoTheEnemyAndAButtonPressPlaysTheClick()
    {
        Boot();
        CloseTutorial();
        Gunman enemy = Gunmen().Single(g => g.IsEnemy);

        // A log on straps between the player and the enemy, rolling towards the enemy once shot.
        GameObject logs = new GameObject("Logs");
        logs.transform.SetParent(UnityEngine.Object.FindObjectOfType<Chunk>().transform, false);
        logs.transform.localPosition = new Vector3(0f, 0f, 4f);
        GameObject strap = new GameObject("Strap");
        strap.transform.SetParent(logs.transform, false);
        GameObject log = new GameObject("Log");
        log.transform.SetParent(logs.transform, false);
        Rigidbody logBody = log.AddComponent<Rigidbody>();
        logBody.isKinematic = true;
        CapsuleCollider logCollider = log.AddComponent<CapsuleCollider>();
        logCollider.center = new Vector3(0f, 1f, 0f);
        logCollider.radius = 0.5f;
        // Direction 0 is the x axis in Unity's CapsuleCollider, so the 3-unit log lies across, its
        // centre 1 unit up.
        logCollider.direction = 0;
        logCollider.height = 3f;
        log.AddComponent<Log>();
        logs.AddComponent<Triggerable>();
        RollingLog rolling = logs.AddComponent<RollingLog>();
        // The two Set calls fill RollingLog's fields by name with the log's rigidbody and the
        // strap.
        GameScene.Set(rolling, "m_logsRB", new[] { logBody });
        GameScene.Set(rolling, "m_logStraps", new[] { strap });
        Host.Frame();

        Tap();
        // The strap is hidden at once after the shot, and the enemy is expected dead within 5
        // seconds.
        Assert.False(strap.activeSelf);
        Assert.True(Host.RunUntil(() => Dead(enemy), 5f));

        // The click sound plays on a button press.
        AudioSource channel = Umbrella.Instance.GetComponents<AudioSource>()[2];
        // The third AudioSource on Umbrella is taken as the click channel, and two seconds let it
        // fall silent before the click.
        Host.Run(2f);
        Assert.False(channel.isPlaying);
        Host.Click(Find("SettingsButton"));
        Host.Pointer(CENTRE, true);
        Host.Frame();
        // The click is followed by a pointer press and one frame, after which the channel is
        // expected to play.
        Assert.True(channel.isPlaying);
    }

    // ---------------------------------------------------------------------------------------
    // PrilaLia pieces on their own
    // ---------------------------------------------------------------------------------------

    private void Fresh()
    {
        Host.Reset(m_save);
    }

    [Fact]
    public void ExperienceScoreBankAndResourcesKeepTheirCounts()
    {
        // This test runs on a fresh host without a boot, with components built in code and their
        // fields filled by name through Set.
        Fresh();
        ExpData data = ScriptableObject.CreateInstance<ExpData>();
        data.levelData = new[] { new ExpData.LevelData { nextLevelXP = 100 }, new ExpData.LevelData { nextLevelXP = 250 }, new ExpData.LevelData { nextLevelXP = 500 } };
        GameObject go = null;
        Host.Build(() =>
        {
            go = new GameObject("Experience");
            GameScene.Set(go.AddComponent<Experience>(), "m_xpData", data);
            GameScene.Set(go.AddComponent<ExperienceManager>(), "m_saveBetweenBoots", true);
        });
        Host.Frame();
        List<int> levelUps = new List<int>();
        ExperienceManager.LevelUp = level => levelUps.Add(level);

        // One level per call at most; at the top level no more level-ups come.
        ExperienceManager.Instance.GiveXP(120);
        ExperienceManager.Instance.GiveXP(200);
        ExperienceManager.Instance.GiveXP(1000);
        ExperienceManager.Instance.GiveXP(1000);
        // The XP table has three entries, 100, 250 and 500. The calls yield levels 1 and 2 and
        // nothing more, and level 2 is saved.
        Assert.Equal(new List<int> { 1, 2 }, levelUps);
        Assert.Equal(2, PlayerPrefs.GetInt(ExperienceManager.CURRENT_LEVEL));

        ScoreManager.Instance.ChangePlacement("arcade");
        ScoreManager.Instance.AddScore(30);
        ScoreManager.Instance.AddScore(20);
        ScoreManager.Instance.UpdateScores();
        ScoreManager.Instance.SetScore(10);
        ScoreManager.Instance.UpdateScores();
        // The scores 30 and 20 make 50, kept as best for arcade and saved under bestScorearcade.
        // The later 10 does not lower it, and the current score reads 0 after the second update.
        Assert.Equal(50, ScoreManager.Instance.GetBestScore("arcade"));
        Assert.Equal(50, PlayerPrefs.GetInt("bestScorearcade"));
        Assert.Equal(0, ScoreManager.Instance.Score);

        SimpleBank.Instance.AddMoney(100);
        Assert.True(SimpleBank.Instance.Purchase(30));
        Assert.False(SimpleBank.Instance.Purchase(100));
        // With 100 in and 30 spent, 70 is left, so a purchase of 100 is refused and the saved
        // balance stays 70.
        Assert.Equal(70, PlayerPrefsExtension.GetLong(SimpleBank.PREFS_BANK, 0));

        ResourcesManager.Instance.RegisterResource("wood");
        ResourcesManager.Instance.Add("wood", 5);
        Assert.True(ResourcesManager.Instance.Purchase("wood", 3));
        Assert.False(ResourcesManager.Instance.CanAfford("wood", 3));
        // With 5 wood and 3 spent, 2 is left, which is too few for another 3, and the count is
        // saved under Resource_wood.
        Assert.Equal(2, PlayerPrefsExtension.GetLong("Resource_wood", 0));
    }

    [Fact]
    public void TheRankingSortsByPointsAndTheTextWriterTypesItsMessage()
    {
        Fresh();
        Ranking ranking = Ranking.Instance;
        RankedPlayer[] players = new RankedPlayer[3];
        Text text = null;
        PrilaLia.TextWriter writer = null;
        Host.Build(() =>
        {
            for (int i = 0; i < players.Length; i++)
            {
                players[i] = new GameObject("Player" + i).AddComponent<RankedPlayer>();
            }
            text = new GameObject("Text").AddComponent<Text>();
            writer = text.gameObject.AddComponent<PrilaLia.TextWriter>();
        });
        Host.Frame();
        players[0].Init("Bot A");
        players[1].Init("Me", true);
        players[2].Init("Bot B");
        players[0].SetPoints(10);
        players[1].AddPoints(10);
        players[2].AddPoints(30);
        Host.Frame();
        // Points end at 10, 10 and 30. players[2] leads with 30, and of the two at 10, players[1],
        // set up with true, is expected ahead.
        Assert.Equal(new[] { players[2], players[1], players[0] }, Ranking.RankedPlayers);

        bool typed = false;
        writer.SetText("Hi <b>you</b>!", () => typed = true);
        // SetText shows the first character at once, and within 2 seconds the whole message, tags
        // included, has been typed and the callback has run.
        Assert.Equal("H", text.text);
        Assert.True(Host.RunUntil(() => typed, 2f));
        Assert.Equal("Hi <b>you</b>!", text.text);
    }

    [Fact]
    public void AScenarioIsChainedFromTheChunkTables()
    {
        Fresh();
        foreach (string chunk in new[] { Chunks.StarterChunk, Chunks.InBetweenChunk, Chunks.FinalChunk }.Concat(Chunks.ChunksByDifficulty.SelectMany(c => c)))
        {
            string name = chunk;
            // Every chunk scene is registered with a builder that makes a Chunk whose m_endPoint
            // is 10 units along x.
            Host.RegisterScene(name, () => GameScene.Set(new GameObject(name).AddComponent<Chunk>(), "m_endPoint", new Vector3(10f, 0f, 0f)));
        }
        ScenarioManager.Instance.Configure(ScenarioManager.Loader.SCALE_DIFFICULTY);

        HashSet<string> picked = new HashSet<string>();
        for (int index = Chunks.LevelOverride.Length; index < 20; index++)
        {
            ScenarioManager.Instance.GenerateScenario(index, null, true);
            Host.Frame();
            List<Chunk> chunks = ScenarioManager.Instance.GetChunksForLevel(index);
            int size = ScenarioManager.Instance.GetLevelSize(index);
            Assert.Equal(Chunks.StarterChunk, chunks[0].name);
            Assert.Equal(Chunks.FinalChunk, chunks[chunks.Count - 1].name);
            // The count is twice the level size plus one, so a size of 3 gives 7 chunks.
            Assert.Equal(2 * size + 1, chunks.Count);
            for (int i = 0; i < chunks.Count; i++)
            {
                // Chunk i stands at 10 times i along x, each following the previous one's 10-unit
                // end point, and every picked name is gathered for the check below.
                Assert.Equal(new Vector3(10f * i, 0f, 0f), chunks[i].transform.position);
                picked.Add(chunks[i].name);
            }
            ScenarioManager.Instance.CleanAll(null);
            Host.Frame();
        }

        // Every bucket's last chunk is picked too.
        foreach (List<string> bucket in Chunks.ChunksByDifficulty)
        {
            Assert.Contains(bucket[bucket.Count - 1], picked);
        }
    }

    [Fact]
    public void ASimpleListScenarioPastTheListIsUnloadedWhole()
    {
        Fresh();
        // Each chunk scene holds a light beside its chunk root: it goes only with the scene.
        foreach (string chunk in new[] { Chunks.StarterChunk, Chunks.InBetweenChunk, Chunks.FinalChunk }.Concat(Chunks.SimpleLevels))
        {
            string name = chunk;
            Host.RegisterScene(name, () => { new GameObject(name).AddComponent<Chunk>(); new GameObject(name + " light"); });
        }
        ScenarioManager.Instance.Configure(ScenarioManager.Loader.LOAD_SIMPLE);

        // This index is two past the end of the simple list, and the chunk after the starter is
        // expected to be the list's last entry.
        int index = Chunks.SimpleLevels.Length + 2;
        ScenarioManager.Instance.GenerateScenario(index, null, true);
        Host.Frame();
        Assert.Equal(Chunks.SimpleLevels[Chunks.SimpleLevels.Length - 1], ScenarioManager.Instance.GetChunksForLevel(index)[1].name);
        ScenarioManager.Instance.CleanScenario(index, null);
        Host.Run(0.1f);
        // Each light is a root object of its chunk scene, so none may remain 0.1 seconds after
        // CleanScenario.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.EndsWith(" light"));
    }

    [Fact]
    public void PatternsPlayTheirMovementsAndTheSplinePlacerFacesObjectsAlongTheSpline()
    {
        Fresh();
        GameObject mover = null;
        Spline spline = null;
        SplinePlacer placer = null;
        GameObject prefab = Host.Asset("Post");
        Host.Build(() =>
        {
            mover = new GameObject("Mover");
            GameScene.Set(mover.AddComponent<PatternMovement>(), "m_move", new Vector3(3f, 0f, 0f));
            GameScene.Set(mover.AddComponent<PatternMovement>(), "m_move", new Vector3(0f, 3f, 0f));
            GameScene.Set(mover.AddComponent<Pattern>(), "m_pingpong", true);

            GameObject track = new GameObject("Track");
            track.transform.position = new Vector3(0f, 0f, 20f);
            spline = track.AddComponent<Spline>();
            GameScene.Set(spline, "m_points", new[] { Vector3.zero, new Vector3(0f, 0f, 6f), new Vector3(6f, 0f, 6f), new Vector3(6f, 0f, 0f) });
            placer = track.AddComponent<SplinePlacer>();
            GameScene.Set(placer, "m_spline", spline);
            GameScene.Set(placer, "m_objectToSpawn", prefab);
            GameScene.Set(placer, "m_faceDirection", true);
        });

        // One second per movement, then back the way it came.
        Host.Run(0.5f);
        Assert.Equal(new Vector3(1.5f, 0f, 0f), mover.transform.position, new Vector3Comparer(0.2f));
        Host.Run(1f);
        // Traced, the first move is half done at 0.5 s, giving (1.5, 0, 0), and the second at 1.5
        // s, giving (3, 1.5, 0). At 2.5 s the second is half undone on the way back, the same
        // point, and at 3.5 s the first is half undone, giving (1.5, 0, 0).
        Assert.Equal(new Vector3(3f, 1.5f, 0f), mover.transform.position, new Vector3Comparer(0.2f));
        Host.Run(1f);
        Assert.Equal(new Vector3(3f, 1.5f, 0f), mover.transform.position, new Vector3Comparer(0.2f));
        Host.Run(1f);
        Assert.Equal(new Vector3(1.5f, 0f, 0f), mover.transform.position, new Vector3Comparer(0.2f));

        // Three posts are spawned, the i-th at spline parameter i/3, that is 0, 1/3 and 2/3, each
        // facing the spline's direction there.
        Assert.Equal(3, placer.transform.childCount);
        for (int i = 0; i < 3; i++)
        {
            Transform post = placer.transform.GetChild(i);
            Assert.Equal(spline.GetPoint(i / 3f), post.position, new Vector3Comparer(0.01f));
            Assert.Equal(spline.GetVelocity(i / 3f).normalized, post.forward, new Vector3Comparer(0.01f));
        }
    }

    /// <summary>
    /// Two vectors count as equal within the tolerance, and the hash is 0 for every vector so that
    /// it never separates two that Equals would match.
    /// </summary>
    private class Vector3Comparer : IEqualityComparer<Vector3>
    {
        private readonly float m_tolerance;

        public Vector3Comparer(float tolerance)
        {
            m_tolerance = tolerance;
        }

        public bool Equals(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude <= m_tolerance;
        }

        public int GetHashCode(Vector3 v)
        {
            return 0;
        }
    }
}
