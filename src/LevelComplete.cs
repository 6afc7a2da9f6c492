/*
 * Shows the level-win panel and pays out the level gem reward. PlayLevelCompleteAnimation uses a
 * counter kept through Ellavio to choose between a plain claim and a video offer, then plays the
 * intro. Gems are then paid by the auto-award animation callback, the claim button or a completed
 * reward ad. ClaimReward pays once and, after WAIT_TIME, runs the callback stored by
 * PlayLevelCompleteAnimation, so that method must run before any claim path.
 */
using System.Collections;
using DradaVia;
using DradaVia.UI;
using MelneZo;
using MelneZo.GameSettings;
using UnityEngine;
using UnityEngine.UI;

public class LevelComplete : MonoBehaviour
{
    private const float WAIT_TIME       = 1f;
    /// <summary>
    /// Applied when the reward ad completes; the claim label's hard-coded " x5" shows the same
    /// number.
    /// </summary>
    private const int VIDEO_MULTIPLIER  = 5;

    private const string AD_LOCATION    = "reward_level_complete";
    private const string ANIM_EMPTY     = "Empty";
    private const string ANIM_YOUWIN    = "YouWin";
    private const string ANIM_YOUWININTRO   = "YouWinIntro";
    private const string ANIM_YOUWINOUTRO   = "YouWinOutro";

    [SerializeField]
    private UIAnimator m_animator;

    [SerializeField]
    private Text       m_gemsWon;
    [SerializeField]
    private ParticleSystem m_gemsEffect;

    [SerializeField]
    private Button     m_claim;
    [SerializeField]
    private Text       m_claimText;
    [SerializeField]
    private Image      m_videoIcon;
    [SerializeField]
    private Button     m_noThanks;
    
    private System.Action m_callback;
    private bool       m_videoOffered;
    /// <summary>
    /// Makes ClaimReward pay only once, even if the auto-award callback, the button and the ad
    /// success all fire.
    /// </summary>
    private bool       m_rewardClaimed;

    public void PlayLevelCompleteAnimation(System.Action callback)
    {
        GameSettings gameSettings = Ellavio.GetGameSettings();
        GameSettings.GemSettings gemSettings = gameSettings.gemSettings;

        m_claim.gameObject.SetActive(!gameSettings.gemSettings.autoAwardGems);

        if (gemSettings.gemsEnabled)
        {
            // Counts levels since the last video offer. With levelsBeforeGemMultiplier 3, the
            // stored value goes 1, then 2; the third level reaches 3, gets the offer and writes
            // back 0.
            int levelsWithoutGems = Ellavio.GetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", 0);

            levelsWithoutGems++;

            m_gemsWon.text = "+" + gemSettings.levelCompleteGems;

            if (levelsWithoutGems >= gemSettings.levelsBeforeGemMultiplier)
            {
                // The offer turns the claim button on even under autoAwardGems, so the player can
                // choose the ad.
                m_claim.gameObject.SetActive(true);
                m_claimText.text  = Ellavio.GetLocalisedText("Gems.Claim") + " x5";
                
                m_videoOffered = true;
                
                StartCoroutine(DisplayNoThanks());

                levelsWithoutGems = 0;
            }
            else
            {
                m_claimText.text   = Ellavio.GetLocalisedText("Gems.Claim");
                m_videoIcon.gameObject.SetActive(false);
            }

            Ellavio.SetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", levelsWithoutGems);

            m_claim.interactable = true;

            // Auto-award pays the base gems when the intro ends, but only when no video was
            // offered; an offer always waits for the player.
            if(gameSettings.gemSettings.autoAwardGems && !m_videoOffered)
            {
                m_animator.PlayAnimation(ANIM_YOUWININTRO, OnClaimPressed);
            }
            else
            {
                m_animator.PlayAnimation(ANIM_YOUWININTRO);
            }
            // When gems are disabled, this is not stored and the YouWin animation is given the
            // callback directly.
            m_callback = callback;
        }
        else
        {
            m_animator.PlayAnimation(ANIM_YOUWIN, callback);
        }
    }

    public void OnVideoPressed()
    {
        if (m_videoOffered)
        {
            m_claim.gameObject.SetActive(false);

            // The claim button is hidden while the ad plays. Success pays VIDEO_MULTIPLIER times
            // the base, so 20 gems become 100; the other callback shows no-thanks and the claim
            // button again.
            Ellavio.ShowRewardAd(AD_LOCATION, () => ClaimReward(VIDEO_MULTIPLIER), () =>
            {
                m_noThanks.gameObject.SetActive   (true);
                m_claim.gameObject.SetActive      (true);
                m_claim.interactable              = true;
            });
        }
        else
        {
            OnClaimPressed();
        }
    }

    public void OnClaimPressed()
    {
        ClaimReward();
    }
    
    private void ClaimReward(int multiplier = 1)
    {
        if (!m_rewardClaimed)
        {
            GameSettings gameSettings        = Ellavio.GetGameSettings();
            m_rewardClaimed             = true;
            m_claim.interactable        = false;

            m_gemsEffect.gameObject.SetActive(true);

            int gemsWon = gameSettings.gemSettings.levelCompleteGems * multiplier;
            GemManager.Instance.AddGems(gemsWon);
            m_gemsWon.text              = "+" + gemsWon;
            
            Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Gems);

            StartCoroutine(DelayedCallback());
        }
    }
    
    private IEnumerator DelayedCallback()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        
        m_callback?.Invoke();
    }

    private IEnumerator DisplayNoThanks()
    {
        GameSettings gameSettings = Ellavio.GetGameSettings();

        // The setting is in milliseconds, so 1500 becomes a 1.5 second wait.
        yield return new WaitForSeconds(gameSettings.gemSettings.timeBeforeGemNoThanks / 1000f);

        m_noThanks.gameObject.SetActive(true);
    }
}
