/*
 * Contract for objects that respond when a shot triggers them.
 */
using UnityEngine;

public interface ITriggerable
{
    void ShotTrigger();
}
