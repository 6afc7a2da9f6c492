/*
 * Sets up the home screen: a localised level label, boss portraits for the previous, current and
 * next worlds, and a start button shown after a short delay. A normal tap on the touch area, or
 * the start button, goes through StartGame. StartGame changes to the gameplay screen only when the
 * connection check passes. Start also asks for cross-promotion, the subscription popup and the
 * home special offer.
 */
using System.Collections;
using DradaVia;
using DradaVia.UI;
using DradaVia.Utils;
using PrilaLia;
using RaldaTix;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class StartScreen : UI.Screen
{
    [SerializeField] private MugShot    m_mugshotCenter;
    [SerializeField] private MugShot    m_mugshotLeft;
    [SerializeField] private MugShot    m_mugshotRight;
    [SerializeField] private Text       m_levelNumber;
    [SerializeField] private GameObject m_startButton;
    [SerializeField] private Transform  m_ambientContainer;

    private void Awake()
    {
        GameManager.Instance.GameState = GameStates.STATE_MENU;
        // Removed in OnDestroy, so the static input event stops reaching this screen once it is
        // gone.
        TouchArea.Input          += TouchArea_Input;

        m_levelNumber.text       = string.Format(DradaVia.Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"), LevelManager.Instance.DisplayWorld);

        StartCoroutine(DelayedStartButton());
    }

    private void OnDestroy()
    {
        TouchArea.Input          -= TouchArea_Input;
    }

    void Start()
    {
        int world = LevelManager.Instance.World;
        // The left portrait is hidden in the first world, which avoids a photo for world -1.
        m_mugshotLeft.gameObject.SetActive(world > 0);
        if (world > 0)
        {
            m_mugshotLeft.TakePhoto(world-1);
        }
        m_mugshotCenter.TakePhoto(world);
        m_mugshotRight.TakePhoto(world + 1);

        // On the first world the menu is skipped and play starts at once, if the connection check
        // passes.
        if (LevelManager.Instance.World == 0)
        {
            StartGame();
        }

        ///CROSS PROMOTION
        Umbrella.Instance.CrossPromotion.TryShowCrossPromotionAmbient(m_ambientContainer);
        
        Umbrella.Instance.Market.TryShowGameSubscriptionPopUp();
        Umbrella.Instance.Market.TryToShowSpecialOfferAtLocation("home", true);
    }

    private IEnumerator DelayedStartButton()
    {
        yield return new WaitForSeconds(0.1f);
        m_startButton.SetActive(true);
    }
    
    public void StartGame()
    {
        if (DradaVia.Umbrella.Instance.Core.CheckForConnectionToPlay())
        {
            GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN);
            GameplayEvents.SendGameStartedEvent();
        }
    }

    public void OnSettingsPressed()
    {
        PopUpSettings.ShowPopup<PopUpSettings>("Prefabs/Popups/PopUpSettings");
    }

    private void TouchArea_Input(TouchArea.PressType press)
    {
        if(press == TouchArea.PressType.NORMAL)
        {
            StartGame();
        }
    }
}
