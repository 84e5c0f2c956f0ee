/// <summary>
/// Callback type that receives the word when a letter matrix word fails.
/// </summary>
public delegate void OnLetterMatrixWordFailed(string word);
