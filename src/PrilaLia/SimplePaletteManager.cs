/*
 * Hands out palette assets per level, cycling through the configured list.
 */
using DradaVia.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace PrilaLia
{
    public class SimplePaletteManager : MonoSingleton<SimplePaletteManager>
    {
        [SerializeField]
        List<SimplePaletteScriptable> m_palettes;

        protected override void Init()
        {
        }

        public virtual SimplePaletteScriptable GetPaletteForLevel(int levelIndex)
        {
            // With 3 palettes, level 4 gets index 1; needs a non-empty list and a non-negative
            // level.
            return m_palettes[levelIndex % m_palettes.Count];
        }
    }
}
