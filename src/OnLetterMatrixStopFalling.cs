/// <summary>
/// Parameterless callback type for the letter matrix stop-falling event.
/// </summary>
public delegate void OnLetterMatrixStopFalling();
