// Hidden, Hint and Visible index CrosswordPanel's letter counts.
public enum LetterState
{
    /// <summary>
    /// Used as array indices, so keep 0, 1, 2 in this order.
    /// </summary>
    Hidden = 0,
    Hint = 1,
    Visible = 2,
}
