/*
 * A crossword grid cell that shows one letter sprite, a hidden, hint or visible state with
 * matching Animator triggers, and an optional coin marker. Its size and position are set from
 * layout values passed in by the caller.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LetterCell : MonoBehaviour {
	public float m_Size = 210.0f;

	[System.NonSerialized]
	public Sprite[] mLetterImages = null;
	
	public SpriteRenderer[] m_LetterSprites = null;
	
	public GameObject m_LetterWrapper = null;
	
	public Image m_Background = null;
	
	public Image m_CoinImage = null;
	
	[System.NonSerialized]
	public Sprite mBgImage1 = null;
	
	[System.NonSerialized]
	public Sprite mBgImageSpecial = null;

	public Animator m_Animator = null;
	
	char mLetter = 'a';
	LetterState mLetterState;
	bool mCoin = false;

	public char letter {
		get {
            return mLetter;
		}
		set 
		{
			// If no letter images have been assigned, the whole assignment is ignored, and the
			// stored letter keeps its old value.
			if (mLetterImages != null) 
			{
                mLetter = value;
                // The GameObject is renamed to the letter. Every sprite renderer gets the same
                // letter image, but only for characters that Alphabet accepts.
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
	
	/// <summary>
	/// Hint and Visible both show the letter and clear the coin. While CrosswordMain.sSettingPuzzle
	/// is set, Hint plays its cycle trigger and Visible plays no animation.
	/// </summary>
	public LetterState letterState {
		get {
			return mLetterState;
		}
		set {
			mLetterState = value;
			switch (value)
			{
				case LetterState.Hidden:
					m_LetterWrapper.SetActive(false);
				break;
				case LetterState.Hint:
					m_LetterWrapper.SetActive(true);
					if (!CrosswordMain.sSettingPuzzle)
                    {
                        m_Animator.SetTrigger("PanelHint");
                    }
                    else
                    { 
                        m_Animator.SetTrigger("PanelHintCycle");
                    }
					coin = false;
				break;
				case LetterState.Visible:
					m_LetterWrapper.SetActive(true);
					if (!CrosswordMain.sSettingPuzzle)
                    { 
                        m_Animator.SetTrigger("PanelShow");
                    }
					coin = false;
				break;
			}
		}
	}

    /// <summary>
    /// The coin image is toggled only when the value actually changes.
    /// </summary>
    public bool coin
    {
        get 
        {
            return mCoin;
        }
        set 
        {
            if(!mCoin && value)
            {
                m_CoinImage.gameObject.SetActive(true);
            }
            else if(mCoin && !value)
            {
                m_CoinImage.gameObject.SetActive(false);
            }
            
            mCoin = value;
        }
    }

	public int row { get; set; }
    public int col { get; set; }
	
	/// <summary>
	/// Every cell starts hidden, which also hides its letter wrapper.
	/// </summary>
	void Awake() {
		letterState = LetterState.Hidden; 
	}

    public void SetPositionAndSize(float x, float y, float width, float height)
    {
        RectTransform letterCellRect = GetComponent<RectTransform>();
        letterCellRect.localPosition = Vector3.zero;
        letterCellRect.anchoredPosition3D = new Vector3(x, y, 0);
        letterCellRect.sizeDelta = new Vector2(width, height);
        letterCellRect.localScale = Vector3.one;
        // The letter's scale grows with the cell width relative to m_Size. For example, a width of
        // 210 with m_Size 210 gives a scale of 120.
        float scale = width * 120f / m_Size;
        (m_LetterWrapper.transform as RectTransform).localScale = new Vector3(scale, scale, scale);
    }
    
    public void ShowExist()
    {
        if (letterState == LetterState.Visible && !CrosswordMain.sSettingPuzzle)
        {
            m_Animator.SetTrigger("PanelExist");
        }
    }
}
