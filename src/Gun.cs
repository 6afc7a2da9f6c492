/*
 * A gunman's gun. ShootGun casts a ray along the gun's forward against the level's colliders; the
 * first solid collider that is not the shooter's own gunman and not a dead one (layer 9) is hit. A
 * gunman there takes damage in the shot's direction at the hit point; it falls in its own Update,
 * through its Damageable, so every gun of a tap fires before anyone falls. A Triggerable there is
 * triggered. A player's gun reports through AimingPerson whether a gunman stands in its line of
 * fire. DropGun lets the gun fall when its gunman dies.
 */
using System;
using DradaVia;
using UnityEngine;

public class Gun : MonoBehaviour
{
    private const float RANGE = 100f;
    private const float SHOT_FORCE = 1000f;
    public const int DEAD_LAYER = 9;

    private bool m_aimingPerson;

    public LineRenderer GetAimLine
    {
        get { return GetComponentInChildren<LineRenderer>(); }
    }

    private Gunman Owner
    {
        get { return GetComponentInParent<Gunman>(); }
    }

    private void Update()
    {
        Gunman owner = Owner;
        if (owner == null || owner.IsEnemy)
        {
            return;
        }

        RaycastHit hit;
        bool aimingPerson = FindTarget(owner, out hit) && hit.collider.GetComponentInParent<Gunman>() != null;
        if (aimingPerson != m_aimingPerson)
        {
            m_aimingPerson = aimingPerson;
            GameplayEvents.SendAimingPersonEvent(aimingPerson);
        }
    }

    public void ShootGun()
    {
        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Pistol, 0ul, true, false, null, ProjectAudioChannels.CHANNEL_GUN, 1f);

        RaycastHit hit;
        if (FindTarget(Owner, out hit))
        {
            Gunman gunman = hit.collider.GetComponentInParent<Gunman>();
            if (gunman)
            {
                gunman.TakeDamage(transform.forward * SHOT_FORCE, hit.point);
            }

            Triggerable triggerable = hit.collider.GetComponentInParent<Triggerable>();
            if (triggerable)
            {
                triggerable.Trigger();
            }
        }
    }

    public void DropGun()
    {
        transform.SetParent(Owner.transform.parent, true);
        gameObject.AddComponent<Rigidbody>();
        gameObject.AddComponent<BoxCollider>();
        gameObject.layer = DEAD_LAYER;
    }

    private bool FindTarget(Gunman owner, out RaycastHit target)
    {
        RaycastHit[] hits = Physics.RaycastAll(transform.position, transform.forward, RANGE, ~(1 << DEAD_LAYER));
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        foreach (RaycastHit hit in hits)
        {
            if (!hit.collider.isTrigger && hit.collider.GetComponentInParent<Gunman>() != owner)
            {
                target = hit;
                return true;
            }
        }

        target = default(RaycastHit);
        return false;
    }
}
