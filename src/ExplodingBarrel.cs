/*
 * Makes a barrel explode once when shot. Awake registers it with a Triggerable on the same object,
 * and each shot then goes to ShotTrigger, which plays the sound, swaps the barrel model for the
 * explosion particles, lets ExplosionRadius apply the blast and removes the object.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ExplodingBarrel : MonoBehaviour, ITriggerable
{
    [SerializeField]
    private GameObject m_barrel;

    [SerializeField]
    private ParticleSystem m_explosionParticle;

    [SerializeField]
    private ExplosionRadius m_explosionRadius;

	private List<Gunman> m_affectedGunmen = new List<Gunman>();

	[SerializeField]
	private float m_explosionArea = 2f;

    private Vector3 m_explosionDirection;

    private bool m_triggered;

    private void Awake()
    {
        // Needs a Triggerable on the same GameObject, or this call throws on null.
        GetComponent<Triggerable>().RegisterTriggerable(this);
    }

    void ITriggerable.ShotTrigger()
    {
        if (m_triggered == false)
        {
            // Set first so later shots while the particles play do nothing.
            m_triggered = true;
            DradaVia.Umbrella.Instance.Audio.PlaySFX(DradaVia.Umbrella.Instance.Audio.AudioSoundList.BarrelExplosion, 0ul, true, false, null, 2, 1f);

            m_barrel.SetActive(false);
            m_explosionParticle.gameObject.SetActive(true);
            m_explosionParticle.Play();

            m_explosionRadius.ExplodeBarrel();

            GetComponent<CapsuleCollider>().enabled = false;
            // Waits for the particle system's main duration so the effect can finish before the
            // object goes.
            Destroy(gameObject, m_explosionParticle.main.duration);
        }
    }

    private void Update()
    {
    }
}
