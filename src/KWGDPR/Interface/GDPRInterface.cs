/*
 * MonoBehaviour that supplies the inspector-assigned GDPR data and popup prefab to GDPRManager
 * through its delegate interface.
 */
using KWGDPR.GDPR;
using UnityEngine;

namespace KWGDPR.Interface
{
    public class GDPRInterface : MonoBehaviour, KWGDPR.GDPR.GDPRManager.IDelegate
    {
        [SerializeField] private GDPRData m_gdprData;

        [SerializeField] private GameObject m_prefabGDPR;

        public GDPRData GetGDPRData()
        {
            return m_gdprData;
        }

        public GameObject GetGDPRPopUpPrefab()
        {
            return m_prefabGDPR;
        }
    }
}
