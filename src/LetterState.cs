// Hidden, Hint and Visible index CrosswordPanel's letter counts; Invisible is a cell's state before it is laid out.
public enum LetterState
{
    Hidden = 0,
    Hint = 1,
    Visible = 2,
    Invisible = 3,
}
