/*
 * Editor-created asset for one cosmetic: its id, effect prefab, sprite, name key and button
 * colour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Project Cosmetic", menuName = "GunPuzzle/ProjectCosmetic")]
public class ProjectCosmeticScriptable : ScriptableObject
{
    public string clientID;
    public GameObject vfx;
    public Sprite displayImage;
    public string localisationName;
    public Color buttonColour;
}
