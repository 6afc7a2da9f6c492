/*
 * Provides a process-wide, static publish/subscribe hub for gameplay signals. Each event is paired
 * with a Send method that raises it only when at least one handler is attached, so senders never
 * need to check for listeners. Senders and listeners share no state beyond these static events.
 * Because the events are static, a handler stays attached across scene loads until it is removed.
 */
using UnityEngine;

public class GameplayEvents : MonoBehaviour
{
    /// <summary>
    /// Delegate signatures shared by the events below; the bool form carries one flag to every
    /// handler.
    /// </summary>
    public delegate void BasicDelegate ();
    public delegate void BoolDelegate (bool boolean);
    public delegate void LongDelegate (long longInteger);
    public delegate void FloatDelegate (float floatValue);
    public delegate void IntDelegate (int integer);

    /// <summary>
    /// Handlers are added and removed with += and -= from any class, but only this class can raise
    /// the event, through its Send method.
    /// </summary>
    public static event BasicDelegate ShootEvent;

    public static void SendShootEvent ()
    {
        // Raising a null event would throw NullReferenceException, so with no subscribers the call
        // does nothing. Handlers run synchronously in the order they were added, and an exception
        // in one stops the later ones.
        if (ShootEvent != null) {
            ShootEvent ();
        }
    }

    public static event BasicDelegate ResetLevelEvent;

    public static void SendResetLevelEvent ()
    {
        if (ResetLevelEvent != null) {
            ResetLevelEvent ();
        }
    }

    /// <summary>
    /// This has its own Send method, so its handlers run after the reset handlers only when a
    /// caller invokes SendResetLevelEvent first and then SendPostResetLevelEvent.
    /// </summary>
    public static event BasicDelegate PostResetLevelEvent;

    public static void SendPostResetLevelEvent ()
    {
        if (PostResetLevelEvent != null) {
            PostResetLevelEvent ();
        }
    }

    public static event BasicDelegate WorldCompleteEvent;

    public static void SendWorldCompleteEvent ()
    {
        if (WorldCompleteEvent != null) {
            WorldCompleteEvent ();
        }
    }

    public static event BasicDelegate BossKilledEvent;

    public static void SendBossKilledEvent ()
    {
        if (BossKilledEvent != null) {
            BossKilledEvent ();
        }
    }

    public static event BasicDelegate LevelFailedEvent;

    public static void SendLevelFailedEvent ()
    {
        if (LevelFailedEvent != null) {
            LevelFailedEvent ();
        }
    }

    public static event BasicDelegate BossLevelEvent;

    public static void SendBossLevelEvent ()
    {
        if (BossLevelEvent != null) {
            BossLevelEvent ();
        }
    }

    public static event BasicDelegate InputOverridePopup;

    public static void SendInputOverridePopupEvent ()
    {
        if (InputOverridePopup != null) {
            InputOverridePopup ();
        }
    }

    public static event BasicDelegate PipNotification;
    public static void SendPipNotificationEvent ()
    {
        if (PipNotification != null) {
            PipNotification ();
        }
    }

    public static event BasicDelegate FinishedLoading;

    public static void SendFinishedLoadingLevelEvent ()
    {
        if (FinishedLoading != null) {
            FinishedLoading ();
        }
    }

    public static event BoolDelegate AimingPerson;

    /// <summary>
    /// The aiming flag reaches every handler unchanged; with no handlers it is dropped.
    /// </summary>
    public static void SendAimingPersonEvent (bool aiming)
    {
        if (AimingPerson != null) {
            AimingPerson (aiming);
        }
    }

    public static event BasicDelegate LevelTransitionFinished;

    public static void SendLevelTransitionFinishedEvent ()
    {
        if (LevelTransitionFinished != null) {
            LevelTransitionFinished ();
        }
    }

    public static event BasicDelegate DefeatEverybody;

    public static void SendDefeatEverybodyEvent ()
    {
        if (DefeatEverybody != null) {
            DefeatEverybody ();
        }
    }

    public static event BoolDelegate ShowFTUEHand;

    public static void SendShowFTUEHand (bool ftueShow)
    {
        if (ShowFTUEHand != null) {
            ShowFTUEHand (ftueShow);
        }
    }

    public static event BasicDelegate ShowNewCosmetic;

    public static void SendShowNewCosmetic ()
    {
        if (ShowNewCosmetic != null) {
            ShowNewCosmetic ();
        }
    }

    /// <summary>
    /// Carries no value, so handlers must read the current gem amount from wherever it is stored.
    /// </summary>
    public static event BasicDelegate GemValueChanged;

    public static void SendGemValueChangedEvent ()
    {
        if (GemValueChanged != null) {
            GemValueChanged ();
        }
    }

    public static event BasicDelegate FTUEClosed;

    public static void SendFTUEClosed ()
    {
        if (FTUEClosed != null) {
            FTUEClosed ();
        }
    }

    public static event BasicDelegate VIPItemEquipped;

    public static void SendVIPItemEquipped ()
    {
        if (VIPItemEquipped != null) {
            VIPItemEquipped ();
        }
    }

    public static event BasicDelegate LevelComplete;

    public static void SendLevelCompleteEvent ()
    {
        if (LevelComplete != null) {
            LevelComplete ();
        }
    }

    public static event BasicDelegate GameOver;

    public static void SendGameOverEvent ()
    {
        if (GameOver != null) {
            GameOver ();
        }
    }

    /// <summary>
    /// The event name and its Send method name differ (RestartedGame vs SendRestartGameEvent), so
    /// search for both when tracing uses.
    /// </summary>
    public static event BasicDelegate RestartedGame;
    public static void SendRestartGameEvent ()
    {
        if (RestartedGame != null) {
            RestartedGame ();
        }
    }

    public static event BasicDelegate GameStarted;
    public static void SendGameStartedEvent ()
    {
        if (GameStarted != null) {
            GameStarted ();
        }
    }
}
