/// <summary>
/// Called when a word is removed from the letter matrix; returns the score it made.
/// </summary>
public delegate int OnLetterMatrixWordRemoved(string word);
