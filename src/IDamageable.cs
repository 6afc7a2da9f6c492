/*
 * Contract for objects that react to a hit, given its direction and impact point.
 */
using UnityEngine;

public interface IDamageable
{
    void Damage(Vector3 hitDir, Vector3 hitPos);
}
