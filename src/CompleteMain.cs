/*
 * Drives the level-complete screen: a circular bar animates from the previous level's progress to
 * the current one's, and reaching 100 reveals a chest and credits the level's coin reward. Message
 * 20003 starts it through ChangeProgressUI, which stores the reward in curCoin; PlayProgressBar
 * ticks the bar and calls ShowRewardUI, whose delayed steps credit the coins and set isCoinReach.
 * The "next" button credits curCoin itself when the animation has not, then opens the next level
 * or a coming-soon dialog. After the enter animation a chain of rating dialogs may appear, gated
 * by stored counters and times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompleteMain : LayerMain
{
    public Text m_CoinText;
    public Text m_ProgressText;
    public Image m_Bar;
    public RectTransform m_BarLeft;
    public GameObject m_BarRight;
    public GameObject m_Coin;
    public GameObject m_Bonus;
    public GameObject m_Title;

    public Animator m_ChestAnimator;
    public Animator m_CoinAnimator;
    public GameObject m_AwingCoin;
    public GameObject m_CoinIcon;

    /// <summary>
    /// Coin reward of the level being shown, set by ChangeProgressUI and credited either by
    /// ShowRewardCoinAnim or by the next button.
    /// </summary>
    private int curCoin = 0;
    /// <summary>
    /// Set once ShowRewardCoinAnim has credited curCoin, so the next button does not add it a
    /// second time.
    /// </summary>
    private bool isCoinReach = false;

    override public void Awake()
    {
        base.Awake();
        AdManager.AddADUpdateListener(OnADUpdate);
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
        ThemeManager.AddThemeChangeListeners(OnThemeChanged);
    }

    void Start ()
    {
        GameData gameData = GameData.GetInstance();
        // Applies the stored theme at start; later changes arrive through the listener registered
        // in Awake.
        OnThemeChanged(gameData.GetInt("selected_theme_id"));
    }

    override public void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        switch (go.name)
        {
            case "next":
                // Credits the reward here when the animation did not, for instance when the bar
                // stopped below 100 and ShowRewardUI never ran.
                if(curCoin != 0 && !isCoinReach)
                {
                    CoinUtil.AddCoin(curCoin, m_CoinText);
                }

                // A finished count equal to the number of configured levels means no next level
                // exists, so no ad or level load happens.
                if (LevelManager.sLevelFinished == LevelManager.mAllLevelConfigs.Count)
                {
                    ShowComingSoon();
                }
                else
                {
                    AdManager.ShowFullScreenAd(7762);
                    m_GameMain.PlayNextLevel();
                }
            break;
            case "coin_add":
                PushLayer("Shop");
                AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "3");
                break;
            case "bonus":
                int curLevel = LevelManager.sLevelFinished;
                m_GameMain.m_AdManager.WatchVideo(AdManager.ENTRANCE_COMPLETE, curLevel, null);
            break;
        }
    }

    void ShowComingSoon()
    {
        GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("ComingSoonDialog", m_GameMain);
        // Both buttons dismiss now and return home half a second later; Invoke finds JumpToHome by
        // its name, so renaming it breaks this.
        dialog.listener = delegate (Dialog dialog2, GameObject gameObject)
        {
            switch (gameObject.name)
            {
                case "btn_positive":
                    Invoke("JumpToHome", 0.5f);
                    dialog2.Dismiss();
                break;
                case "btn_close":
                    Invoke("JumpToHome", 0.5f);
                    dialog2.Dismiss();
                break;
            }
        };
    }

    public void JumpToHome()
    {
        PopToLayer("Home");
    }

    /// <summary>
    /// Left empty, so the back key does nothing on this screen.
    /// </summary>
    override public void OnBackPressed()
    {
    }

    override public void OnShow()
    {
        GameData gameData = GameData.GetInstance();

        CoinUtil.UpdateCoins(gameObject);

        int curLevel = LevelManager.sLevelFinished;

        // Matching is exact: a theme is flagged as newly unlocked and reported when the finished
        // count equals its unlock level, not on later levels.
        foreach (ThemeItem themeItem in ThemeManager.mAllThemeItems)
        {
            if (curLevel == themeItem.unlockLevel)
            {
                gameData.SetInt("gd_theme_state_" + themeItem.id, ThemeItem.STATE_NEW_UNLOCK);
                AppUtils.Upload101WithTab("word_themes_unlock", string.Empty, themeItem.id);
            }
        }
    }

    override public void OnEnterAnimationEnd()
    {
        ShowGuideRate();
    }

    override public bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            // arg1 of this message carries the displayed level number.
            case 20003:
                ChangeProgressUI(msg);
                break;
            default:
                // Returning false leaves other message ids unhandled by this layer.
                return false;
        }
        return true;
    }

    void ChangeProgressUI(Message msg)
    {
        // Resets reward state and hides reward parts first, so a repeated message starts from a
        // clean screen.
        curCoin = 0;
        isCoinReach = false;
        m_ProgressText.gameObject.SetActive(true);
        m_Coin.SetActive(false);
        m_Bonus.SetActive(false);
        m_BarLeft.gameObject.SetActive(true);
        m_BarRight.gameObject.SetActive(true);

        int currentDisplayLevel = msg.arg1;

        // arg1 is 1-based: level 1 reads index 0 and has no previous level, so its bar starts at
        // 0.
        Level currentLevel = LevelManager.mAllLevelConfigs[currentDisplayLevel - 1];
        int fromProgress = 0;

        if(currentDisplayLevel > 1)
        {
            Level preLevel = LevelManager.mAllLevelConfigs[currentDisplayLevel - 2];
            fromProgress = preLevel.progress;
        }

        int toProgress = currentLevel.progress;

        curCoin = currentLevel.coin;

        // A previous level at 100 closed a reward cycle, so the bar restarts: previous 100 and
        // current 25 animate 0 to 25.
        if(fromProgress == 100)
        {
            fromProgress = 0;
        } 

        // At 100 the title hides and "progress" and "next" move to y 285 and -119 to make room for
        // the reward; otherwise 228 and the origin.
        m_Title.SetActive(toProgress != 100);
        SceneUtil.FindChildRectTransform(gameObject.transform, "progress").anchoredPosition = (toProgress == 100 ? new Vector2(0, 285) : new Vector2(0, 228));
        SceneUtil.FindChildRectTransform(gameObject.transform, "next").anchoredPosition = (toProgress == 100 ? new Vector2(0, -119) : Vector2.zero); 

        StartCoroutine(PlayProgressBar(fromProgress, toProgress));
    }

    IEnumerator PlayProgressBar(int fromProgress, int toProgress)
    {
        bool enterAnimFinished = false;

        while(true)
        {
            // The range is inclusive: 40 to 60 shows 21 values and stops when the counter reaches
            // 61. A start above the target skips the loop, though 100 still shows the reward.
            if(fromProgress >= toProgress + 1)
            {
                if(toProgress == 100)
                {
                    ShowRewardUI();
                }
                break;
            }

            SceneUtil.SetText(m_ProgressText.gameObject, fromProgress  + "%");

            float percent = fromProgress / 100.0f;
            m_Bar.fillAmount = percent;
            // Turns the left half by the same fraction of a full circle as the fill, so 25% gives
            // -90 degrees.
            float angle = -percent * 360;
            m_BarLeft.localEulerAngles = new Vector3(0, 0, angle);

            fromProgress++;

            // The first value holds 1.5 seconds and later ones 0.02, so 40 to 60 reaches 60 after
            // 1.5 + 20 × 0.02 = 1.9 seconds.
            if (!enterAnimFinished)
            {
                enterAnimFinished = true;
                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(0.02f);
            }
        }
    }

    void ShowRewardUI()
    {
        m_Bonus.SetActive(true);
        SceneUtil.SetText(SceneUtil.FindChild(m_Bonus, "coin_text3"), "" + curCoin);
        m_BarLeft.gameObject.SetActive(false);
        m_BarRight.gameObject.SetActive(false);
        m_Title.SetActive(false);

        m_ChestAnimator.SetTrigger("ChestShow");
        gameObject.GetComponent<Animator>().SetTrigger("Complete");
        // Both reward steps run two seconds later through name-based Invoke.
        Invoke("CoinShowUp", 2f);
        Invoke("ShowRewardCoinAnim", 2f);
    }

    void CoinShowUp()
    {
        m_CoinAnimator.SetTrigger("Complete");
    }

    void ShowRewardCoinAnim()
    {
        m_Coin.SetActive(true);
        SceneUtil.SetText(SceneUtil.FindChild(m_Coin, "coin_text2"), "+" + curCoin);
        isCoinReach = true;
        // Adds all but five coins with false, then StartAddCoin adds the last five one at a time
        // with true; for a reward of 30 that is 25 then five single coins.
        CoinUtil.AddCoin(curCoin - 5, false, m_CoinText);
        StartCoroutine(StartAddCoin());
    }

    IEnumerator StartAddCoin()
    {
        // Waits half a second, then adds one coin every 0.1 seconds five times.
        yield return new WaitForSeconds(0.5f);
        int i = 0;
        while (i < 5)
        {
            CoinUtil.AddCoin(1, true, m_CoinText);
            i++;
            yield return new WaitForSeconds(0.1f);
        }
    }

    void ShowGuideRate()
    {
        // Every check is ANDed in: a recorded start time, fewer than three earlier shows, a market
        // and network, at least 172,800,000 ms (two days) since the last show, and no finished
        // flag.
        bool enableRate = true;

        GameData gameData = GameData.GetInstance();

        long playStartTime = gameData.GetLong("guide_rate_start_time");
        enableRate &= playStartTime > 0;

        int guideRateShowCount = gameData.GetInt("guide_rate_show_count");
        enableRate &= guideRateShowCount < 3;

        enableRate &= AppUtils.HasMarket();

        enableRate &= AppUtils.HasNetwork();

        long lastGuideRateShowTime = gameData.GetLong("guide_rate_last_show_time");
        long delta = TimeUtil.GetCurrentTimeStamp() - lastGuideRateShowTime;
        enableRate &= delta >= 2 * 24 * 60 * 60 * 1000;

        bool hasClickGuideHavingFun = gameData.GetBool("guide_rate_finished");
        // Inverted so a set finished flag blocks the dialog in the AND chain.
        hasClickGuideHavingFun = !hasClickGuideHavingFun;
        enableRate &= hasClickGuideHavingFun;

        if (!enableRate)
        {
            return;
        }

        AppUtils.Upload101WithTab("word_rate_show", string.Empty, 0);

        // Time and count are stored before the dialog opens, so the limits apply even when
        // ShowGuideDialog returns null.
        gameData.SetLong("guide_rate_last_show_time", TimeUtil.GetCurrentTimeStamp());
        
        gameData.AddInt("guide_rate_show_count", 1);

        Dialog d1 = PlayerGuide.ShowGuideDialog("GuideHavingFun", m_GameMain);
        if (d1 != null)
        {
            d1.listener = OnGuideHavingFunClick;
        }
    }

    /// <summary>
    /// Only the positive button continues to GuideRateUs; the others dismiss without the finished
    /// flag, so the prompt can return within the count and two-day limits.
    /// </summary>
    public void OnGuideHavingFunClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_positive":
                dialog.Dismiss();
                // Reads m_GameMain from the dismissed dialog before the variable is reassigned to
                // the new one.
                dialog = PlayerGuide.ShowGuideDialog("GuideRateUs", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideRateUsClick;
                }
                AppUtils.Upload101WithTab("word_star_show", string.Empty, 0);
                break;
            case "btn_negative":
                dialog.Dismiss();
                break;
            case "btn_close":
                dialog.Dismiss();
                break;
        }
    }

    public void OnGuideRateUsClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_positive":
                dialog.Dismiss();

                GameData gameData = GameData.GetInstance();
                // The finished flag stops ShowGuideRate from ever showing the chain again.
                gameData.SetBool("guide_rate_finished", true);
                AppUtils.SendHostMessage(4110, 0, 0);
                AppUtils.Upload101WithTab("word_star_gp", string.Empty, 0);
                break;
            case "btn_negative":
                dialog.Dismiss();
                // Declining to rate opens the feedback dialog instead of ending the chain.
                dialog = PlayerGuide.ShowGuideDialog("GuideFeedback", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideFeedbackClick;
                }
                AppUtils.Upload101WithTab("word_feedback_show", string.Empty, 0);
                break;
            case "btn_close":
                dialog.Dismiss();
                break;
        }
    }

    public void OnGuideFeedbackClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_negative":
                dialog.Dismiss();
                break;
            case "btn_positive":
                dialog.Dismiss();

                // The feedback text is stored locally, marked finished, and passed with host
                // message 4111.
                InputField inputField = SceneUtil.FindChild(dialog.gameObject, "feedback_text").GetComponent<InputField>();
                
                GameData gameData = GameData.GetInstance();
                gameData.SetString("guide_feedback_text", inputField.text);
                gameData.SetBool("guide_rate_finished", true);

                AppUtils.SendHostMessage(4111, 0, 0, inputField.text);
                AppUtils.Upload101WithTab("word_feedback_send", string.Empty, 0);
                break;
            case "btn_close":
                dialog.Dismiss();
                break;
        }
    }

    void OnADUpdate (int rewardVideoState, int bannerState, int bannerSize) {
        // After a finished reward video, refreshes coins, hides the bonus and moves "next" back to
        // the origin it uses below 100.
        if(rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            CoinUtil.UpdateCoins(gameObject);
            m_Bonus.SetActive(false);
            SceneUtil.FindChildRectTransform(gameObject.transform, "next").anchoredPosition = Vector2.zero;
        }
    }

    void OnPurchaseUpdate (bool removeAd, int addCoin, int skuIndex, bool userBuy) {
        // Only purchases made by the user that add coins refresh the display.
        if (userBuy && addCoin > 0)
        {
            CoinUtil.UpdateCoins(gameObject);
        }
    }

    void OnDestroy () {
        AdManager.RemoveADUpdateListener(OnADUpdate);
        ThemeManager.RemoveThemeChangeListeners(OnThemeChanged);
    }

    private void OnThemeChanged(int themeId)
    {
        ThemeManager.OnChangeTheme(themeId, gameObject);
    }

    public override bool OnBannerChange(int bannerHeight)
    {
        // Moves the "flower" child to the banner height, keeping x, and reports the change
        // handled.
        RectTransform rectTransform = SceneUtil.FindChildRectTransform(transform, "flower");
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, bannerHeight);
        return true;
    }
}
