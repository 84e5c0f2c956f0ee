/*
 * Shows the result of a finished daily challenge round. A 20006 message delivers the score, the
 * target, the day hash and the difficulty tab. HandleMessage turns these into a 0–100 progress
 * value, switches the win or lose widgets, saves the score through DailyScoreUtil and starts the
 * PlayProgressBar coroutine. The bar animation and HideSp share mAnimProgress and undo the rotate
 * state that OnShow starts. Buttons and the back key return to the DailyChallenge layer, sending
 * it 20007 with the day hash when progress reached 100, or replay the day in MatrixMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeCompleteMain : LayerMain
{
    public GameObject m_FlowerLose;
    public GameObject m_FlowerWin;
    public GameObject m_Win;
    public GameObject m_Lose;
    public MaskProgressBar m_ProgressBar;
    public GameObject m_Complete;
    public GameObject m_TryAagin;
    public GameObject m_Leave;
    public Text m_TodayText;
    public Text m_TodayBestScore;
    public Text m_TotalText;
    public Text m_TotalScore;
    public Material m_StarGrayMaterial;
    public Material m_StarLightMaterial;
    
	/// <summary>
	/// Percentage of mTargetPoints reached, clamped to 100. Exactly 100 is the win condition tested
	/// in HandleMessage, OnClick and OnBackPressed.
	/// </summary>
	private int mProgress;
	private int mScore;
    /// <summary>
    /// Day the round was played, as a DailyScoreUtil day hash (year&lt;&lt;9 | month&lt;&lt;5 |
    /// day). It is carried in the 20007 and 20008 messages.
    /// </summary>
    private int mDayHash = 0;
    /// <summary>
    /// Today's day hash, compared with mDayHash to decide whether the label reads TODAY.
    /// </summary>
    private int mCurrentDayHash = 0;
    /// <summary>
    /// Current step of the bar animation. PlayProgressBar counts it from 0 up past mProgress and
    /// then puts it back to 0, so a later round starts from an empty bar.
    /// </summary>
    private int mAnimProgress = 0;
    private int mDifficultyTabId;
    /// <summary>
    /// Score needed for 100%. It is replaced by arg2 of each 20006 message before the percentage is
    /// computed.
    /// </summary>
    private int mTargetPoints = 100;
    
    
    
    public GameObject m_Blast;
    public GameObject m_BarSp;
    public Animator m_ThumbAnimator;

    // Use this for initialization
    public void Start()
    {
        // Each of the three registrations here is paired with a removal in OnDestroy.
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
        ThemeManager.AddThemeChangeListeners(OnThemeChanged);
        AdManager.AddADUpdateListener(OnADUpdate);
        GameData gd = GameData.GetInstance();
        // Applies the currently stored theme right away instead of waiting for a change event.
        OnThemeChanged(gd.GetInt(KeyDef.GD_SELECTED_THEME_ID));
    }

    override public void OnShow()
    {
        int coins = GameData.GetInstance().GetInt(KeyDef.GD_COINS);
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), coins.ToString());

        // Builds a label such as "TOTAL SCORE OF MAR:" from the current clock. The en-us culture
        // fixes English month names, and the first three letters are kept and uppercased.
        SceneUtil.SetText(m_TotalText.gameObject, "TOTAL SCORE OF " + DateTime.Now.ToString("MMMM", new System.Globalization.CultureInfo("en-us")).Substring(0, 3).ToUpper() + ":");

        // Starts the thumb rotation and shows the bar sprite; HideSp reverses both 0.5 s after the
        // bar animation ends.
        m_ThumbAnimator.SetTrigger("rotate");
        m_BarSp.SetActive(true);

    }

    public void Update()
    {
        // If the user pressed the Escape key
        if (Input.GetKey(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }

    override public void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "continue":
                // The continue, try_again and leave buttons each show a full-screen ad with the
                // same id before navigating.
                AdManager.ShowFullScreenAd(7762);
                PopToLayer("DailyChallenge");
                // Only a winning round reports back. DailyChallengeMain handles 20007 by marking
                // the day complete and granting its star once.
                if (mProgress == 100)
                {
                    Message msg = Message.Obtain(20007, mDayHash, 0, null);
                    this.m_GameMain.DispatchMessage("DailyChallenge", msg);
                }
                break;
            case "coin_add":
                this.PushLayer("Shop");
                AppUtils.Upload101WithEntrance("word_shop_enter", "", "7");
                break;
            case "try_again":
                AdManager.ShowFullScreenAd(7762);
                // 20008 with the day hash asks MatrixMode to replay that day, the same message
                // DailyChallengeMain sends from its start button.
                Message msg3 = Message.Obtain(20008, mDayHash, 0, null);
                m_GameMain.PushLayer("MatrixMode", false, msg3);
                AppUtils.Upload101("word_daily_replay", "", "", mDifficultyTabId, true);
                break;
            case "leave":
                AdManager.ShowFullScreenAd(7762);
                PopToLayer("DailyChallenge");
                break;
        }
    }

    public override void OnBackPressed()
    {
        this.PopToLayer("DailyChallenge");
        // Same 20007 report as the continue button, so leaving by the back key still records a
        // win.
        if (mProgress == 100)
        {
            Message msg = Message.Obtain(20007, mDayHash, 0, null);
            this.m_GameMain.DispatchMessage("DailyChallenge", msg);
        }
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case 20006:
                {
                    // Layout of message 20006: arg1 is the score, arg2 the target points, obj the
                    // day hash as text, and extra the difficulty tab id.
                    mScore = msg.arg1;
                    mTargetPoints = msg.arg2;
                    mDayHash = int.Parse(msg.obj.ToString());
                    // Integer percentage, clamped. A score of 45 with target 60 gives 4500/60 =
                    // 75; a score of 130 with target 100 gives 130, which is clamped to 100.
                    mProgress = Mathf.Min(mScore * 100 / mTargetPoints, 100);
                    mDifficultyTabId = Convert.ToInt32(msg.extra);
                    mCurrentDayHash = DailyScoreUtil.DateToDayHash(DateTime.Now);
                    GameData gd = GameData.GetInstance();
                    // Below 100, the lose flower and banner show along with the leave and
                    // try-again buttons. Otherwise the win set shows with only the complete
                    // button.
                    if (mProgress < 100)
                    {
                        m_FlowerLose.SetActive(true);
                        m_FlowerWin.SetActive(false);
                        m_Lose.SetActive(true);
                        m_Win.SetActive(false);
                        m_Leave.SetActive(true);
                        m_TryAagin.SetActive(true);
                        m_Complete.SetActive(false);
                    }
                    else
                    {
                        // Counts every winning result, including replays of a day already won.
                        // CheckShowRateGuide in DailyChallengeMain reads this count.
                        gd.AddInt(KeyDef.GD_DAILY_CHALLENGE_COMPLETE_COUNT, 1);
                        m_FlowerLose.SetActive(false);
                        m_FlowerWin.SetActive(true);
                        m_Lose.SetActive(false);
                        m_Win.SetActive(true);
                        m_Leave.SetActive(false);
                        m_TryAagin.SetActive(false);
                        m_Complete.SetActive(true);

                        AppUtils.Upload101("word_daily_win", mScore + "", "", mDifficultyTabId, true);
                    }
                    // Empties the bar before the coroutine refills it step by step.
                    m_ProgressBar.SetProgress(0);
                    StartCoroutine(PlayProgressBar());

                    if (mCurrentDayHash == mDayHash)
                    {
                        SceneUtil.SetText(m_TodayText.gameObject, "TODAY");
                    }
                    else
                    {
						// The month in this label comes from the current clock; only the day
						// number comes from the hash.
						int d = ChallengeCalendar.GetDayFromHash(mDayHash);
                        SceneUtil.SetText(m_TodayText.gameObject, DateTime.Now.ToString("MMMM", new System.Globalization.CultureInfo("en-us")).Substring(0, 3).ToUpper() + " " + d);
                    }
					// Read before SaveScore, so the label shows the larger of the previous best
					// and this score.
					int dailyHighestScore = DailyScoreUtil.GetDailyHighestScore (mDayHash);
					if (mScore < dailyHighestScore){ //需要保存之前最高分
						m_TodayBestScore.text = dailyHighestScore.ToString ();
					}else{
						m_TodayBestScore.text = mScore.ToString ();
					}
					DailyScoreUtil.SaveScore (mDayHash, mScore);
                    // Read after SaveScore, so the monthly total already includes any improvement
                    // from this round.
                    SceneUtil.SetText(m_TotalScore.gameObject, DailyScoreUtil.GetMonthlyScore(mDayHash) + "");

                    // Difficulty is reported as bucket 1 for tab ids up to 3 and as bucket 2 above
                    // that.
                    AppUtils.Upload101("word_daily_end ", mScore + "", "",mDifficultyTabId <= 3 ? 1 : 2, true);
                }
                break;
        }
        return true;
    }

    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // Only purchases the user made that added coins refresh the label; other purchase updates
        // are ignored.
        if (userBuy && addCoin > 0)
        {
            UpdateCoinText();
        }
    }

    private void UpdateCoinText()
    {
        GameData gd = GameData.GetInstance();
        int coin = gd.GetInt(KeyDef.GD_COINS);
        GameObject go = SceneUtil.FindChild(gameObject, "coin_text");
        SceneUtil.SetText(go, "" + coin);
    }

    void OnDestroy()
    {
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        ThemeManager.RemoveThemeChangeListeners(OnThemeChanged);
        AdManager.RemoveADUpdateListener(OnADUpdate);
    }

    /// <summary>
    /// Advances one percent every 0.02 s, so a 75% result draws 76 steps, about 1.5 s. At exactly
    /// 100 the blast effect is turned on. Once the counter passes mProgress it resets to 0 and
    /// schedules HideSp half a second later.
    /// </summary>
    IEnumerator PlayProgressBar()
    {
        while (true)
        {
            if (mAnimProgress > mProgress)
            {
                mAnimProgress = 0;
                Invoke("HideSp", 0.5f);
                break;
            }
            m_ProgressBar.SetProgress(mAnimProgress);
            if (mAnimProgress == 100)
            {
                m_Blast.SetActive(true);
            }
            mAnimProgress++;
            yield return new WaitForSeconds(0.02f);
        }
    }

    void HideSp()
    {
        m_BarSp.SetActive(false);
        m_ThumbAnimator.SetTrigger("normal");
    }

    override public bool OnBannerChange(int bannerHeight)
    {
        RectTransform go = SceneUtil.FindChildRectTransform(transform, "buttons");
        // Buttons move up 80 units while a banner of any positive height is shown, and return to 0
        // otherwise.
        go.anchoredPosition = new Vector2(0f, (bannerHeight > 0) ? 80 : 0);
        return true;
    }

    private void OnThemeChanged(int themeId)
    {
        ThemeManager.OnChangeTheme(themeId, gameObject);
    }

    private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        // A finished reward video refreshes the coin display through CoinUtil.
        if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            CoinUtil.UpdateCoins(gameObject);
        }
    }
}
