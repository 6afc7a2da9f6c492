/*
 * Forwards a trigger to the registered ITriggerable's ShotTrigger, and does nothing before
 * registration.
 */
using UnityEngine;

public class Triggerable : MonoBehaviour
{
    ITriggerable triggerable;

    public void RegisterTriggerable(ITriggerable target)
    {
        triggerable = target;
    }

    public void Trigger()
    {
        if (triggerable != null)
        {
            triggerable.ShotTrigger();
        }
    }
}
