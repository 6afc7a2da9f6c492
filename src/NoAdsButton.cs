/*
 * Drives the remove-ads button: it hides itself when no-ads is already owned, wiggles for
 * WIGGLE_TIME after each interstitial ad and starts the no-ads purchase on press. Handlers are
 * added in Awake and removed in OnDestroy, so the static ad and market events stop calling a
 * destroyed button.
 */
using System.Collections;
using FensaTec.Ads;
using DradaVia.UI;
using MelneZo;
using RaldaTix.Events;
using UnityEngine;

public class NoAdsButton : DradaVia.Utils.BaseBehaviour
{
    private const string SFX_CONFIRM = "AUDIO_SFX_CONFIRM";

    private const float WIGGLE_TIME = 3f;

    private const string ANIM_WIGGLE = "Wiggle";
    private const string ANIM_STATIC = "Static";

    [SerializeField]
    private UIAnimator m_animator;

    private void Awake()
    {
        AdEvents.InterstitialAdShown += HandleInterstitialAdShown;

        MarketEvents.ProductsFetched += HandleProductsFetched;
        MarketEvents.ProductPurchased += HandlePurchased;
    }

    private void Start()
    {
        var isSubscribed = DradaVia.Umbrella.Instance.Market.HasPurchasedNoAds();

        // Checked in Start, after Awake has subscribed, so later fetch or purchase events still
        // reach the handlers.
        gameObject.SetActive(!isSubscribed);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AdEvents.InterstitialAdShown -= HandleInterstitialAdShown;

        MarketEvents.ProductsFetched -= HandleProductsFetched;
        MarketEvents.ProductPurchased -= HandlePurchased;
    }

    private void HandleInterstitialAdShown(string obj)
    {
        m_animator.PlayAnimation(ANIM_WIGGLE);
        // Each interstitial starts its own timer; the static pose comes back WIGGLE_TIME seconds
        // after the ad is shown.
        StartCoroutine(StopWiggle());
    }

    private IEnumerator StopWiggle()
    {
        yield return new WaitForSeconds(WIGGLE_TIME);

        m_animator.PlayAnimation(ANIM_STATIC);
    }

    private void HandlePurchased()
    {
        ConfigButton();
    }

    public void OnNoAdsPurchasePress()
    {
        DradaVia.Umbrella.Instance.Audio.PlaySFX(DradaVia.Umbrella.Instance.Audio.AudioSoundList.ButtonPositive);

        // Any reachability other than NotReachable counts as online. An offline press shows the
        // info popup and skips both analytics and the purchase.
        bool isReachable = Application.internetReachability != NetworkReachability.NotReachable;

        if (!isReachable)
        {
            DradaVia.Umbrella.Instance.Core.ShowPopUpInfo();
            return;
        }

        DradaVia.Umbrella.Instance.Analytics.SendEvent("no_ads_pressed");

        DradaVia.Umbrella.Instance.Market.BuyNoAds((product, result) =>
        {
            ConfigButton();
        });
    }

    private void ConfigButton()
    {
        bool purchanedNoAds = DradaVia.Umbrella.Instance.Market.HasPurchasedNoAds();

        gameObject.SetActive(!purchanedNoAds);
    }

    private void HandleProductsFetched()
    {
        ConfigButton();
    }
}
