/*
 * Drives one letter cell of the grid: its shown glyph, its object name and its animator follow the
 * values assigned to its properties. Setting letter copies the matching sprite from mLetterImages
 * into every renderer in m_LetterSprites. Setting state fires an animator trigger that depends on
 * both the new and the previous state. The dim and hint properties fire triggers directly. Row,
 * column, id and candidate word data are only stored here for callers.
 */
using UnityEngine;

public class MatrixLetter : AABox {

    [System.NonSerialized]
    public Sprite[] mLetterImages;
    public SpriteRenderer[] m_LetterSprites;

    public Animator m_Animator;

    public int row { get; set; }
    public int col { get; set; }
    public int id { get; set; }


    // In the button guide, this letter is not added to the letter matrix, nor
    //   raycast to. When the player skips the guide, this letter will have to
    //   be removed.
    public bool touchableInGuide { get; set; }


    // The word that will be candidate if this letter is selected.
    public string candidateWord { get; set; }

    // The direction of candidateWord: 0: horizontal, 1: vertical.
    public int candidateDirection { get; set; }

    private char mLetter = 'a';
    public char letter {
        get { return mLetter; }
        set {
            // While mLetterImages is null the whole assignment is ignored, so the letter and the
            // object name stay unchanged; the images must be assigned before the letter.
            if (mLetterImages != null) {
                mLetter = value;
                this.name = "" + value;
                // A char that fails the check is still stored and used as the name, but the
                // renderers keep their previous sprite.
                if (Alphabet.IsValidChar(value))
                    for (int i = 0; i < m_LetterSprites.Length; i++)
                        m_LetterSprites[i].sprite = mLetterImages[Alphabet.GetCharIndex(mLetter)];
            }
        }
    }

    private MatrixLetterState mState;
    public MatrixLetterState state {
        get {
            return mState;
        }
        set {
            // The triggers compare against mState before it is overwritten below. For example,
            // Normal to Touching fires KeyboardDown, but Fading to Normal fires nothing.
            switch (value) {
                case MatrixLetterState.Normal:
                    if (mState == MatrixLetterState.Touching) {
                        m_Animator.SetTrigger("KeyboardUp");
                    }
                    break;
                case MatrixLetterState.Touching:
                    if (mState == MatrixLetterState.Normal) {
                        m_Animator.SetTrigger("KeyboardDown");
                    }
                    break;
                case MatrixLetterState.Fading:
                    if (mState == MatrixLetterState.Touching) {
                        m_Animator.SetTrigger("CorrectWord");
                    }
                    break;
                case MatrixLetterState.WrongWord:
                    if (mState == MatrixLetterState.Touching) {
                        m_Animator.SetTrigger("WrongWord");
                    }
                    break;
                // Falling fires Normal whatever the previous state was.
                case MatrixLetterState.Falling:
                    m_Animator.SetTrigger("Normal");
                    break;
                case MatrixLetterState.Landed:
                    position = position;
                    break;
            }
            // The new state is stored even when no trigger fired.
            mState = value;
        }
    }

    /// <summary>
    /// Write-only property. Passing false fires the same Normal trigger used by hint and by
    /// Falling.
    /// </summary>
    public bool dim {
        set {
            if (value){
                m_Animator.SetTrigger("Dim");
            } else {
                m_Animator.SetTrigger("Normal");
            }
        }
    }

    private bool mHint = false;
    public bool hint {
        get {
            return mHint;
        }
        set {
            mHint = value;
            // Fires a trigger on every assignment, even when the value is unchanged.
            if (value) {
                m_Animator.SetTrigger("Hint");
            } else {
                m_Animator.SetTrigger("Normal");
            }
        }
    }
}
