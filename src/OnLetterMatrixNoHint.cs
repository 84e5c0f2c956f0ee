/// <summary>
/// Parameterless callback type for the letter matrix no-hint event.
/// </summary>
public delegate void OnLetterMatrixNoHint();
