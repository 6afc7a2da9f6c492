/*
 * Screen identifiers counting up from NONE at 0; NUM comes out as 12, one past the last screen,
 * which can size arrays indexed by ScreenID.
 */
using UnityEngine;
using GameAnalyticsSDK;

public enum ScreenID
{
    NONE = 0,
    START_SCREEN,
    GAMEPLAY_SCREEN,
    SHOP_SCREEN,
    CHALLENGES_SCREEN,
    ENDLESS_CUP_SELECTION_SCREEN,
    CHALLENGES_MAP_SCREEN,
    XP_REWARD_SCREEN,
    RESULT_SCREEN,
    MULTIPLAYER_LOBBY,
    MULTIPLAYER_GAMEPLAY_SCREEN,
    MULTIPLAYER_GAMEOVER_SCREEN,
    NUM
}
