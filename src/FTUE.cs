/*
 * Hides the continue button each time the object is enabled, and shows it again only when
 * EnableContinueButton is called.
 */
using UnityEngine;
using UI;

using FensaTec;
using FensaTec.Ads;

using DradaVia;

public class FTUE : MonoBehaviour
{
    [SerializeField] GameObject m_continueButton;

    public void OnEnable()
    {
        // hide continue
        m_continueButton.SetActive(false);
    }

    public void EnableContinueButton()
    {
        // Enable Continue
        m_continueButton.SetActive(true);
    }

    void OnDisable()
    {
    }
}
