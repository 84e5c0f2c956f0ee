/// <summary>
/// States for a matrix letter, from normal through wrong word to landed.
/// </summary>
public enum MatrixLetterState
{
    Normal,
    Touching,
    Fading,
    WrongWord,
    WrongWordHint,
    Falling,
    Landed,
}
