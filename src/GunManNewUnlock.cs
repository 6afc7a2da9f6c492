/*
 * Plays a gunman's knock-down when a new cosmetic is shown. On GameplayEvents.ShowNewCosmetic it
 * spawns the effect given to Config at the hit point, frees and pushes the ragdoll, spins its
 * first body, turns the gun into a loose physics object and plays a pistol sound. Config must
 * supply the effect before the event fires.
 */
using UnityEngine;
using DradaVia;

public class GunManNewUnlock : MonoBehaviour
{
    private const float FORCE = 500.0f;
    private const float MAX_VEL = 150.0f;
    private const float RANDOM_DIRECTION = 4.5f;

    [SerializeField] private Transform m_hitLocation;
    [SerializeField] private Transform m_hips;
    [SerializeField] private Rigidbody[] m_ragdollRB;
    [SerializeField] private GameObject m_gun;
    private GameObject m_vfx;

    void Awake()
    {
        GameplayEvents.ShowNewCosmetic += ShowNewCosmetic;
    }

    void ShowNewCosmetic()
    {
        Instantiate(m_vfx, m_hitLocation.position, Quaternion.identity, m_hips);

        for(int i = 0; i < m_ragdollRB.Length; ++i)
        {
            m_ragdollRB[i].maxAngularVelocity = MAX_VEL;
            m_ragdollRB[i].isKinematic = false;
            // The push is (500, 0, 500), about 707 in size, and every body gets the same one.
            m_ragdollRB[i].AddForce((Vector3.forward + Vector3.right) * FORCE, ForceMode.Force);

        }

        float forceX = Random.Range(-RANDOM_DIRECTION, RANDOM_DIRECTION);
        float forceZ = Random.Range(-RANDOM_DIRECTION, RANDOM_DIRECTION);

        Vector3 diff = m_hitLocation.position - transform.position;
        // Spin scales with the hit point's offset from the gunman: offset (1, 0, 2) with factors 3
        // and -1 gives torque (6, 0, -1).
        m_ragdollRB[0].AddTorque(new Vector3(diff.z * forceX, 0.0f, diff.x * forceZ));

        m_gun.AddComponent<Rigidbody>();
        m_gun.AddComponent<BoxCollider>();
        m_gun.transform.SetParent(transform.parent);

        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Pistol, 0, true);
    }

    void OnDestroy()
    {
        GameplayEvents.ShowNewCosmetic -= ShowNewCosmetic;
    }

    public void Config(GameObject vfx)
    {
        m_vfx = vfx;
    }
}
