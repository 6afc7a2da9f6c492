/*
 * Builds the leaderboard once on start, adding one RankingCell per ranked player under a vertical
 * layout so the rows stack in rank order.
 */
using DradaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PrilaLia
{
    public class RankingWidget : MonoBehaviour
    {
        [SerializeField]
        RankingCell m_cellModel;

        // Could theorically have ither layout types but for simplicity lets use only vertical for now.
        [SerializeField]
        VerticalLayoutGroup m_layout;

        void Start()
        {
            var players = Ranking.RankedPlayers;
            players.Sort(Ranking.Instance.Compare);
            for (int i = 0; i < players.Count; ++i)
            {
                var player = players[i];

                // Cells are appended, not replaced, and the list index becomes the cell's
                // zero-based position.
                RankingCell cell = Instantiate(m_cellModel, m_layout.transform);
                cell.Init(player.Name, player.Points, i, player.IsLocalPlayer);
            }
        }
    }
}
