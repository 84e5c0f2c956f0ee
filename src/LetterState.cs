// Hidden, Hint and Visible index CrosswordPanel's letter counts; Invisible is the name LetterCell gives the hidden state.
public enum LetterState
{
    Hidden = 0,
    Invisible = Hidden,
    Hint = 1,
    Visible = 2,
}
