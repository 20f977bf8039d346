using UnityEngine;

// GAME STATE
public enum GameState
{
    /// <summary>
    /// Values start at 1, so a default zero value matches no state.
    /// </summary>
    Init = 1,
    Gameplay,
    GameOver,
}
