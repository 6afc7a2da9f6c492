/*
 * Applies the current level's palette once, in Start, according to the type chosen in the
 * inspector. Gunmen get an enemy, boss or player body material, and their guns' aim lines get the
 * same material. Floors get a tint, and vignette Images get a colour.
 */
using DradaVia.Utils;
using PrilaLia;
using UnityEngine;
using UnityEngine.UI;

public class Recolour : MonoBehaviour
{
    public enum Type
    {
        Enemies,
        Floor,
        Vignette,
    }

    [SerializeField]
    Type m_recolourType = Type.Enemies;

    Gunman m_gunman;

    Renderer m_renderer;

    void Start()
    {
        // Either component may be missing; the Enemies and Floor paths check for null before use.
        m_gunman = GetComponent<Gunman>();
        m_renderer = GetComponent<Renderer>();

        switch (m_recolourType)
        {
            case Type.Enemies:
                RecolourStickman();
                break;
            case Type.Floor:
                RecolourFloor();
                break;
            case Type.Vignette:
                RecolourVignette();
                break;
        }
    }

    void RecolourStickman()
    {
        if (m_gunman)
        {
            // Enemy non-boss gets the enemy material, an enemy boss gets the boss material, and
            // any non-enemy gets the player material.
            if (m_gunman.IsEnemy)
            {
                if (!m_gunman.IsBoss)
                {
                    m_gunman.Body.material = ProjectPaletteManager.Instance.GetEnemyColour(GameProgressManager.Level);
                    // The material is fetched once and shared by every aim line on this gunman.
                    var material = ProjectPaletteManager.Instance.GetEnemyColour(GameProgressManager.Level);
                    foreach (Gun gun in m_gunman.Guns)
                    {
                        gun.GetAimLine.material = material;
                    }
                }
                else
                {
                    m_gunman.Body.material = ProjectPaletteManager.Instance.GetBossColour(GameProgressManager.Level);
                    var material = ProjectPaletteManager.Instance.GetBossColour(GameProgressManager.Level);
                    foreach (Gun gun in m_gunman.Guns)
                    {
                        gun.GetAimLine.material = material;
                    }
                }
            }
            else
            {
                m_gunman.Body.material = ProjectPaletteManager.Instance.GetPlayerColour(GameProgressManager.Level);
                foreach (var gun in m_gunman.Guns)
                {
                    var line = gun.GetAimLine;
                    // The player path skips guns that have no aim line.
                    if (line)
                    {
                        line.material = ProjectPaletteManager.Instance.GetPlayerColour(GameProgressManager.Level);
                    }
                }
            }
        }
    }

    void RecolourFloor()
    {
        // The renderer must exist and its object must be tagged "Floor"; otherwise nothing
        // changes.
        if (m_renderer && m_renderer.gameObject.CompareTag("Floor"))
        {
            // Reading renderer.material gives this renderer its own material instance, so the
            // shared asset keeps its colour.
            m_renderer.material.SetColor("_Color", ProjectPaletteManager.Instance.GetFloorColour(GameProgressManager.Level));
        }
    }

    void RecolourVignette()
    {
        // Expects an Image on the same object.
        Image image = GetComponent<Image>();
        image.color = ProjectPaletteManager.Instance.GetVignetteColour(GameProgressManager.Level);

    }
}
