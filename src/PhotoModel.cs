/*
 * Dresses the model for a world by turning on one hat and one face decoration and applying that
 * world's boss material.
 */
using DradaVia;
using PrilaLia;
using UnityEngine;

public class PhotoModel : MonoBehaviour
{
    [SerializeField]
    Transform m_hats = null;
    [SerializeField]
    Transform m_faceDeco = null;

    public void SetHat(int world)
    {

        // Modulo wraps the world over the children: with 4 hats, world 5 turns on hat 1.
        int newIndex = (world % m_hats.childCount);
        int newFaceIndex = (world % m_faceDeco.childCount);

        m_hats.GetChild(newIndex).gameObject.SetActive(true);
        m_faceDeco.GetChild(newFaceIndex).gameObject.SetActive(true);
        GetComponentInChildren<SkinnedMeshRenderer>().material = ProjectPaletteManager.Instance.GetBossColour(world);
    }

}
