/*
 * Tints any Image, Text or ParticleSystem on this object once, in Start, from the palette of the
 * current level plus an offset. Images and Text get the UI colour, and particles get the particle
 * start colour.
 */
using DradaVia.Utils;
using PrilaLia;
using UnityEngine;
using UnityEngine.UI;

public class UIRecolour : MonoBehaviour
{
    /// <summary>
    /// Added to the level before the palette lookup: with 1 on level 3, the level 4 palette is
    /// used.
    /// </summary>
    [SerializeField]
    int m_levelCorrection = 0;

    Image m_image;
    ParticleSystem m_particle;
    Text m_text;

    void Start()
    {
        m_image = GetComponent<Image>();
        m_particle = GetComponent<ParticleSystem>();
        m_text = GetComponent<Text>();
        if (m_image != null)
        {
            Color newColour = ProjectPaletteManager.Instance.GetUIColour(GameProgressManager.Level + m_levelCorrection);
            m_image.color = newColour;
        }
        if (m_text != null)
        {
            Color newColour = ProjectPaletteManager.Instance.GetUIColour(GameProgressManager.Level + m_levelCorrection);
            m_text.color = newColour;
        }
        if (m_particle != null)
        {
            Color newColour = ProjectPaletteManager.Instance.GetParticleColour(GameProgressManager.Level + m_levelCorrection);
            // MainModule is a struct handle, so setting startColor on the local copy changes the
            // system.
            ParticleSystem.MainModule main = m_particle.main;
            main.startColor = newColour;
        }
    }
}
