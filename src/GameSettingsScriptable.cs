/*
 * Asset that holds one GameSettings object and can be created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettingsScriptable", menuName = "Ellavio/MelneZo/OfflineGameSettings", order = 1)]
public class GameSettingsScriptable : ScriptableObject
{
    public MelneZo.GameSettings.GameSettings gameSettings;
}
