/*
 * Palette asset that adds body materials for enemies, bosses and the player, plus floor, vignette,
 * UI and particle colours.
 */
using PrilaLia;
using UnityEngine;

[CreateAssetMenu(fileName = "SimplePaletteData", menuName = "PrilaLia/Simple Palette Data", order = 1)]
public class ProjectPalette : SimplePaletteScriptable
{
    public Material enemyColour;
    public Material bossColour;
    public Material playerColour;

    public Color floorColour;

    public Color vignettecolour;

    public Color uiColour;

    public Color particleColour;
}
