/*
 * Damages a gunman when this log hits any collider under that gunman while the log is still
 * moving.
 */
using UnityEngine;

public class Log : MonoBehaviour
{
    Rigidbody m_rigidbody;

    float m_damageForce = 100f;

    private void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        Gunman hitGunman = collision.transform.GetComponentInParent<Gunman>();
        if (hitGunman)
        {
            // The 0.25 units-per-second threshold ignores slow or resting contact.
            if (m_rigidbody.velocity.magnitude >= 0.25f)
            {
                Damageable gunmanHealth = hitGunman.GetComponent<Damageable>();
                if (gunmanHealth)
                {
                    Vector3 forceDirection = hitGunman.transform.position - transform.position;
                    // The push is the offset from the log to the gunman times 100, and it is
                    // applied at the first contact point.
                    gunmanHealth.TakeDamage(forceDirection * m_damageForce, collision.contacts[0].point);
                }
            }
        }
    }
}
