/*
 * Holds a player's display name, score and local-player flag for the leaderboard. Each instance
 * adds itself to Ranking's static list in Awake and removes itself in OnDestroy. AddPoints and
 * SetPoints flag Ranking, which then re-sorts and notifies listeners once in its next LateUpdate.
 */
using UnityEngine;

namespace PrilaLia
{
    public class RankedPlayer : MonoBehaviour
    {

        private string m_name = string.Empty;
        private int m_points;
        private bool m_isLocalPlayer;

        // -----------------------------------------------
        // GETTERs/SETTERs
        // -----------------------------------------------
        public string Name {
            get {
                return m_name;
            }
        }

        public int Points {
            get {
                return m_points;
            }
        }

        public bool IsLocalPlayer {
            get {
                return m_isLocalPlayer;
            }
        }
        // -----------------------------------------------

        public void Init(string name, bool isLocalPlayer = false) {
            // Zeroes the score without flagging Ranking, so the list order only refreshes at the
            // next flagged change.
            this.m_name = name;
            this.m_isLocalPlayer = isLocalPlayer;
            this.m_points = 0;
        }

        public void ChangeName(string _name)
        {
            m_name = _name;
        }

        public string GetName()
        {
            return m_name;
        }

        public void Awake() {
            Ranking.RegisterElement(this);
        }

        public void OnDestroy() {
            Ranking.DeregisterElement(this);
        }

        public void AddPoints(int points) {
            this.m_points += points;

            Ranking.ScoreChanged();
        }

        public void SetPoints(int points)
        {
            this.m_points = points;

            Ranking.ScoreChanged();
        }

        /// <summary>
        /// Also zeroes the score without flagging Ranking. Unity calls a method with this name in
        /// the editor when the component is added or reset.
        /// </summary>
        public void Reset() {
            this.m_points = 0;
        }

    }   // class RankedPlayer
}   // namespace PrilaLia
