/*
 * Popup that presents a newly unlocked cosmetic. Config must run first, to store the cost, the
 * close callback and the preview scene and to fill the name and image. Start plays the intro
 * animation. Animation events then slow time, play sounds, count the gem cost down while spending
 * it, and restore time. When the animation ends, the popup closes. OnDestroy calls back and
 * removes the preview scene.
 */
using DradaVia;
using DradaVia.UI;
using PrilaLia;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpEffectUnlock : PopUpBase
{
    public const string PREFAB_NAME = "Prefabs/Popups/PopUpEffectUnlock";

    const string ANIM_NEWEFFECTIN = "NewEffectIn";

    const float COUNT_DOWN_VALUE_DELAY = 0.5f;
    const float SLOW_TIME_DOWN = 0.4f;

    [SerializeField]
    CountDownValue m_coundDownValue = null;

    [SerializeField]
    Text m_cosmeticName = null;
    [SerializeField]
    Image m_cosmeticDisplayImage = null;

    UIAnimator m_anim;

    GameObject m_newUnlockScene;

    int m_cost = 0;

    Action m_closedCallBack;

    void Start()
    {
        m_anim = GetComponent<UIAnimator>();
        if (m_anim)
        {
            // Closing depends on this callback, so without a UIAnimator the popup stays open.
            m_anim.PlayAnimation(ANIM_NEWEFFECTIN, OnAnimFinished);
        }
    }

    void OnAnimFinished()
    {
        Close();
    }

    //Anim Event
    public void AnimEventSendShootEvent()
    {
        // Time runs at 0.4 speed until AnimEventSpeedTimeUp sets it back to 1.
        Time.timeScale = SLOW_TIME_DOWN;
        GameplayEvents.SendShowNewCosmetic();
    }

    public void AnimEventSFX()
    {
        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.NewUnlock);
    }

    public void AnimEventCountdown()
    {
        m_coundDownValue.Countdown();
        // Spends the cost stored by Config, which is 0 if Config never ran.
        GemManager.Instance.SpendGems(m_cost);
        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Gems);
    }

    public void AnimEventSpeedTimeUp()
    {
        Time.timeScale = 1.0f;
    }

    public void Config(GameObject newUnlockScene, int cost, string localisationString, Action closedCallback, Sprite sprite)
    {
        m_closedCallBack = closedCallback;
        m_newUnlockScene = newUnlockScene;
        m_cost = cost;
        // The counter runs from the cost down to 0, using the 0.5 delay.
        m_coundDownValue.Config(cost, 0, null, COUNT_DOWN_VALUE_DELAY);
        m_cosmeticName.text = Umbrella.Instance.Localisation.GetLocalisedString(localisationString);
        m_cosmeticDisplayImage.sprite = sprite;
    }

    protected override void OnDestroy()
    {
        // The callback runs before base cleanup and before the preview scene is destroyed.
        m_closedCallBack?.Invoke();

        base.OnDestroy();

        if (m_newUnlockScene)
        {
            Destroy(m_newUnlockScene);
        }
    }
}
