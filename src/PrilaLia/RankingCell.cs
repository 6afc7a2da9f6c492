/*
 * Fills one leaderboard row from a player's name, points and zero-based position. It can tint the
 * background for the local player and colour the position text for the top three.
 */
using DradaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PrilaLia
{
    public class RankingCell : MonoBehaviour
    {
        /// <summary>
        /// Background image, tinted for the local player only when m_colorLocalPlayerDifferent is
        /// set.
        /// </summary>
        [SerializeField]
        Image m_renderer;

        [SerializeField]
        Text m_name;

        [SerializeField]
        Text m_points;

        [SerializeField]
        Text m_position;

        // Extras
        [SerializeField]
        bool m_colorLocalPlayerDifferent = false;

        [SerializeField]
        string m_pointsSuffix = "pts";

        [SerializeField]
        string m_pointsPrefix = "$";

        [SerializeField]
        Color m_otherColor = Color.black;

        [SerializeField]
        Color m_playerColor = Color.grey;

        [Header("Position colors")]

        [SerializeField]
        bool m_colorWinningPositions = true;

        [SerializeField]
        Color m_firstColor = Color.yellow;

        [SerializeField]
        Color m_secondColor = Color.grey;

        [SerializeField]
        Color m_thirdColor = Color.magenta;

        [SerializeField]
        Color m_normalColor = Color.black;

        /*
         * Public
         */
        public void Init(string name, int points, int position, bool isPlayer)
        {
            m_name.text = name;
            // The points text is optional; with the default prefix and suffix, 150 points shows as
            // "$150pts".
            if (m_points != null)
            {
                m_points.text = $"{m_pointsPrefix}{points}{m_pointsSuffix}";
            }

            // When this is off, the background colour is left as authored.
            if (m_colorLocalPlayerDifferent)
            {
                m_renderer.color = isPlayer ? m_playerColor : m_otherColor;
            }

            // Match the UI to use a base of 1
            m_position.text = (position + 1).ToString();
            // Positions 0, 1 and 2 get the first, second and third colours, and every other
            // position gets the normal colour; when this is off, the text colour is left
            // untouched.
            if (m_colorWinningPositions)
            {
                if (position == 0)
                {
                    m_position.color = m_firstColor;
                }
                else if (position == 1)
                {
                    m_position.color = m_secondColor;
                }
                else
                {
                    if (position == 2)
                    {
                        m_position.color = m_thirdColor;
                    }
                    else
                    {
                        m_position.color = m_normalColor;
                    }
                }
            }
        }
    }
}
