/// <summary>
/// Phases the game moves through, from initialisation to game over.
/// </summary>
public enum GameState
{
    Init,
    Normal,
    Touching,
    Fading,
    Falling,
    Shuffling,
    GameOver,
}
