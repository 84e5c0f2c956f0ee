/*
 * Runs the in-level crossword screen. It loads a puzzle's JSON into the keyboard and the panel,
 * passes word selections between them, and turns special words, bonus words and a finished puzzle
 * into coins, score and saved progress. Per-level state is read from GameData under
 * mCurrentLevelId in SetPuzzle and written back as it changes, so a reopened level resumes where
 * it stopped. Message 20002 sets the level and starts it, and message 20012 then replays saved
 * hints and selected words before marking the game ready. A timed chest offers a hint for a
 * rewarded video, and several guide dialogs are scheduled one second after each level starts.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class CrosswordMain : LayerMain {
    public const int REWARD_VIDEO_COIN_GET = 25;
    public const int HINT_COST = 50;
    /// <summary>
    /// Bonus-word score indexed by word length, covering lengths 0 to 10. Lengths up to 2 score 0,
    /// length 3 scores 1, and each further letter adds 2, so a 5-letter bonus word scores 5.
    /// </summary>
    public static readonly int[] SCORE = { 0, 0, 0, 1, 3, 5, 7, 9, 11, 13, 15 };
    private int mCurrentLevelId = 1;

    /// <summary>
    /// Static flag that is true only while SetPuzzle runs, so OnSelectWordResult ignores results
    /// the panel reports during loading.
    /// </summary>
    public static bool sSettingPuzzle = false;
    private bool mHasPuzzle = false;

	public bool m_EditorMode = false;

    public CrosswordPanel m_Panel = null;
    public Keyboard m_Keyboard = null;
	public GameObject m_Log = null;

    public string m_Json = null;

    public UnityEngine.UI.Text m_CoinText = null;

    //Letters Sprite
    public SpriteGroup m_LettersSprites = null;
    public SpriteGroup m_CurrentWordsLettersSprites = null;

	public GameObject m_RewardWordBg = null;
	public GameObject m_RewardWord = null;

	public const int REWARD_WORD_TYPE_LAST_WORD = 0;
	public const int REWARD_WORD_TYPE_LETTER_MAX = 1;
	public const int REWARD_WORD_TYPE_SPECIAL_WORD = 2;
	public const int REWARD_WORD_TYPE_FIRST_WORD = 3;
	public const int REWARD_WORD_TYPE_FINISH_FIVE_WORD = 4;

    public GameObject m_AwingCoin;
    public GameObject m_CoinIcon;

    /// <summary>
    /// Holds the same bonus words in two forms: a list used for lookups and for the ExtraWords
    /// dialog, and a joined string saved under "level_extra_words".
    /// </summary>
    private List<String> mSelectedExtraWords = new List<String>();
    private String mAllSelectedExtraWords = String.Empty;
    /// <summary>
    /// Set from OnSpecialWord when the special word is also the last word, so completion waits
    /// until the last flying coin arrives.
    /// </summary>
    private bool mShouldCallOnPuzzleCompleted = false;

    public const int AWING_CHEST_START_LEVEL = 4;
    /// <summary>
    /// Seconds to wait before the chest appears: 29 until "level_awing_chest_show_first" has been
    /// set by a shown chest, and 59 after that.
    /// </summary>
    public const float AWING_CHEST_SHOW_DURATION_FIRST = 29 * 1.0f;
    public const float AWING_CHEST_SHOW_DURATION_NORMAL = 59 * 1.0f;
    public GameObject m_AwingChestPrefab;
    private GameObject mAwingChest;
    private IEnumerator mAwingChestCoroutine;

    public GameObject m_GiftEntrance;

    public GameObject m_Hint;

    public GameObject m_MenuRedDot;

    public GameObject m_GoldenFinger;

    public static bool mHasShowLoginRewardDialog = false;

    public GameObject mExtraWords = null;
    private bool mExtraWordGuideShown = false;

    /// <summary>
    /// Bonus words found in the current level but not yet paid out. Each is also saved per level,
    /// so an interrupted level keeps them until OnPuzzleCompleted pays and resets them.
    /// </summary>
    private int mNewExtraWordCount = 0;
    private int mNewExtraWordScore = 0;
    private bool mSpecialWordCoinCollected = false;

    /// <summary>
    /// Cached copy of the stored "coins" total. It drives the coin text and the hint price colour,
    /// and UpdateCoins and OnShow bring it back in line with GameData.
    /// </summary>
    private int mCoins;

	public CrosswordMain() {
		
	}
	
	// Use this for initialization
    public override void Awake() {
        base.Awake();

        // These three listeners are removed again in OnDestroy.
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.AddADUpdateListener(OnADUpdate);
        ThemeManager.AddThemeChangeListeners(OnThemeChanged);
    }

	void Start () {
        AppUtils.SendHostMessage(4501, 1, 0);

        GameData gameData = GameData.GetInstance();
        OnThemeChanged(gameData.GetInt("selected_theme_id"));

        mExtraWordGuideShown = PlayerGuide.HasExtraWordsGuideShown();
        mExtraWords.SetActive(mExtraWordGuideShown);

		// Only loads m_Json when no puzzle has been set yet, for example a JSON string assigned on
		// the component. A level started through StartCrossword has already set mHasPuzzle.
		if(!mHasPuzzle && !string.IsNullOrEmpty(m_Json)) {
			SetPuzzle(m_Json, false);
		}

        int versionCode = AppUtils.GetVersionCode();
        // The golden-finger button shows when the version code is 0 or odd and hides when it is
        // even. For example, 12 hides it and 13 shows it.
        if (versionCode == 0) {
            m_GoldenFinger.SetActive(true);
        } else {
            m_GoldenFinger.SetActive(versionCode % 2 == 0 ? false : true);
        }
	}

	public void SetPuzzle(string puzzle, bool editorMode) {
		var json = JSON.Parse(puzzle);
		SetPuzzle(json, editorMode);
	}

	/// <summary>
	/// Builds the level from parsed JSON. Saved per-level state is read first because the panel is
	/// told whether to draw special-word coins, and it draws them only if they were not collected
	/// before. The saved bonus words are then restored.
	/// </summary>
	public void SetPuzzle(JSONNode json, bool editorMode) {

        m_Panel.m_UncrossMode = LevelManager.sUncrossMode;

		mHasPuzzle = true;
        sSettingPuzzle = true;

        GameData gameData = GameData.GetInstance();
        mSpecialWordCoinCollected = gameData.GetBoolInArray("level_special_word_coin_collected", mCurrentLevelId);

        mNewExtraWordCount = gameData.GetIntInArray("level_extra_word_count", mCurrentLevelId);
        mNewExtraWordScore = gameData.GetIntInArray("level_extra_word_score", mCurrentLevelId);


		// Keeps the serialized puzzle so it can be loaded again later.
		m_Json = json.ToString();
        string letters = LevelManager.RearrangeLetters((string)json["letters"]);

        //set Letter Sprites
        m_Keyboard.SetLetters(letters, m_LettersSprites.m_Sprites, m_CurrentWordsLettersSprites.m_Sprites);
        m_Panel.SetPuzzle(
            json,
            editorMode,
            m_LettersSprites.m_Sprites,
            !mSpecialWordCoinCollected);

        mAllSelectedExtraWords = gameData.GetStringInArray("level_extra_words", mCurrentLevelId);
        if (mAllSelectedExtraWords == null) {
            mAllSelectedExtraWords = String.Empty;
        }

        // Empty pieces are dropped, so an empty saved string gives an empty list rather than one
        // blank word.
        String[] selectedExtraWords = mAllSelectedExtraWords.Split(CrosswordPanel.WORD_SPLITOR);
        mSelectedExtraWords.Clear();
        foreach(String word in selectedExtraWords) {
            if (!String.IsNullOrEmpty(word)) {
                mSelectedExtraWords.Add(word);
            }
        }

        sSettingPuzzle = false;
	}

    /// <summary>
    /// Replays each saved word through the normal selection path with isUserInput false, so the
    /// panel reapplies it as restored input. HandleMessage calls this after SetHintWords.
    /// </summary>
    public void SetSelectedWords() {
        GameData gameData = GameData.GetInstance();
        string selectedWords = gameData.GetString("last_level_selected_words");
        string[] words = selectedWords.Split(CrosswordPanel.WORD_SPLITOR);
        for (int i = 0; i < words.Length; i++) {
            if (!String.IsNullOrEmpty(words[i])) {
                OnSelectWordFromKeyboard(words[i], false);
            }
        }
    }


    /// <summary>
    /// Saved hint positions are space-separated integers read in pairs, so the count is expected to
    /// be even. For example, "3 4 7 1" gives ResumeHint(3,4) and then ResumeHint(7,1). int.Parse
    /// throws a FormatException on a piece that is not a number.
    /// </summary>
    public void SetHintWords(bool isResume) {
        string hintPosition = GameData.GetInstance().GetString("last_level_hint_position").Trim();
        string[] positions = hintPosition.Split(new char[] { ' ' });
        List<int> newPositions = new List<int>();
        for (int i = 0; i < positions.Length; i++)
        {
            if (!String.IsNullOrEmpty(positions[i]))
            {
                newPositions.Add(int.Parse(positions[i]));
            }
        }
        for (int j = 0; j < newPositions.Count; j += 2) {
            m_Panel.ResumeHint(newPositions[j],newPositions[j+1], isResume);
        }
    }

    public void OnGameReady() {
        m_Keyboard.OnGameReady();
    }

    //从键盘点击后调用
    public void OnSelectWordFromKeyboard(string word, bool isUserInput) {

        m_Panel.SelectWord(word, isUserInput);
    }

    //从panel(是否正确)，响应keyboard(分析后，更新状态)调用
    public void OnSelectWordResult(int selectResult) {
        // Results produced while a puzzle is being set up are not forwarded to the keyboard.
        if(!sSettingPuzzle) {
            m_Keyboard.OnSelectWordResult(selectResult);
        }
    }


    //panel告诉main发生了特殊情况（特殊词或者是最后一个词）时调用
    public void OnSpecialWord(string word, Vector3[] position, bool[] hasCoin, bool lastWord) {
        if (this.m_Log != null) {
            this.m_Log.GetComponent<UnityEngine.UI.Text>().text = "special word";
        }
        UnityEngine.Debug.Log("OnSpecialWord, lastWord = " + lastWord);

        if (!mSpecialWordCoinCollected) {
            mSpecialWordCoinCollected = true;
            GameData gameData = GameData.GetInstance();
            gameData.SetBoolInArray("level_special_word_coin_collected", mCurrentLevelId, true);

            mShouldCallOnPuzzleCompleted = lastWord;
            PlayAwingCoinAnim(word, position, hasCoin);
        }

    }

    /// <summary>
    /// Flies one coin from a camera-local point 1 unit above the given position to the coin icon.
    /// It is flagged as first and not last, so its arrival adds a coin but never completes the
    /// puzzle.
    /// </summary>
    public void PlayAwingCoinAnim(Vector3 terminus) {
        Transform cameraTransform = Camera.main.transform;

        Vector3 origin = cameraTransform.InverseTransformPoint(terminus);
        origin.y += 1;
        GameObject awingCoinIns = GameObject.Instantiate(m_AwingCoin, origin, m_AwingCoin.transform.rotation);

        AwingCoinController awingCoinController = awingCoinIns.GetComponent<AwingCoinController>();
        awingCoinController.setOrigin(awingCoinIns.transform);
        awingCoinController.setTerminus(m_CoinIcon.transform);
        awingCoinController.initBezier(40);
        awingCoinController.setCurrentLayer(0);
        awingCoinController.setFirstAwingCoin(true);
        awingCoinController.setLastAwingCoin(false);
        awingCoinController.setAwingCoinReachListener(OnAwingCoinReach);
    }

    //指定特殊词需要金币、次数、每次金币多少
    private void PlayAwingCoinAnim(string word, Vector3[] position, bool[] hasCoin) {
        Transform cameraTransform = Camera.main.transform;

        bool firstAwingCoin = false;
        int lastCoinIndex = -1;
        // Scans from the end of the word for the last letter that carries a coin. The break stops
        // the scan at the first hit.
        for(int index = word.Length - 1; index >= 0; index--) {
            if(hasCoin[index] && lastCoinIndex < 0) {
                lastCoinIndex = index;
                break;
            }
        }
        bool hasAwingCoin = false;
        for(int r = 0; r < word.Length; r++) {
            if (!hasCoin[r]) {
                continue;
            }
            hasAwingCoin = true;
            Vector3 origin = cameraTransform.InverseTransformPoint(position[r]);
            origin.y += 1;
            GameObject awingCoinIns = GameObject.Instantiate(m_AwingCoin, origin, m_AwingCoin.transform.rotation);

            AwingCoinController awingCoinController = awingCoinIns.GetComponent<AwingCoinController>();
            awingCoinController.setOrigin(awingCoinIns.transform);
            awingCoinController.setTerminus(m_CoinIcon.transform);
            // The curve value grows with the letter index: letter 0 gets 30, letter 2 gets 50.
            awingCoinController.initBezier(20 + (r + 1) * 10);
            awingCoinController.setCurrentLayer(0);

            if(!firstAwingCoin) {
                firstAwingCoin = true;
                awingCoinController.setFirstAwingCoin(firstAwingCoin);
            } else {
                awingCoinController.setFirstAwingCoin(false);
            }

            if(r == lastCoinIndex) {
                awingCoinController.setLastAwingCoin(true);
            } else {
                awingCoinController.setLastAwingCoin(false);
            }
            awingCoinController.setAwingCoinReachListener(OnAwingCoinReach);
        }

        // When no letter carried a coin, no arrival will ever trigger completion, so a pending
        // completion is done here at once.
        if(!hasAwingCoin && mShouldCallOnPuzzleCompleted) {
            OnPuzzleCompleted();
        }
    }

    /// <summary>
    /// Arrivals with a non-zero entrance are ignored. Each other arrival adds one coin, and the
    /// coin flagged last completes the puzzle if a completion is pending. OnRedeem also uses this
    /// callback for its coins.
    /// </summary>
    private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin) {
        if(entrance != 0) {
            return;
        }
        AddCoin(1, playSound);
        if(lastCoin && mShouldCallOnPuzzleCompleted) {
            OnPuzzleCompleted();
        }
    }

	/// <summary>
	/// A bonus word found again only replays the "ShowUpAgain" animation. A new word is appended
	/// with "|" and saved, and the bonus count and score are raised and saved. For example, a new
	/// "CAT" adds 1 to the count and SCORE[3] = 1 to the score.
	/// </summary>
	public void OnExtraWord(string word) {
        if (this.m_Log != null) {
            this.m_Log.GetComponent<UnityEngine.UI.Text>().text = "bonus word: " + word;
        }

        GameData data = GameData.GetInstance();
        if (mSelectedExtraWords.Contains(word)) {
            mExtraWords.GetComponent<Animator>().SetTrigger("ShowUpAgain");
        } else {
            mSelectedExtraWords.Add(word);
            if(mAllSelectedExtraWords == String.Empty) {
                mAllSelectedExtraWords = word;
            } else {
                mAllSelectedExtraWords = mAllSelectedExtraWords + "|" + word;
            }
            data.SetStringInArray("level_extra_words", mCurrentLevelId, mAllSelectedExtraWords);
            mExtraWords.SetActive(true);
            // On the first bonus word before the guide was seen, the guide dialog is opened 2
            // seconds after the "FirstShow" animation starts.
            if (!mExtraWordGuideShown) {
                mExtraWords.GetComponent<Animator>().SetTrigger("FirstShow");
                this.Invoke("ShowGuideExtraWords", 2f);
            } else {
                 mExtraWords.GetComponent<Animator>().SetTrigger("FirstShowUp");
            }

            mNewExtraWordCount ++;
            mNewExtraWordScore += SCORE[word.Length];

            data.SetIntInArray("level_extra_word_count", mCurrentLevelId, mNewExtraWordCount);
            data.SetIntInArray("level_extra_word_score", mCurrentLevelId, mNewExtraWordScore);
        }
	}


	/// <summary>
	/// Finishes a level. In editor mode it stops after the log. Otherwise it clears resume data,
	/// pays one coin per bonus word found (3 words give 3 coins), adds the bonus score to the
	/// stored total, resets the level counters, reports the level as complete, removes the chest
	/// and shows the Complete layer one second later.
	/// </summary>
	public void OnPuzzleCompleted() {
        if (this.m_Log != null) {
            this.m_Log.GetComponent<UnityEngine.UI.Text>().text = "game completed!";
        }
        if (m_EditorMode) {
			return;
		}

        GameData gameData = GameData.GetInstance();
        
        //清空当前闯关信息
        gameData.SetString("last_level_selected_words",string.Empty);
        gameData.SetString("last_level_hint_position", string.Empty);

        bool getBonusCoins = false;

        if(mNewExtraWordCount > 0) {
            AddCoin(mNewExtraWordCount);
        }

        // doesn't get bonus score from the words in puzzle anymore
        int score = mNewExtraWordScore;
        if(getBonusCoins) {
            score += m_Panel.score;
        }

        // The assignment inside each call zeroes both the field and the saved per-level value.
        gameData.SetIntInArray("level_extra_word_count", mCurrentLevelId, mNewExtraWordCount = 0);
        gameData.SetIntInArray("level_extra_word_score", mCurrentLevelId, mNewExtraWordScore = 0);
		
        gameData.AddInt("score", score);

        // 闯关通关
        AppUtils.Upload101WithTab("word_level_win", "" + gameData.GetInt("coins"), mCurrentLevelId);

        m_GameMain.OnCompleteLevel(mCurrentLevelId);

        DestroyAwingChest();
        this.Invoke("ShowCompleteByInvoke",1);
    }

	/// <summary>
	/// Pushes the Complete layer first, so message 20003 carrying the level id reaches an attached
	/// layer.
	/// </summary>
	private void ShowCompleteByInvoke(){
		PushLayer("Complete");
		Message msgLoginReward = Message.Obtain(20003, mCurrentLevelId, 0, null);
		m_GameMain.DispatchMessage("Complete",msgLoginReward);
	}

    /// <summary>
    /// Hint and shuffle do nothing until the keyboard reports isGameReady.
    /// </summary>
    private bool CanPlay() {
        return m_Keyboard.isGameReady;
    }

    /// <summary>
    /// Routes clicks by GameObject name after the layer's CanClick check. Objects created from
    /// prefabs carry Unity's "(Clone)" suffix, which is why two cases match on it.
    /// </summary>
    public override void OnClick(GameObject go) {

        if (!CanClick()) {
            return;
        }

        switch (go.name) {
            case "hint":
                {
                    if (!CanPlay()) {
                        return;
                    }
                    AppUtils.Upload101WithTab("word_hint_click", string.Empty, mCurrentLevelId);
                    // If Hint(false) returns false, the player is sent to the shop with entrance
                    // "4". Otherwise the hint use is reported.
                    if (!m_Panel.Hint(false)) {
                        PushLayer("Shop");
                        AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "4");
                    } else {
                        AppUtils.Upload101WithTab("word_hint_use", string.Empty, mCurrentLevelId);
                    }
                    break;
                }
            case "shuffle":
                {
                    if (!CanPlay()) {
                        return;
                    }
                    m_Keyboard.Shuffle();
                    AppUtils.Upload101WithTab("word_shuffle_use", string.Empty, mCurrentLevelId);
                }
                break;
            case "pause":
                {
                    PushLayer("Settings");
                }
                break;
            case "extra_words":
                {
                    PushLayer("ExtraWords");
                    Message msg = Message.Obtain(MsgName.DIALOG_EXTRA_WORDS, 0, 0, this.mSelectedExtraWords);
                    m_GameMain.DispatchMessage("ExtraWords", msg);
                }
                break;
            case "gift_entrance(Clone)":
                    {
                        GiftUtil.getInstance().ShowPromotionalGiftDialog();
                    }
                    break;
            case "AwingChest(Clone)":
                    {
                        // mAwingChest is set whenever this button exists, because ShowAwingChest
                        // attaches the click handler when it creates the chest.
                        AwingChestController controller = mAwingChest.GetComponent<AwingChestController>();

                       AppUtils.Upload101("word_hintbox_click", string.Empty, "1", mCurrentLevelId, true);

                       // Entrance 2 matches case 2 in OnADUpdate, where a finished video grants
                       // the hint.
                       ShowAwingChestDialog(2, controller,
                            GetCurrentLevelId());
                    }
                    break;
            case "coin_add":
                {
                    PushLayer("Shop");
                    AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "3");
                }
                break;
            case "golden_finger":
                {
                    // Clears resume data, marks the current level as finished, sets coins to 25000
                    // and moves straight to the next level.
                    GameData gameData = GameData.GetInstance();
                    gameData.SetString("last_level_selected_words",string.Empty);
                    gameData.SetString("last_level_hint_position", string.Empty);
                    gameData.SetInt("level_finish", mCurrentLevelId);
                    gameData.SetInt("coins", 25000);
                    m_GameMain.PlayNextLevel();
                }
                break;
            case "menu":
                {
                    this.m_MenuRedDot.SetActive(false);
                    Message msg = null;
                    // If the first daily-challenge guide dialog is open, it is dismissed and
                    // message 20009 is sent to the Menu layer after that layer is pushed.
                    if (GuideDailyChallenge1 != null) {
                        GuideDailyChallenge1.Dismiss();
                        GuideDailyChallenge1 = null;
                        msg = Message.Obtain(20009, 0, 0 , null);
                    }

                    AppUtils.Upload101("word_menu", string.Empty, string.Empty, 0, true);
                    PushLayer("Menu");
                    if (msg != null) {
                        m_GameMain.DispatchMessage("Menu", msg);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns true only for the two handled messages, so other messages fall through to other
    /// handlers.
    /// </summary>
    public override bool HandleMessage(Message msg) {
        switch (msg.what) {
        case 20002:
            {
                // arg1 carries the level id, which is 1-based.
                this.mCurrentLevelId = msg.arg1;

                StartCrossword();
            }
            break;
        case 20012:
        {
                // Hints are restored before the saved words are replayed, and the keyboard is
                // marked ready only after both.
                SetHintWords(true);
                SetSelectedWords();
            OnGameReady();
        }
        break;
        default:
            return false;
        }
        return true;
    }

    private void StartCrossword() {
        // 前进次数达到N时，显示全屏广告
        AdManager.ShowFullScreenAd(7795);

		// Level configs are stored 0-based, so level 1 reads index 0.
		Level level = LevelManager.mAllLevelConfigs[mCurrentLevelId - 1];
        GiftUtil.getInstance().CheckGrowthGift(mCurrentLevelId - 1);

        GameData gameData = GameData.GetInstance();
        gameData.SetInt("playing_level_id", mCurrentLevelId);

        SetPuzzle(level.config, false);
        SceneUtil.SetTitle(gameObject, "LEVEL " + mCurrentLevelId);

        //设定guide
        float showGuideDelay = 1f;
        // All five guides run after the same one-second delay. Each checks its own level and saved
        // flag, so most levels show none of them.
        this.Invoke("ShowGuideNewPlayer", showGuideDelay);
        this.Invoke("ShowGuideProps", showGuideDelay);
        this.Invoke("ShowGuideSpecialWord", showGuideDelay);
        this.Invoke("ShowGuideDailyChallengeUnlock", showGuideDelay);
        this.Invoke("ShowGuideThemeUnlock", showGuideDelay);
    }

    public override void OnBackPressed() {
        PushLayer("Settings");
    }

    /// <summary>
    /// Changes coins by a signed amount and returns false with nothing changed when the amount is
    /// zero, when the total would exceed GD_MAX_COINS, or when it would go below zero. For example,
    /// with 10 coins, adding -20 is refused and adding -5 leaves 5.
    /// </summary>
    public bool AddCoin(int add, bool playSound) {
        if (add == 0) {
            return false;
        }

        if(add > KeyDef.GD_MAX_COINS || mCoins + add > KeyDef.GD_MAX_COINS) {
            return false;
        }

        if(mCoins + add < 0) {
			return false;
		}

        if (playSound) {
            GameMain.PlaySound("get_coin");
        }

        mCoins += add;

        GameData gameData = GameData.GetInstance();
        // The stored total changes by the same amount as mCoins rather than being set from it.
        gameData.AddInt("coins", add);

        m_CoinText.text = mCoins + "";
        PropUtil.getInstance().SetHintPriceCoinTextColor(mCoins, m_Hint);
		UIAnimationManager.StartAnimation("shake", m_CoinText.transform);

        return true;
    }

    public bool AddCoin(int add) {
        return AddCoin(add, true);
    }

    /// <summary>
    /// Reloads coins from storage after changes made elsewhere, such as a purchase or a shop video,
    /// and updates the text and hint colour only when the value differs.
    /// </summary>
    private void UpdateCoins() {
        GameData gameData = GameData.GetInstance();
        int coins = gameData.GetInt("coins");

        if(coins != mCoins) {
            m_CoinText.text = "" + coins;
            mCoins = coins;
            PropUtil.getInstance().SetHintPriceCoinTextColor(mCoins, m_Hint);
        }
    }

    void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy) {
        if(userBuy) {
            UpdateCoins();
        }

        if(skuIndex == BillingManager.PROMOTIONAL_GIFT_INDEX) {
            GiftEntranceController giftEntrance = m_GiftEntrance.GetComponent<GiftEntranceController>();
            if(giftEntrance != null) {
                giftEntrance.HidePromotionalGiftDialog();
            }
        }

        // Sku indexes 8 to 10 hide the growth gift dialog.
        if(skuIndex <= 10 && skuIndex >= 8) {
            GiftEntranceController giftEntrance = m_GiftEntrance.GetComponent<GiftEntranceController>();
            if(giftEntrance != null) {
                giftEntrance.HideGrowthGiftDialog();
            }
        }
    }

    void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize) {
        // Only finished reward videos are handled. A shop video reloads coins. Entrance 2, the
        // chest, gives a free hint and marks the chest as shown for this level, so ShowAwingChest
        // will not offer it again.
        if(rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH) {
            switch (AdManager.videoEntrance) {
                case AdManager.ENTRANCE_SHOP: {
                        UpdateCoins();
                    }
                    break;
                case 2: {
                        m_Panel.Hint(true);
                        GameData gameData = GameData.GetInstance();
                        gameData.SetBoolInArray("level_awing_chest_shown", mCurrentLevelId, true);
                    }
                    break;
            }
        }
    }

    void OnThemeChanged(int themeId) {
        ThemeManager.OnChangeTheme(themeId, this.gameObject);
    }

    // Use this for destroy
    void OnDestroy () {
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.RemoveADUpdateListener(OnADUpdate);
        ThemeManager.RemoveThemeChangeListeners(OnThemeChanged);
    }

    /// <summary>
    /// If the guide layer is already attached, it is pushed again instead of a new dialog being
    /// created. The same pattern is used by the next two guides.
    /// </summary>
    private void ShowGuideNewPlayer() {
        if(mCurrentLevelId == PlayerGuide.GUIDE_NEW_PLAYER_LEVEL && !PlayerGuide.HasNewPlayerGuideShown()) {
            string layerName = "GuideNewPlayer";
            if(!m_GameMain.IsLayerAttached(layerName)) {
                PlayerGuide.ShowGuideDialog(layerName, m_GameMain);
            } else {
                m_GameMain.PushLayer(layerName);
            }
        }
    }

    private void ShowGuideProps() {
        if (mCurrentLevelId == PlayerGuide.GUIDE_PROPS_LEVEL && !PlayerGuide.HasPropsGuideShown())
        {
            string layerName = "GuideProps";
            if (!m_GameMain.IsLayerAttached(layerName))
            {
                Dialog dialog = PlayerGuide.ShowGuideDialog(layerName, m_GameMain);
                if(dialog != null) {

                    // Only the positive button is handled: it saves the guide as seen and closes
                    // the dialog.
                    dialog.listener = (Dialog dialog2, GameObject go) => {
                        switch (go.name) {
                            case "btn_positive": {
                                    GameData gameData = GameData.GetInstance();
                                    gameData.SetBool("guide_props", true);
                                    dialog2.Dismiss();
                                }
                                break;
                        }
                    };
                }
            }
            else
            {
                m_GameMain.PushLayer(layerName);
            }
        }
    }

    private void ShowGuideSpecialWord()
    {
        if (mCurrentLevelId == PlayerGuide.GUIDE_SPECIAL_WORD_LEVEL && !PlayerGuide.HasSpecialWordGuideShown())
        {
            string layerName = "GuideSpecialWord";
            if (!m_GameMain.IsLayerAttached(layerName))
            {
                Dialog dialog = PlayerGuide.ShowGuideDialog(layerName, m_GameMain);
                if (dialog != null) {
                    dialog.listener = (Dialog dialog2, GameObject go) => {
                        switch (go.name) {
                            case "btn_positive": {
                                    GameData gameData = GameData.GetInstance();
                                    gameData.SetBool("guide_special_word", true);
                                    dialog2.Dismiss();
                                }
                                break;
                        }
                    };
					// Masks are placed around the special word's cells so that word stays visible
					// in the guide.
					SetGuideSpecialWordLayout(dialog);
                }
            }
            else
            {
                m_GameMain.PushLayer(layerName);
            }
        }
    }

    private void ShowGuideExtraWords() {
        if (!PlayerGuide.HasExtraWordsGuideShown()) {
            Dialog dialog2 = PlayerGuide.ShowGuideDialog("GuideExtraWords", m_GameMain);
            if(dialog2 != null) {
                // Confirming saves the guide flag and updates the field, so later first bonus
                // words use "FirstShowUp" instead of opening this guide.
                dialog2.listener = (Dialog dialog, GameObject go) => {
                    switch(go.name) {
                    case "btn_positive": {
                            GameData gameData = GameData.GetInstance();
                            gameData.SetBool("guide_extra_words", true);

                            this.mExtraWordGuideShown = true;
                            dialog.Dismiss();
                        }
                        break;
                    }
                };

                RectTransform rect = SceneUtil.FindChildRectTransform(this.transform, "extra_content");
                dialog2.AddMaskAround(rect, Vector2.zero);
            }

            
        }
    }
    private void ShowGuideDailyChallengeUnlock() {
        // Shows only once and only from the level after GD_DAILY_CHALLENGE_MIN_LEVEL onward. For a
        // minimum of N it first appears on level N+1. The flag is saved as soon as the dialog
        // opens, not when the player confirms.
        if(hasGuideDailyChallenge() || mCurrentLevelId - 1 < KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL) {
            return;
        } else {
            GameData gameData = GameData.GetInstance();
            
                Dialog dialog = GeneralDialog.ShowGeneralDialog("GuideDailyChallengeUnlock", m_GameMain);
                dialog.listener = OnGuideDailyChallenge;
                gameData.SetBool("guide_daily_challenge", true);
        }
    }

    public bool hasGuideDailyChallenge() {
        GameData gameData = GameData.GetInstance();
        return gameData.GetBool("guide_daily_challenge", false);
    }

    /// <summary>
    /// Confirming opens the next guide step and keeps it in GuideDailyChallenge1, so a click on the
    /// menu can dismiss it and forward message 20009.
    /// </summary>
    private void OnGuideDailyChallenge(Dialog dialog, GameObject go) {
        switch (go.name) {
            case "btn_positive": {
                dialog.Dismiss();
                GuideDailyChallenge1 = GeneralDialog.ShowGeneralDialog("GuideDailyChallenge1", m_GameMain);
            }
            break;
        }
    }
    GeneralDialog GuideDailyChallenge1 = null;

    /// <summary>
    /// Each of the two theme unlocks is announced once. Both dialogs can open in the same call if
    /// the level has reached both thresholds. The theme id is stored on the dialog's TagData so the
    /// handler knows which theme to select.
    /// </summary>
    private void ShowGuideThemeUnlock() {
        GameData gameData = GameData.GetInstance();

        if (!gameData.GetBool("guide_theme_unlock_1") && mCurrentLevelId >= KeyDef.GD_THEME_MIN_LEVEL_1)
        {
            Dialog dialog = GeneralDialog.ShowGeneralDialog("GuideThemeUnlock", m_GameMain);
            dialog.gameObject.GetComponent<TagData>().data = 1;
            SceneUtil.SetImage(SceneUtil.FindChild(dialog.gameObject, "theme"), ResourceManager.LoadSprite("UIRes/Theme/s" + 1));
            dialog.listener = OnGuideThemeUnlock;
            gameData.SetBool("guide_theme_unlock_1", true);
            gameData.SetBool("guide_theme_unlock_red_dot", true);
            this.m_MenuRedDot.SetActive(true);
        }

        if (!gameData.GetBool("guide_theme_unlock_2") && mCurrentLevelId >= KeyDef.GD_THEME_MIN_LEVEL_2)
        {
            Dialog dialog = GeneralDialog.ShowGeneralDialog("GuideThemeUnlock", m_GameMain);
            dialog.gameObject.GetComponent<TagData>().data = 2;
            SceneUtil.SetImage(SceneUtil.FindChild(dialog.gameObject, "theme"), ResourceManager.LoadSprite("UIRes/Theme/s" + 2));
            dialog.listener =  OnGuideThemeUnlock;
            gameData.SetBool("guide_theme_unlock_2", true);
            gameData.SetBool("guide_theme_unlock_red_dot", true);
            this.m_MenuRedDot.SetActive(true);
        }
    }
    /// <summary>
    /// Confirming moves any theme marked selected back to owned, then selects the theme carried by
    /// the dialog, saves it as the selected id and applies it.
    /// </summary>
    private void OnGuideThemeUnlock(Dialog dialog, GameObject go)
    {  
        switch (go.name) {
            case "btn_positive":
                {
                    dialog.Dismiss();
                    GameData gameData = GameData.GetInstance();
                    for(int i = 0; i < ThemeManager.mAllThemeItems.Count; i++) {
                        if(gameData.GetInt("gd_theme_state_" + i) == ThemeItem.STATE_SELECTED) {
                            gameData.SetInt("gd_theme_state_" + i, ThemeItem.STATE_OWN);
                        }
                    }
                    int themeId = dialog.gameObject.GetComponent<TagData>().data;
                    gameData.SetInt("selected_theme_id", themeId);
                    gameData.SetInt("gd_theme_state_" + themeId, ThemeItem.STATE_SELECTED);
                    ThemeManager.ChangeTheme(themeId);
                }
                break;
        }
    }

    public override void OnTranslucentShow() {
        SupportMain.CheckRedeem(m_GameMain, this.OnRedeem);
    }

    /// <summary>
    /// Redeemed coins above 5 are added directly, and at most 5 fly as animated coins that each add
    /// one on arrival. For example, 12 adds 7 at once and animates 5, while 3 animates all 3.
    /// </summary>
    public void OnRedeem(string type, int value) {
        switch (type) {
            case SupportMain.REDEEM_TYPE_COIN: {
                    int coin = value;
                    if (value > 5) {
                        this.AddCoin(value - 5);
                        coin = 5;
                    }
                    CoinUtil.PlayAwingCoinAnim(gameObject, m_CoinIcon, m_AwingCoin, coin, OnAwingCoinReach);
                }
                break;
        }
    }

    /// <summary>
    /// Brings coins back in line with storage without animation, shows the banner and starts the
    /// chest timer one second later.
    /// </summary>
    public override void OnShow() {
        GameMain.PlayBgm("game_bgm");

        GameData gameData = GameData.GetInstance();
        int coins = gameData.GetInt("coins");

        if(coins != mCoins) {
            m_CoinText.text = "" + coins;
            mCoins = coins;
        }

		AdManager.ShowBanner ();

        Invoke("StartAwingChestTimer", 1f);

        PropUtil.getInstance().RegisterHintTimer(m_Hint);
        PropUtil.getInstance().StartCheckPromotionalHint();
        PropUtil.getInstance().SetHintPriceCoinTextColor(coins, m_Hint);

        // The menu red dot turns on if any theme is newly unlocked. The loop stops at the first
        // such theme, and with no theme items the dot is left as it was.
        for(int i = 0; i < ThemeManager.mAllThemeItems.Count; i++) {
            if(gameData.GetInt("gd_theme_state_" + i) == ThemeItem.STATE_NEW_UNLOCK) {
                m_MenuRedDot.SetActive(true);
                break;
            } else {
                m_MenuRedDot.SetActive(false);
            }
        }

        // The saved unlock flag keeps the dot on even when no theme is in the new-unlock state.
        if(gameData.GetBool("guide_theme_unlock_red_dot")) {
            m_MenuRedDot.SetActive(true);
        }

        m_GiftEntrance.GetComponent<GiftEntranceController>().OnShow();
    }

    public override void OnHide() {
        // Clears "playing_level_id" to -1 so storage no longer reports a level in play.
        this.DestroyAwingChest();
        GameData gameData = GameData.GetInstance();
        gameData.SetInt("playing_level_id", -1);
    }
	/// <summary>
	/// Masks the top, left and bottom edges of the first cell and the right edge of the last cell.
	/// Nothing is added if GetWordCells returns false.
	/// </summary>
	private void SetGuideSpecialWordLayout(Dialog dialog){
		Vector2 size = new Vector2 (20, 20);
		List<LetterCell> cells = new List<LetterCell>();
		string specialWord = m_Panel.GetSpecialWord();
		if(m_Panel.GetWordCells(specialWord, cells)) {
			RectTransform first = cells[0].transform as RectTransform;
			RectTransform last = cells[cells.Count - 1].transform as RectTransform;
			dialog.AddMask(first, size, MaskType.Top);
			dialog.AddMask(first, size, MaskType.Left);
			dialog.AddMask(last, size, MaskType.Right);
			dialog.AddMask(first, size, MaskType.Bottom);
		}
	}

	public void ShowMotivateWord(int type) {
		MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
	}

    /// <summary>
    /// Offers the chest only from level 4 on and only if it was not already used on this level. One
    /// instance is created and then reused, and setting "level_awing_chest_show_first" makes later
    /// timers wait 59 seconds.
    /// </summary>
    private void ShowAwingChest(int levelId) {
        if(levelId < AWING_CHEST_START_LEVEL) {
            return;
        }

        GameData gameData = GameData.GetInstance();
        bool chestShown = gameData.GetBoolInArray("level_awing_chest_shown", levelId);
        if(chestShown) {
            return;
        }

        if(mAwingChest == null) {
            mAwingChest = UnityEngine.Object.Instantiate(m_AwingChestPrefab, this.gameObject.transform);
			SceneUtil.AttachNguiButton(mAwingChest, OnClick, false);
        }
        gameData.SetBool("level_awing_chest_show_first", true);
        AwingChestController controller = mAwingChest.GetComponent<AwingChestController>();
        controller.m_GameMain = m_GameMain;
        controller.m_CrosswordMain = this;
        AppUtils.Upload101("word_hintbox_show", string.Empty, "1", mCurrentLevelId, true);
    }

    private void ShowAwingChestDialog(int entrance, AwingChestController controller, int currentLevelId) {
        controller.stopAnim();
        GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("AwingChestDialog", m_GameMain);
        // Watching asks the ad manager for a video with the chest's entrance and finishes the
        // chest if WatchVideo returns true. Closing only restarts the chest animation.
        dialog.listener = (Dialog dialog2, GameObject go) => {

            switch (go.name) {
                case "btn_positive": {
                        AppUtils.Upload101("word_hintbox_watch", string.Empty, "1", currentLevelId, true);
                        dialog.Dismiss();
                        if (m_GameMain.m_AdManager.WatchVideo(entrance, currentLevelId, controller)) {
                            controller.OnAnimFinish();
                        }
                    }
                    break;
                case "btn_close": {
                        dialog.Dismiss();
                        controller.playAnim();
                    }
                    break;
            }
        };
    }

    /// <summary>
    /// Leaves removal to the controller's OnAnimFinish and drops the reference, so the next
    /// ShowAwingChest creates a new chest.
    /// </summary>
    private void DestroyAwingChest() {
        if(mAwingChest == null) {
            return;
        }

        AwingChestController controller = mAwingChest.GetComponent<AwingChestController>();
        controller.OnAnimFinish();
        mAwingChest = null;
    }

    private void StartAwingChestTimer() {
        // StartCoroutine cannot run on an inactive GameObject, so the timer starts only while this
        // layer is active.
        if(this.gameObject.activeInHierarchy) {
            GameData gameData = GameData.GetInstance();
            bool shownFirst = gameData.GetBool("level_awing_chest_show_first");
            float waitTime = shownFirst ? AWING_CHEST_SHOW_DURATION_NORMAL : AWING_CHEST_SHOW_DURATION_FIRST;
            mAwingChestCoroutine = WaitAndShowAwingChest(waitTime);
            StartCoroutine(mAwingChestCoroutine);
        }
    }

    private IEnumerator WaitAndShowAwingChest(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        ShowAwingChest(mCurrentLevelId);
    }

    /// <summary>
    /// Places the bottom UI above the banner by adding its height to fixed offsets. For example, a
    /// 100-unit banner puts the keyboard at y 507 and the current word at y -86.
    /// </summary>
    public override bool OnBannerChange(int bannerHeight) {

        RectTransform extraWords = SceneUtil.FindChildRectTransform(this.transform, "extra_words");
        RectTransform giftEntrance = m_GiftEntrance.transform as RectTransform;
        RectTransform menu = SceneUtil.FindChildRectTransform(this.transform, "menu");

        RectTransform keyboard = SceneUtil.FindChildRectTransform(this.transform, "Keyboard");
        RectTransform currentWord = SceneUtil.FindChildRectTransform(this.transform, "CurrentWord");

        extraWords.anchoredPosition = new Vector2(extraWords.anchoredPosition.x, bannerHeight);
        giftEntrance.anchoredPosition = new Vector2(giftEntrance.anchoredPosition.x, 30 + bannerHeight);
        menu.anchoredPosition = new Vector2(menu.anchoredPosition.x, bannerHeight);

        keyboard.anchoredPosition = new Vector2(keyboard.anchoredPosition.x, 280 + 127 + bannerHeight);
        currentWord.anchoredPosition = new Vector2(currentWord.anchoredPosition.x, -186 + bannerHeight);

        return true;
    }

    public int GetCurrentLevelId() {
        return mCurrentLevelId;
    }
    
	/// <summary>
	/// Handles message 4502 and ignores it when its extra is "fail". Otherwise it reads the theme
	/// module's "updateversion": a version newer than the stored one turns on the menu red dot. The
	/// version and the full JSON are saved in every such case.
	/// </summary>
	public void HandleStoreResult(string jsonStr){
		Message msg = Message.Obtain(jsonStr);
		switch(msg.what){
		case 4502:
			if(msg.extra == "fail"){
				return;
			}
			SimpleJSON.JSONObject obj = SimpleJSON.JSON.Parse(msg.extra).AsObject;
			SimpleJSON.JSONObject themeModule = obj[ThemeManager.MODULE_ID].AsObject;
			int version = themeModule["updateversion"].AsInt;
			Debug.Log("theme version" + version);
			int currentVersion = GameData.GetInstance().GetInt("theme_current_version", 0);
			if(version > currentVersion){
                GameData.GetInstance().SetBool("guide_theme_unlock_red_dot", true);
                m_MenuRedDot.SetActive(true);
            }
            GameData.GetInstance().SetInt("theme_current_version",version);

			GameData.GetInstance().SetString("theme_data",obj.ToString());


			break;
		}
	}
}
