/*
 * Runs the circular letter wheel used to spell words by dragging. SetLetters creates a key for
 * each letter plus a matching letter in the current-word strip, and both lists share one index. A
 * drag links keys into a word and draws a curved line through them; when the drag ends the word
 * goes to m_CrosswordMain, whose result call plays a sound and fades the strip after 0.8 s.
 * Shuffle moves the keys to new places over 0.35 s, and input is ignored while it runs and until
 * OnGameReady.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using VG;

[ExecuteInEditMode]
public class Keyboard : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IEventSystemHandler
// -----------------------------------------------------------------------
// Purpose: Circular Keyboard (with the *letters* linked serially)
// -----------------------------------------------------------------------
{
    public const int MAX_KEY_COUNTS = 8;

    public GameObject m_CurrentWord;

    public GameObject m_LetterKeyPrefab;
    public GameObject m_CurrentWordLetterPrefab;

    public GameObject m_KeyLinePrefab;

    public CrosswordMain m_CrosswordMain;

#pragma warning disable 0649
    /// <summary>
    /// Key diameter used to pull keys inward from the wheel's edge.
    /// </summary>
    public float m_KeySize;
#pragma warning restore 0649
    public float m_LineTension = -0.25f;
    public Sprite[] m_LineSprites;

    // private
    private Canvas mCanvas;
    private RectTransform mRectTransform;

    private int mLetterCount;
    private string mWord;
    private Vector2 mTouchPos = new Vector2();

    /// <summary>
    /// Wheel keys in letter order; Shuffle changes only their positions, never this order, so the
    /// same index always maps to the same letter and strip letter.
    /// </summary>
    private List<LetterKey> mLetterKeys;

    // Active key positions
    private List<int> mActiveKeyIndices;

    private List<LetterKey> mCurrentWordLetters;

    private const float LINE_SPRITE_FRAME_INTERVAL = 0.025f; // 40 FPS
    private int mLineSpriteIndex;
    private float mLastLineSpriteTime;
    private Path mPath;

    // --- shuffle animation ---
    private float[] mPathPoints = new float[MAX_KEY_COUNTS * 4];

    /// <summary>
    /// Non-zero while a shuffle is animating; drag handlers and a second Shuffle check it to ignore
    /// input.
    /// </summary>
    private float mShuffleStartTime;
    private Vector2[] mShufflePosStart = new Vector2[MAX_KEY_COUNTS];
    private Vector2[] mShufflePosEnd = new Vector2[MAX_KEY_COUNTS];

    /// <summary>
    /// Set when a result arrives and cleared by a new selection, so the delayed HideCurrentWord
    /// does nothing if the player has already started another word.
    /// </summary>
    private bool mToHideCurrentWord;

    [System.NonSerialized]
    public bool isGameReady = false;

    void Awake()
    {
        mCanvas = GameObject.Find("/Canvas").GetComponent<Canvas>();
        mRectTransform = GetComponent<RectTransform>();
        mPath = SceneUtil.FindChild(this.gameObject, "Path").GetComponent<Path>();
    }

    void Start()
    {
    }

    public void OnGameReady()
    {
        isGameReady = true;
    }

    private void Reset()
    {
        isGameReady = false;

        // --- destroy letter keys ---
        SceneUtil.DestroyChildrenByTag(this.gameObject, "DynamicAttach");

        if (m_CurrentWord != null)
            SceneUtil.DestroyChildrenByTag(m_CurrentWord.gameObject, "DynamicAttach");

        // --- load letter keys ---
        mLetterKeys = new List<LetterKey>(MAX_KEY_COUNTS);
        mActiveKeyIndices = new List<int>(MAX_KEY_COUNTS);
        mCurrentWordLetters = new List<LetterKey>();
    }

    /// <summary>
    /// Spaces the keys evenly on a circle inside the smaller side of the rect. Key 0 sits at the
    /// top and the rest go clockwise; with 4 letters the angles are 90°, 0°, -90° and -180°. Keys
    /// shrink to 0.92 for 5 letters and 0.88 for 6 or more, and the radius is reduced by half a
    /// scaled key so keys stay inside.
    /// </summary>
    private void Layout()
    {
        float width = mRectTransform.rect.width;
        float height = mRectTransform.rect.height;

        if (mLetterCount > 0)
        {
            float R = System.Math.Min(width, height) / 2;
            for (int i = 0; i < mLetterCount; i++)
            {
                LetterKey key = mLetterKeys[i];
                float angle = Mathf.PI * (0.5f - 2f / mLetterCount * i);
                float scaleFactor = 1;
                if (mLetterCount == 5)
                {
                    scaleFactor = 0.92f;
                }
                else if (mLetterCount >= 6)
                {
                    scaleFactor = 0.88f;
                }
                float keySize = m_KeySize / 2 * scaleFactor;
                float x = Mathf.Cos(angle) * (R - keySize);
                float y = Mathf.Sin(angle) * (R - keySize);
                key.SetPosition(x, y);
                key.SetScale(scaleFactor);
            }
        }
    }

    public void reLayout()
    {
        Layout();
    }

    /// <summary>
    /// Rebuilds the wheel for a new letter set. Each letter gets a wheel key and a hidden strip
    /// letter at the same index, and a null string gives an empty wheel.
    /// </summary>
    public void SetLetters(string letters, Sprite[] sprites, Sprite[] curSprites)
    {
        Reset();
        mLetterCount = letters != null ? letters.Length : 0;

        Transform trans = transform;
        for (int i = 0; i < mLetterCount; i++)
        {
            GameObject go = Instantiate(m_LetterKeyPrefab, trans);
            LetterKey key = go.GetComponent<LetterKey>();
            key.mLetterImages = sprites;
            key.letter = letters[i];
            mLetterKeys.Add(key);

            go = Instantiate(m_CurrentWordLetterPrefab, m_CurrentWord.transform);
            key = go.GetComponent<LetterKey>();
            key.mLetterImages = curSprites;
            key.letter = letters[i];
            mCurrentWordLetters.Add(key);

            // The letter 'w' gets a wider slot in the strip than the prefab's default.
            if (letters[i] == 'w')
            {
                (key.transform as RectTransform).sizeDelta = new Vector2(75, 96);
                key.GetComponent<LayoutElement>().preferredWidth = 75;
            }

            key.gameObject.SetActive(false);

        }
        m_CurrentWord.SetActive(false);

        Layout();
        // The line is moved to the last sibling so it draws over the keys.
        mPath.transform.SetAsLastSibling();
    }

    //====================================================================
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (mShuffleStartTime > 0f || !isGameReady) return;
        ClearActiveKeys();
        OnDrag(eventData);
    }

    /// <summary>
    /// Makes at most one change per event: it adds the first key under the finger that is not yet
    /// selected, or, if the finger is back on the second-to-last selected key, removes the last key
    /// to step back. The first key makes no sound; later changes play "line_by_letter".
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (mShuffleStartTime > 0f || !isGameReady) return;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mRectTransform, eventData.position, mCanvas.worldCamera, out mTouchPos);

        int cnt = mActiveKeyIndices.Count;
        int lastKeyIndex = cnt >= 1 ? mActiveKeyIndices[cnt - 1] : -1;
        int prevKeyIndex = cnt >= 2 ? mActiveKeyIndices[cnt - 2] : -1;
        bool hasNewActiveKey = false;
        for (int i = 0; i < mLetterKeys.Count; i++)
        {
            LetterKey key = mLetterKeys[i];
            bool inside = key.Inside(mTouchPos.x, mTouchPos.y);
            bool inKeyboard = key.keyboard_active;
            if (inside && !inKeyboard)
            {
                if (mActiveKeyIndices.Count > 0) GameMain.PlaySound("line_by_letter");
                mActiveKeyIndices.Add(i);
                key.keyboard_active = true;
                hasNewActiveKey = true;
                break;
            }
            else if (inside && inKeyboard && i == prevKeyIndex)
            {
                if (mActiveKeyIndices.Count > 0) GameMain.PlaySound("line_by_letter");
                mActiveKeyIndices.RemoveAt(cnt - 1);
                mLetterKeys[lastKeyIndex].keyboard_active = false;
                hasNewActiveKey = true;
                break;
            }
        }

        // After a change the strip is rebuilt: its letters are reordered to the selection order,
        // shown or hidden to match the selected keys, and replayed if a hide animation was still
        // running.
        if (hasNewActiveKey && mActiveKeyIndices.Count > 0)
        {
            m_CurrentWord.SetActive(true);
            mToHideCurrentWord = false;
            string word = string.Empty;
            for(int i = 0; i < mActiveKeyIndices.Count; i++)
            {
                int keyIndex = mActiveKeyIndices[i];
                word += mLetterKeys[keyIndex].letter;
                mCurrentWordLetters[keyIndex].transform.SetSiblingIndex(i);
            }

            // -----
            for (int i = 0; i < mCurrentWordLetters.Count; i++)
            {
                bool active = mLetterKeys[i].keyboard_active;
                if (active != mCurrentWordLetters[i].gameObject.activeSelf) {
                    mCurrentWordLetters[i].gameObject.SetActive(active);
                    if (active)
                        mCurrentWordLetters[i].WordShow();
                } else if (active && mCurrentWordLetters[i].m_Animator.GetInteger("WordHideState") != 0)
                {
                    mCurrentWordLetters[i].WordShow();
                }
            }

            mWord = word;
        }

        // --- build path ---
        int count = 0;
        for (int i = 0; i < mActiveKeyIndices.Count; i++)
        {
            LetterKey activeKey1 = mLetterKeys[mActiveKeyIndices[i]];
            float x2 = mTouchPos.x;
            float y2 = mTouchPos.y;
            if (i + 1 < mActiveKeyIndices.Count)
            {
                LetterKey activeKey2 = mLetterKeys[mActiveKeyIndices[i + 1]];
                x2 = activeKey2.x;
                y2 = activeKey2.y;
            }

            if (i == 0)
            {
                mPathPoints[count++] = activeKey1.x;
                mPathPoints[count++] = activeKey1.y;
            }
            mPathPoints[count++] = x2;
            mPathPoints[count++] = y2;
        }

        mPath.ClearPath();
        mPath.CatmullRomCurve(mPathPoints, count, m_LineTension, true);
    }

    /// <summary>
    /// Sends the finished word, or an empty string if no key was touched, then clears the selection
    /// and the line.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (mShuffleStartTime > 0f || !isGameReady) return;

        m_CrosswordMain.OnSelectWordFromKeyboard(mWord, true);

        ClearActiveKeys();
    }

    private void ClearActiveKeys()
    {
        mWord = string.Empty;
        mActiveKeyIndices.Clear();
        for (int i = 0; i < mLetterKeys.Count; i++)
        {
            mLetterKeys[i].keyboard_active = false;
        }
        mPath.ClearPath();
    }

    /// <summary>
    /// Sets up a 0.35 s move of every key to another key's spot. Random.Range with integer
    /// arguments excludes the upper bound, so rIndex is always below i; this swap loop gives a
    /// single cycle, so with two or more keys every key changes place. Layout puts the keys back in
    /// letter order.
    /// </summary>
    public void Shuffle()
    {
        if (mShuffleStartTime > 0f) return;

        mShuffleStartTime = Time.realtimeSinceStartup;
        for (int i = 0; i < mLetterKeys.Count; i++)
        {
            mShufflePosStart[i] = new Vector2(mLetterKeys[i].x, mLetterKeys[i].y);
            mShufflePosEnd[i] = new Vector2(mLetterKeys[i].x, mLetterKeys[i].y);

            mLetterKeys[i].KeyboardShuffle();
        }

        for (int i = mLetterKeys.Count - 1; i > 0; i--)
        {
            int rIndex = Random.Range(0, i);
            Vector2 temp = mShufflePosEnd[i];
            mShufflePosEnd[i] = mShufflePosEnd[rIndex];
            mShufflePosEnd[rIndex] = temp;
        }
    }

    /// <summary>
    /// Plays the line's sprite frames every 0.025 s while a word is being drawn, and moves the keys
    /// during a shuffle.
    /// </summary>
    void Update()
    {
        if (mActiveKeyIndices != null && mActiveKeyIndices.Count > 0)
        {
            float curTime = Time.realtimeSinceStartup;
            if (curTime - mLastLineSpriteTime > LINE_SPRITE_FRAME_INTERVAL)
            {
                mLastLineSpriteTime = curTime;
                mPath.sprite = m_LineSprites[mLineSpriteIndex++];
                mLineSpriteIndex %= m_LineSprites.Length;
            }
        }

        // ---
        if (mShuffleStartTime > 0f)
        {
            float curTime = Time.realtimeSinceStartup;
            float duration = 0.35f;
            // Linear progress from 0 to 1 over the duration; at 1 the keys end at their targets
            // and clearing mShuffleStartTime allows input again. Time.realtimeSinceStartup does
            // not change with Time.timeScale.
            float a = (curTime - mShuffleStartTime) / duration;
            if (a >= 1)
            {
                a = 1;
                mShuffleStartTime = 0f;
            }
            for (int i = 0; i < mLetterKeys.Count; i++)
            {
                float x = Mathf.Lerp(mShufflePosStart[i].x, mShufflePosEnd[i].x, a);
                float y = Mathf.Lerp(mShufflePosStart[i].y, mShufflePosEnd[i].y, a);
                mLetterKeys[i].SetPosition(x, y);
            }
        }
    }

    //====================================================================
    public void OnSelectWordResult(int selectResult)
    {
        if (m_CurrentWord == null || m_CurrentWord.activeSelf == false)
        {
            return;
        }
        switch (selectResult)
        {
            case LetterKey.SELECT_RESULT_WRONG:
                GameMain.PlaySound("spell_error");
                break;

            case LetterKey.SELECT_RESULT_RIGHT:
                GameMain.PlaySound("spell_correct");
                break;

            case LetterKey.SELECT_RESULT_EXIST:
                GameMain.PlaySound("spell_word_exist");
                break;
        }

        for (int i = 0; i < mCurrentWordLetters.Count; i++)
        {
            if (mCurrentWordLetters[i].gameObject.activeSelf)
            {
                mCurrentWordLetters[i].WordHide(selectResult);
            }
        }
        mToHideCurrentWord = true;
        Invoke("HideCurrentWord", 0.8f);
    }

    /// <summary>
    /// Hides the strip and its letters unless a new selection has cleared mToHideCurrentWord in the
    /// meantime.
    /// </summary>
    private void HideCurrentWord()
    {
        if (!mToHideCurrentWord) return;
        mToHideCurrentWord = false;

        for (int i = 0; i < mCurrentWordLetters.Count; i++)
        {
            if (mCurrentWordLetters[i].gameObject.activeSelf)
            {
                mCurrentWordLetters[i].gameObject.SetActive(false);
            }
        }

        m_CurrentWord.SetActive(false);
    }
}
