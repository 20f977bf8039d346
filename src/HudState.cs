/*
 * Four HUD states numbered 1 to 4, so a default zero is unnamed.
 */
using UnityEngine;

public enum HudState
{
    Gameplay = 1,
    Score_Init,
    Score_Fill,
    Score_Restart,
}
