/*
 * Empty asset type that the palette manager hands out per level.
 */
using UnityEngine;

namespace PrilaLia
{
    public class SimplePaletteScriptable : ScriptableObject
    {
    }
}
