/*
 * Keeps a static list of RankedPlayer components ordered by score and tells listeners when that
 * order may have changed. Players register and deregister themselves, and a score change only sets
 * a flag. LateUpdate then sorts once and fires RankingChanged, so several changes in one frame
 * cost one sort and one event.
 */
using System.Collections.Generic;
using UnityEngine;
using DradaVia.Utils;

namespace PrilaLia
{
    public class Ranking : MonoSingleton<Ranking>
    {

        // -----------------------------------------------
        // EVENTs
        // -----------------------------------------------
        public delegate void BasicDelegate();

        public static BasicDelegate RankingChanged;

        /// <summary>
        /// Invoking a null delegate throws, so the event is sent only when at least one listener is
        /// subscribed.
        /// </summary>
        public static void SendRankingChangedEvent() {
            if (RankingChanged != null) {
                RankingChanged();
            }
        }
        // -----------------------------------------------

        // -----------------------------------------------
        // GETTERs/SETTERs
        // -----------------------------------------------
        public static List<RankedPlayer> RankedPlayers {
            get {
                // Returns the live list, not a copy, so changes made through it alter the ranking
                // itself.
                return s_ranking;
            }
        }
        // -----------------------------------------------

        private static List<RankedPlayer> s_ranking = new List<RankedPlayer>();

        private bool m_scoreChanged = false;

        protected override void Init()
        {

        }

        public static void RegisterElement(RankedPlayer rankedElement) {
            if (!s_ranking.Contains(rankedElement)) {
                s_ranking.Add(rankedElement);
                // A new entry is out of order until sorted, so registering it flags a re-sort.
                Ranking.ScoreChanged();
            }
        }

        public static void DeregisterElement(RankedPlayer rankedElement) {
            if (s_ranking.Contains(rankedElement)) {
                // Removing an entry leaves the others in order, so no re-sort or event is flagged.
                s_ranking.Remove(rankedElement);
            }
        }

        public static void Clear() {
            s_ranking.Clear();
        }

        public static void ScoreChanged() {
            s_instance.m_scoreChanged = true;
        }

        private void LateUpdate()
        {
            if (m_scoreChanged) {
                s_ranking.Sort(Compare);
                Ranking.SendRankingChangedEvent();

                m_scoreChanged = false;
            }   
        }

        public int Compare(RankedPlayer x, RankedPlayer y)
        {
            // The arguments are swapped so that higher points sort first. With x at 10 and y at 7
            // this gives 7.CompareTo(10), a negative value, which places x ahead.
            int pointsComparison = y.Points.CompareTo(x.Points);
            if (pointsComparison==0) {
                if (x==y) return 0;  //Two instance of the same element are equal

                if (x.IsLocalPlayer) {
                    return -1;  //Keep the player first over elements with same points to avoid confusions
                } else  {
                    if(y.IsLocalPlayer) {
                        return 1;  //Keep the player first over elements with same points to avoid confusions
                    }
                }
                // The arguments are swapped here too, so equal scores fall in reverse name order.
                // With x named A and y named B this gives B.CompareTo(A), a positive value, which
                // places B first.
                return y.Name.CompareTo(x.Name);    //We don't want to see switches between bots with same score
            }
            return pointsComparison;
        }

    }   // class Ranking
}   // namespace PrilaLia
