/*
 * The market and the ads through the booted game, the server stand-in and the SDK stand-ins: the
 * no-ads purchase (unpaid, then on a store account that pays), the VIP subscription, the special
 * offer at home, reward ads, interstitials and the banner; then a second purchase started while one
 * is in progress, and JniSdk's object helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradaVia;
using DradaVia.UI;
using FensaTec.Ads;
using KWCrossPromotion.UI;
using KWServer.Requests;
using RaldaTix.Events;
using RaldaTix.Market;
using RaldaTix.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using PurchaseResult = RaldaTix.Market.ProductManager.PurchaseResult;

/// <summary>
/// Drives the market and the ads through a booted game, checking purchase results, whether ads are
/// on, whether buttons are visible and what the ad callbacks report. Every test except the last one
/// calls Boot first, which sets the save path and starting level, then waits until the start screen
/// exists and at least one ProductsFetched event has been counted. The constructor and Dispose both
/// reset the static StoreAccount paid flag to false and add or remove the event handler, so a paid
/// account set by one test does not carry into the next. Purchases are awaited through BuyNoAds,
/// which pumps the host until the callback replaces the NONE sentinel.
/// </summary>
public class MarketTests : TestGame
{
    /// <summary>
    /// Counts ProductsFetched events for this instance only; Boot waits for it to pass zero so that
    /// the product list is loaded before any purchase.
    /// </summary>
    private int m_productsFetched;

    public MarketTests()
    {
        StoreAccount.SetPaid(false);
        // The event is static, so the handler must be removed in Dispose, or finished test
        // instances would stay subscribed and keep counting.
        MarketEvents.ProductsFetched += CountProductsFetched;
    }

    public override void Dispose()
    {
        MarketEvents.ProductsFetched -= CountProductsFetched;
        StoreAccount.SetPaid(false);
        base.Dispose();
    }

    private void CountProductsFetched()
    {
        m_productsFetched++;
    }

    // Boots on the second world (the start screen stays open) and waits for the start screen and the
    // store's product list.
    private void Boot()
    {
        // Set before StartGame so that the game reads and writes this test's save folder.
        Host.PersistentDataPath = m_save;
        PlayerPrefs.SetInt("CurrentLevel", 1);
        PlayerPrefs.Save();
        StartGame();
        // Both conditions must hold within ten seconds, because the start screen can appear before
        // the products arrive.
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartScreen>() != null && m_productsFetched > 0, 10f));
    }

    private static AdsManager Ads()
    {
        return Umbrella.Instance.GetComponent<AdsManager>();
    }

    private static PurchaseResult BuyNoAds()
    {
        // NONE means the callback has not run yet; if the market never calls back within two
        // seconds, the assertion fails instead of returning NONE.
        PurchaseResult result = PurchaseResult.NONE;
        Umbrella.Instance.Market.BuyNoAds((product, purchaseResult) => result = purchaseResult);
        Assert.True(Host.RunUntil(() => result != PurchaseResult.NONE, 2f));
        return result;
    }

    [Fact]
    public void UnpaidNoAdsPurchaseCallsBackAnErrorAndLeavesAdsAndTheButtonOn()
    {
        Boot();
        GameObject button = UnityEngine.Object.FindObjectOfType<NoAdsButton>().gameObject;

        // With the account unpaid, the direct call reports ERROR; the click afterwards makes a
        // second attempt through the UI, and half a second lets it finish before the state is
        // checked.
        Assert.Equal(PurchaseResult.ERROR, BuyNoAds());
        Assert.True(Host.Click(button));
        Host.Run(0.5f);

        Assert.False(Umbrella.Instance.Market.HasPurchasedNoAds());
        Assert.True(Ads().GetAdsEnabled());
        Assert.True(button.activeSelf);
    }

    [Fact]
    public void PaidNoAdsPurchaseTurnsAdsOffAndHidesTheButtonAlsoOnceTheServerHasIt()
    {
        Boot();
        GameObject button = UnityEngine.Object.FindObjectOfType<NoAdsButton>().gameObject;
        // With ads on, the banner shows after its delay: the cross promotion's, as the server has one for every banner slot.
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<CrossPromotionBanner>() != null, 6f));
        // The account becomes paid only after the banner has appeared, so the banner's absence at
        // the end can only come from the purchase.
        StoreAccount.SetPaid(true);

        Assert.Equal(PurchaseResult.SUCCESS, BuyNoAds());
        // The test relies on the products_restore pref being removed to know that the server has
        // the purchase.
        Assert.True(Host.RunUntil(() => !PlayerPrefs.HasKey("products_restore"), 5f));

        Assert.True(Umbrella.Instance.Market.HasPurchasedNoAds());
        Assert.False(Ads().GetAdsEnabled());
        Assert.False(button.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CrossPromotionBanner>());
    }

    [Fact]
    public void UnpaidSubscriptionLeavesThePlayerUnsubscribedWithNoVipCosmetic()
    {
        Boot();
        // Passing true includes inactive children, so the button is found even when it is hidden;
        // the next line then checks that it is actually active.
        GameObject vip = UnityEngine.Object.FindObjectOfType<SubscriptionButton>().GetComponentInChildren<Button>(true).gameObject;
        Assert.True(vip.activeSelf);

        Assert.True(Host.Click(vip));
        Host.Run(1f);

        Assert.False(Umbrella.Instance.Market.GetSubscribed());
        // A failed subscription must not add cosmetic_vip to UNLOCKED_ITEMS.
        Assert.DoesNotContain("cosmetic_vip", Umbrella.Instance.Core.GetList<string>("UNLOCKED_ITEMS"));
        Assert.True(vip.activeSelf);
    }

    [Fact]
    public void SpecialOfferShowsAtHomeWithItsImageCountsTheShowAndStaysOpenWhenTheBuyFails()
    {
        Boot();

        // The call returns false until the offer can show, so RunUntil retries it for up to five
        // seconds.
        Assert.True(Host.RunUntil(() => Umbrella.Instance.Market.TryToShowSpecialOfferAtLocation("home", true), 5f));
        Host.Frame();
        SpecialOfferPopup popup = UnityEngine.Object.FindObjectOfType<SpecialOfferPopup>();
        Assert.NotNull(popup.GetComponentInChildren<RawImage>().texture);
        // The count is stored under offer_noads with a default of 0, so a value of at least 1
        // means this show was recorded.
        Assert.True(Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, "offer_noads") >= 1);

        Assert.True(Host.Click(popup.GetComponentsInChildren<Button>().First(b => b.name == "BuyButton").gameObject));
        Host.Run(1f);
        // Unity's overloaded != is false for a destroyed object, so this also checks that the
        // failed buy did not destroy the popup.
        Assert.True(popup != null && popup.gameObject.activeInHierarchy);

        // An offer can be shown while no other popup is open, and not over one.
        SpecialOfferManager offers = new SpecialOfferManager();
        // A fresh manager with a single offer whose trigger is boot_count 0, so the only thing
        // left to block it at home is the popup that is already open.
        offers.SetSpecialOffers(new List<ProductSpecialOffer> { new ProductSpecialOffer { objectID = "offer_any", repeatCount = -1, triggers = new[] { new ProductSpecialOffer.Trigger { conditionType = "boot_count", value = 0 } } } });
        Assert.False(offers.CanShowSpecialOfferAtLocation("home"));
        foreach (PopUpBase open in UnityEngine.Object.FindObjectsOfType<PopUpBase>())
        {
            open.Close();
        }
        Assert.True(offers.CanShowSpecialOfferAtLocation("home"));
    }

    [Fact]
    public void RewardAdCallsBackFinishedWhenWatchedAndSkippedWhenClosedEarly()
    {
        Boot();
        Assert.True(Umbrella.Instance.Ads.CanShowRewardAd("reward_skip"));
        AdsManager.VideoResult? result = null;

        Umbrella.Instance.Ads.ShowRewardAd("reward_skip", r => result = r);
        Assert.True(Host.RunUntil(() => result != null, 10f));
        Assert.Equal(AdsManager.VideoResult.Finished, result);

        result = null;
        Umbrella.Instance.Ads.ShowRewardAd("reward_skip", r => result = r);
        // The one-second run lets the ad start, and pressing Close then ends it early, which
        // should report Skipped and clear AdStarted.
        Host.Run(1f);
        Host.PressGuiButton("Close");
        Assert.True(Host.RunUntil(() => result != null, 10f));
        Assert.Equal(AdsManager.VideoResult.Skipped, result);
        Assert.False(Ads().AdStarted);
    }

    [Fact]
    public void InterstitialGoesToTheJavaSideAndAlwaysCallsBack()
    {
        Boot();
        // The Java-side call is only visible as console output, so Console.Out is captured; it is
        // restored in finally so that a throw cannot leave the test runner's console redirected.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        bool finished = false;

        Console.SetOut(log);
        try
        {
            Umbrella.Instance.Ads.ShowInterstitialAd("interstitial_retry", () => finished = true);
        }
        finally
        {
            Console.SetOut(console);
        }

        // No host frames run between the call and this check, so the callback must run
        // synchronously.
        Assert.True(finished);
        Assert.Contains("showPosAds(intervalmainmenu, TryToShowInterstitial-location:interstitial_retry)", log.ToString());
    }

    [Fact]
    public void APurchaseStartedWhileOneIsInProgressLeavesTheFirstCallersCallback()
    {
        Boot();
        PurchaseResult first = PurchaseResult.NONE;
        PurchaseResult second = PurchaseResult.NONE;

        Umbrella.Instance.Market.BuyNoAds((product, result) => first = result);
        Umbrella.Instance.Market.BuyNoAds((product, result) => second = result);
        Host.Run(1f);

        // The account is unpaid, so the first caller gets ERROR, while the second caller's
        // callback never runs and stays NONE after a full second.
        Assert.Equal(PurchaseResult.ERROR, first);
        Assert.Equal(PurchaseResult.NONE, second);
    }

    [Fact]
    public void JniSdkObjectHelpersWorkOnTheSceneObjects()
    {
        // There is no Boot here; the helpers work on plain GameObjects built below.
        Host.Reset(m_save);
        GameObject canvas = new GameObject("Canvas");
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(canvas.transform);
        GameObject title = new GameObject("Title");
        title.transform.SetParent(panel.transform);
        Text text = title.AddComponent<Text>();

        Assert.Equal("/Canvas/Panel/Title", JniSdk.GetGameObjectPath(title));
        // The Lite path is relative to the given root: it leaves out the canvas name but keeps a
        // leading slash.
        Assert.Equal("/Panel/Title", JniSdk.GetGameObjectPathLite(title, canvas));

        JniSdk.ModifyUILabelText(canvas.transform, "Panel/Title", "Level 3");
        Assert.Equal("Level 3", text.text);

        JniSdk.HideObj(canvas.transform, "Panel");
        Assert.False(panel.activeSelf);
    }
}
