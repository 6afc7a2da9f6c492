/*
 * Shows one pip per level of the current world and fills the pips for levels before the current
 * one. The last pip uses the boss animations. A pip notification fills the next pip and advances
 * the index. A level reset rebuilds the fill state only when the onLoseResetWorld setting is on.
 * Event subscriptions made in Awake are removed in OnDestroy.
 */
using DradaVia;
using DradaVia.UI;
using PrilaLia;
using UnityEngine;

public class PipContainer : MonoBehaviour
{
    const string ANIM_EMPY = "Empy";
    const string ANIM_FILL = "Fill";
    const string ANIM_BOSSEMPTY = "BossEmpty";
    const string ANIM_BOSSFILL = "BossFill";

    [SerializeField]
    GameObject m_pipModel = null;

    GameObject[] m_pips;

    /// <summary>
    /// Index of the next pip to fill; every pip below it is shown as filled.
    /// </summary>
    int m_pipIndex = 0;

    void Awake()
    {
        int count = LevelManager.Instance.GetCurrentWorldLevelCount();
        m_pips = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            m_pips[i] = Instantiate(m_pipModel, transform);
        }

        // Example: on level 2 of a 5-level world, pips 0 and 1 play Fill, pips 2 and 3 play Empy,
        // and pip 4 plays BossEmpty.
        m_pipIndex = LevelManager.Instance.Level;

        for (int i = 0; i < m_pips.Length; i++)
        {
            bool isFilled = i < m_pipIndex;
            bool isFinal = i == m_pips.Length - 1;
            m_pips[i].GetComponent <UIAnimator>().PlayAnimation(isFilled ? (isFinal ? ANIM_BOSSFILL : ANIM_FILL) : (isFinal ? ANIM_BOSSEMPTY : ANIM_EMPY), null);
        }

        GameplayEvents.PipNotification += GameplayEvents_PipNotification;
        GameplayEvents.ResetLevelEvent += GameplayEvents_ResetLevelEvent;
    }

    private void OnDestroy()
    {
        GameplayEvents.PipNotification -= GameplayEvents_PipNotification;
        GameplayEvents.ResetLevelEvent -= GameplayEvents_ResetLevelEvent;
    }

    private void GameplayEvents_PipNotification()
    {
        // Fills the pip at the current index, using BossFill when it is the last pip.
        m_pips[m_pipIndex].GetComponent<UIAnimator>().PlayAnimation(m_pipIndex == m_pips.Length - 1 ? ANIM_BOSSFILL : ANIM_FILL, null);
        // The Draw sound plays only for ordinary pips; the final pip fills without it.
        if (m_pipIndex != m_pips.Length - 1)
        {
            Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Draw);
        }
        m_pipIndex++;
    }

    private void GameplayEvents_ResetLevelEvent()
    {
        // When this setting is off, the pips keep their current state after a loss.
        bool shouldReset = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.onLoseResetWorld;
        if (shouldReset)
        {
            m_pipIndex = LevelManager.Instance.Level;
            for (int i = 0; i < m_pips.Length; i++)
            {
                bool isFilled = i < m_pipIndex;
                bool isFinal = i == m_pips.Length - 1;
                m_pips[i].GetComponent<UIAnimator>().PlayAnimation(isFilled ? (isFinal ? ANIM_BOSSFILL : ANIM_FILL) : (isFinal ? ANIM_BOSSEMPTY : ANIM_EMPY), null);
            }
        }
    }
}
