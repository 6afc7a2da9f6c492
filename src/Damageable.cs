/*
 * Relays hits on this object to the registered IDamageable and can be switched off so that hits
 * are dropped. Hits do nothing until RegisterDamageable runs, and a later call replaces the
 * target.
 */
using UnityEngine;

public class Damageable : MonoBehaviour
{
    IDamageable damageable;

    bool m_canDamage = true;

    public void RegisterDamageable(IDamageable target)
    {
        damageable = target;
    }

    public void TakeDamage(Vector3 hitDir, Vector3 hitPos)
    {
        if(damageable != null && m_canDamage)
        {
            damageable.Damage(hitDir, hitPos);
        }
    }

    public void CanDamage(bool canDamage)
    {
        m_canDamage = canDamage;
    }

}
