/*
 * Collects the gunmen and barrels whose colliders enter this trigger sphere. When ExplodeBarrel is
 * called, it applies a push to each collected gunman and sets off each collected barrel. The lists
 * only grow, because no handler removes entries when a collider leaves.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ExplosionRadius : MonoBehaviour
{
    SphereCollider m_explosionCollider;

    /// <summary>
    /// The Contains check keeps a gunman listed once, even when several of its child colliders
    /// enter.
    /// </summary>
    readonly List<Gunman> m_affectedGunmen = new List<Gunman>();
    readonly List<ExplodingBarrel> m_nearbyBarrels = new List<ExplodingBarrel>();

    float m_explosionMultiplier = 3000f;

    void Awake()
    {
        m_explosionCollider = GetComponent<SphereCollider>();
    }

    void OnTriggerEnter(Collider other)
    {
        Gunman hitGunman = other.transform.GetComponentInParent<Gunman>();
        if (hitGunman && !m_affectedGunmen.Contains(hitGunman))
        {
            m_affectedGunmen.Add(hitGunman);
        }

        ExplodingBarrel hitBarrel = other.transform.GetComponent<ExplodingBarrel>();
        if (hitBarrel && !m_nearbyBarrels.Contains(hitBarrel))
        {
            m_nearbyBarrels.Add(hitBarrel);
        }
    }

    public void ExplodeBarrel()
    {
        foreach(Gunman gunman in m_affectedGunmen)
        {
            Damageable gunmanHealth = gunman.GetComponent<Damageable>();
            if (gunmanHealth)
            {
                // The offset is not normalised, so the push grows with distance: a gunman 2 units
                // away gets a vector of length 6000.
                Vector3 forceDirection = gunman.transform.position - transform.position;
                gunmanHealth.TakeDamage(forceDirection * m_explosionMultiplier, gunman.transform.position);
            }
        }

        foreach (ExplodingBarrel barrel in m_nearbyBarrels)
        {
            // Finds the Triggerable on the barrel or one of its parents and calls Trigger on it.
            barrel.GetComponentInParent<Triggerable>().Trigger();
        }
    }

    public void SetRadius(float radius)
    {
        // This relies on the collider cached in Awake.
        m_explosionCollider.radius = radius;
    }
}
