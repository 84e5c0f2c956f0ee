/*
 * A keyboard letter key that shows one letter sprite, keeps its own position for circular hit
 * tests, and passes keyboard and word-selection states to its Animator.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LetterKey : MonoBehaviour {
	public float m_Size = 210.0f;

	[System.NonSerialized]
	public Sprite[] mLetterImages = null;
	
	public SpriteRenderer[] m_LetterSprites;

	public Animator m_Animator = null;
	
	bool mKeyboardActive = false;

	public const int SELECT_RESULT_WRONG = 1;
	public const int SELECT_RESULT_EXIST = 2;
	public const int SELECT_RESULT_RIGHT = 3;

	char mLetter = 'a';

	public char letter {
		get {
            return mLetter;
		}
		set 
		{
			if (mLetterImages != null) 
			{
                mLetter = value;
                this.name = string.Empty + value;
				if(Alphabet.IsValidChar(value))
				{
					for(int i = 0; i < m_LetterSprites.Length; i++)
	                {
	                    m_LetterSprites[i].sprite = mLetterImages[Alphabet.GetCharIndex(mLetter)];
	                }
				}
            }
		}
	}
	
	public float x { get; set; }
	
	public float y { get; set; }
	
    public void SetPosition(float x, float y)
    { 
        RectTransform letterKeyRect = GetComponent<RectTransform>();
        letterKeyRect.anchoredPosition3D = new Vector3(x, y, 0);
		// Stores the anchored position so Inside can hit-test against it.
		this.x = x;
		this.y = y;
    }
    
    /// <summary>
    /// The scaling adds up over calls: two calls with 0.5 leave a quarter of the size. m_Size is
    /// scaled too, so the hit circle follows the visual size.
    /// </summary>
    public void SetScale(float scale)
    {
        RectTransform letterKeyRect = GetComponent<RectTransform>();
        letterKeyRect.localScale *= scale;
        m_Size *= scale;
    }

	/// <summary>
	/// Hit-tests a circle of diameter m_Size around the stored position, using squared distances.
	/// With m_Size 210 the radius is 105, so an offset of (60, 80) gives 10000 ≤ 11025 and counts
	/// as inside.
	/// </summary>
	public bool Inside(float x, float y) {
		return (x - this.x) * (x - this.x) + (y - this.y) * (y - this.y) <= m_Size * m_Size / 4f;
	}
	
	/// <summary>
	/// Animator triggers fire only when the value changes: true plays KeyboardDown and false plays
	/// KeyboardUp.
	/// </summary>
	public bool keyboard_active
	{
		get
		{
			return mKeyboardActive;
		}
		set
		{
			if (mKeyboardActive != value)
			{		
				mKeyboardActive = value;
				if(value)
				{
					m_Animator.SetTrigger("KeyboardDown");
				}
				else
				{
					m_Animator.SetTrigger("KeyboardUp");
				}
			}
		}
	}
	
	public void KeyboardShuffle()
	{
		m_Animator.SetTrigger("KeyboardShuffle");
	}
	
	public void WordShow()
	{
		m_Animator.SetInteger("WordHideState", 0);
		m_Animator.SetTrigger("WordShow");
	}
	
	public void WordHide(int selectResult)
	{
		// Expects one of the SELECT_RESULT constants. WordShow resets this parameter to 0.
		m_Animator.SetInteger("WordHideState", selectResult);
		m_Animator.SetTrigger("WordHide");
	}
}
