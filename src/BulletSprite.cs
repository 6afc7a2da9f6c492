/*
 * A bullet symbol over a gunman; InfiniteBullets shows the infinity mark instead.
 */
using UnityEngine;

public class BulletSprite : MonoBehaviour
{
    [SerializeField] private GameObject m_infinite = null;

    public void InfiniteBullets()
    {
        m_infinite.SetActive(true);
    }
}
