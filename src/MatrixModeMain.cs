/*
 * Runs the daily-challenge word-matrix round as a layer. A message with code 20008 starts a round
 * for a day hash: the first three distinct day hashes played get preset layouts, and other days
 * get a grid sized by the day's parity, with a target score and difficulty from per-day tables.
 * Update runs the countdown only after the target dialog is dismissed and while neither the app
 * nor the layer is paused. LetterMatrix callbacks add score, drive the tutorial, or end the round
 * when no hint remains. Props normally cost coins, but become free when a guide or rewarded video
 * shows their "free_text" label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// A layer whose round state lives in its fields, reset by StartGame each time a start message
/// arrives.
/// </summary>
public class MatrixModeMain : LayerMain {

	public GameObject m_MenuRedDot;
    public LetterMatrix m_LetterMatrix;
	public InputField m_SeedText;
    public Text m_ScoreText;
    public Text m_TargetScoreText;
    public Text m_RestTimeText;
    public MaskProgressBar m_ScoreBar;

	private const bool FREE_PROPS_TEST = false;

	private const bool ALWAYS_HINT_TEST = false;

    /// <summary>
    /// Round length in seconds, copied into mRestTime by StartGame.
    /// </summary>
    public int m_GameTime = 180;

    /// <summary>
    /// Seconds the time prop adds. They are added to the remaining time as it stood when the prop
    /// was pressed, not when its animation ends.
    /// </summary>
    public int m_PropAddTime = 60;

	public int m_PropCost = 50;

	/// <summary>
	/// Prop prices passed to ConsumeCoin. They also decide which price labels updatePropTextColor
	/// paints red.
	/// </summary>
	private int m_TimeCost = 20;

	private int m_ShuffleCost = 10;

	private int m_HintCost = 30;

    /// <summary>
    /// Set once the time prop is used. The paid path in OnClick then refuses it for the rest of the
    /// round.
    /// </summary>
    private bool mUseTimeProp = false;

	/// <summary>
	/// Cleared while the prop guide runs so the time prop can't be pressed early. ShowGuideProp3
	/// sets it again.
	/// </summary>
	private bool mCanUseTimeProp = true;

    private float mRestTime;

	/// <summary>
	/// Snapshot taken at the press. OnAddTimeAnimationEnd overwrites mRestTime with it plus
	/// m_PropAddTime, so the half second that ticks during the animation isn't charged. Example:
	/// pressed at 42.3 s, the result is 102.3 s.
	/// </summary>
	private float mRestTimeOnAddTime;

    private int mScore;

    private bool mGameOver = false;

	/// <summary>
	/// The layer and app pause sources are kept apart so that resuming the app doesn't unpause a
	/// layer that is still covered, and the reverse.
	/// </summary>
	private bool mLayerPausing = false;

	private bool mAppPausing = false;

    /// <summary>
    /// Difficulty labels shown in the target dialog. They also form part of the key that picks
    /// mDifficultyTabId.
    /// </summary>
    private const string E = "EASY";
    private const string N = "NORMAL";
    private const string H = "HARD";

    private int mDayHash;
    private string mTargetDifficulty = E;
    private int mTargetScore = 1000;

    private bool mGuideOn = false;
    private int mGuideState = 0;
    private Dialog mGuideDialog;

	/// <summary>
	/// The countdown in Update doesn't start until the target dialog's listener sets this.
	/// </summary>
	private bool mTargetDialogShown = false;

	/// <summary>
	/// Layout strings passed to LetterMatrix.StartGame, indexed by the save slot a day hash
	/// occupies. Each is paired with the score at the same index of PRESET_TARGET_SCORE.
	/// </summary>
	private static readonly string[] PRESET_MATRIX_LAYOUT = {
        "zword|staci|adglm|yowae|ainma|busde",
        "hufeat|ntalng|psmfyq|reitao|itletm|cuyreo|edxtyb",
        "oteng|rgone|fkcat|eivtm|ulrid|dytab"
    };

    private static readonly int[] PRESET_TARGET_SCORE = {
        100, 150, 150
    };

    /// <summary>
    /// Indexed directly by day of month, 1 to 31.
    /// </summary>
    private static  readonly string[] TARGET_DIFFICULTY_IN_MONTH = {
        string.Empty, // unusable, just make array index straight
        E, N, N, E, H, N,
        N, H, E, N, N, E,
        H, N, N, H, E, N,
        N, E, H, N, N, H,
        E, N, N, E, H, N,
        N,
    };

    /// <summary>
    /// Same indexing as the difficulty table. Each entry is one of the E/N/H constants below, and
    /// C# const values can be used before their declaration.
    /// </summary>
    private static  readonly int[] TARGET_SCORE_IN_MONTH = {
        0, // unusable, just make array index straight
        E1, N2, N1, E2, H1, N2,
        N1, H2, E1, N2, N1, E2,
        H1, N2, N1, H2, E1, N2,
        N1, E2, H1, N2, N1, H2,
        E1, N2, N1, E2, H1, N2,
        N1,
    };

    private const int E1 = 200;
    private const int N1 = 500;
    private const int H1 = 800;
    private const int E2 = 300;
    private const int N2 = 700;
    private const int H2 = 900;

	public GameObject m_PropTime;
	public GameObject m_PropShuffle;
	public GameObject m_PropHint;
	public GameObject m_RewardWordBg;
	public GameObject m_RewardWord;
	//倒计时动画
	public Animator m_CountDownAnimator;

	public Animator m_TimeUpAnimator;

	/// <summary>
	/// Values written to the count-down animator's "state" parameter by SetCountDownState.
	/// </summary>
	private const int COUNT_DOWN_NORMAL = 0;

	private const int COUNT_DOWN_REST_1_MIN = 1;

	private const int COUNT_DOWN_REST_5_SEC = 2;

	private const int COUNT_DOWN_TIME_UP = 3;

	private const int COUNT_DOWN_ADD_TIME = 4;

    //长词奖励
    private const int REWARD_WORD_TYPE_LAST_WORD = 0;
    /// <summary>
    /// Reward types passed to MotivateWordUtil.ShowMotivateWord.
    /// </summary>
    private const int REWARD_WORD_TYPE_LETTER_MAX = 1;
    private const int REWARD_WORD_TYPE_SPECIAL_WORD = 2;
    private const int REWARD_WORD_TYPE_FIRST_WORD = 3;
    private const int REWARD_WORD_TYPE_FINISH_FIVE_WORD = 4;

    private int mMaxLetterWordCount;
    /// <summary>
    /// Counts scored words outside the guide. It is reset only when the five-word reward fires.
    /// </summary>
    private int mCorrectWordSuccessive;
    private bool mHasShowLast10seconds = false;
    private bool mHasPlayTargetMusic = false;
    private bool mFirstSelectWord = true;

    /// <summary>
    /// Takes a value from 1 to 6 built from the grid size and difficulty. It is sent to analytics
    /// and to the completion layer.
    /// </summary>
    private int mDifficultyTabId = 0;


    //Guide
    private bool mShowGuideProps = false;
    private bool isTargetShowed = false;//有没有显示目标弹窗
    private bool isGuidePropsShowing = false;//有没有正在引导1
    private GeneralDialog GuideProps1;
    private GeneralDialog GuideProps2;
    private GeneralDialog GuideProps3;

	//道具引导记录 成功几个词
	private int mPropGuideSuccessWord = 0;


	//Coin
	public GameObject m_CoinIcon;
	public GameObject m_AwingCoin;
	public Text m_CoinText;

	//AwingChest
	public GameObject m_AwingChestPrefab;
	private GameObject mAwingChest;
	private System.Collections.IEnumerator mAwingChestCoroutine;
	private bool mAwingChestEnable;
	/// <summary>
	/// Seconds the chest coroutine waits before showing the chest.
	/// </summary>
	public static int AWING_CHEST_WAIT_TIME = 30;


    /// <summary>
    /// Listeners registered here are removed in OnDestroy.
    /// </summary>
    public override void Awake() {
        base.Awake();
		
		BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.AddADUpdateListener(OnADUpdate);
        ThemeManager.AddThemeChangeListeners(OnThemeChanged);
    }

    public void Start() {
        // Seeds Unity's random generator with milliseconds since the Unix epoch, reduced modulo
        // Int32.MaxValue so the value fits the int cast.
        UnityEngine.Random.InitState((int)(
			(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds % Int32.MaxValue));

        GameData gameData = GameData.GetInstance();

        OnThemeChanged(gameData.GetInt("selected_theme_id"));
    }

    /// <summary>
    /// Called from HandleMessage with the day hash. Resets prop, timer and score state, then
    /// configures and starts LetterMatrix.
    /// </summary>
    private void StartGame(int dayHash) {
		ClearFreePropState();
		mUseTimeProp = false;
		mCanUseTimeProp = true;
		ChangePropTimeIcon(mUseTimeProp);

        AdManager.ShowFullScreenAd(7795);

		#region daily challenge
        // The day of month indexes the month tables directly, so only 1 to 31 is valid.
        int day = ChallengeCalendar.GetDayFromHash(dayHash);
        int targetScore = TARGET_SCORE_IN_MONTH[day];
        string difficulty = TARGET_DIFFICULTY_IN_MONTH[day];

		mAwingChestEnable = true;

        GameData gameData = GameData.GetInstance();
        mGuideOn = false;

		//先请使用预置关卡表
		string layout = null;
		// Slots in "daily_challenge_day_hashes" remember the first three distinct day hashes
		// played. Example: the first day played fills slot 0 and gets preset 0 with the tutorial.
		// A second day fills slot 1. Replaying the first day finds slot 0 again. Any further day
		// matches no slot, keeps the table values, and leaves layout null.
		for (int i = 0; i < PRESET_MATRIX_LAYOUT.Length; i++) {
			int savedHash = gameData.GetIntInArray("daily_challenge_day_hashes", i);
			// A stored 0 means the slot is unused, so the current day claims it.
			if (savedHash == 0) {
				// if a day's data hasn't saved yet
				gameData.SetIntInArray("daily_challenge_day_hashes", i, dayHash);
				savedHash = dayHash;
			}
			if (savedHash == dayHash) {
				layout = PRESET_MATRIX_LAYOUT[i];
				targetScore = PRESET_TARGET_SCORE[i];
				difficulty = E;
				mGuideOn = mGuideOn || i == 0; // 只有第一局显示导引
				ShowGuideProp(i);
				// The reward chest is allowed on preset slot 2 and on every non-preset day, but
				// not on slots 0 or 1.
				mAwingChestEnable = mAwingChestEnable && i>=2;
				break;
			} else {
			
				// This runs for each slot that belongs to another day, so non-preset days end with
				// props shown and no prop guide.
				mShowGuideProps = false;
				ShowProps(); //只展示3个初始关卡的道具，其余均为显示状态
			}
		}

        // The tutorial is skipped once FinishGuide has stored the finish flag.
        mGuideOn = mGuideOn && !GameData.GetInstance().GetBool("daily_challenge_guide_finish");
        mDayHash = dayHash;
        mTargetDifficulty = difficulty;
        mTargetScore = targetScore;
        m_TargetScoreText.text = "" + targetScore;


        mRestTime = m_GameTime;
        mGameOver = false;
		mTargetDialogShown = false;
		mLayerPausing = true; // paused until dismiss target dialog
		SetCountDownState(COUNT_DOWN_NORMAL);
		m_TimeUpAnimator.gameObject.SetActive(false);
        UpdateTimeText();

        mScore = 0;
        UpdateScoreBar();

        // Callbacks are rebound on every start, so the matrix always reports to this layer.
        m_LetterMatrix.onLetterMatrixWordRemoved = this.OnWordRemoved;
		m_LetterMatrix.onLetterMatrixStopFalling = this.OnLetterMatrixStopFalling;
        m_LetterMatrix.onLetterMatrixNoHint = this.OnLetterMatrixNoHint;
        m_LetterMatrix.onLetterMatrixWordFailed = this.OnLetterMatrixWordFailed;
        m_LetterMatrix.m_Seed = dayHash;
        m_LetterMatrix.SetHintVisible(false);
		// Odd days use a 6×5 grid and even days 7×6. For example, day 15 gives 6 rows and 5
		// columns. Preset days follow the same rule.
		if (day %2 ==1) {
			m_LetterMatrix.m_Rows = 6;
			m_LetterMatrix.m_Cols = 5;

		} else {
			m_LetterMatrix.m_Rows = 7;  
			m_LetterMatrix.m_Cols = 6;

		}
        // With a null layout, LetterMatrix builds the grid from m_Seed, which is the day hash.
        m_LetterMatrix.StartGame(layout);
        #endregion

        // The key looks like "6*5NORMAL". Grids are only 6×5 or 7×6 here and difficulty is one of
        // the three labels, so one case always matches.
        switch (m_LetterMatrix.m_Rows + "*" + m_LetterMatrix.m_Cols + mTargetDifficulty) {
            case "7*6EASY":
                mDifficultyTabId = 1;
                break;
            case "7*6NORMAL":
                mDifficultyTabId = 2;
                break;
            case "7*6HARD":
                mDifficultyTabId = 3;
                break;
            case "6*5EASY":
                mDifficultyTabId = 4;
                break;
            case "6*5NORMAL":
                mDifficultyTabId = 5;
                break;
            case "6*5HARD":
                mDifficultyTabId = 6;
                break;
        }

        AppUtils.Upload101("word_daily_start", mScore + "", "", mDifficultyTabId);
		mUseTimeProp = false;
        mHasPlayTargetMusic = false;
	}

	/// <summary>
	/// On tutorial rounds the guide runs first, and FinishGuide opens the target dialog at its end.
	/// Otherwise the target dialog opens at once. The timer waits for that dialog either way.
	/// </summary>
	public void ShowGuideOrTarget(){
		// isTargetShowed gates the theme, pause and coin buttons in OnClick.
		isTargetShowed = false;
		if (mGuideOn) {
			mGuideState = 0;
			ShowNextGuide();
		} 
		else {
			ShowTargetDialog();
		}
	}

	private void ShowProps(){
			SceneUtil.FindChild(gameObject, "props").SetActive(true);
			updatePropTextColor ();
	}

    /// <summary>
    /// Shows the date, difficulty and target. A click inside the dialog is what lets the countdown
    /// start.
    /// </summary>
    private void ShowTargetDialog() {
		// This is set before the dialog is created, so the gated buttons unlock even if AddLayer
		// returns no Dialog.
		isTargetShowed = true;
        GameObject goDialog = ResourceManager.LoadPrefab("UIRes/Dialog/DailyChallengeTargetScore", false);
        Dialog dialog = m_GameMain.AddLayer(goDialog) as Dialog;
        if (dialog == null) {
            return;
        }
		
        dialog.m_GameMain = m_GameMain;

        int m = ChallengeCalendar.GetMonthFromHash(mDayHash);
        int d = ChallengeCalendar.GetDayFromHash(mDayHash);
        string date = ChallengeCalendar.GetMonthShortName(m) + " " + d;

        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "date_text"), date);
        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "difficulty"), mTargetDifficulty);
        SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "target_score"), "" + mTargetScore);
		// On prop-guide rounds, the time prop is locked and greyed before guide step 1, so the
		// first prop offered is the hint. The chest timer also starts here, after the round has
		// begun.
		dialog.listener = (Dialog dialog2, GameObject go) => {
			mTargetDialogShown = true;
		    dialog.Dismiss();
			// targetSore 对话框消失后 再显示
			if (mShowGuideProps) {
				mCanUseTimeProp = false;
				ChangePropTimeIcon(true);
				ShowGuideProp1();
			}
			if (mAwingChestEnable) {
				StartAwingChestTimer(mDayHash);
			}
		};
    }

    /// <summary>
    /// Update treats the round as paused if either flag is set.
    /// </summary>
    public void SetPausing(bool pause, bool fromApp) {
		if (fromApp) {
			mAppPausing = pause;
		} else {
			mLayerPausing = pause;
		}
    }

    public void Update() {
        // Once set by the timer, the no-hint callback or nothing else, the round stops updating.
        if (mGameOver) {
            return;
        }

		bool pausing = mAppPausing || mLayerPausing;
		if (!pausing && mTargetDialogShown && mRestTime > 0) {
			float preRestTime = mRestTime;
            mRestTime -= Time.deltaTime;
			// The clamp keeps the display at 0:00. mGameOver turns true on the frame time runs
			// out.
			mRestTime = Mathf.Max(mRestTime, 0);

            mGameOver = mRestTime <= 0;

            UpdateTimeText();

			// if time pass 60s 5s 
			if ((int)preRestTime > 60 && (int)mRestTime <= 60) {
				SetCountDownState(COUNT_DOWN_REST_1_MIN);
			} else if ((int)preRestTime > 5 && (int)mRestTime <= 5) {
                SetCountDownState(COUNT_DOWN_REST_5_SEC);
			}

            // One tick sound plays as the whole seconds drop to each of 5, 4, 3, 2 and 1. A long
            // frame that skips several seconds plays several ticks at once.
            for (int i = 1; i <= 5; i++) {
                if ((int)preRestTime > i && (int)mRestTime <= i) {
                    GameMain.PlaySound("daily_challenge_last_5seconds");
                }
            }

			// The whole-second part reaches 0 as soon as less than one second remains, so time-up
			// starts while mRestTime is still above 0.
			if ((int)preRestTime > 0 && (int)mRestTime <= 0) {
				SetCountDownState(COUNT_DOWN_TIME_UP);
                GameMain.PlaySound("daily_challenge_time_out");
				m_TimeUpAnimator.gameObject.SetActive(true);
			}

			// Guide step 3, the time prop, appears once at 20 s or less. The flag is then cleared
			// so it doesn't repeat.
			if (mRestTime <= 20 && mShowGuideProps){

				ShowGuideProp3();
				mShowGuideProps = false;
			}

		}
    }
	
    /// <summary>
    /// Formats as m:ss. Example: 125.7 s → 2:05.
    /// </summary>
    private void UpdateTimeText() {
        int m = (int)mRestTime / 60;
        int s = (int)mRestTime % 60;

        if (m_RestTimeText != null) {
            m_RestTimeText.text = string.Format("{0:D}:{1:D2}", m, s);
        }
	}

    private void UpdateScoreBar() {
        
        // Integer percent of the target, capped at 100. Example: 340 of 1000 gives 34.
        int p = Mathf.Min((mScore * 100 / mTargetScore), 100);
        m_ScoreBar.SetProgress(p);
        if (m_ScoreText != null) {
            m_ScoreText.text = "SCORE:" + mScore;
        }
	}

	private void ChangePropTimeIcon(bool isUsed) {
		SceneUtil.SetImage(m_PropTime, ResourceManager.LoadSprite(isUsed ? 
			"UIRes/MatrixMode/icon_time_grey" : "UIRes/MatrixMode/icon_time"));
	}

    /// <summary>
    /// Each prop first checks its free path. That path needs a guide or reward to be active and the
    /// prop's "free_text" label to be visible, and it returns before the paid path and its
    /// analytics.
    /// </summary>
    public override void OnClick(GameObject go) {
        switch (go.name)
        {
        // A numeric seed text sets m_Seed and generates a layout. Any other text is passed to
        // LetterMatrix as the layout itself.
        case "editor_play":        
            int rowNumber = 8;
            var rowDropdown = SceneUtil.FindChild(gameObject, "row_dropdown").GetComponent<Dropdown>();
            int.TryParse(rowDropdown.options[rowDropdown.value].text, out rowNumber);            
            int colNumber = 7;
            var colDropdown = SceneUtil.FindChild(gameObject, "col_dropdown").GetComponent<Dropdown>();
            int.TryParse(colDropdown.options[colDropdown.value].text, out colNumber);
            m_LetterMatrix.m_Rows = rowNumber;
            m_LetterMatrix.m_Cols = colNumber;
            int seed = 0;
            if (int.TryParse(m_SeedText.text, out seed)) {
                m_LetterMatrix.m_Seed = seed;
                m_LetterMatrix.StartGame(null);
            } else {
                m_LetterMatrix.StartGame(m_SeedText.text);
            }
            break;

        case "item_time":
			// This also blocks the free use while the prop guide holds the time prop locked.
			if(!mCanUseTimeProp) return;

			if (isGuidePropsShowing && SceneUtil.FindChild(m_PropTime, "free_text").activeSelf) {
                if (GuideProps3 != null)
                {
                    GuideProps3.Dismiss();
                    GuideProps3 = null;
                }
                isGuidePropsShowing = false;
                // A cost of 0 always succeeds and only refreshes the coin text and price colours.
                ConsumeCoin(0);

                mRestTimeOnAddTime = mRestTime;
                SetCountDownState(COUNT_DOWN_ADD_TIME);
                Invoke("OnAddTimeAnimationEnd", 0.5f);
                mUseTimeProp = true;
                mShowGuideProps = false;
                ChangePropTimeIcon(mUseTimeProp);

                ChangePropState(m_PropTime, isGuidePropsShowing);
                return;
            }

            // The paid time prop works once per round and only while time remains. Without enough
            // coins, the shop opens instead.
            if (mRestTime > 0 && !mUseTimeProp) {
				if (ConsumeCoin (m_TimeCost)) {
	                mRestTimeOnAddTime = mRestTime;
				    SetCountDownState (COUNT_DOWN_ADD_TIME);
					mUseTimeProp = true;
					ChangePropTimeIcon(mUseTimeProp);
	                Invoke("OnAddTimeAnimationEnd", 0.5f); 
				} else {
					ShowShop();
				}
            }
            AppUtils.Upload101("word_daily_prop", "", "", 1);
            break;
        case "item_shuffle":
            if (isGuidePropsShowing && SceneUtil.FindChild(m_PropShuffle, "free_text").activeSelf) {
                if (GuideProps2 != null)
                {
                    GuideProps2.Dismiss();
                    GuideProps2 = null;
                }
                isGuidePropsShowing = false;
                ConsumeCoin(0);
                m_LetterMatrix.ShuffleLetters();

                ChangePropState(m_PropShuffle, isGuidePropsShowing);
                return;
            }

            // The shuffle is charged only if LetterMatrix allows one. Otherwise the click does
            // nothing but report.
            if (m_LetterMatrix.CanShuffle()) {
                if(ConsumeCoin(m_ShuffleCost)) {
                    m_LetterMatrix.ShuffleLetters();
                } else {
					ShowShop();
				}
            }
            AppUtils.Upload101("word_daily_prop", "", "", 2);
            break;
        case "item_hint":
            if (isGuidePropsShowing && SceneUtil.FindChild(m_PropHint, "free_text").activeSelf) {
                if (GuideProps1 != null)
                {
                    GuideProps1.Dismiss();
                    GuideProps1 = null;
                }
                isGuidePropsShowing = false;
                ConsumeCoin(0);
                // The hint stays visible until the next word is removed, because OnWordRemoved
                // hides it.
                m_LetterMatrix.Hint(false);
                m_LetterMatrix.SetHintVisible(true);

                ChangePropState(m_PropHint, isGuidePropsShowing);

                return;
            }

            if (m_LetterMatrix.CanHint()) {
                if(ConsumeCoin(m_HintCost)) {
                    m_LetterMatrix.Hint(false);
                    m_LetterMatrix.SetHintVisible(true);
                } else {
					ShowShop();
				}
            }
            AppUtils.Upload101("word_daily_prop", "", "", 3);
            break;
     case "item_theme":
			// Theme, pause and coin buttons stay inactive until the target dialog has been shown.
			if (!isTargetShowed) {
				return;
			}
		    GameData gameData = GameData.GetInstance();

		    if (gameData.GetBool("guide_theme_unlock_red_dot")) {
				gameData.SetBool("guide_theme_unlock_red_dot",false);
			}

               AppUtils.Upload101("word_themes", "", "2");
               PushLayer("ThemeShop");
               break;
		case "pause":
			if (isTargetShowed) {
				PushLayer("Settings");
			}
			break;
		case "coin_add":
			if (isTargetShowed) {
				ShowShop();
			}
			break;
		// This is the name Instantiate gives the chest created in ShowAwingChest, whose button is
		// wired to this method. Entrance 4 is the case OnADUpdate handles to grant a free prop.
		case "AwingChest(Clone)":
			 AwingChestController controller = mAwingChest.GetComponent<AwingChestController> ();
			 AppUtils.Upload101 ("word_hintbox_click", "", "2");
			ShowAwingChestDialog(4,controller);
			break;
        }
	}

	/// <summary>
	/// Only code 20008 is handled, and its arg1 is the day hash. Other messages are left to other
	/// handlers.
	/// </summary>
	public override bool HandleMessage(Message msg){
		if (msg.what != 20008) {
			return false;
		} else {
	        StartGame(msg.arg1);

		}
		return true;
	}

	public override void OnBackPressed(){
		PushLayer ("Settings");
	}

    public void JumpToDailyChallenge() {
		PopToLayer ("DailyChallenge");
	}

	/// <summary>
	/// Ends the round after the time-up animation.
	/// </summary>
	private void OnTimeUpAnimationEnd() {
		m_TimeUpAnimator.gameObject.SetActive(false);
		OnGameOver();
	}

    private void OnGameOver() {
        // Passes the score, target and day hash to the completion layer, with the difficulty tab
        // id as the extra.
        var message = Message.Obtain(20006, mScore, mTargetScore, mDayHash + "");
        message.extra = mDifficultyTabId + "";
        m_GameMain.PushLayer("DailyChallengeComplete", message);
    }

    /// <summary>
    /// Scores n·(n−2)·8 for an n-letter word. Examples: 3 letters gives 24, 5 gives 120, 7 gives
    /// 280. Nothing is scored during the tutorial. The score is returned to LetterMatrix.
    /// </summary>
    private int OnWordRemoved(string word) {
        int score = 0;
        if (!mGuideOn) {
            int n = word.Length;
	        score = n * (n - 2) * 8;
            mScore += score;
	        UpdateScoreBar();
		}
		m_LetterMatrix.SetHintVisible(false);

		//长词触发
		ShowMotivateWord(word);


        // A word removal closes any open tutorial dialog. The next one opens when the letters stop
        // falling.
        if (mGuideDialog != null) {
            mGuideDialog.Dismiss();
            mGuideDialog = null;
        }

		//显示提示引导
		if(mShowGuideProps){
			mPropGuideSuccessWord++;
			if (mPropGuideSuccessWord == 2){//消灭两个词汇后，展示道具引导2
				ShowGuideProp2();
			}

		}

        return score;
    }

    /// <summary>
    /// Each time falling stops, the tutorial advances one step. Outside the tutorial, ShowNextGuide
    /// returns at once.
    /// </summary>
    private void OnLetterMatrixStopFalling() {
        ShowNextGuide();
    }

    /// <summary>
    /// With no word left to find, the round ends at once without the time-up animation.
    /// </summary>
    private void OnLetterMatrixNoHint() {
        mGameOver = true;
        OnGameOver();
    }

    /// <summary>
    /// Deducts and saves coins only when the balance covers the cost, then refreshes the label and
    /// price colours. A short balance leaves the coins untouched and returns false.
    /// </summary>
    private bool ConsumeCoin(int costCoin) {        
        GameData gameData = GameData.GetInstance();
        int coins = gameData.GetInt("coins");
        if (coins >= costCoin) {
            gameData.SetInt("coins", coins - costCoin);
            SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + (coins - costCoin));
			updatePropTextColor();
			return true;
        }
        return false;
    }

    private void ShowNextGuide() {
        if (!mGuideOn) {
            return;
        }
        // The state is incremented before showing, so the first tutorial dialog is step 1.
        mGuideState++;
        mGuideDialog = MatrixModeGuideDialog.ShowGuideDialog(mGuideState, this, m_LetterMatrix, OnGuideDialogClick);
    }

    private void FinishGuide() {
        if (mGuideDialog != null) {
            mGuideDialog.Dismiss();
            mGuideDialog = null;
        }
        mGuideOn = false;

		GameData gameData = GameData.GetInstance();
		// The saved flag keeps the tutorial off in later rounds.
		gameData.SetBool("daily_challenge_guide_finish", true);

		ShowTargetDialog();
    }

    private void OnGuideDialogClick(Dialog dialog, GameObject go) {
        if (go.name == "btn_positive") {
            FinishGuide();
        }
    }

    public void OnGuideDialogBackPressed() {
        // Back only ends the tutorial from step 5 onward.
        if (mGuideState >= 5) {
            FinishGuide();
        }
    }

    public override void OnShow() {        
        AdManager.ShowBanner();

        GameData gameData = GameData.GetInstance();
		int coins = gameData.GetInt("coins");
		SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + coins);
        // The red dot ends on if any theme is newly unlocked. The loop stops at the first such
        // theme and clears the dot for each earlier one.
        for (int i = 0; i < ThemeManager.mAllThemeItems.Count; i++)
        {
            if (gameData.GetInt("gd_theme_state_" + i) == ThemeItem.STATE_NEW_UNLOCK)
            {
                m_MenuRedDot.SetActive(true);
                break;
            }
            else
            {
                m_MenuRedDot.SetActive(false);
            }
        }
        if (gameData.GetBool("guide_theme_unlock_red_dot"))
        {
            m_MenuRedDot.SetActive(true);
        }

        GameMain.PlayBgm("daily_challenge_bgm");

        // Schedules the matrix's hint display each time the layer is shown.
        m_LetterMatrix.ShowHintDelay();
    }

	public void OnRedeem(string type, int value) {
        switch (type) {
            case SupportMain.REDEEM_TYPE_COIN:
                // At most 5 coins are animated. Any extra is added at once. Example: 12 coins adds
                // 7 directly and flies 5, and each one adds 1 in OnAwingCoinReach.
                int playCoin = value;
                if (value > 5) {
                    CoinUtil.AddCoin(value - 5, m_CoinText);
                    playCoin = 5;
                }
                CoinUtil.PlayAwingCoinAnim(gameObject, m_CoinIcon, m_AwingCoin, playCoin, OnAwingCoinReach, 0);
                break;
        }
    }

	private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin) {
		// Only entrance 0, the one OnRedeem uses, adds coins here.
		if (entrance != 0) {
			return;
		}
		CoinUtil.AddCoin(1, playSound, m_CoinText);
	}

	/// <summary>
	/// When the layer is on top again, the countdown resumes and pending redeems are checked.
	/// </summary>
	public override void OnTranslucentShow() {
		SetPausing(false, false);
		SupportMain.CheckRedeem(m_GameMain, this.OnRedeem);
	}

	public override void OnTranslucentHide() {
		SetPausing(true, false);
	}

	public override void OnAppResume(float pauseDuration) {
		// App pause changes are ignored while the layer is hidden, so a hidden layer doesn't start
		// counting.
		if (IsVisible()) {
			SetPausing(false, true);
		}
	}

	public override void OnAppPause() {
		if (IsVisible()) {
			SetPausing(true, true);
		}
	}

    private void ShowShop() {
        PushLayer("Shop");
        AppUtils.Upload101WithEntrance("word_shop_enter","","6");
    }

	private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy) {
		// The coin label is refreshed only for user purchases that added coins.
		if (userBuy && addCoin > 0) {
			UpdateCoinText();			
		}
	}

	private void UpdateCoinText() {
        GameData gameData = GameData.GetInstance();
		int coins = gameData.GetInt("coins");
		SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), "" + coins);
	}

	private void OnDestroy() {
		BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
    AdManager.RemoveADUpdateListener(OnADUpdate);
    ThemeManager.RemoveThemeChangeListeners(OnThemeChanged);
	}

    /// <summary>
    /// 长词激励
    /// </summary>
    private void ShowMotivateWord(string word)
    {
        // During the tutorial, only the success sound plays and the reward counters are left
        // alone.
        if (mGuideOn)
        {
            GameMain.PlaySound("daily_challenge_success");
            return;
        }
        // Branches are tried in order and at most one reward shows per word. Example: the first
        // word always gets the first-word reward whatever its length. Reaching the target only
        // sets its flag and plays no sound.
        int type = -1;
        mCorrectWordSuccessive++;
        if (mFirstSelectWord)
        {
            type = REWARD_WORD_TYPE_FIRST_WORD;
            mFirstSelectWord = false;
            MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
        }
        else if (mRestTime <= 10 && !mHasShowLast10seconds)
        {
            mHasShowLast10seconds = true;
            type = REWARD_WORD_TYPE_LAST_WORD;
            MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
        }
        else if (word.Length >= 6)
        {
            type = REWARD_WORD_TYPE_LETTER_MAX;
            MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
        }
        else if (word.Length == 5)
        {
            type = REWARD_WORD_TYPE_SPECIAL_WORD;
            MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
        }
        else if (mCorrectWordSuccessive == 5)
        {
            type = REWARD_WORD_TYPE_FINISH_FIVE_WORD;
            mCorrectWordSuccessive = 0;
            MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
        }
        else if (mScore >= mTargetScore && !mHasPlayTargetMusic)
        {
            mHasPlayTargetMusic = true;
        }
        else if (type == -1)
        {
            GameMain.PlaySound("daily_challenge_success");
        }
    }

    private void OnLetterMatrixWordFailed(string word)
    {
        GameMain.PlaySound("daily_challenge_error");
    }

	private void SetCountDownState(int state) {
		// The integer is set before the trigger so that the transition fired by the trigger sees
		// the new state.
		m_CountDownAnimator.SetInteger("state", state);
		m_CountDownAnimator.SetTrigger("state_trigger");
	}

	//引导
	private void ShowGuideProp(int i){
		GameData gameData = GameData.GetInstance();
		if (i == 0) {
			SceneUtil.FindChild(gameObject, "props").SetActive(false);
            mShowGuideProps = false;
		} else {
			SceneUtil.FindChild(gameObject, "props").SetActive(true);
            if (i == 1)
            {
                if (!gameData.GetBool("daily_challenge_prop_guide", false))
                {                    
                    mShowGuideProps = true;
                    gameData.SetBool("daily_challenge_prop_guide", true);
                    ShowProps();
                }
                else
                {
                    mShowGuideProps = false;
                    ShowProps();
                }
            }
            else
            {
                mShowGuideProps = false;
                ShowProps();
            }
		}
	}

	//显示提示道具引导
	private void ShowGuideProp1(){
		// Marks the hint as free and opens a guide dialog with a mask around its "gray" element.
		// Clicking the free hint dismisses the dialog.
		isGuidePropsShowing = true;
		ChangePropState(m_PropHint, isGuidePropsShowing);
        GuideProps1 =  GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps1", m_GameMain);     
        RectTransform rt = SceneUtil.FindChild(GuideProps1.gameObject, "gray").GetComponent<RectTransform>();
        GuideProps1.AddMaskAround(rt, Vector2.zero, "0x7F000000");
    }

	//点击字母按钮
	private void ShowGuideProp2(){
		// Step 2 follows the second scored word and frees the shuffle in the same way.
		isGuidePropsShowing = true;
		ChangePropState(m_PropShuffle, isGuidePropsShowing);
        GuideProps2 = GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps2", m_GameMain);
        RectTransform rt = SceneUtil.FindChild(GuideProps2.gameObject, "gray").GetComponent<RectTransform>();
        GuideProps2.AddMaskAround(rt, Vector2.zero, "0x7F000000");
    }

	//显示时间道具引导
	private void ShowGuideProp3(){
		// Unlocks the time prop and restores its colour icon even if it was already used. The free
		// path in OnClick doesn't check mUseTimeProp.
		mCanUseTimeProp = true;
		ChangePropTimeIcon(false);
		isGuidePropsShowing = true;
		if(mUseTimeProp){
			SceneUtil.SetImage(m_PropTime, ResourceManager.LoadSprite(
				"UIRes/MatrixMode/icon_time"));
		}

		ChangePropState(m_PropTime, isGuidePropsShowing);
        GuideProps3 = GeneralDialog.ShowGeneralDialog("MatrixModeGuideProps3", m_GameMain);
        RectTransform rt = SceneUtil.FindChild(GuideProps3.gameObject, "gray").GetComponent<RectTransform>();
        GuideProps3.AddMaskAround(rt, Vector2.zero, "0x7F000000");
    }

	//切换组件状态
	private void ChangePropState(GameObject go, bool isGuidePropsShowing){
		// The visible "free_text" label is the per-prop state that OnClick reads to decide whether
		// a click is free.
		SceneUtil.FindChild(go, "coin_text").SetActive(!isGuidePropsShowing);
		SceneUtil.FindChild(go, "free_text").SetActive(isGuidePropsShowing);

	}


	private void updatePropTextColor(){

		GameData gameData = GameData.GetInstance();
		int coins = gameData.GetInt("coins");
		// Each price turns red when current coins can't pay it.
		SceneUtil.FindChild(m_PropTime, "coin_text").GetComponent<Text>().color = ColorUtil.HexToColor((coins<m_TimeCost) ? "#ff1a1a" : "#fce2db");

		SceneUtil.FindChild(m_PropShuffle, "coin_text").GetComponent<Text>().color = ColorUtil.HexToColor((coins<m_ShuffleCost) ? "#ff1a1a" : "#fce2db");
		SceneUtil.FindChild(m_PropHint, "coin_text").GetComponent<Text>().color = ColorUtil.HexToColor((coins<m_HintCost) ? "#ff1a1a" : "#fce2db");
	}

	//动画结束
	private void OnAddTimeAnimationEnd() {
		// Runs half a second after the press through Invoke.
		mRestTime = mRestTimeOnAddTime + m_PropAddTime;
		UpdateTimeText();
	}

	public override bool OnBannerChange(int bannerHeight) {
		RectTransform propsRT = SceneUtil.FindChildRectTransform(transform, "props");
		RectTransform letterMatrixRT = SceneUtil.FindChildRectTransform(transform, "letter_matrix");
		// Moves props and the matrix depending on whether a banner is shown. Both branches report
		// the change as handled.
		if(bannerHeight <= 0) {
			propsRT.anchoredPosition = new Vector2(propsRT.anchoredPosition.x, -54);
			letterMatrixRT.offsetMax = new Vector2(letterMatrixRT.offsetMax.x, -142);
			return true;
		} else {
			propsRT.anchoredPosition = new Vector2(propsRT.anchoredPosition.x, 0);
			letterMatrixRT.offsetMax = new Vector2(letterMatrixRT.offsetMax.x, -118);
			return true;
		}
    }

    void ShowAwingChest() {
        // The chest is created once and reused. Its click is routed to OnClick by name.
        if (mAwingChest == null)
        {
            mAwingChest = Instantiate(m_AwingChestPrefab, gameObject.transform);
            SceneUtil.AttachNguiButton(mAwingChest, OnClick, false);
        }

        AppUtils.Upload101 ("word_hintbox_show", "", "2");
		AwingChestController controller = mAwingChest.GetComponent<AwingChestController> ();
		controller.m_GameMain = m_GameMain;

    }


	private void ShowAwingChestDialog(int entrance, AwingChestController controller){
		// The chest animation pauses while the dialog is open. Close restarts it. Watching sends
		// the entrance to the ad manager, and the chest finishes its animation when WatchVideo
		// returns true.
		controller.stopAnim ();
		GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("MatrixAwingChestDialog", m_GameMain);
		dialog.listener = (Dialog dialog2, GameObject go) => {
			switch(go.name) {
			case "btn_close":
				dialog.Dismiss();
				controller.playAnim ();
				break;
			case "btn_positive":
				AppUtils.Upload101 ("word_hintbox_watch", "", "2");
				dialog.Dismiss();
				if(m_GameMain.m_AdManager.WatchVideo(entrance, 0, controller)){
					controller.OnAnimFinish ();
				}
				break;
			}
		};
	}

	private void DestroyAwingChest() {
        if (mAwingChest == null) {
            return;
        }

		AwingChestController controller = mAwingChest.GetComponent<AwingChestController> ();
		controller.OnAnimFinish ();
        mAwingChest = null;
    }

	private void StartAwingChestTimer(int dayHash){

		GameData gameData = GameData.GetInstance();

		// A per-day flag ensures the chest appears only once for each day, once a video has been
		// finished. Coroutines can't start on an inactive object, so nothing is scheduled then.
		bool awingChestShown = gameData.GetBool("matrix_level_awing_chest_shown_" + dayHash, false);//关卡是否弹出过宝箱
		if(!awingChestShown && gameObject.activeInHierarchy){
			StartCoroutine(WaitAndShowAwingChest(AWING_CHEST_WAIT_TIME));//抵达距传入的秒数后计时器开始响应

		}

	}

	System.Collections.IEnumerator WaitAndShowAwingChest(float waitTime){
		
		// WaitForSeconds follows scaled game time, not the layer or app pause flags.
		yield return new WaitForSeconds(waitTime);
		ShowAwingChest ();

	}


	private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize) {
		// Only finished reward videos matter. For any entrance, the chest is marked as used for
		// this day.
		if(rewardVideoState != AdManager.REWARD_VIDEO_STATE_FINISH) return;
		CoinUtil.UpdateCoins(gameObject);
		updatePropTextColor();

		GameData gameData = GameData.GetInstance();
		gameData.SetBool("matrix_level_awing_chest_shown_" + mDayHash, true);//关卡显示后 记录下发放过宝箱

		int type = AdManager.videoEntrance;
		switch (type) {
		case 4:
			// For chest videos, one random prop becomes free by showing its label. The time prop
			// is passed to the draw as already used when it has been.
			switch(RewardPropUtil.GetRewardRandom(mUseTimeProp)){
			case RewardPropUtil.REWARD_PROP.PropTime:
				isGuidePropsShowing = true;
				ChangePropState(m_PropTime, isGuidePropsShowing);
				break;
			case RewardPropUtil.REWARD_PROP.PropShuffle:
				
				isGuidePropsShowing = true;
				ChangePropState(m_PropShuffle, isGuidePropsShowing);
				break;
			case RewardPropUtil.REWARD_PROP.PropHint:
				isGuidePropsShowing = true;
				ChangePropState(m_PropHint, isGuidePropsShowing);

				break;
			}
			break;
		}

	}

	//清除引道状态
	private void ClearFreePropState(){
		// Only recolours the prices. Free labels are left as they were.
		updatePropTextColor ();
	}


	private void TestProp(RewardPropUtil.REWARD_PROP value){

		switch (value) {
		case RewardPropUtil.REWARD_PROP.PropTime:
			Debug.Log("抽奖： have a free time prop");
			break;
		case RewardPropUtil.REWARD_PROP.PropShuffle:
			Debug.Log("抽奖： have a free shuffle prop");
			break;
		case RewardPropUtil.REWARD_PROP.PropHint:
			Debug.Log("抽奖： have a free hint prop");
			break;
		}
	}

	void OnThemeChanged(int themeId)
    {
        // Applies the theme to this layer's objects. It runs at Start and on every theme change.
        ThemeManager.OnChangeTheme(themeId, gameObject);
    }

}
