/*
 * Gives typed access to the palette picked for a level index. Each getter asks the base manager
 * for that level's palette, casts it to ProjectPalette and returns one field. The cast is
 * explicit, so a palette asset of another type throws InvalidCastException.
 */
using DradaVia.Utils;
using PrilaLia;
using UnityEngine;

public class ProjectPaletteManager : SimplePaletteManager
{
    /// <summary>
    /// Typed singleton accessor, resolved through the base GetTypedInstance on each read.
    /// </summary>
    public static ProjectPaletteManager Instance { get { return GetTypedInstance<ProjectPaletteManager>(); } }

    public ProjectPalette GetPalette(int index)
    {
        // The choice of palette for an index is made by the base GetPaletteForLevel; this class
        // only reads fields from the result.
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette;
    }

    public Material GetEnemyColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.enemyColour;
    }

    public Material GetBossColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.bossColour;
    }

    public Material GetPlayerColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.playerColour;
    }

    public Color GetFloorColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.floorColour;
    }

    public Color GetVignetteColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.vignettecolour;
    }

    public Color GetUIColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.uiColour;
    }

    public Color GetParticleColour(int index)
    {
        ProjectPalette palette = (ProjectPalette)GetPaletteForLevel(index);
        return palette.particleColour;
    }
}
