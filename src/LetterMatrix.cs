/*
 * Runs a grid word game on a Unity UI container. It fills a grid of pooled letter tiles from a map
 * string or by planting dictionary words. A drag selects adjacent tiles along the drag direction,
 * and the selection is checked against a trie built from the large dictionary. Matched tiles are
 * cleared, the rest fall under simple gravity with collisions, and a hidden spawn row refills the
 * grid. Hints come from a depth-first trie search, and shuffling permutes tiles until a hint
 * exists. mGameState gates every phase, timed Invoke calls advance a removal, and Awake must run
 * before StartGame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

/// <summary>
/// 字母矩阵。
/// </summary>
public class LetterMatrix : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// 最小单词长度
    /// </summary>
    public const int MIN_WORD_LENGTH = 3;
    /// <summary>
    /// 最大单词长度
    /// </summary>
    public const int MAX_WORD_LENGTH = 8;

    /// <summary>
    /// 碰撞检测最大迭代轮次
    /// </summary>
    private const int COLLIDE_TEST_PASS = 4;

    /// <summary>
    /// 空格
    /// </summary>
    private const char SPACE = '#';

    /// <summary>
    /// UI 图层。
    /// 只参与 UI 渲染
    /// </summary>
    private const int UI_LAYER = 5;

    /// <summary>
    /// 裁剪图层。
    /// 包含 UI 图层渲染内容，但如果处于此图层则不参与 UI 渲染
    /// </summary>
    private const int SCISSOR_LAYER = 8;

    private const bool DIR8_WHEN_MAKE_LETTER = false;
    
    /// <summary>
    /// 字母
    /// </summary>
    public GameObject m_LetterPrefab;

    /// <summary>
    /// 字母容器矩形
    /// </summary>
    public RectTransform m_LetterContainer;

    /// <summary>
    /// 当前单词文本框
    /// </summary>
    public GameObject m_CurrentWord;

    /// <summary>
    /// 字母相机裁剪
    /// </summary>
    public CameraScissor m_LetterCameraScissor;

    /// <summary>
    /// 字母图像
    /// </summary>
    public SpriteGroup m_LetterImages;

    /// <summary>
    /// 请求的单词列表
    /// </summary>
    public TextAsset m_DictionaryText;
    
    /// <summary>
    /// 大词典
    /// </summary>
    public TextAsset m_LargeDictionaryText;

    /// <summary>
    /// 显示分数的容易
    /// </summary>
    public GameObject m_ScoreTextContainer;

    /// <summary>
    /// 显示分数的容器
    /// </summary>
    public Animator m_ScoreTextAnimator;

    /// <summary>
    /// 行数
    /// </summary>
    public int m_Rows = 8;

    /// <summary>
    /// 列数
    /// </summary>
    public int m_Cols = 7;

    /// <summary>
    /// 扩展的顶部行数
    /// </summary>
    public int m_ExtTopRows = 1;
    
    /// <summary>
    /// 字母宽度
    /// </summary>
    public int m_LetterWidth = 160;

    /// <summary>
    /// 字母高度
    /// </summary>
    public int m_LetterHeight = 160;

    /// <summary>
    /// 字母下落时间
    /// </summary>
    public float m_FallingTime = 0.35f;

    /// <summary>
    /// 字母逆质量
    /// </summary>
    public float m_LetterInvMass = 1.0f;

    /// <summary>
    /// 随机种子
    /// </summary>
    public int m_Seed = 1001;

    /// <summary>
    /// 原始底座高度
    /// </summary>
    private float mLetterContainerPaddingBottom = float.NaN;

    /// <summary>
    /// 地面边界立方体
    /// </summary>
    private AABox m_Ground;

    /// <summary>
    /// 触摸到的字母列表
    /// </summary>
    private List<MatrixLetter> mTouchingLetters = new List<MatrixLetter>();

    /// <summary>
    /// 字母矩阵
    /// </summary>
    private MatrixLetter[,] mMap;

    /// <summary>
    /// 字母矩阵 2
    /// </summary>
    private MatrixLetter[,] mMap2;

    /// <summary>
    /// 闲置字母池
    /// </summary>
    private List<MatrixLetter> mLetterPool = new List<MatrixLetter>();

    /// <summary>
    /// 提示的字母列表
    /// </summary>
    private List<MatrixLetter> mHintLetters = new List<MatrixLetter>();

    /// <summary>
    /// 引导手势动画序列
    /// </summary>
    private List<TweenAnimation> m_Anims = new List<TweenAnimation>();
    
    /// <summary>
    /// 洗乱字母行列数组
    /// </summary>
    private Vector2[] mShuffledIndices;

    /// <summary>
    /// 当前单词 
    /// </summary>
    private string mCurrentWord = string.Empty;

    /// <summary>
    /// 引导手势
    /// </summary>
    private GameObject m_Hand;
    
    public GameObject m_HandContainer;
    public GameObject m_HandPrefab;

    public GameObject m_BlastPrefab;
    /// <summary>
    /// Counts the letters of the current matched word. Only the first BlastMaxNum of them get a
    /// pooled particle effect positioned, and OnStartBlast resets the count.
    /// </summary>
    private int mBlastNum = 0;
    private List<GameObject> mBlastPool = new List<GameObject>();
    private int BlastMaxNum = 10;
    private Canvas mCanvas;

    private Vector2 mTouchPos = new Vector2();
    /// <summary>
    /// A drag sample updates the direction only after moving max(width, height) / 16 local units,
    /// which is 10 with the default 160 by 160 tiles.
    /// </summary>
    private int mTouchSlopDivide = 16;
    /// <summary>
    /// An x of NaN means no position has been accepted yet in this drag, so the next OnDrag takes
    /// the current touch as the reference.
    /// </summary>
    private Vector2 mLastAcceptedTouchPos = new Vector2();
    /// <summary>
    /// Holds the running normalized sum of accepted drag steps. It is reset to zero whenever a
    /// letter is added, so each new letter is judged only by movement made since the previous one.
    /// </summary>
    private Vector2 mTouchDirection = new Vector2();
    
    private GameState mGameState;
    /// <summary>
    /// The vertical acceleration given to falling tiles. With the defaults it is -sqrt(2 * 160) /
    /// 0.35, about -51.1.
    /// </summary>
    private Vector2 mGravity;

    private int mLetterId;
    private bool mDimming;
    /// <summary>
    /// Chance that an empty cell starts planting its candidate word rather than taking only that
    /// word's first letter.
    /// </summary>
    private float mMakeWordProbability = 0.75f;

    /// <summary>
    /// 游戏模式主入口
    /// </summary>
    public MatrixModeMain m_MatrixModeMain;

    /// <summary>
    /// 当字母矩阵单词被移除的时候调用
    /// </summary>
    public OnLetterMatrixWordRemoved onLetterMatrixWordRemoved { get; set; }

    /// <summary>
    /// 当停止下落时触发
    /// </summary>
    public OnLetterMatrixStopFalling onLetterMatrixStopFalling { get; set; }

    /// <summary>
    /// 当字母矩阵单词校验失败时触发
    /// </summary>
    public OnLetterMatrixWordFailed onLetterMatrixWordFailed { get; set; }

    /// <summary>
    /// 当字母矩阵无可用提示时触发
    /// </summary>
    public OnLetterMatrixNoHint onLetterMatrixNoHint { get; set; }

    /// <summary>
    /// guide 是否在显示中
    /// </summary>
    public bool guideShowing { get; set; }

    /// <summary>
    /// 初始导入布局单词
    /// </summary>
    private List<string> mInitLayoutWords = new List<string>();

    private void Awake() {
        mCanvas = GameObject.Find("/Canvas").GetComponent<Canvas>();
        mGravity = new Vector2(0, -Mathf.Sqrt(2 * m_LetterHeight) / m_FallingTime);
        
        // init ground
        GameObject ground = new GameObject ("ground_box");
        // The invisible box acts as the floor in the collision passes of UpdateFalling. StartGame
        // sizes and places it.
        ground.AddComponent<RectTransform> ();
        ground.transform.SetParent (transform);
        this.m_Ground = ground.AddComponent<AABox>();

        // Both children are looked up by name, so the prefab must contain children named arrows
        // and letters_rect.
        mArrowsContainer = SceneUtil.FindChildTransform(transform, "arrows");
        mLettersRect = SceneUtil.FindChildRectTransform(transform, "letters_rect");

        // load trie tree
        mLargeTrieTree = LoadTrieTree(m_LargeDictionaryText);
        mTrieTree = LoadTrieTree(m_DictionaryText);

        // init ballstPool
        for (var i = 0; i < BlastMaxNum; i++)
        {
            // Preallocates a fixed set of blast effects under the letter container. OnEndDrag
            // moves them and OnStartBlast plays them, so none are created during play.
            GameObject blast = GameObject.Instantiate(m_BlastPrefab, m_LetterContainer);
            mBlastPool.Add(blast);
        }
    }

    private void Start() {

    }
    
    /// <summary>
    /// Pops the most recently pooled tile, or instantiates a new one with the next sequential id if
    /// the pool is empty. The collision loop relies on these ids to test each pair of tiles once.
    /// Every returned tile is active, blank and unhinted, and carries a random candidate word and a
    /// random four-way direction for word planting. This needs at least one word loaded from
    /// m_DictionaryText.
    /// </summary>
    private MatrixLetter AcquireLetter() {
        MatrixLetter letter = null;
        if (mLetterPool.Count <= 0) {
            GameObject letterObj = GameObject.Instantiate(this.m_LetterPrefab, this.m_LetterContainer);
            SceneUtil.FindChild(letterObj, "scaler").GetComponent<RectTransform>().localScale = new Vector3(90f, 90f, 1f);
            letter = letterObj.GetComponent<MatrixLetter>();
            letter.mLetterImages = m_LetterImages.m_Sprites;
            letter.id = mLetterId++;
            letter.m_Width = m_LetterWidth;
            letter.m_Height = m_LetterHeight;
            letter.row = -1;
        } else {
            // The pool is used as a stack; taking from the end avoids shifting the list.
            letter = mLetterPool[mLetterPool.Count - 1];
            mLetterPool.RemoveAt(mLetterPool.Count - 1);
        }
        int i = UnityEngine.Random.Range(0, mInitLayoutWords.Count);
        letter.candidateWord = mInitLayoutWords[i].ToLower();
        letter.candidateDirection = UnityEngine.Random.Range(0, DR4.Length);
        // The SPACE marker means the cell is still blank, and MakeLetter and MakeWord only fill or
        // overwrite cells holding it or a matching letter.
        letter.letter = SPACE;
        letter.hint = false;
        letter.gameObject.SetActive(true);
        return letter;
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    /// <param name="mapString">
    /// 地图字符串布局
    /// </param>
    public void StartGame(string mapString) {
        // resolve mapString
        string[] map = null;
        // Map rows are separated by '|' and listed top row first, and the first row sets the
        // column count. For example, "abc|def" gives 2 rows and 3 columns, with "def" as the
        // bottom row.
        if (!string.IsNullOrEmpty(mapString)) {
            map = mapString.Trim().ToLower().Split(WORD_SPLITOR);
            m_Rows = map.Length;
            if (m_Rows <= 0) {
                return;
            }
            m_Cols = map[0].Length;
            if (m_Cols <= 0) {
                return;
            }
        }

        // reset
        SceneUtil.DestroyChildrenByTag(m_LetterContainer.gameObject, "DynamicAttach");
        // Leftover tiles are destroyed by tag rather than returned to the pool, so the pool is
        // cleared too and starts empty for the new game.
        mMap = null;
        mMap2 = null;
        mShuffledIndices = null;
        mLetterPool.Clear();
        mTouchingLetters.Clear();
        mGameState = GameState.Init;
        mCurrentWord = string.Empty;
        m_CurrentWord.SetActive(false);

        // Reseeding makes the same seed give the same random layout, refills and hint choices, as
        // long as the same sequence of calls happens.
        UnityEngine.Random.InitState(m_Seed);

        // 跟据字母矩阵矩形区域计算缩放比
        float scaleX = m_LetterContainer.rect.width / (m_LetterWidth * m_Cols);
        // Uniform scale fits the grid in the container. For a 1000 by 1200 container with 7 by 8
        // tiles of 160: scaleX = 1000 / 1120 ≈ 0.893 and scaleY = 1200 / 1280 ≈ 0.938, so scale ≈
        // 0.893 (capped at 1.5).
        float scaleY = m_LetterContainer.rect.height / (m_LetterHeight * m_Rows);
        // 暂时只支持均匀缩放，即等比例缩放
        float scale = Mathf.Min(scaleX, scaleY);
        // 限制缩放以适应屏幕
        scale = Math.Min(scale, 1.5f);
        m_LetterContainer.localScale = new Vector3(scale, scale, 1);
        // 底部剩余高度
        float remainedHeight = m_LetterContainer.rect.height - m_LetterHeight * m_Rows * scale;
        // 额外加点底部填充距离，美观
        if (float.IsNaN(mLetterContainerPaddingBottom)) {
            // The original bottom offset is captured only the first time, marked by the NaN start
            // value. Later games then add padding to the original offset instead of piling it on.
            mLetterContainerPaddingBottom = m_LetterContainer.offsetMin.y;
        }
        // Half of the unused height is added to the bottom offset. In the example above, 1200 −
        // 1280 × 0.893 ≈ 57, so the grid moves up about 28.5.
        m_LetterContainer.offsetMin = new Vector2(m_LetterContainer.offsetMin.x, mLetterContainerPaddingBottom + remainedHeight / 2f);

        // 设置底座宽度
        m_Ground.m_Width = m_LetterWidth * m_Cols;
        // A four-row-tall floor centred at -height/2 has its top edge at y = 0. That is exactly
        // the bottom edge of row 0, whose centre sits at 0.5 × tile height.
        m_Ground.m_Height = m_LetterHeight * 4;
        m_Ground.position = new Vector2(0, -(m_Ground.m_Height / 2));

        // set scissor rect
        float maxWidth = m_LetterWidth * m_Cols;
        float maxHeight = m_LetterHeight * m_Rows;
        // The scissor covers only the visible rows, from y = 0 up to m_Rows tiles. Tiles in the
        // spawn row above stay clipped.
        Rect letterScissorRect = new Rect(-maxWidth / 2, 0, maxWidth, maxHeight);
        m_LetterCameraScissor.SetScissorRect(m_LetterContainer, letterScissorRect);

        mLettersRect.anchoredPosition = Vector2.zero;
        mLettersRect.sizeDelta = letterScissorRect.size;
        // At least one extra row is kept above the visible rows. The code here uses only row
        // m_Rows of that extra space, as the spawn row filled by PrepareTopRow.
        m_ExtTopRows = Mathf.Max(1, m_ExtTopRows);
        mMap = new MatrixLetter[m_Rows + m_ExtTopRows, m_Cols]; // 扩展顶部的行数
        // Visit flags cover only the visible rows, matching the bounds SearchWord checks.
        mVisited = new bool[m_Rows, m_Cols];
        mLetterId = 0;
        // This call must come after the new mMap exists, since HideArrows enumerates it to clear
        // hint flags.
        HideArrows();

        m_ScoreTextContainer.SetActive(false);

        // With no map string, the shuffled index array is rebuilt for the new grid size before
        // random planting begins.
        if (map == null) {
            ShuffleIndices();
        }
        
        // Tiles are revealed over time by a coroutine. mGameState stays Init until it finishes, so
        // drags are ignored while the grid builds.
        StartCoroutine(InitRequireLetters(map));
    }

    /// <summary>
    /// 初始化要求的字母
    /// 从下往上，从左往右（偶数行），从右往左（奇数行）显现字母
    /// </summary>
    private System.Collections.IEnumerator InitRequireLetters(string[] map) {
        // Rows fill bottom to top, and even rows go left to right while odd rows go right to left.
        // Each cell waits 0.05 s, so a 7 by 8 grid takes about 2.8 s. Random planting can only
        // write into cells already created, because MakeWord rejects null cells.
        for (int row = 0; row < m_Rows; row++) {
            if (row % 2 == 0) {
                for (int col = 0; col < m_Cols; col++) {
                    MatrixLetter letter = AcquireLetter();
                    mMap[row, col] = letter;
                    ResetLetter(letter, row, col);
                    if (map != null) {
                        // The bottom grid row reads the last map segment. A segment shorter than
                        // m_Cols is padded with 'z'.
                        char mapLetter = col < map[m_Rows - 1 - row].Length ? map[m_Rows - 1 - row][col] : 'z';
                        letter.letter = mapLetter;
                    } else {
                        // A planted word may overwrite blank cells created earlier, so later cells
                        // can already hold letters, and MakeLetter then leaves them unchanged.
                        MakeLetter(letter);
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            } else {
                for (int col = m_Cols - 1; col >= 0; col--) {
                    MatrixLetter letter = AcquireLetter();
                    mMap[row, col] = letter;
                    ResetLetter(letter, row, col);
                    if (map != null) {
                        char mapLetter = col < map[m_Rows - 1 - row].Length ? map[m_Rows - 1 - row][col] : 'z';
                        letter.letter = mapLetter;
                    } else {
                        MakeLetter(letter);
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
        guideShowing = false;
        mGameState = GameState.Normal;
        // Input becomes possible from here, and the guide or target display is deferred by half a
        // second.
        Invoke("ShowGuideOrTarget", 0.5f);
    }

    private void ShowGuideOrTarget() {
        m_MatrixModeMain.ShowGuideOrTarget();
    }

    /// <summary>
    /// Places a tile at the centre of cell (i, j), with rows counting upward from the floor. For 7
    /// columns of width 160, column 0 has x = (0 − 3) × 160 = -480, and row 0 has y = 80. Physics
    /// is cleared and guide touchability is removed.
    /// </summary>
    private void ResetLetter(MatrixLetter letter, int i, int j) {
        letter.row = i;
        letter.col = j;
        float x = (j - (m_Cols - 1) / 2f) * m_LetterWidth;
        float y = (i + 0.5f) * m_LetterHeight;
        letter.position = new Vector2(x, y);
        // reset physical parameters
        letter.acceleration = Vector2.zero;
        letter.m_InvMass = 0f;
        letter.touchableInGuide = false;
        // Visible rows render in the UI layer, while the spawn row uses the scissor layer so it is
        // clipped outside the grid.
        SceneUtil.SetLayerInViewTree(
            letter.transform, 0 <= letter.row && letter.row < m_Rows ? UI_LAYER : SCISSOR_LAYER);
    }

    /// <summary>
    /// A drag starts only from Normal. The previous selection is released, the direction state is
    /// reset, and OnDrag is called at once so the first touched tile is selected immediately.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData) {
        if (mGameState != GameState.Normal) {
            return;
        }
        mGameState = GameState.Touching;
        ClearTouchingLetters();
        mLastAcceptedTouchPos.Set(float.NaN, 0);
        mTouchDirection = Vector2.zero;
        mCurrentWord = string.Empty;
        OnDrag(eventData);
    }

    /// <summary>
    /// Adds the touched tile to the selection when it is a valid next step, undoes the last tile
    /// when the drag returns to the one before it, and ends the drag on an illegal jump. The first
    /// tile of a drag may be anywhere in the grid.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData) {
        if (mGameState != GameState.Touching) {
            return;
        }
        int size = mTouchingLetters.Count;
        string newWord = mCurrentWord;
        // The touch point is converted into the letter container's local space, the same space as
        // MatrixLetter.position, so hit testing can compare them directly.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_LetterContainer.transform as RectTransform, eventData.position, mCanvas.worldCamera, out mTouchPos);
        if (float.IsNaN(mLastAcceptedTouchPos.x)) {
            mLastAcceptedTouchPos = mTouchPos;
        }
        // 计算触摸方向，触摸移动累积一定偏移量才计算一次，减小计算量
        Vector2 dir = mTouchPos - mLastAcceptedTouchPos;
        // Small jitters are ignored, and each larger step adds its unit direction to the running
        // direction, which is then normalized again.
        if (dir.magnitude >= Mathf.Max(m_LetterWidth, m_LetterHeight) / mTouchSlopDivide) {
            mLastAcceptedTouchPos = mTouchPos;
            dir.Normalize();
            mTouchDirection += dir;
            mTouchDirection.Normalize();
        }
        bool backTrack = false;
        MatrixLetter touchLetter = null;
        // Takes the first tile whose hit circle contains the touch. Tiles in the spawn row never
        // count, because IsHitLetter rejects them.
        foreach (MatrixLetter letter in mMap) {
            if (letter != null && IsHitLetter(letter, mTouchPos)) {
                touchLetter = letter;
                break;
            }
        }
        // This loop runs at most once, and its breaks act as early exits from the validation
        // block.
        while (size > 0 && touchLetter != null) {
            MatrixLetter lastTouchLetter = mTouchingLetters[size - 1];
            // 检测连接的合法性
            int dr = Mathf.Abs(lastTouchLetter.row - touchLetter.row);
            int dc = Mathf.Abs(lastTouchLetter.col - touchLetter.col);
            if (dr > 1 || dc > 1) {
                backTrack = true;
                break;
            }
            // The drag angle snaps to the nearest of eight 45° directions matching DR8 and DC8.
            // For example, a direction of (0.7, 0.7) gives 45°, which is index 1, up and to the
            // right. A direction of (0, -1) gives -90°, which becomes (-2 + 8) % 8 = 6, straight
            // down. A zero direction, as right after a tile is added, gives 0°, which means right.
            float angle = Mathf.Atan2(mTouchDirection.y, mTouchDirection.x) * Mathf.Rad2Deg;
            int dir8 = (Mathf.RoundToInt(angle / 45f) + DR8.Length) % DR8.Length;
            int nextValidRow = lastTouchLetter.row + DR8[dir8];
            int nextValidCol = lastTouchLetter.col + DC8[dir8];
            // If the predicted next cell lies inside the grid, only that cell is accepted, and any
            // other touched tile, including the last one, is ignored for this event. If the
            // prediction points outside the grid, this check is skipped.
            if (0 <= nextValidRow && nextValidRow < m_Rows && 0 <= nextValidCol && nextValidCol < m_Cols && touchLetter != mMap[nextValidRow, nextValidCol]) {
                touchLetter = null;
                break;
            }
            // Touching an already selected tile other than the last one either undoes the last
            // tile, when it is the tile before the last, or ends the drag.
            if (lastTouchLetter != touchLetter && touchLetter.state != MatrixLetterState.Normal) {
                if (size > 1) {
                    MatrixLetter previousLetter = mTouchingLetters[size - 2];
                    if (previousLetter == touchLetter) {
                        mTouchingLetters.RemoveAt(size - 1);
                        newWord = newWord.Substring(0, size - 1);
                        lastTouchLetter.state = MatrixLetterState.Normal;
                        break;
                    }
                }
                backTrack = true;
            }
            break;
        }
        // Ending here scores the selection made so far and moves the state to Fading, so later
        // drag events in this gesture are ignored.
        if (backTrack) {
            OnEndDrag(eventData);
        } else if (touchLetter != null && touchLetter.state == MatrixLetterState.Normal) {
            mTouchingLetters.Add(touchLetter);
            touchLetter.state = MatrixLetterState.Touching;
            mTouchDirection = Vector2.zero;
            newWord += touchLetter.letter;
        }
        if (mCurrentWord != newWord) {
            mCurrentWord = newWord;
            SceneUtil.SetText(m_CurrentWord, newWord.ToUpper());
            m_CurrentWord.SetActive(true);
        }
    }

    /// <summary>
    /// Only a drag that is still active is finished. The word is rebuilt from the selected tiles
    /// and looked up in the large trie. A match starts the removal sequence; a miss flashes the
    /// tiles and returns to Normal after 0.7 s.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData) {
        if (mGameState != GameState.Touching) {
            return;
        }
        mGameState = GameState.Fading;
        string str = string.Empty;
        foreach (MatrixLetter letter in mTouchingLetters) {
            str += letter.letter;
        }
        // Validation uses the large trie, while the small trie is used only for planting filters
        // and the first hint search.
        bool successed = mLargeTrieTree.Query(str);

        if (successed)
        {
            HideHandGuide();
            foreach (MatrixLetter letter in mTouchingLetters) {
                if (letter.state == MatrixLetterState.Touching) {
                    letter.state = MatrixLetterState.Fading;
                }

                // More matched letters than pooled blasts are counted, but only the first ten
                // blasts are repositioned.
                if (mBlastNum < BlastMaxNum)
                {
                    mBlastPool[mBlastNum].transform.localPosition = letter.position;
                }
                mBlastNum++;

            }
            // Every tile in the grid is dimmed during removal. RemoveFadedLetters undims them 1 s
            // later, and the end of falling undims them again.
            mDimming = true;
            // dim map letters
            foreach (MatrixLetter letter in mMap) {
                if (letter != null) {
                    letter.dim = true;
                }
            }

            // callback OnLetterMatrixWordRemoved
            if (onLetterMatrixWordRemoved != null)
            {
                // The callback returns a score. Only a positive score shows the "+score" label,
                // placed at the last selected tile.
                int ret = onLetterMatrixWordRemoved(str);
                if (ret > 0)
                {
                    MatrixLetter letter = mTouchingLetters[mTouchingLetters.Count - 1];
                    Vector2 position = (letter.gameObject.transform as RectTransform).anchoredPosition;
                    (m_ScoreTextContainer.transform as RectTransform).anchoredPosition = position;
                    SceneUtil.SetTitle(m_ScoreTextContainer, "+" + ret);
                    m_ScoreTextContainer.SetActive(true);
                    
                    m_ScoreTextAnimator.SetTrigger("show");
                }
            }

            // start blast
            Invoke("OnStartBlast", 0.3f);

            // start feedback animation
            Invoke("OnLetterFadeAnimationEnd", 0.8f);
            // The steps happen in order. At 0.3 s the blasts play. At 0.8 s the matched cells are
            // emptied and falling starts. At 1.0 s the matched tiles are hidden and returned to
            // the pool.
            Invoke("RemoveFadedLetters", 1f);
        } else {
            // Only tiles still in Touching are marked as wrong. Hinted tiles get a separate state
            // so their hint can be restored afterwards.
            foreach (MatrixLetter letter in mTouchingLetters) {
                if (letter.state == MatrixLetterState.Touching) {
                    if (letter.hint) {
                        letter.state = MatrixLetterState.WrongWordHint;
                    } else {
                        letter.state = MatrixLetterState.WrongWord;
                    }
                }
            }
            // callback 
            if (onLetterMatrixWordFailed != null) {
                onLetterMatrixWordFailed(str);
            }
            
            m_CurrentWord.SetActive(false);
            // mGameState stays Fading until the wrong-word animation ends, so a new drag cannot
            // start during it.
            Invoke("OnWrongWordAnimationEnd", 0.7f);
        }
    }

    /// <summary>
    /// Plays the blasts positioned in OnEndDrag and resets the count for the next match.
    /// </summary>
    private void OnStartBlast()
    {
        for (int i = 0; i < mBlastNum; i++)
        {
            ParticleSystem ps = mBlastPool[i].GetComponent<ParticleSystem>();
            ps.Play();
        }
        mBlastNum = 0;
    }

    /// <summary>
    /// Returns wrongly selected tiles to Normal and sets hint again on those that had it. The
    /// selection list stays filled until the next drag clears it.
    /// </summary>
    private void OnWrongWordAnimationEnd() {
        foreach (MatrixLetter letter in mTouchingLetters) {
            if (letter.state == MatrixLetterState.WrongWord) {
                letter.state = MatrixLetterState.Normal;
            }
            if (letter.state == MatrixLetterState.WrongWordHint) {
                letter.state = MatrixLetterState.Normal;
                letter.hint = true;
            }
        }
        mGameState = GameState.Normal;
    }

    private void OnScoreTextAnimationEnd() {
        m_ScoreTextContainer.SetActive(false);
    }

    /// <summary>
    /// Only now are the matched tiles removed from mMap. This leaves the gaps that UpdateFalling
    /// uses to start tiles above them falling.
    /// </summary>
    private void OnLetterFadeAnimationEnd() {
        // inavlidate words
        foreach (MatrixLetter letter in mTouchingLetters) {
            if (letter.state == MatrixLetterState.Fading) {
                mMap[letter.row, letter.col] = null;
            }
        }
        m_CurrentWord.SetActive(false);

        mGameState = GameState.Falling;
    }

    /// <summary>
    /// Tiles are pooled only after falling has begun. By then they are no longer in mMap, so the
    /// physics passes never see them.
    /// </summary>
    private void RemoveFadedLetters() {
        // 停止 dim 的效果
        mDimming = false;
        // 恢复地图上 letter 的显示透明度
        foreach (MatrixLetter letter in mMap) {
            if (letter != null) {
                letter.dim = false;
            }
        }

        foreach (MatrixLetter letter in mTouchingLetters) {
            if (letter.state == MatrixLetterState.Fading) {
                letter.dim = false;
                letter.gameObject.SetActive(false);
                mLetterPool.Add(letter);
            }
        }
        mTouchingLetters.Clear();
    }

    /// <summary>
    /// Releases tiles still held in Touching and empties the selection. Tiles in other states keep
    /// their state.
    /// </summary>
    public void ClearTouchingLetters() {
        foreach (MatrixLetter letter in mTouchingLetters) {
            if (letter.state == MatrixLetterState.Touching) {
                letter.state = MatrixLetterState.Normal;
            }
        }
        mTouchingLetters.Clear();
    }

    /// <summary>
    /// A tile counts as hit when the touch lies within half the larger tile dimension of its
    /// centre, which is 80 units for 160 by 160 tiles.
    /// </summary>
    public bool IsHitLetter(MatrixLetter letter, Vector2 touchPos) {
        // 透出容器部分的字母不可触摸
        if (letter.row >= m_Rows) {
            return false;
        }
        // 只有 guide 模式下处于亮显状态的字母可触摸
        if (guideShowing && !letter.touchableInGuide) {
            return false;
        }
        Vector2 m = letter.position - touchPos;
        float r = Mathf.Max(m_LetterWidth, m_LetterHeight);
        return m.magnitude < r * 0.5f;
    }

    /// <summary>
    /// Falling uses a fixed step of 0.16 per frame rather than the measured frame time, so the
    /// simulated time advances by the same amount each rendered frame.
    /// </summary>
    private void Update() {
        if (mGameState == GameState.Falling) {
            float dt = 0.16f;
            UpdateFalling(dt);
        }
    }

    /// <summary>
    /// Runs one physics step for falling tiles. It starts tiles above gaps falling, spawns refills
    /// above the grid, integrates motion, resolves collisions, moves each tile to the cell its
    /// position now maps to, snaps tiles that have settled, and ends the phase once no tile is
    /// still falling.
    /// </summary>
    private void UpdateFalling(float dt) {
        // 处理单个字母下落
        for (int i = 0; i < m_Rows; i++) {
            for (int j = 0; j < m_Cols; j++) {
                MatrixLetter letter = mMap[i, j];
                if (letter == null || letter.state != MatrixLetterState.Normal) {
                    continue;
                }
                // 下一行有空隙或正在下落，则该字母应该开始下落
                bool falling = i > 0 && (mMap[i - 1, j] == null || mMap[i - 1, j].state == MatrixLetterState.Falling);
                if (falling) {
                    letter.state = MatrixLetterState.Falling;
                    letter.acceleration = mGravity;
                    letter.m_InvMass = m_LetterInvMass;
                }
            }
        }
        // 创建行比填出矩阵矩阵多一行
        PrepareTopRow();

        // 统一更新坐标
        foreach (MatrixLetter letter in mMap) {
            if (letter == null || letter.state != MatrixLetterState.Falling) {
                continue;
            }
            // Only tiles in the Falling state move. Landed and Normal tiles keep their positions.
            letter.UpdatePosition(dt);
        }

        // 碰撞检测
        for (int p = 0; p < COLLIDE_TEST_PASS; p++) {
            // Four passes, scanned top down, let corrections travel along a stacked column. The id
            // comparison tests each pair of tiles once per pass, and each tile is also tested
            // against the floor box.
            for (int i = m_Rows; i >= 0; i--) {
                for (int j = 0; j < m_Cols; j++) {
                    MatrixLetter letter1 = mMap[i, j];
                    if (letter1 == null) {
                        continue;
                    }
                    foreach (MatrixLetter letter2 in mMap) {
                        if (letter2 == null || letter1.id <= letter2.id) {
                            continue;
                        }
                        letter1.CollisionTest(letter2);
                    }
                    letter1.CollisionTest(m_Ground);
                }
            }
        }

        // 更新行列改变的方块，构成一个新的瓷砖地图
        for (int i = 0; i <= m_Rows; i++) {
            for (int j = 0; j < m_Cols; j++) {
                MatrixLetter letter = mMap[i, j];

                // 可能被 remove 掉
                if (letter == null) {
                    continue;
                }

                // 反向索引更新
                int newCol = Mathf.RoundToInt(letter.position.x / m_LetterWidth + (m_Cols - 1) / 2f);
                int newRow = Mathf.RoundToInt(letter.position.y / m_LetterHeight - 0.5f);
                if (0 <= newRow && newRow <= m_Rows && 0 <= newCol && newCol < m_Cols) {
                    if (mMap[newRow, newCol] == null) {
                        // A tile moves only into an empty cell at the same row or lower, so
                        // bouncing upward never reassigns it to a higher row.
                        if (newRow <= letter.row) {
                            letter.row = newRow;
                            letter.col = newCol;
                            mMap[newRow, newCol] = letter;
                            mMap[i, j] = null;
                        }
                    }
                }
            }
        }

        // 检测掉落终止
        bool stopFalling = true;
        foreach (MatrixLetter letter in mMap) {
            if (letter == null || letter.state != MatrixLetterState.Falling) {
                continue;
            }
            float standardX = (letter.col - (m_Cols - 1) / 2f) * m_LetterWidth;
            float standardY = (letter.row + 0.5f) * m_LetterHeight;
            Vector2 standardPos = new Vector2(standardX, standardY);
            // A falling tile lands only when it has stopped and lies within 2 units of its cell
            // centre. It is then snapped to the exact centre and made static. Any tile still
            // falling keeps the phase going.
            if (letter.IsStopped()) {
                // 距离正确坐标小于 2 时为终止
                if ((letter.position - standardPos).magnitude < 2f) {
                    letter.state = MatrixLetterState.Landed;
                    letter.acceleration = Vector2.zero;
                    letter.m_InvMass = 0f;
                    letter.position = standardPos;
                    SceneUtil.SetLayerInViewTree(letter.transform, 0 <= letter.row && letter.row < m_Rows ? UI_LAYER : SCISSOR_LAYER);
                    continue;
                }
            }
            stopFalling = false;
        }
        // Once every tile is settled, Landed tiles return to Normal, all tiles are undimmed, input
        // is allowed again, and the stop-falling callback runs.
        if (stopFalling) {
            mGameState = GameState.Normal;
            foreach (MatrixLetter letter in mMap) {
                if (letter == null) {
                    continue;
                }
                letter.state = MatrixLetterState.Normal;
                letter.dim = false;
            }
            if (onLetterMatrixStopFalling != null) {
                onLetterMatrixStopFalling();
            }
        }
        // 更新 transform ui 显示
        foreach (MatrixLetter letter in mMap) {
            if (letter == null) {
                continue;
            }
            letter.UpdateUIPosition();
        }
    }

    /// <summary>
    /// For each column, a refill tile is created in the spawn row when the top visible cell is
    /// empty. One is also created when the tile there is falling and has dropped to or below its
    /// cell centre, and the refill starts with that tile's velocity so the two move together. A
    /// spawn-row tile is reset only when it is not already falling.
    /// </summary>
    private void PrepareTopRow() {
        for (int j = 0; j < m_Cols; j++) {
            Vector2 prepareVelocity = Vector2.zero;
            MatrixLetter prevLetter = mMap[m_Rows - 1, j];
            if (prevLetter != null) {
                if (prevLetter.state != MatrixLetterState.Falling) {
                    // 不应该发生的逻辑，会产生重叠的字母
                    continue;
                }
                // The top visible row's centre is at (m_Rows − 0.5) × height, which is 1200 for 8
                // rows of 160. A tile still above that has not yet cleared room for a refill.
                if (prevLetter.position.y > (prevLetter.row + 0.5f) * m_LetterHeight) {
                    continue;
                }
                prepareVelocity = prevLetter.velocity;
            }
            if (mMap[m_Rows, j] == null) {
                // A new refill tile gets a frequency-weighted random letter instead of a planted
                // word.
                mMap[m_Rows, j] = AcquireLetter();
                mMap[m_Rows, j].letter = RandomLetter();
            }
            MatrixLetter letter = mMap[m_Rows, j];
            // 避免已经下落的字母闪烁
            if (letter.state != MatrixLetterState.Falling) {
                ResetLetter(letter, m_Rows, j);
                letter.velocity = prepareVelocity;
                letter.state = MatrixLetterState.Falling;
                letter.acceleration = mGravity;
                letter.m_InvMass = m_LetterInvMass;
            }
        }
    }

    /// <summary>
    /// Treats Alphabet.sLetterFrequency as ascending cumulative thresholds and returns the first
    /// letter whose threshold is at least r. For example, with thresholds 0.1 and 0.3, r = 0.2
    /// gives the second letter. If r exceeds every threshold, 'a' is returned.
    /// </summary>
    private static char RandomLetter() {
        float r = UnityEngine.Random.value;
        for (int i = 0; i < Alphabet.sLetterFrequency.Length; i++) {
            if (r <= Alphabet.sLetterFrequency[i]) {
                return Alphabet.Letters[i];
            }
        }
        return 'a';
    }

    /// <summary>
    /// 载入 trie tree
    /// 如果 dictText 为 mDictionaryText 则将单词记录到候选单词表
    /// </summary>
    private TrieTree LoadTrieTree(TextAsset dictText) {
        // Builds a trie from one word per line. Lines are trimmed and lowercased, and words
        // shorter than 3 or longer than 8 letters are skipped. The large dictionary inserts every
        // remaining word, while the small one inserts only words the large trie already holds.
        TrieTree tree = new TrieTree();
        string[] lines = dictText.text.Split(new char[] { '\n' });
        foreach (string text in lines) {
            if (text == null) {
                continue;
            }
            // Trimming also removes a trailing carriage return left by splitting on '\n' alone.
            string word = text.Trim().ToLower();
            if (word.Length < MIN_WORD_LENGTH || word.Length > MAX_WORD_LENGTH) {
                continue;
            }
            // 只将 mLargeDictionaryText 中也存在的单词插入 trie tree
            if (dictText == m_LargeDictionaryText || mLargeTrieTree.Query(word)) {
                tree.Insert(word);
            }
            // Every length-valid word of the small dictionary becomes a planting candidate,
            // including words missing from the large trie.
            if (dictText == m_DictionaryText) {
                mInitLayoutWords.Add(word);
            }
        }
        return tree;
    }

    /// <summary>
    /// 随机乱序行列
    /// </summary>
    private void ShuffleIndices() {
        // The array is allocated once per grid size, because StartGame nulls it, then refilled in
        // row-major order and permuted on every call.
        if (mShuffledIndices == null) {
            mShuffledIndices = new Vector2[m_Rows * m_Cols];
            for (int idx = 0, i = 0; i < m_Rows; i++) {
                for (int j = 0; j < m_Cols; j++, idx++) {
                    mShuffledIndices[idx] = Vector2.zero;
                }
            }
        }
        for (int idx = 0, i = 0; i < m_Rows; i++) {
            for (int j = 0; j < m_Cols; j++, idx++) {
                mShuffledIndices[idx].Set(i, j);
            }
        }
        // This is a Fisher–Yates shuffle. Random.Range with int bounds excludes the upper bound,
        // so each slot swaps with any slot from 0 to idx inclusive.
        for (int idx = mShuffledIndices.Length - 1; idx > 0; idx--) {
            int newLoc = UnityEngine.Random.Range(0, idx + 1);
            Vector2 tmp = mShuffledIndices[idx];
            mShuffledIndices[idx] = mShuffledIndices[newLoc];
            mShuffledIndices[newLoc] = tmp;
        }
    }

    /// <summary>
    /// 随机每个容器造词
    /// </summary>
    private void MakeLetter(MatrixLetter letter) {
        // Only a blank cell is filled. There is a 0.75 chance of planting the cell's whole
        // candidate word from here in its candidate direction; otherwise the cell takes only the
        // word's first letter.
        if (letter == null || letter.letter != SPACE) {
            return;
        }
        float r = UnityEngine.Random.value;
        if (r < mMakeWordProbability) {
            MakeWord(letter.candidateWord, letter.candidateWord, letter.candidateDirection, 0, letter.row, letter.col);
        } else {
            letter.letter = letter.candidateWord[0];
        }
    }

    /// <summary>
    /// 随机填补所有空容器为字母
    /// </summary>
    private void MakeLetters() {
        // 乱序一次行列索引顺序
        ShuffleIndices();
        int number = 0;
        // Blank cells are visited in random order. number counts how many plantings succeeded.
        for (int k = 0; k < mShuffledIndices.Length; k++) {
            int i = (int)mShuffledIndices[k].x;
            int j = (int)mShuffledIndices[k].y;
            MatrixLetter letter = mMap[i, j];
            if (letter == null || letter.letter != SPACE) {
                continue;
            }
            float r = UnityEngine.Random.value;
            if (r < mMakeWordProbability) {
                if (MakeWord(letter.candidateWord, letter.candidateWord, letter.candidateDirection, 0, i, j)) {
                    number++;
                }
            } else {
                letter.letter = letter.candidateWord[0];
            }
        }
    }

    /// <summary>
    /// 从矩阵中的某个容器，递归填充单词
    /// </summary>
    /// <returns><c>true</c>, if word was made, <c>false</c> otherwise.</returns>
    /// <param name="fullWord">用来填充的单词</param>
    /// <param name="word">当前正在填充的字母对应单词</param>
    /// <param name="dir">转变方向</param>
    /// <param name="dirChanges">方向转变了几次</param>
    private bool MakeWord(string fullWord, string word, int dir, int dirChanges, int row, int col) {
        // Plants the remaining letters of word starting at (row, col). It fails on leaving the
        // grid, reaching a null cell, or meeting a different letter. A matching letter is
        // accepted, so words can share letters. Each letter is written before the recursion
        // continues, so a later failure leaves a partial word in place.
        if (row < 0 || row >= m_Rows || col < 0 || col >= m_Cols) {
            return false;
        }
        char letter = word[0];
        MatrixLetter matrixLetter = mMap[row, col];
        if (matrixLetter == null) {
            return false;
        }
        if (matrixLetter.letter != SPACE && matrixLetter.letter != letter) {
            return false;
        }

        matrixLetter.letter = letter;
        if (word.Length <= 1) {
            return true;
        }
        // The recursion consumes one letter per level, so its depth equals the word length.
        word = word.Substring(1);

        int[] dr = DR4;
        int[] dc = DC4;
        float r = UnityEngine.Random.value;
        // After two turns, or on a coin flip, the word continues straight on.
        if (dirChanges >= 2 || r < 0.5f) {
            return MakeWord(fullWord, word, dir, dirChanges, row + dr[dir], col + dc[dir]);
        }

        // 可以试着变化方向
        int startLoc = UnityEngine.Random.Range(0, dr.Length);
        int startDir = startLoc;
        for (int l = 0; l < dr.Length; l++) {
            startDir = (startLoc + l) % dr.Length;
            // 尽量不转弯
            if (Mathf.Abs(startDir - dir) > dr.Length / 4 || startDir == dir) {
                continue;
            }
            if (MakeWord(fullWord, word, startDir, dirChanges + 1, row + dr[startDir], col + dc[startDir])) {
                return true;
            }
        }
        // When every allowed turn fails, this returns false without trying to continue straight.
        return false;
    }

    /// <summary>
    /// 从矩阵中搜索能够找到的单词
    /// </summary>
    /// <returns><c>true</c>, if word was made, <c>false</c> otherwise.</returns>
    /// <param name="row">当前容器行数</param>
    /// <param name="col">当前容器列数</param>
    /// <param name="dir">目标容器相对当前容器的方向标识，允许初始化为超出方向索引的数字</param>
    /// <param name="dirChanges">方向转变了几次</param>
    /// <param name="dirs">搜索到的方向序列</param>
    /// <param name="node">当前访问的 Trie 树节点</param>
    private bool[,] mVisited;// 避免回路
    /// <summary>
    /// Depth-first search that follows tile letters down the trie in eight directions without
    /// revisiting cells. When a cell ends a word, it records the path and returns true without
    /// extending that path further. The best path found so far is stored in
    /// mSearchResultCurCellDirs: fewest turns wins, and among equal turns the longer path wins.
    /// Nested results are ignored, so the method returns true only when the starting cell alone
    /// ends a word.
    /// </summary>
    private bool SearchWord(int row, int col, int dir, int dirChanges, string dirs, TrieNode node) {
        // 初始化
        if (node == null) {
            // Visit flags are cleared only when no node is passed in. Hint passes a root, so it
            // relies on every marked cell being unmarked again before return.
            node = mTrieTree.GetRoot();
            for (int i = 0; i < m_Rows; i++) {
                for (int j = 0; j < m_Cols; j++) {
                    mVisited[i, j] = false;
                }
            }
        }
        MatrixLetter matrixLetter = mMap[row, col];
        if (matrixLetter == null) {
            return false;
        }
        char letter = matrixLetter.letter;
        node = node.mChildren[Alphabet.GetCharIndex(letter)];
        if (node == null) {
            return false;
        }
        // dirs gets one digit per visited cell. The first digit is the incoming direction, which
        // is 8 for the starting cell, a value outside DR8.
        dirs += (char)('0' + dir);
        // 找到单词，5 个方向混合，从起始行起始列大小顺序计较
        if (node.mIsEnd) {
            // 规范化方向数组
            string fullDirs = (char)('0' + dirChanges) + dirs.Substring(1);
            // Digits compare as characters, so the turn count is compared numerically. A path only
            // replaces one with equal turns if it is strictly longer, so the first of several
            // equal paths is kept.
            if (fullDirs[0] < mSearchResultCurCellDirs[0] || (fullDirs[0] == mSearchResultCurCellDirs[0] && fullDirs.Length > mSearchResultCurCellDirs.Length)) {
                mSearchResultCurCellDirs = fullDirs;
            }
            return true;
        }

        mVisited[row, col] = true;

        int[] dr = DR8;
        int[] dc = DC8;
        float r = UnityEngine.Random.value;
        // Half the time the search tries to continue straight first, otherwise from a random
        // direction. All eight directions are tried either way, so the start only decides which of
        // several equal paths is found first.
        int startLoc = r < 0.5f ? dir : UnityEngine.Random.Range(0, dr.Length);
        int startDir = startLoc;
        for (int l = 0; l < dr.Length; l++) {
            // 尽量不转弯
            startDir = (startLoc + l) % dr.Length;
            int nextRow = row + dr[startDir];
            int nextCol = col + dc[startDir];
            if (nextRow < 0 || nextRow >= m_Rows || nextCol < 0 || nextCol >= m_Cols) {
                continue;
            }
            if (mVisited[nextRow, nextCol]) {
                continue;
            }
            // The first step always counts as a turn, because the start direction is 8. That is
            // why a search begins with dirChanges at -1.
            int nextDirChanges = startDir == dir ? dirChanges : dirChanges + 1;
            SearchWord(nextRow, nextCol, startDir, nextDirChanges, dirs, node);
        }

        // Unmarking on the way out keeps every visit flag false between top-level searches.
        mVisited[row, col] = false;

        // Results reach the caller through mSearchResultCurCellDirs, not this return value.
        return false;
    }

    /// <summary>
    /// 能否做出提示
    /// </summary>
    public bool CanHint() {
        // Hints are allowed only while the grid is idle in Normal.
        return mGameState == GameState.Normal;
    }

    /// <summary>
    /// 设置提示可视
    /// </summary>
    public void SetHintVisible(bool visible) {
        // Shows or hides the arrows child found in Awake.
        mArrowsContainer.gameObject.SetActive(visible);
    }

    /// <summary>
    /// 做出提示
    /// </summary>
    /// <param name="shuffling">是否用于重新分组</param>
    public bool Hint(bool shuffling) {
        // 先搜索小词典，再搜索大词典
        bool success = Hint(shuffling, mTrieTree.GetRoot()) || Hint(shuffling, mLargeTrieTree.GetRoot());
        // Searches the small trie first and uses the large one only if it finds nothing. A found
        // word is marked and guided only when not shuffling. Passing true keeps this method from
        // calling ShuffleLetters, which itself calls Hint(true).
        if (success) {
            if (!shuffling) {
                RetraceWord(false);
            }
        } else {
            if (!shuffling) {
                ShuffleLetters();
            }
        }
        return success;
    }

    /// <summary>
    /// 提示逻辑
    /// </summary>
    /// <returns><c>true</c>, if was found, <c>false</c> otherwise.</returns>
    /// <param name="shuffling">是否用于重新分组</param>
    private bool Hint(bool shuffling, TrieNode root) {
        // Clears existing hint flags and the hand guide, and reshuffles the scan order so that
        // equal candidates vary between calls.
        HideArrows();

        ShuffleIndices();
        // Result slots are indexed by word length. -1 marks a length with no candidate yet.
        for (int i = 0; i < mSearchResultRows.Length; i++) {
            mSearchResultRows[i] = -1;
            mSearchResultDirs[i] = string.Empty;
        }
        bool found = false;
        for (int k = 0; k < mShuffledIndices.Length; k++) {
            int i = (int)mShuffledIndices[k].x;
            int j = (int)mShuffledIndices[k].y;
            mSearchResultCurCellDirs = new string(UCHAR_CLOCKWISE_FINAL_2_SUB_CELL, 1);
            // DR8.Length stands in for "no incoming direction", and -1 turns lets the first step
            // bring the count to 0.
            SearchWord(i, j, DR8.Length, -1, string.Empty, root);
            string dirs = mSearchResultCurCellDirs;
            // A result shorter than 3, including the one-character '9' start value, means no word
            // starts at this cell.
            if (dirs.Length < MIN_WORD_LENGTH) {
                continue;
            }
            string oldDirs = mSearchResultDirs[dirs.Length];
            // For each word length, a start with fewer turns replaces the stored one, and a tie
            // replaces it on a coin flip.
            if (string.IsNullOrEmpty(oldDirs) || dirs[0] < oldDirs[0] || (dirs[0] == oldDirs[0] && UnityEngine.Random.value < 0.5f)) {
                mSearchResultRows[dirs.Length] = i;
                mSearchResultCols[dirs.Length] = j;
                mSearchResultDirs[dirs.Length] = dirs;
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// Sized MAX_WORD_LENGTH + 2, so indices up to 9 exist while lengths 3 to 8 are used.
    /// </summary>
    private int[] mSearchResultRows = new int[MAX_WORD_LENGTH + 2];
    private int[] mSearchResultCols = new int[MAX_WORD_LENGTH + 2];
    private string[] mSearchResultDirs = new string[MAX_WORD_LENGTH + 2];
    /// <summary>
    /// Best path for the cell being searched: the first character is the turn count, and each
    /// further digit is a DR8 step.
    /// </summary>
    private string mSearchResultCurCellDirs;
    /// <summary>
    /// Start value: '9' sorts above any turn count the search records, so the first real path
    /// always replaces it.
    /// </summary>
    private const char UCHAR_CLOCKWISE_FINAL_2_SUB_CELL = '9';
    /// <summary>
    /// Chooses a word length among those found, walks its stored path from the start cell, and
    /// marks each tile as hinted before showing the hand guide. It must be called only after a
    /// search found something; otherwise row stays -1.
    /// </summary>
    private void RetraceWord(bool isShuffle) {
        int bestWordLength = MIN_WORD_LENGTH;
        for (int i = MIN_WORD_LENGTH; i <= MAX_WORD_LENGTH; i++) {
            if (mSearchResultRows[i] >= 0) {
                // Scanning lengths 3 to 8, each found length replaces the choice on a coin flip,
                // or always if the current choice is empty. For example, with lengths 3 and 5
                // found, 5 is chosen half the time.
                if (UnityEngine.Random.value < 0.5f || mSearchResultRows[bestWordLength] < 0) {
                    bestWordLength = i;
                }
            }
        }
        int col = mSearchResultCols[bestWordLength];
        int row = mSearchResultRows[bestWordLength];
        string dirs = mSearchResultDirs[bestWordLength];
        // During a shuffle the choice is computed but nothing is marked or shown.
        if (isShuffle) {
            return;
        }
        string searchword = string.Empty;
        MatrixLetter letter = mMap[row, col];
        letter.hint = true;
        mHintLetters.Add(letter);
        searchword += letter.letter;
        for (int i = 1; i < dirs.Length; i++) {
            // Index 0 of dirs holds the turn count, so the walk starts at 1. Each digit is an
            // index into DR8 and DC8.
            int d = dirs[i] - '0';
            row += DR8[d];
            col += DC8[d];
            letter = mMap[row, col];
            letter.hint = true;
            mHintLetters.Add(letter);
            searchword += letter.letter;
        }
        ShowHandGuide();
    }

    /// <summary>
    /// Sets the hint flags again on the stored hint tiles after 1 s, unless there are none.
    /// </summary>
    public void ShowHintDelay()
    {
        Invoke("ShowHint", 1f);
    }

    private void ShowHint()
    {
        if (mHintLetters == null || mHintLetters.Count == 0)
        {
            return;
        }
        foreach (MatrixLetter letter in mHintLetters)
        {
            letter.hint = true;
        }
    }

    /// <summary>
    /// Creates the hand and chains a 0.3 s move between each pair of consecutive hint cells, with
    /// positions expressed in the hand's local space. A 0.8 s pause follows, and the list ends with
    /// its own first animation before it is sequenced.
    /// </summary>
    private void ShowHandGuide() {
        m_Hand = GameObject.Instantiate(m_HandPrefab, m_HandContainer.transform);
        m_Hand.SetActive(true);
        Vector3 Pcell1 = Vector3.zero;
        Vector3 Pcell2 = Vector3.zero;
        foreach (MatrixLetter letter in mHintLetters) {

            RectTransform cell = GetCell(letter.row, letter.col);
            // A zero vector marks that no cell has been processed yet. The first cell only sets
            // the starting point.
            if (Pcell1 == Vector3.zero)
            {
                Pcell1 = m_Hand.transform.InverseTransformPoint(cell.TransformPoint(cell.rect.center));
                Pcell2 = m_Hand.transform.InverseTransformPoint(cell.TransformPoint(cell.rect.center));
            }
            else
            {
                Pcell1 = Pcell2;
                Pcell2 = m_Hand.transform.InverseTransformPoint(cell.TransformPoint(cell.rect.center));
                TranslateAnimation anim = new TranslateAnimation(Pcell1.x, Pcell1.y, Pcell2.x, Pcell2.y);
                anim.duration = 0.3f;
                m_Anims.Add(anim);
            }
        }
        TweenAnimation sleepAnim = new TweenAnimation();
        sleepAnim.duration = 0.8f;
        m_Anims.Add(sleepAnim);
        // The list passed to Sequence ends with its own first animation.
        m_Anims.Add(m_Anims[0]);
        TweenAnimation.Sequence(m_Anims);
        m_Anims[0].startDelay = 0.3f;
        // 开始动画
        m_Anims[0].Start(m_Hand);
    }

    /// <summary>
    /// Removes the hand and starts fresh hint and animation lists, so a new guide does not reuse
    /// steps from an old one.
    /// </summary>
    private void HideHandGuide() {
        if (m_Hand != null) {
            GameObject.DestroyObject(m_Hand);
        }
        mHintLetters = new List<MatrixLetter>();
        m_Anims = new List<TweenAnimation>();
    }

    /// <summary>
    /// 隐藏箭头
    /// </summary>
    private void HideArrows() {
        // Clears hint flags on every tile in the grid, including the spawn row, and removes the
        // hand guide.
        foreach (MatrixLetter letter in mMap) {
            if (letter != null) {
                letter.hint = false;
            }
        }
        HideHandGuide();
    }

    /// <summary>
    /// 是否能洗乱
    /// </summary>
    public bool CanShuffle()
    {
        return mGameState == GameState.Normal;
    }

    /// <summary>
    /// 洗乱字母，用来解决无可提示的情况
    /// </summary>
    public void ShuffleLetters() {
        // Shuffling starts only from Normal and blocks input while it runs. The visible rows are
        // copied into mMap2, then up to three random permutations are tried. The first that yields
        // a hint is animated into place; if none does, the game ends.
        if (mGameState != GameState.Normal) {
            return;
        }
        mGameState = GameState.Shuffling;
        if (mMap2 == null) {
            mMap2 = new MatrixLetter[m_Rows, m_Cols];
        }
        // 做一份原始的 mMap
        for (int i = 0; i < m_Rows; i++) {
            for (int j = 0; j < m_Cols; j++) {
                mMap2[i, j] = mMap[i, j];
            }
        }
        for (int tries = 0; tries < 3; tries++) {
            ShuffleIndices();
            // 重排地图
            for (int k = 0; k < mShuffledIndices.Length; k++) {
                int i = (int)mShuffledIndices[k].x;
                int j = (int)mShuffledIndices[k].y;
                // Row-major slot k receives the tile from the k-th shuffled cell of the copy. For
                // 7 columns, k = 9 is cell (1, 2).
                mMap[k / m_Cols, k % m_Cols] = mMap2[i, j];
            }
            // Searching with true only looks for a word, without marking tiles or showing the
            // hand.
            if (Hint(true)) {
                float tweenDuration = 0.5f;
                for (int i = 0; i < m_Rows; i++) {
                    for (int j = 0; j < m_Cols; j++) {
                        MatrixLetter letter = mMap[i, j];
                        Vector2 oldPosition = letter.position;
                        // Each tile's row, column, layer and target position are updated
                        // immediately, while a 0.5 s tween moves it visually from its old
                        // position.
                        ResetLetter(letter, i, j);
                        Vector2 newPosition = letter.position;
                        TranslateAnimation anim = new TranslateAnimation(oldPosition.x, oldPosition.y, newPosition.x, newPosition.y);
                        anim.duration = tweenDuration;
                        anim.Start(letter.gameObject);
                        // Only the last cell's tween returns the state to Normal when it ends,
                        // which unblocks input.
                        if (i == m_Rows - 1 && j == m_Cols - 1) {
                            anim.endListener = (anim2) => {
                                RetraceWord(true);
                                mGameState = GameState.Normal;
                            };
                        }
                    }
                }
                return;
            }
        }
        // After three failed permutations the state becomes GameOver, which blocks drags, hints
        // and shuffles.
        mGameState = GameState.GameOver;
        if (onLetterMatrixNoHint != null) {
            onLetterMatrixNoHint();
        }
    }

    /// <summary>
    /// Assumes the cell is occupied; the tile's RectTransform is used for hand positions.
    /// </summary>
    public RectTransform GetCell(int row, int col) {
        return mMap[row, col].gameObject.transform as RectTransform;
    }

    public RectTransform GetLettersRect() {
        return mLettersRect;
    }

    /// <summary>
    /// Makes a tile touchable while guideShowing is true, which IsHitLetter checks.
    /// </summary>
    public void SetCellTouchable(int row, int col) {
        mMap[row, col].touchableInGuide = true;
    }

    private Transform mArrowsContainer;
    private RectTransform mLettersRect;
    private TrieTree mTrieTree;
    private TrieTree mLargeTrieTree;
    private static readonly char[] WORD_SPLITOR = new char[]{'|'};
    /// <summary>
    /// Four-way steps: index 0 is right, 1 is up (row + 1), 2 is left and 3 is down.
    /// </summary>
    private static readonly int[] DR4 = new int[]{0, 1, 0, -1};
    private static readonly int[] DC4 = new int[]{1, 0, -1, 0};
    /// <summary>
    /// Eight-way steps counterclockwise from right in 45° steps, with rows growing upward. Index 2
    /// is up and 6 is down, matching the angle / 45 rounding in OnDrag.
    /// </summary>
    private static readonly int[] DR8 = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };
    private static readonly int[] DC8 = new int[] { 1, 1, 0, -1, -1, -1, 0, 1 };
}
