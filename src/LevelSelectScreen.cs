/*
 * Declares an empty level-select screen that adds nothing to the Screen base.
 */
using DradaVia.Utils;
using PrilaLia;
using UI;

public class LevelSelectScreen : Screen
{
}
