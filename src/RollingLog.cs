/*
 * A trap that rolls logs when shot. It registers with the Triggerable on the same object, and the
 * first shot cuts the straps, plays a sound and pushes every log for 1.2 seconds.
 */
using DradaVia;
using System.Collections;
using UnityEngine;

public class RollingLog : MonoBehaviour, ITriggerable
{
    [SerializeField]
    Rigidbody[] m_logsRB = null;

    [SerializeField]
    GameObject[] m_logStraps = null;

    /// <summary>
    /// Guards against repeat shots, so the straps, sound and coroutine run once.
    /// </summary>
    bool m_triggered = false;

    [SerializeField]
    float m_rollSpeed = 20;

    void Awake()
    {
        GetComponent<Triggerable>().RegisterTriggerable(this);
    }

    IEnumerator RollLogs(float time)
    {
        float currentTime = 0;
        while (currentTime < time)
        {
            currentTime += Time.deltaTime;
            // Lerp clamps percent, so an overshoot on the last frame still gives full speed.
            float percent = currentTime / time;
            foreach (Rigidbody rb in m_logsRB)
            {
                // Makes each log non-kinematic so physics moves it.
                rb.isKinematic = false;
                // Force ramps from 75% to 100% of roll speed: with 20 it rises from 15 to 20 over
                // the run.
                float newSpeed = Mathf.Lerp(m_rollSpeed * 0.75f, m_rollSpeed, percent);
                rb.AddForce(rb.gameObject.transform.forward * newSpeed);
            }
            yield return null;
        }
    }

    void ITriggerable.ShotTrigger()
    {
        if (!m_triggered)
        {
            m_triggered = true;
            foreach (var strap in m_logStraps)
            {
                strap.SetActive(false);
            }
            Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Logs);
            StartCoroutine(RollLogs(1.2f));
        }
    }
}
