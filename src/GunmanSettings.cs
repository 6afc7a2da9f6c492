/*
 * Scene-wide singleton that supplies gunman assets: the bullet sprite prefab, and colour materials
 * looked up by Colours enum value, so the array order must follow the enum.
 */
using UnityEngine;
using DradaVia.Utils;


public class GunmanSettings : MonoSingleton<GunmanSettings>
{
    [SerializeField] private Material[] m_gunmanColours = default;
    [SerializeField] private GameObject m_bulletSprite = default;

    public float ROTATION_SNAP_AMOUNT = 1.0f;

    public GameObject BulletSprite
    {
        get { return m_bulletSprite; }
    }
    protected override void Init()
    {

    }

    public Material GetMaterialForColour(Colours colour)
    {
        return m_gunmanColours[(int)colour];
    }
}
