/*
 * Tracks the running score for the current placement, plus two best scores per placement: one
 * saved in PlayerPrefs under "bestScore" followed by the placement name, and one kept only in
 * memory for the session. Callers add or set the score during a run, then call UpdateScores to
 * fold it into both bests and reset it. Switching placement reloads both bests.
 */
using DradaVia.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrilaLia
{
    public class ScoreManager : MonoSingleton<ScoreManager>
    {
        public static Action<int> ScoreChanged;
        public static Action PlacementChanged;
        private const string BEST_SCORE = "bestScore";
        private const string DEFAULT = "Detaulf";

        private int m_score = 0;
        private int m_bestScore = 0;
        private string m_scorePlacement = DEFAULT;
        private int m_bestSessionScore = 0;
        /// <summary>
        /// Session bests per placement, never written to PlayerPrefs.
        /// </summary>
        private Dictionary<string, int> m_sessionScoreSave = new Dictionary<string, int>();

        public int Score => m_score;
        public int BestScore => m_bestScore;
        public int BestSessionScore => m_bestSessionScore;

        public static void SendScoreChangedEvent(int newValue)
        {
            if (ScoreChanged != null)
            {
                ScoreChanged(newValue);
            }
        }

        public static void SendPlacementChangedChangedEvent()
        {
            if (PlacementChanged != null)
            {
                PlacementChanged();
            }
        }

        protected override void Init()
        {
            this.InternalInit();
        }

        void InternalInit()
        {
            m_score = 0;
            // Falls back to 0 when the placement has no session best yet.
            m_bestSessionScore = m_sessionScoreSave.ContainsKey(m_scorePlacement) ? m_sessionScoreSave[m_scorePlacement] : 0;
            m_bestScore = PlayerPrefs.GetInt(BEST_SCORE + m_scorePlacement, 0);
        }

        /// <summary>
        /// Also zeroes the current score; passing the current placement does nothing and fires no
        /// event.
        /// </summary>
        public void ChangePlacement(string newPlacement)
        {
            if (m_scorePlacement != newPlacement)
            {
                m_scorePlacement = newPlacement;
                this.InternalInit();
                SendPlacementChangedChangedEvent();
            }
        }

        /// <summary>
        /// Fires ScoreChanged on every call, even when adding 0.
        /// </summary>
        public void AddScore(int addScore)
        {
            m_score += addScore;

            SendScoreChangedEvent(m_score);
        }

        public void SetScore(int newScore)
        {
            if (newScore != m_score)
            {
                m_score = newScore;

                SendScoreChangedEvent(m_score);
            }
        }

        /// <summary>
        /// Example: best 120, session best 80 and score 100 leave the best at 120, set the session
        /// best to 100 and reset the score to 0; the reset raises no ScoreChanged.
        /// </summary>
        public void UpdateScores()
        {
            if (m_score > m_bestScore)
            {
                m_bestScore = m_score;

                PlayerPrefs.SetInt(BEST_SCORE + m_scorePlacement, m_bestScore);
            }

            if (m_score > m_bestSessionScore)
            {
                m_bestSessionScore = m_score;
                if (m_sessionScoreSave.ContainsKey(m_scorePlacement))
                {
                    m_sessionScoreSave[m_scorePlacement] = m_score;
                }
                else
                {
                    m_sessionScoreSave.Add(m_scorePlacement, m_score);
                }
            }

            m_score = 0;
        }

        public int GetBestScore(string placement = null)
        {
            // The current placement's best is already cached; other placements are read from
            // PlayerPrefs, defaulting to 0.
            if (placement == null || m_scorePlacement == placement)
            {
                return m_bestScore;
            }

            return PlayerPrefs.GetInt(BEST_SCORE + placement, 0);
        }
    }
}
