/// <summary>
/// Game phase values: menu, active play, and the gap between stages.
/// </summary>
public enum GameStates
{
    STATE_MENU = 0,
    STATE_PLAY = 1,
    INBETWEEN_STAGES = 2
}
