/*
 * Builds a word-grid puzzle from a JSON level, reveals its cells on screen and checks the words
 * the player submits. SetPuzzle splits the "map" string into rows, makes a LetterCell for every
 * non-'#' character, and records each run of two or more letters going right, and going down
 * unless uncross mode is on. Layout scales the grid to the panel and starts FindNextCell, which
 * places cells in a ripple from the top-left and tells m_CrosswordMain when every cell is placed.
 * SelectWord, Hint and ResumeHint then change cell states and keep mLetterCount in step, so
 * SetPuzzle must run before any of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


[ExecuteInEditMode]
public class CrosswordPanel : MonoBehaviour
// -----------------------------------------------------------------------
// Purpose: Crossword Algo
// -----------------------------------------------------------------------
{
    /// <summary>
    /// When true, SetPuzzle records only left-to-right words, so vertical runs of letters are never
    /// matched or hinted.
    /// </summary>
    public bool m_UncrossMode;
    public GameObject m_LetterCellPrefab;
    public Sprite m_LetterBg1;

    /// <summary>
    /// Reference cell sizes indexed by the grid's row count, with GAP_SIZE as the matching gaps;
    /// Layout reads them as CELL_SIZE[mRows], so a level may have at most 15 rows.
    /// </summary>
    private static readonly float[] CELL_SIZE = new float[] { 0f, 1f, 2f, 198f, 180f, 156f, 132f, 114f, 102f, 90f, 81f, 72f, 72f, 72f, 72f, 15f };
    private static readonly float[] GAP_SIZE  = new float[] { 0f, 1f, 2f, 12f,  12f,  12f,  6f,   6f,   5f,   5f,   4f,   4f,   4f,   4f,   4f,   15f };

    /// <summary>
    /// Step tables indexed by direction: 0 moves right, 1 up, 2 left, 3 down. Words use only 0
    /// (across) and 3 (down), and a word's cells are found by adding DR/DC to the row and column
    /// once per letter.
    /// </summary>
    public static readonly int[] DR = new int[] { 0, -1,  0, 1};
    public static readonly int[] DC = new int[] { 1,  0, -1, 0};

    /// <summary>
    /// Marks an empty square in the map string; any other character becomes a letter cell.
    /// </summary>
    public const char SPACE = '#';
    private const float PADDING_FACTOR = 0f;
    private const float GAP_FACTOR = 0.05f;

    /// <summary>
    /// Separates map rows, bonus words and the saved list of found words.
    /// </summary>
    public static readonly char[] WORD_SPLITOR = new char[] {'|'};
    public const string WORD_CONNECTOR = "|";


    public CrosswordMain m_CrosswordMain;

    // private
    private bool mEditorMode;
    private bool mStarted;

    // ---
    public string letters { get; set; }
    public int score { get; set; }

    /// <summary>
    /// Number of letter cells in the grid; blank editor cells are not counted, and the puzzle is
    /// complete when the Visible count in mLetterCount reaches this value.
    /// </summary>
    private int mLetterTotalCount;
    /// <summary>
    /// Letter cells per state, indexed by the LetterState cast to int; each state change below
    /// moves one unit between two slots so the total stays mLetterTotalCount.
    /// </summary>
    private int[] mLetterCount = new int[3];

    private int mRows;
    private int mCols;
    private float mCellSize;
    private float mCellsLeft;
    private float mCellsTop;
    private float mCellsGap;

    private string mSpecialWord;
    private string[] mExtraWords;

    private List<LetterCell> mCells;
    /// <summary>
    /// Grid lookup by [row, col]; only letter cells are stored, so blank squares stay null.
    /// </summary>
    private LetterCell[,] mCellMap;

    /// <summary>
    /// Counts the cells placed by FindNextCell; the game is reported ready when it equals
    /// mCells.Count.
    /// </summary>
    private int setPuzzleNum;

    // --- hint anim ---
    public GameObject m_HintAnimPrefab;
    // ---

    // --- words -------    
    private class WordItem 
    {
        public string mWord;
        /// <summary>
        /// Index into DR/DC, always 0 or 3; with mRow, mCol and mLength it locates every cell of
        /// the word.
        /// </summary>
        public int mDirection;
        public int mRow;
        public int mCol;
        public int mLength;
    
        /// <summary>
        /// Set once the word has been found, so a later match reports EXIST and Hint skips the
        /// word.
        /// </summary>
        public bool mSelected;
    }

    /// <summary>
    /// mWords keeps discovery order for Hint's rotating search, while mWordMap finds a word by its
    /// text; because of the map each word may appear only once in a grid.
    /// </summary>
    private List< WordItem > mWords;
    private Dictionary<string, WordItem> mWordMap;
    // ---

    // --- crazy related ------
    private int maxLetterWordCount;
    // <--- crazy related


    private int minLetterWordCount;

    // --- success related---
    private int correctWordSuccessive;
    // <--- success related

    private bool isSpecialWord;
    /// <summary>
    /// True until the first SelectWord call that passes the length and bonus checks;
    /// StartShowCorrectWords reads it to pick the first-word reward.
    /// </summary>
    private bool firstSelectWord = true;

    void Awake()
    {
    }

    void Start()
    {
    }

    /// <summary>
    /// Clears the previous puzzle: removes children tagged "DynamicAttach", empties the cell and
    /// word collections and resets score and the reward counters; mRows, mCols and mEditorMode are
    /// left for SetPuzzle to set.
    /// </summary>
    private void Reset()
    {
        // --- init variables ---
        setPuzzleNum = 0;

        // --- clear existing game object ---
        SceneUtil.DestroyChildrenByTag(this.gameObject, "DynamicAttach");
        mCells = new List<LetterCell>();
        mCellMap = null;

        // --- words  
        mExtraWords = null;
        mSpecialWord = null;
        mWords = new List< WordItem >();
        mWordMap = new Dictionary<string, WordItem>();

        // ---
        score = 0;

        // --- crazy related ---
        maxLetterWordCount = 0;
        minLetterWordCount = 0;

        // --- success related ---
        correctWordSuccessive = 0;
        firstSelectWord = true;
        isSpecialWord = false;
    }

    /// <summary>
    /// Fits the grid inside the panel's rect and then starts the reveal from the cell nearest the
    /// top-left.
    /// </summary>
    private void Layout()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float width = rt.rect.width;
        float height = rt.rect.height;

        if (mRows <= 0 || mCols <= 0) return;

        // Starts from the reference size for this row count; the scale below can only shrink it,
        // never enlarge it.
        float cellSizeRef = CELL_SIZE[mRows];
        float gap = GAP_SIZE[mRows];
        float scaleX = width / (cellSizeRef * mCols + gap * (mCols - 1));
        float scaleY = height / (cellSizeRef * mRows + gap * (mRows - 1));
        // Takes the tighter of the two axes and caps at 1. Example: 5 rows, 5 columns, width 600:
        // the reference width is 156*5 + 12*4 = 828, so scaleX is 600/828 ≈ 0.72 and cells become
        // about 113 wide if the height allows it.
        float scale = Mathf.Min(1f, Mathf.Min(scaleX, scaleY));
        cellSizeRef *= scale;
        gap *= scale;

        // The grid is centred on the panel's origin: left is minus half the total width and top is
        // plus half the total height.
        float left = (cellSizeRef * mCols + gap * (mCols - 1)) * -0.5f;
        float top  = (cellSizeRef * mRows + gap * (mRows - 1)) * 0.5f;

        mCellSize = cellSizeRef;
        mCellsLeft = left;
        mCellsTop = top;
        mCellsGap = gap;

        // Seeds the ripple reveal; if the start cell is already placed, as on reLayout, the
        // coroutine stops at once.
        LetterCell firstCell = GetStartCell();
        StartCoroutine(this.FindNextCell(firstCell.row, firstCell.col));
    }

    /// <summary>
    /// Returns the cell with the smallest row+col. The comparison is strict and mCells is filled
    /// row by row, so on a tie the cell in the upper row wins.
    /// </summary>
    private LetterCell GetStartCell()
    {
        int result = 0;
        for (int i = 1; i < mCells.Count; i++)
        {
            if (GetCellOrder(mCells[i]) < GetCellOrder(mCells[result]))
            {
                result = i;
            }
        }
        return mCells[result];
    }

    /// <summary>
    /// Like GetStartCell but considers only cells not yet active, meaning not yet placed; if every
    /// cell is active it falls back to mCells[0].
    /// </summary>
    private LetterCell GetStartCellForSpecial()
    {
        int result = 0;
        bool first = true;
        for (int i = 0; i < mCells.Count; i++)
        {
            if (!mCells[i].gameObject.activeSelf)
            {
                if (first)
                {
                    result = i;
                    first = false;
                }
                else if (GetCellOrder(mCells[i]) < GetCellOrder(mCells[result]))
                {
                    result = i;
                }
            }
        }
        return mCells[result];
    }

    /// <summary>
    /// Recursive flood fill that places one cell and then spreads to its four neighbours, each
    /// branch as its own coroutine.
    /// </summary>
    IEnumerator FindNextCell(int tRow, int tCol)
    {
        // Stepping off the grid ends the branch; when the level has a special word it also starts
        // a new ripple from the earliest unplaced cell, which lets cells unreachable from the
        // first start still be placed.
        if (tRow < 0 || tRow >= mRows || tCol >= mCols || tCol < 0)
        {
            if (mSpecialWord != null)
            {
                LetterCell firstCell = GetStartCellForSpecial();
                StartCoroutine(this.FindNextCell(firstCell.row, firstCell.col));
            }
            yield break;
        }
        for (int i = 0; i < mCells.Count; i++)
        {
            if (mCells[i].row == tRow && mCells[i].col == tCol)
            {
                // An active cell has already been placed, so this branch stops; this keeps the
                // fill from revisiting cells and stops setPuzzleNum from counting a cell twice.
                if (mCells[i].gameObject.activeSelf)
                {
                    yield break;
                }
                SetCellPosition(mCells[i], mCells[i].row, mCells[i].col);
                setPuzzleNum++;
                // The last cell placed fires the ready sequence once: selected words, hint words,
                // then OnGameReady.
                if (setPuzzleNum == mCells.Count)
                {   m_CrosswordMain.SetSelectedWords();
                    m_CrosswordMain.SetHintWords(false);
                    m_CrosswordMain.OnGameReady();
                    yield break;
                }
                // The 0.1 s pause before spreading makes the cells appear one ring at a time
                // instead of all in one frame.
                yield return new WaitForSeconds(0.1f);
                StartCoroutine(this.FindNextCell(mCells[i].row - 1, mCells[i].col));
                StartCoroutine(this.FindNextCell(mCells[i].row + 1, mCells[i].col));
                StartCoroutine(this.FindNextCell(mCells[i].row, mCells[i].col - 1));
                StartCoroutine(this.FindNextCell(mCells[i].row, mCells[i].col + 1));
            }
        }
    }

    /// <summary>
    /// Diagonal distance from the top-left corner; for example, cell (2, 3) has order 5.
    /// </summary>
    private int GetCellOrder(LetterCell cell)
    {
        return cell.row + cell.col;
    }

    /// <summary>
    /// Recomputes sizes after the panel's rect changes and moves the cells already shown to their
    /// new places.
    /// </summary>
    public void reLayout()
    {
        Layout();
        foreach (LetterCell cell in mCells)
        {
            if (cell.gameObject.activeSelf) SetCellPosition(cell, cell.row, cell.col);
        }
    }

    /// <summary>
    /// Places the cell's centre. Example with left -414, size 156, gap 12: column 2 gives x = -414
    /// + 156*2.5 + 12*2 = 0, the middle of a 5-column grid; y works the same way downward from top.
    /// </summary>
    public void SetCellPosition(LetterCell cell, int row, int col)
    {
        float x = mCellsLeft + mCellSize * (col + 0.5f) + mCellsGap * col;
        float y = mCellsTop - mCellSize * (row + 0.5f) - mCellsGap * row;
        cell.SetPositionAndSize(x, y, mCellSize, mCellSize);
        cell.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds a new puzzle from the level JSON: letters for the keyboard, the special word, bonus
    /// words and the '|'-separated map, then runs Layout to start the reveal.
    /// </summary>
    public void SetPuzzle(JSONNode json, bool editorMode, Sprite[] letterImages, bool showSpecialWordCoin)
    {
        Reset();
        mEditorMode = editorMode;
        letters = LevelManager.RearrangeLetters((string)json["letters"]);

        mSpecialWord = (string)json["special"];
        string bonusWords = (string)json["bonus"];
        if (bonusWords != null && bonusWords.Length > 0)
        {
            mExtraWords = bonusWords.Split(CrosswordPanel.WORD_SPLITOR);
        }

        string bin = (string)json["map"];
        // Each part is one grid row; the column count is taken from the first row, and every row
        // is read up to that length.
        string[] map = bin.Split(WORD_SPLITOR);
        mRows = map.Length;
        if (mRows <= 0) return;
        mCols = map[0].Length;

        mCellMap = new LetterCell[mRows, mCols];
        mLetterCount[0] = mLetterCount[1] = mLetterCount[2] = mLetterTotalCount = 0;
        Transform trans = this.transform;
        for (int i = 0; i < mRows; i++)
        {
            for (int j = 0; j < mCols; j++)
            {
                char ch = map[i][j];
                if (ch != SPACE)
                {
                    GameObject go = Instantiate(m_LetterCellPrefab, trans);
                    LetterCell cell = go.GetComponent<LetterCell>();
                    cell.mLetterImages = letterImages;
                    mCells.Add(cell);
                    mCellMap[i, j] = cell;
                    cell.letter = ch;
                    // Editor mode shows every letter at once, while play mode starts them Hidden;
                    // the starting state is counted so the counts add up to mLetterTotalCount.
                    cell.letterState = editorMode ? LetterState.Visible : LetterState.Hidden;
                    mLetterCount[(int)cell.letterState]++;
                    mLetterTotalCount++;
                    cell.row = i;
                    cell.col = j;

                    // Tries to start an across word (direction 0) and a down word (direction 3)
                    // here; a word is recorded only when this cell is its first letter.
                    FindWord(map, i, j, 0);
                    if (!m_UncrossMode)
                    {
                        FindWord(map, i, j, 3);
                    }
                }
                else
                {
                    // In editor mode a blank square still gets a cell with letter ' ' so it can be
                    // laid out, but it goes into neither mCellMap nor the letter counts.
                    if (editorMode)
                    {
                        GameObject go = Instantiate(m_LetterCellPrefab, trans);
                        LetterCell cell = go.GetComponent<LetterCell>();
                        mCells.Add(cell);
                        cell.letter = ' ';
                        cell.row = i;
                        cell.col = j;
                    }
                }
            }
        }

        // --- coins ---
        if (showSpecialWordCoin && mSpecialWord != null)
        {
            List<LetterCell> cells = new List<LetterCell>();
            // Marks the special word's cells with coins; if the special word is not in the grid
            // GetWordCells returns false and no coins are placed.
            if (GetWordCells(mSpecialWord, cells))
            {
                foreach (LetterCell cell in cells)
                {
                    cell.coin = true;
                }
            }
        }
        // <--- coins

        Layout();
    }

    /// <summary>
    /// Reads the word starting at (row, col) in direction dir. It returns an empty string when the
    /// square before this one holds a letter, because the cell then sits inside a word. Otherwise
    /// it collects letters until a '#' or the grid edge. Example with rows "CAT" and "A##": (0,0)
    /// gives "CAT" across and "CA" down, and (0,1) gives "" across.
    /// </summary>
    private static string FindWord(string[] map, int rows, int cols, int row, int col, int dir)
    {
        int tRow = row - DR[dir];
        int tCol = col - DC[dir];
        // For directions 0 and 3 the square before is up or left, so it is off the grid only when
        // an index is negative.
        if (tRow >= 0 && tCol >= 0 && map[tRow][tCol] != SPACE)
        {
            return string.Empty;
        }
        string word = string.Empty;
        tRow = row;
        tCol = col;
        while (tRow < rows && tCol < cols)
        {
            char ch = map[tRow][tCol];
            if (ch == SPACE) break;
            word += ch;
            tRow += DR[dir];
            tCol += DC[dir];
        }
        return word;
    }

    /// <summary>
    /// Records the word starting at this cell, if it has two or more letters, in both word
    /// collections and updates score and the shortest and longest lengths.
    /// </summary>
    private void FindWord(string[] map, int row, int col, int dir)
    {
        string word = FindWord(map, mRows, mCols, row, col, dir);
        if (word.Length > 1)
        {
            WordItem wordItem = null;
            mWordMap.TryGetValue(word, out wordItem);
            if (wordItem != null)
            {
                // Two runs with the same text cannot both be keyed in mWordMap, so such a level
                // aborts SetPuzzle.
                throw new System.Exception("Duplicate word: " + word);
            }
            wordItem = new WordItem();
            wordItem.mWord = word;
            wordItem.mDirection = dir;
            wordItem.mRow = row;
            wordItem.mCol = col;
            wordItem.mLength = word.Length;
            mWords.Add(wordItem);
            mWordMap.Add(word, wordItem);
            // Each word adds the score table entry for its length to the puzzle's total.
            score += CrosswordMain.SCORE[word.Length];

            // The longest and shortest lengths feed the reward choice in TryToShowMotivateWord; a
            // minimum of 0 means no word has been recorded yet.
            if (wordItem.mLength > maxLetterWordCount)
            {
                maxLetterWordCount = wordItem.mLength;
            }

            // --- success ---
            if (wordItem.mLength < minLetterWordCount || minLetterWordCount == 0)
            {
                minLetterWordCount = wordItem.mLength;
            }
            // <--- success
        }
    }

    //====================================================================
    public string GetSpecialWord()
    {
        return mSpecialWord;
    }

    /// <summary>
    /// Checks a submitted word and reports WRONG, RIGHT or EXIST to m_CrosswordMain. Bonus words
    /// are checked first and are reported RIGHT each time they are entered, since nothing here
    /// marks them as found.
    /// </summary>
    public void SelectWord(string word, bool isUserInput)
    {
        if (word.Length <= 1)
        {
            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_WRONG);
            return;
        }

        // --- check extra words ---
        if (mExtraWords != null)
        {
            for (int i = 0; i < mExtraWords.Length; i++)
            {
                if (word == mExtraWords[i])
                {
                    m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_RIGHT); // correct
                    m_CrosswordMain.OnExtraWord(word);
                    return;
                }
            }
        }

        WordItem wordItem = null;
        mWordMap.TryGetValue(word, out wordItem);
        // Only a word missing from the grid resets the run of correct answers; bonus words and
        // repeats leave it as it is.
        if (wordItem == null)
        {
            correctWordSuccessive = 0;
            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_WRONG); // does not exist
        }
        else
        {
            // A word already found is not revealed again; with user input its cells play the
            // "exists" animation.
            if (wordItem.mSelected)
            {
                // ---
                int row = wordItem.mRow;
                int col = wordItem.mCol;
                for(int i = 0; i < wordItem.mLength; i++)
                {
                    LetterCell cell = mCellMap[row, col];

                    // --- animation when pull down keyboard
                    if (isUserInput)
                    {
                        cell.ShowExist();
                    }

                    row += CrosswordPanel.DR[wordItem.mDirection];
                    col += CrosswordPanel.DC[wordItem.mDirection];
                }

                m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_EXIST); // exists
            }
            else
            {
                // Marked before the reveal coroutine starts, so submitting the same word during
                // the animation already gets EXIST.
                wordItem.mSelected = true;
                // --- game scene
                StartCoroutine(StartShowCorrectWords(wordItem, word, isUserInput));
            }
        }

        // StartCoroutine runs the coroutine up to its first yield before this line, so
        // StartShowCorrectWords has already read the old value. Any attempt of two or more letters
        // that is not a bonus word clears it, so a first-word reward needs a correct first try.
        if (firstSelectWord) firstSelectWord = false;
    }

    /// <summary>
    /// Reveals a found word letter by letter, saves it to the found-word list and, for player
    /// input, picks a reward message; completion is reported when every letter cell is Visible.
    /// </summary>
    private IEnumerator StartShowCorrectWords(WordItem wordItem, string word, bool isUserInput)
    {
        // Taken before the first yield, while SelectWord has not yet cleared firstSelectWord.
        bool firstWord = firstSelectWord;
        m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_RIGHT); // correct
        int row = wordItem.mRow;
        int col = wordItem.mCol;
        Vector3[] position = new Vector3[50];
        bool[] hasCoin = new bool[50];
        for (int i = 0; i < wordItem.mLength; i++)
        {
            LetterCell cell = mCellMap[row, col];
            position[i] = cell.transform.position;
            hasCoin[i] = cell.coin;
            // Hidden or Hint cells move one count to Visible; a cell already shown by a crossing
            // word is skipped, so it is never counted twice.
            if (cell.letterState != LetterState.Visible)
            {
                mLetterCount[(int)cell.letterState]--;
                mLetterCount[(int)LetterState.Visible]++;
            }
            cell.letterState = LetterState.Visible;
            row += CrosswordPanel.DR[wordItem.mDirection];
            col += CrosswordPanel.DC[wordItem.mDirection];

            if (isUserInput)
            {
                // Only player input is animated letter by letter; other calls reveal the whole
                // word in one frame.
                yield return new WaitForSeconds(0.1f);
            }
        }

        // The positions, coin flags and whether this word finished the puzzle are handed to
        // OnSpecialWord; isSpecialWord then selects the special-word reward just below.
        if (word == mSpecialWord && isUserInput)
        {
            m_CrosswordMain.OnSpecialWord(word, position, hasCoin, mLetterCount[(int)LetterState.Visible] == mLetterTotalCount);
            isSpecialWord = true;
        }

        // --- update last words ---
        GameData gd = GameData.GetInstance();
        // Appends the word to the '|'-separated list stored under "last_level_selected_words"; an
        // empty stored value starts the list without a leading separator.
        string selectedWords = gd.GetString("last_level_selected_words");
        if (selectedWords == string.Empty)
        {
            selectedWords = word;
        }
        else
        {
            selectedWords = selectedWords + CrosswordPanel.WORD_CONNECTOR + word;
        }
        gd.SetString("last_level_selected_words", selectedWords);

        if (isUserInput)
        {
            TryToShowMotivateWord(wordItem, firstWord);
        }

        // Completion is reported here only when the word is not the special word; for the special
        // word with player input, the finished state goes to OnSpecialWord instead.
        if (mLetterCount[(int)LetterState.Visible] == mLetterTotalCount && word != mSpecialWord)
        {
            OnPuzzleCompleted();
        }
    }

    private void OnPuzzleCompleted()
    {
        m_CrosswordMain.OnPuzzleCompleted();
    }

    /// <summary>
    /// Chooses at most one reward message, in priority order: fifth correct word in a row, a first
    /// word longer than the shortest word, the special word, a longest word when lengths differ,
    /// then the last word; -1 means none.
    /// </summary>
    private void TryToShowMotivateWord(WordItem wordItem, bool firstWord)
    {
        int type = -1;
        ++correctWordSuccessive;
        // Example: after four correct words the counter reaches 5, the five-word reward wins and
        // the count starts again from 0.
        if (correctWordSuccessive == 5)
        {
            type = CrosswordMain.REWARD_WORD_TYPE_FINISH_FIVE_WORD;
            correctWordSuccessive = 0;
        }
        else if (firstWord && wordItem.mLength > minLetterWordCount)
        {
            type = CrosswordMain.REWARD_WORD_TYPE_FIRST_WORD;
        }
        else if (isSpecialWord)
        {
            type = CrosswordMain.REWARD_WORD_TYPE_SPECIAL_WORD;
            isSpecialWord = false;
        }
        else if (wordItem.mLength == maxLetterWordCount && maxLetterWordCount > minLetterWordCount)
        {
            type = CrosswordMain.REWARD_WORD_TYPE_LETTER_MAX;
        }
        else if (mLetterCount[(int)LetterState.Visible] == mLetterTotalCount)
        {
            type = CrosswordMain.REWARD_WORD_TYPE_LAST_WORD;
        }
        m_CrosswordMain.ShowMotivateWord(type);
        // Cleared whichever branch was taken, so the special-word flag never carries over to a
        // later word.
        isSpecialWord = false;
    }

    /// <summary>
    /// Turns one hidden letter into a Hint letter. It returns true without charging when nothing is
    /// hidden, and false when a paid hint cannot take the coins; a video hint skips the charge.
    /// </summary>
    public bool Hint(bool videoHint)
    {
        if (mLetterCount[(int)LetterState.Hidden] <= 0) return true;
        if (!videoHint && !m_CrosswordMain.AddCoin(-PropUtil.getInstance().m_HintCost, true))
        {
            return false;
        }

        GameMain.PlaySound("hint_success");

        // A random start word, so repeated hints are spread over different words; with 4 words and
        // index 2 the scan order is 2, 3, 0, 1.
        int index = Random.Range(0, mWords.Count);
        bool hinted = false;
        // The outer pass i = 0 looks at every word except the special word and i = 1 only at the
        // special word, so the special word is hinted last. The j loop tries letter position 0 in
        // every word before position 1 and so on, up to the first eight letters.
        for (int i = 0; i < 2 && !hinted; i++)
        {
            for (int j = 0; j < 8 && !hinted; j++)
            {
                for (int k = 0; k < mWords.Count && !hinted; k++)
                {
                    int wordIndex = (k + index) % mWords.Count;
                    WordItem wordItem = mWords[wordIndex];
                    if (wordItem.mSelected) continue;
                    if (i == 0 && wordItem.mWord == mSpecialWord ||
                        i == 1 && wordItem.mWord != mSpecialWord) continue;
                    // Words shorter than the current position are skipped, which keeps tRow and
                    // tCol inside the word.
                    if (j >= wordItem.mLength) continue;
                    int tRow = wordItem.mRow + DR[wordItem.mDirection] * j;
                    int tCol = wordItem.mCol + DC[wordItem.mDirection] * j;
                    LetterCell cell = mCellMap[tRow, tCol];
                    if (cell.letterState != LetterState.Hidden) continue;
                    if (cell.coin)
                    {
                        m_CrosswordMain.PlayAwingCoinAnim(cell.transform.position);
                    }
                    // A Hint letter is still not Visible, so the puzzle does not count as complete
                    // until the word itself is found.
                    cell.letterState = LetterState.Hint;

                    GameObject go = Instantiate(m_HintAnimPrefab, transform);
                    go.transform.localPosition = (cell.transform as RectTransform).anchoredPosition;
                    StartCoroutine(DestroyHintPrefab(go));

                    mLetterCount[(int)LetterState.Hidden]--;
                    mLetterCount[(int)LetterState.Hint]++;

                    // --- update last hint position ---
                    GameData gd = GameData.GetInstance();
                    string lastHintPos = gd.GetString("last_level_hint_position");
                    // Hint positions are saved as a space-separated list of row and column pairs
                    // appended to "last_level_hint_position".
                    lastHintPos += " " + tRow + " " + tCol;
                    gd.SetString("last_level_hint_position", lastHintPos);

                    hinted = true;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Applies a hint at a given cell. With isResume the cell must already be Hint and the counts
    /// stay as they are; otherwise a Hidden cell becomes Hint and one count moves from Hidden to
    /// Hint.
    /// </summary>
    public void ResumeHint(int row, int col, bool isResume)
    {
        LetterCell cell = mCellMap[row, col];
        if (cell.letterState == (isResume ? LetterState.Hint : LetterState.Hidden))
        {
            cell.letterState = LetterState.Hint;
            if (!isResume)
            {
                mLetterCount[(int)LetterState.Hidden]--;
                mLetterCount[(int)LetterState.Hint]++;
            }
        }
    }

    /// <summary>
    /// Removes the hint animation object 2.5 s after Hint creates it.
    /// </summary>
    private IEnumerator DestroyHintPrefab(GameObject go)
    {
        yield return new WaitForSeconds(2.5f);
        Destroy(go);
    }

    /// <summary>
    /// Fills outCells with the cells of a word in the grid, first letter first; returns false for a
    /// null or unknown word.
    /// </summary>
    public bool GetWordCells(string word, List<LetterCell> outCells)
    {
        if (mWords == null || word == null) return false;
        WordItem wordItem = null;
        mWordMap.TryGetValue(word, out wordItem);
        if (wordItem == null) return false;

        // Cleared only after the word is found, so a false return leaves the caller's list as it
        // was.
        outCells.Clear();
        int row = wordItem.mRow;
        int col = wordItem.mCol;
        for (int i = 0; i < word.Length; i++)
        {
            outCells.Add(mCellMap[row, col]);
            row += CrosswordPanel.DR[wordItem.mDirection];
            col += CrosswordPanel.DC[wordItem.mDirection];
        }

        return true;
    }

    /// <summary>
    /// Lists every across and down word of two or more letters in a level's map without building
    /// cells. It ignores m_UncrossMode and allows duplicates, and at each cell the across word is
    /// added before the down word.
    /// </summary>
    public static List<string> FindWordsInMap(string jsonString)
    {
        List<string> ret = new List<string>();
        JSONNode json = JSON.Parse(jsonString);
        string bin = (string)json["map"];
        string[] map = bin.Split(WORD_SPLITOR);
        int rows = map.Length;
        if (rows <= 0) return ret;
        int cols = map[0].Length;

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                char ch = map[i][j];
                if (ch != SPACE)
                {
                    string word = FindWord(map, rows, cols, i, j, 0);
                    string word2 = FindWord(map, rows, cols, i, j, 3);
                    if (word.Length > 1)
                        ret.Add(word);
                    if (word2.Length > 1)
                        ret.Add(word2);
                }
            }
        }

        return ret;
    }
}
