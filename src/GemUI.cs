/*
 * Shows the player's gem total as text. When GemManager's count rises, the display counts up over
 * about GEM_ANIM_LENGTH seconds; when it falls, it jumps straight to the new total. The change
 * event sets a target and a per-second rate, and Update steps the displayed value toward it each
 * frame.
 */
using DradaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GemUI : MonoBehaviour
{
    private const float GEM_ANIM_LENGTH = 1.8f; //This is the legth of the animation in the animator
        
    [SerializeField] private Text m_text;

    private float m_currentValue;
    private float m_increaseScale;
    private int m_increaseValueTarget;
    private bool m_increase;
        
    private void Awake()
    {
        GameplayEvents.GemValueChanged += GameplayEvents_GemValueChanged;
    }

    private void OnDestroy()
    {
        GameplayEvents.GemValueChanged -= GameplayEvents_GemValueChanged;
    }

    /// <summary>
    /// Going from 100 to 190 gems gives a rate of 90 / 1.8 = 50 gems per second, so the count-up
    /// takes about 1.8 seconds. A drop clears m_increase, and Update snaps to the target.
    /// </summary>
    private void GameplayEvents_GemValueChanged()
    {
        if (m_currentValue < GemManager.Instance.gems)
        {
            m_increase = true;
        }
        else
        {
            m_increase = false;
        }

        m_increaseValueTarget = GemManager.Instance.gems;

        float amount = m_increaseValueTarget - m_currentValue;

        m_increaseScale = amount/GEM_ANIM_LENGTH;
    }
        
    void Start()
    {
        var gameSettings = Ellavio.GetGameSettings();

        // Hidden when gems are disabled; an inactive object gets no Update calls.
        gameObject.SetActive(gameSettings.gemSettings.gemsEnabled);

        SetText(GemManager.Instance.gems);
        m_currentValue = m_increaseValueTarget = GemManager.Instance.gems;
    }

    private void Update()
    {
        if (m_increase)
        {
            if (m_increaseValueTarget > m_currentValue)
            {
                m_currentValue += (m_increaseScale * Time.deltaTime);
                SetText(m_currentValue);
            }
            else
            {
                // Once the target is reached, any overshoot is replaced by the exact target.
                m_increase = false;
                SetText(m_increaseValueTarget);
            }
        }
        else
        {
            m_currentValue = m_increaseValueTarget;
            SetText(m_increaseValueTarget);                
        }
    }

    private void SetText(float value)
    {
        // Rounded and grouped, so 1234.6 shows as "1,235" in a culture that uses commas.
        m_text.text = Mathf.Round(value).ToString("#,##0");
    }
}
