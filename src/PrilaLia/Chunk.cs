/*
 * A level piece that, on wake, moves to the position the ScenarioManager gives for the next chunk
 * and registers itself. Registering advances that position past this chunk's end point, so chunks
 * chain one after another.
 */
using UnityEngine;

namespace PrilaLia
{
    public class Chunk : MonoBehaviour
    {
        [Header("Dont foget  MiniCore > AddChunkDefinitions in the menu bar")]

        [SerializeField]
        Vector3 m_endPoint = Vector3.zero;

        [SerializeField]
        Vector3 m_helperLinesOffset = Vector3.zero;

        [SerializeField]
        bool m_drawGizmos = true;

        /// <summary>
        /// Offset from the chunk's origin to where the next chunk begins; RegisterChunk adds it to
        /// this chunk's position.
        /// </summary>
        public Vector3 EndPoint => m_endPoint;

        void Awake()
        {
            // Must run before RegisterChunk, which reads this position to work out where the next
            // chunk goes.
            this.transform.position = ScenarioManager.NextChunkPosition;

            ScenarioManager.Instance.RegisterChunk(this);
        }

        void HandleCleanChunks()
        {
            Destroy(this.gameObject);
        }

        void OnDrawGizmos()
        {
            if (m_drawGizmos)
            {
                Gizmos.color = Color.green;
                // Origin
                Gizmos.DrawLine(this.transform.position - m_helperLinesOffset, this.transform.position + m_helperLinesOffset);
                Gizmos.DrawWireSphere(this.transform.position, 1.0f);

                Gizmos.color = Color.yellow;
                // Next level
                Gizmos.DrawLine(this.transform.position + m_endPoint - m_helperLinesOffset, this.transform.position + m_endPoint + m_helperLinesOffset);
                Gizmos.DrawWireSphere(this.transform.position + m_endPoint, 1.0f);

                Gizmos.color = Color.red;
                Gizmos.DrawLine(new Vector3(0.0f, 25.5f, 0.0f), new Vector3(100.0f, 25.5f, 0.0f));
            }
        }
    }
}
