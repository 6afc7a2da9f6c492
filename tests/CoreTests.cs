/*
 * The framework's core through the booted game and the server stand-in: saved values across a
 * restart, a popup's close callback, the end of an animation state, and the use stats.
 */
using System.Collections.Generic;
using DradaVia;
using DradaVia.Stats;
using DradaVia.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests boot through TestGame's StartGame and Restart, and the first test expects values set
/// before Restart to read back after it.
/// </summary>
public class CoreTests : TestGame
{
    [Fact]
    public void SavedValuesSurviveARestart()
    {
        StartGame();
        Umbrella.CoreAccess core = Umbrella.Instance.Core;
        core.SetInt("GEMS", 12);
        core.SetInt("repeat_shown_count", 3, storageKey: "offer_a");
        core.SetBool("banner_first", true, "Banner");
        core.SetList("UNLOCKED_ITEMS", new List<string> { "pistol", "laser" });
        core.SetInt("CrossPromotionLocDayBanner", 40);

        Restart();

        core = Umbrella.Instance.Core;
        // GEMS was set through the core and is read through Ellavio, so both are expected to reach
        // the same saved value.
        Assert.Equal(12, Ellavio.GetInt("GEMS"));
        // Under another storage key the same name reads as the default 0, so each storage key
        // keeps its own values.
        Assert.Equal(3, core.GetInt("repeat_shown_count", 0, storageKey: "offer_a"));
        Assert.Equal(0, core.GetInt("repeat_shown_count", 0, storageKey: "offer_b"));
        // The bool from SetBool reads back through GetInt as 1, and a default of -1 would show it
        // missing.
        Assert.Equal(1, core.GetInt("banner_first", -1, "Banner"));
        Assert.Equal(new List<string> { "pistol", "laser" }, core.GetList<string>("UNLOCKED_ITEMS"));
        Assert.Equal(40, core.GetInt("CrossPromotionLocDayBanner", -1));
    }

    [Fact]
    public void APopupCallsBackOnClose()
    {
        StartGame();
        bool closed = false;
        PopUpInfo popup = PopUpBase.ShowPopup<PopUpInfo>("Prefabs/Popups/PopUpInfo", () => closed = true);
        popup.Init("Body");
        Host.Frame();
        Assert.True(PopUpBase.IsTherePopupActive());

        popup.Close();
        Host.Frame();

        Assert.True(closed);
        // A destroyed popup compares equal to null through the == of UnityEngine.Object, which
        // this assertion relies on.
        Assert.True(popup == null);
    }

    private class AnimationEvents : MonoBehaviour
    {
        public int halfWay;

        public void AnimEventHalfWay()
        {
            halfWay++;
        }
    }

    [Fact]
    public void UIAnimatorCallsBackAtTheEndOfAState()
    {
        Host.Reset(m_save);
        // The clip In lasts one second and calls AnimEventHalfWay, the method of the class above,
        // at 0.5 seconds.
        Host.RegisterClip("In", 1f, (0.5f, "AnimEventHalfWay"));
        GameObject go = new GameObject("Animated");
        go.AddComponent<Animator>();
        AnimationEvents events = go.AddComponent<AnimationEvents>();
        UIAnimator animator = go.AddComponent<UIAnimator>();
        int ended = 0;

        animator.PlayAnimation("In", () => ended++);
        Host.Run(0.8f);
        // At 0.8 seconds the event at 0.5 has fired once and the clip has not ended. The next 0.4
        // seconds make 1.2, past its end, so the callback has run once.
        Assert.Equal(1, events.halfWay);
        Assert.Equal(0, ended);

        Host.Run(0.4f);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void UseStatsCountBootsAndSessions()
    {
        StartGame();
        UseStatsManager stats = Umbrella.Instance.Core.GetUseStats();
        Assert.Equal(1, stats.GetNumberOfBoots());
        Assert.Equal(1, stats.GetNumberOfSessions());

        // A short pause goes on with the session; a long one starts a new one.
        Host.Pause(true);
        Host.Frame(60f);
        Host.Pause(false);
        Assert.Equal(1, stats.GetNumberOfSessions());
        Host.Pause(true);
        Host.Frame(30 * 60f);
        Host.Pause(false);
        Assert.Equal(2, stats.GetNumberOfSessions());

        Restart();

        stats = Umbrella.Instance.Core.GetUseStats();
        Assert.Equal(2, stats.GetNumberOfBoots());
        // One session comes from the first boot, a second from the 30-minute pause and a third
        // from the restart, which is also the second boot.
        Assert.Equal(3, stats.GetNumberOfSessions());
    }
}
