/*
 * Forwards a cosmetic's vfx to its GunManNewUnlock; SPAWN_POS is a shared static position.
 */
using UnityEngine;

public class NewUnlockScene : MonoBehaviour
{
    public static Vector3 SPAWN_POS = new Vector3(100, 100, -200);
    [SerializeField]
    GunManNewUnlock m_gunManNewUnlock;

    public void Config(ProjectCosmeticScriptable cosmeticScriptable)
    {
        m_gunManNewUnlock.Config(cosmeticScriptable.vfx);
    }
}
