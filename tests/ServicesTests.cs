/*
 * The services through the booted game and the server stand-in: cross promotion (the ambient ad on
 * the start screen, the boot interstitial and its close countdown), the GDPR popup and the consent
 * on the server, a pause handed to the ads and GDPR, the rating popup after a level, the
 * force-connection popup offline, the debug menu's pages and the assert dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradaVia;
using DradaVia.Debugging;
using DradaVia.UI;
using GameServer;
using IxnoZo.DebugMenu;
using KWCrossPromotion.CrossPromotion;
using KWCrossPromotion.UI;
using KWGDPR.GDPR;
using KWGDPR.UI;
using KWServer.Requests;
using KWRating.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class ServicesTests : TestGame
{
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the real console writer
    /// from before the redirect, and Dispose can put it back.
    /// </summary>
    private readonly TextWriter m_console = Console.Out;
    /// <summary>
    /// Collects all console output of the booted game and its services; the tests find opened URLs,
    /// analytics events and ad SDK calls only as lines such as "OpenURL: ..." in this log.
    /// </summary>
    private readonly StringWriter m_log = new StringWriter();

    public ServicesTests()
    {
        // The redirect lasts for the whole test, and every assertion on m_log depends on it.
        Console.SetOut(m_log);
    }

    public override void Dispose()
    {
        // Restored before the base class resets the host and stops the server, so output from that
        // teardown goes to the real console and not into this test's log.
        Console.SetOut(m_console);
        base.Dispose();
    }

    /// <summary>
    /// With the default of -1 the save folder is left as it is; with a world of 0 or more,
    /// CurrentLevel is written to the prefs first, so Boot(1) starts the game with CurrentLevel 1.
    /// </summary>
    private void Boot(int world = -1)
    {
        if (world >= 0)
        {
            // Set before the prefs are written, so that PlayerPrefs.Save stores them under this
            // test's save folder, the one StartGame boots on.
            Host.PersistentDataPath = m_save;
            PlayerPrefs.SetInt("CurrentLevel", world);
            PlayerPrefs.Save();
        }
        StartGame();
    }

    /// <summary>
    /// Polls for up to 10 s; if nothing turns up, the result of RunUntil is ignored and the second
    /// lookup returns null, so callers get null rather than an exception.
    /// </summary>
    private static T Wait<T>() where T : UnityEngine.Object
    {
        Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 10f);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    private static GameObject Child(Component root, string name)
    {
        // Inactive children are searched too, which finds objects that are hidden at first, such
        // as CloseIcon. First throws when no name matches, and it takes the first match in
        // hierarchy order when names repeat.
        return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    // Runs until the ads are in the disk cache, where the next boot finds them at once.
    private bool RunUntilAdsCached()
    {
        // Checking the content as well as the file's existence keeps a cache file written before
        // the ads arrived from passing; the call returns false after 10 s without them.
        return Host.RunUntil(() => File.Exists(Path.Combine(m_save, "server_cache.json"))
            && File.ReadAllText(Path.Combine(m_save, "server_cache.json")).Contains("crosspromotion"), 10f);
    }

    [Fact]
    public void AmbientAdOnTheStartScreenShowsItsImageThenItsCachedVideoAndAClickOpensItsPage()
    {
        Boot(1);
        Assert.True(RunUntilAdsCached());
        // The first boot only fetched and cached the ads; the restart shows them from the disk
        // cache.
        Restart();

        StartScreen startScreen = Wait<StartScreen>();
        // Only 1 s is allowed, because the ads come from the cache and not the server.
        Assert.True(Host.RunUntil(() => startScreen.GetComponentInChildren<CrossPromotionAmbient>() != null, 1f));
        CrossPromotionAmbient ambient = startScreen.GetComponentInChildren<CrossPromotionAmbient>();
        RawImage image = ambient.GetComponentInChildren<RawImage>(true);
        Assert.True(Host.RunUntil(() => image.texture != null && image.gameObject.activeInHierarchy, 5f));

        // After the image's 3 s the list goes on to the video ad, whose file was cached meanwhile.
        Assert.True(Host.RunUntil(() => ambient.GetComponent<VideoPlayer>() != null && ambient.GetComponent<VideoPlayer>().isPlaying, 5f));
        // The video player renders into the RawImage's own texture, so one image shows both ads in
        // turn.
        Assert.Same(ambient.GetComponent<VideoPlayer>().texture, image.texture);

        Assert.True(Host.Click(ambient.gameObject));
        Assert.Contains("OpenURL: https://store.example/other-game", m_log.ToString());

        // One started offline shows nothing; enabled again online, it plays.
        Host.InternetReachable = false;
        // Offline, the call still reports success; what fails is the loading, so one second later
        // the image is still hidden.
        Assert.True(Umbrella.Instance.CrossPromotion.TryShowCrossPromotionAmbient(startScreen.transform));
        // The new ambient is added after the one from boot, so Last picks it.
        ambient = startScreen.GetComponentsInChildren<CrossPromotionAmbient>().Last();
        image = ambient.GetComponentInChildren<RawImage>(true);
        Host.Run(1f);
        Assert.False(image.gameObject.activeInHierarchy);
        Host.InternetReachable = true;
        // Turning the object off and on runs Unity's OnDisable and OnEnable, and that is what
        // starts the ad again now that the net is back.
        ambient.gameObject.SetActive(false);
        ambient.gameObject.SetActive(true);
        Assert.True(Host.RunUntil(() => image.texture != null && image.gameObject.activeInHierarchy, 5f));
    }

    [Fact]
    public void BootInterstitialShowsOnTheBootAfterItsBootsBeforeFirstAndClosesAfterItsCountdown()
    {
        Boot();
        Assert.True(RunUntilAdsCached());
        // The boot that cached the ads and this first restart show no interstitial; only the
        // second restart does.
        Restart();
        Assert.Null(UnityEngine.Object.FindObjectOfType<CrossPromotionInterstitialPopup>());
        Restart();
        CrossPromotionInterstitialPopup popup = UnityEngine.Object.FindObjectOfType<CrossPromotionInterstitialPopup>();
        Assert.NotNull(popup);
        Assert.Contains("ellavio_intersitial_displayed name=Other Game (boot) location=boot", m_log.ToString());
        RawImage image = popup.GetComponentInChildren<RawImage>(true);
        Assert.True(Host.RunUntil(() => image.texture != null && image.gameObject.activeInHierarchy, 5f));

        // The close button counts down its delay before it can be seen.
        Assert.True(Child(popup, "CloseTimer").activeSelf);
        // A little over the countdown this test expects, after which the timer gives way to the
        // close icon.
        Host.Run(2.1f);
        Assert.True(Child(popup, "CloseIcon").activeSelf);
        Assert.True(Host.Click(Child(popup, "CloseButton")));
        // Unity destroys objects at the end of a frame, so one frame must pass before the popup is
        // gone.
        Host.Frame();
        Assert.Null(UnityEngine.Object.FindObjectOfType<CrossPromotionInterstitialPopup>());
    }

    [Fact]
    public void TheLocationsAdsStartOverOnANewDayAndWhenTheirListChanges()
    {
        Boot();
        var core = Umbrella.Instance.Core;
        CrossPromotionAd first = new CrossPromotionAd { name = "first" };
        CrossPromotionLocationInfo info = new CrossPromotionLocationInfo { showAds = true, dailyReset = true, customSettings = new Dictionary<string, object>() };
        CrossPromotionLocation location = new CrossPromotionLocation("Daily", info, new List<CrossPromotionAd> { first, new CrossPromotionAd { name = "second" } }, new CrossPromotionCache());
        location.Init();
        core.SetInt("CrossPromotionLocIndex", 1, "Daily");
        // The stored day is set to yesterday so that this Init sees a new day; on 1 January this
        // gives 0, which still differs from today's 1.
        core.SetInt("CrossPromotionLocDayDaily", DateTime.Now.DayOfYear - 1);

        // This is the Init under test; the first one only set the location up before the values
        // were planted.
        location.Init();
        Assert.Equal(0, location.Index);
        Assert.Same(first, location.GetAd());

        // A changed list of ads starts over too, on the same day.
        core.SetInt("CrossPromotionLocIndex", 1, "Daily");
        // The day is unchanged now, so only the change in the ad list can reset the index to 0
        // here.
        location.AddAd(new CrossPromotionAd { name = "third" });
        location.Init();
        Assert.Equal(0, location.Index);
    }

    [Fact]
    public void ACrossPromotionWithNoAdToPlayCallsOnlyItsErrorCallback()
    {
        // Nothing is booted, so the component has no ads loaded and PlayAd has nothing to play.
        Host.Reset(m_save);
        bool played = false;
        bool failed = false;
        new GameObject("CrossPromotion").AddComponent<KWCrossPromotion.UI.CrossPromotion>().PlayAd(() => played = true, () => failed = true);
        Assert.False(played);
        Assert.True(failed);
    }

    [Fact]
    public void GdprPopupStoresTheConsentAndTheSettingsUpdatesSyncItWithThePlayersRecordOnTheServer()
    {
        Boot();
        PopUpGDPR popup = UnityEngine.Object.FindObjectOfType<PopUpGDPR>();
        Assert.NotNull(popup);
        Assert.Equal("Your privacy", Child(popup, "Title").GetComponent<Text>().text);
        // Picks the last of the LinkButton buttons, the one that opens the privacy page.
        Assert.True(Host.Click(popup.GetComponentsInChildren<Button>().Last(b => b.name.StartsWith("LinkButton")).gameObject));
        Assert.Contains("OpenURL: https://privacy.example", m_log.ToString());
        Assert.True(Host.Click(Child(popup, "AcceptButton")));
        Host.Frame();
        Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpGDPR>());
        // Consent id "1" is stored under the key "agreed_", in the scope "1".
        Assert.True(Umbrella.Instance.Core.GetBool("agreed_", false, "1"));

        // The settings' answer at boot sends the device consent; the next boot hands the player's
        // record to GDPR, which sends the consents that the record lacks.
        string player = Umbrella.Instance.Server.GetPlayerID();
        // Returns null when the server has no record for the player, or when the record has no
        // consent with that id.
        Func<string, string> status = id => (string)GameServerHost.GetConsentRecord(player)?["consents"].FirstOrDefault(c => (string)c["consentID"] == id)?["status"];
        Assert.True(Host.RunUntil(() => status("device_constent") != null, 10f));
        // At this point only the device consent has reached the server, not consent "1".
        Assert.Null(status("1"));

        Restart();
        Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpGDPR>());
        // The stored consent keeps the popup away, yet the boot still sends consent "1", which the
        // record lacked.
        Assert.True(Host.RunUntil(() => status("1") == "consented", 10f));
    }

    [Fact]
    public void APauseReachesTheAdSdkAndOnReturnGdprReadsTheDevicesTrackingAgain()
    {
        Boot();
        // The tracking saved as off is found on by the advertising id asked for on return.
        Umbrella.Instance.Core.SetBool("agreed_", false, GDPRManager.DEVICE_CONSENT);
        Host.Pause(true);
        Host.Pause(false);
        // One frame after the resume lets the return handling run.
        Host.Frame();

        Assert.Contains("IronSource: onApplicationPause True", m_log.ToString());
        Assert.Contains("IronSource: onApplicationPause False", m_log.ToString());
        Assert.True(Umbrella.Instance.Core.GetBool("agreed_", false, GDPRManager.DEVICE_CONSENT));
    }

    /// <summary>
    /// Five stars should open the store page, and two stars a mail to feedback.
    /// </summary>
    [Theory]
    [InlineData(5, "OpenURL: https://play.example/gunpuzzle")]
    [InlineData(2, "OpenURL: mailto:")]
    public void RatingPopUpAfterALevelSendsAHighRatingToTheStoreAndALowOneToFeedbackOnce(int stars, string opened)
    {
        Boot();
        Wait<GameScreen>();
        LevelManager.Instance.CompleteLevel();
        RatePopUp popup = UnityEngine.Object.FindObjectOfType<RatePopUp>();
        Assert.NotNull(popup);
        GameObject rateButton = Child(popup, "RateButton");
        Host.Frame();
        // The rate button stays hidden until a star is chosen.
        Assert.False(rateButton.activeSelf);

        Assert.True(Host.Click(Child(popup, "Star" + stars)));
        // Gives the rate button time to appear after the star is picked.
        Host.Run(1.6f);
        Assert.True(rateButton.activeSelf);
        Assert.True(Host.Click(rateButton));
        // Gives the popup time to close and the URL time to open.
        Host.Run(0.2f);
        Assert.Contains(opened, m_log.ToString());
        Assert.Null(UnityEngine.Object.FindObjectOfType<RatePopUp>());

        LevelManager.Instance.CompleteLevel();
        Host.Frame();
        // A second completed level shows no popup, because the rating was asked for once already.
        Assert.Null(UnityEngine.Object.FindObjectOfType<RatePopUp>());
    }

    [Fact]
    public void StartingAGameOfflineShowsTheForceConnectionPopUpAndPlayDoesNotStart()
    {
        Boot(1);
        StartScreen startScreen = Wait<StartScreen>();
        // The net is cut only after the start screen is up, so the boot itself ran online.
        Host.InternetReachable = false;
        startScreen.StartGame();
        Host.Frame();

        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopUpForceConnection>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartScreen>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameScreen>());
    }

    [Fact]
    public void DebugMenuPagesOpenWithTheirTextsAndButtons()
    {
        Boot();
        EllavioDebugMenu menu = Wait<EllavioDebugMenu>();
        // One frame lets the menu build its first page.
        Host.Frame();
        // The texts are read again on each call, because clicking the buttons changes the page.
        Func<string[]> texts = () => menu.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        Assert.Contains("Core", texts());
        Assert.Contains("PlayerID: " + Umbrella.Instance.Server.GetPlayerID(), texts());
        Assert.True(Host.Click(Child(menu, "DebugNextButton")));
        Assert.Contains("Evrario debug: Example text", texts());
        Assert.True(Host.Click(Child(menu, "DebugPrevButton")));
        // Next led from Core to the Evrario page, the first Prev led back to Core, and this second
        // Prev leads to the page before it.
        Assert.True(Host.Click(Child(menu, "DebugPrevButton")));
        Assert.Contains("Debug Menu", texts());

        // Single also checks that this page has exactly one debug button.
        GameObject visibleButton = menu.GetComponentsInChildren<EllavioDebugButton>().Single().gameObject;
        Assert.True(Host.Click(visibleButton));
        Assert.Contains("Button invisible", texts());
        // A second click toggles the button back.
        Assert.True(Host.Click(visibleButton));
        Assert.Contains("Button visible", texts());
    }

    [Fact]
    public void AssertDialogShowsEachMessageIgnoreSkipsItsRepeatsAndCloseShowsTheNext()
    {
        Host.Reset(m_save);
        // Built directly on a reset host, with no game booted.
        AssertManager asserts = new AssertManager();
        asserts.HandleError("Gameplay", "first");
        asserts.HandleError("Gameplay", "first");
        asserts.HandleError("Gameplay", "second");
        Host.Frame();
        Assert.Contains("Gameplay" + Environment.NewLine + "first", Host.GuiLabels);
        // While a message is shown, the game is paused with a time scale of 0.
        Assert.Equal(0f, Time.timeScale);

        Host.PressGuiButton("IGNORE");
        Host.Frame();
        // Two frames let the press be handled and the next message be drawn.
        Host.Frame();
        // Ignore drops the queued repeat of "first", so "second" comes next.
        Assert.Contains("Gameplay" + Environment.NewLine + "second", Host.GuiLabels);
        // This "first" is dropped as well, since it was ignored.
        asserts.HandleError("Gameplay", "first");

        Host.PressGuiButton("CLOSE");
        Host.Frame();
        Host.Frame();
        Assert.Empty(Host.GuiLabels);
        // Close finds nothing left to show, so the dialog goes and the time scale returns to 1.
        Assert.Equal(1f, Time.timeScale);
    }
}
