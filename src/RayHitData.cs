/*
 * Pairs a hit direction with a hit point, visible only inside this assembly.
 */
using UnityEngine;

internal struct RayHitData
{
    public Vector3 hitDirection;
    public Vector3 hitPoint;
}
