/*
 * Shows the stage-win panel and pays the stage gem reward. PlayStageWinAnimation stores the exit
 * callback and plays either the gem intro or a plain YouWin. Gems are then paid when the intro
 * ends under autoAwardGems, or by the claim button. OnClaimPressed waits WAIT_TIME before clearing
 * the panel and running the stored callback.
 */
using System.Collections;
using DradaVia;
using DradaVia.UI;
using DradaVia.Utils;
using MelneZo;
using MelneZo.GameSettings;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class StageComplete : MonoBehaviour
{
    private const float WAIT_TIME   = 1f;
    
    private const string ANIM_EMPTY = "Empty";
    private const string ANIM_YOUWIN = "YouWin";
    private const string ANIM_YOUWININTRO = "YouWinIntro";
    private const string ANIM_YOUWINOUTRO = "YouWinOutro";
    
    [SerializeField]
    private UIAnimator m_animator;

    [SerializeField]
    private Text       m_gemsWon;
    [SerializeField]
    private ParticleSystem m_gemsEffect;

    [SerializeField]
    private Button     m_claim;

    private System.Action TransitionExitCallback;

    private void Start()
    {
        GameSettings gameSettings                   = Ellavio.GetGameSettings();
        // The claim button shows only when gems are not auto-awarded; PlayStageWinAnimation
        // applies the same rule again on each win.
        m_claim.gameObject.SetActive(!gameSettings.gemSettings.autoAwardGems);
    }

    public void PlayStageWinAnimation(System.Action callback)
    {
        GameSettings gameSettings                   = Ellavio.GetGameSettings();
        GameSettings.GemSettings gemsSettings       = gameSettings.gemSettings;

        // A zero stageCompleteGems counts as no reward: 0 gems plays YouWin, which runs the
        // callback itself.
        bool giveReward = gemsSettings.gemsEnabled && gemsSettings.stageCompleteGems > 0;
        
        string animToPlay = giveReward ? ANIM_YOUWININTRO : ANIM_YOUWIN;

        m_gemsWon.text = "+" + gemsSettings.stageCompleteGems;

        m_claim.interactable = true;
        m_claim.gameObject.SetActive(!gameSettings.gemSettings.autoAwardGems);

        if (giveReward)
        {
            if (gameSettings.gemSettings.autoAwardGems)
            {
                m_animator.PlayAnimation(ANIM_YOUWININTRO, OnClaimPressed);
            }
            else
            {
                m_animator.PlayAnimation(ANIM_YOUWININTRO);
            }
        }
        else
        {
            m_animator.PlayAnimation(ANIM_YOUWIN, callback);
        }

        TransitionExitCallback = callback;
    }
    
    public void OnClaimPressed()
    {
        GameSettings gameSettings                   = Ellavio.GetGameSettings();
        // Hiding the claim button first stops a second tap from paying again.
        m_claim.gameObject.SetActive(false);

        m_gemsEffect.gameObject.SetActive(true);

        GemManager.Instance.AddGems(gameSettings.gemSettings.stageCompleteGems);

        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Gems);

        StartCoroutine(DelayedCallback());
    }
    
    private IEnumerator DelayedCallback()
    {
        yield return new WaitForSeconds(WAIT_TIME);

        // Clears the panel and stops the gem effect before control returns through the callback.
        m_animator.PlayAnimation(ANIM_EMPTY);

        m_gemsEffect.gameObject.SetActive(false);
        
        TransitionExitCallback?.Invoke();
    }
}
