/*
 * Runs the daily challenge hub layer. It shows the monthly total, the chest star count, the
 * calendar and the coin label, and it launches the chosen day in MatrixMode with message 20008.
 * When the result layer sends 20007 for a won day, OnDailyLevelSuccess records the day once and
 * grants one star. Message 20009 shows a guide dialog masked around the start button, which the
 * start click dismisses. Half a second after each show, a rate prompt may open a chain of dialogs
 * (having fun, rate us, feedback); most exits from that chain lead to a one-time prompt to return
 * to the crossword levels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeMain : LayerMain
{
    public ChallengeCalendar m_ChallengeCalendar;
    public Text m_TotalPointText;
    public DailyChallengeChestsController m_ChestsController;
    public GameObject m_StartButton;
    public GameObject m_Complete;

    private bool isFromGuide = false;
    /// <summary>
    /// Guide dialog opened by message 20009. It is kept so the start click can dismiss it and clear
    /// the reference.
    /// </summary>
    private GeneralDialog GuideDailyChallenge3 = null;
    public override void Awake()
    {
        base.Awake();

    }

    // Use this for initialization
    public void Start()
    {
        BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.AddADUpdateListener(OnADUpdate);
        // The calendar's Start is called here directly, before Init, and is called again on every
        // OnShow.
        m_ChallengeCalendar.Start();
        m_ChallengeCalendar.Init();
    }

    override public void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "start":
                if (GuideDailyChallenge3 != null)
                {
                    GuideDailyChallenge3.Dismiss();
                    GuideDailyChallenge3 = null;
                }
                // Plays the day currently chosen in the calendar, which need not be today.
                Message msg = Message.Obtain(20008, m_ChallengeCalendar.GetCurrentChooseDayHash(), 0, null);
                m_GameMain.PushLayer("MatrixMode", false, msg);
                break;
            case "back":
                OnBackPressed();
                break;
            case "coin_add":
                this.PushLayer("Shop");
                AppUtils.Upload101WithEntrance("word_shop_enter", "", "5");
                break;
        }
    }

    public override void OnBackPressed()
    {
        // When the layer beneath is Crossword, it is sent 20012 after this layer is popped. Any
        // other layer underneath gets no message.
        if (m_GameMain.GetUnderLayer().name == "Crossword")
        {
            this.PopLayer();
            Message msg = Message.Obtain(20012, 0, 0, null);
            m_GameMain.DispatchMessage("Crossword", msg);
        }
        else
        {
            this.PopLayer();
        }
    }

    private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
        {
            CoinUtil.UpdateCoins(gameObject);
        }
    }

    override public void OnShow()
    {
        GameData gd = GameData.GetInstance();

        int dateHash = DailyScoreUtil.DateToDayHash(DateTime.Now);
        // GetMonthlyScore also resets the stored monthly total to 0 when the current month differs
        // from the saved one, so the first visit in a new month shows 0.
        m_TotalPointText.text = "" + DailyScoreUtil.GetMonthlyScore(dateHash);
        // The stored star total is read on every show and handed to the chests controller.
        int starsNum = gd.GetInt(KeyDef.GD_DAILY_CHALLENGE_STARS_NUM, 0);
        m_ChestsController.OnShow(starsNum);
        m_ChallengeCalendar.Start();

        this.UpdateCoinText();
        // Invoked by name with a half-second delay, so the rate prompt appears after the layer is
        // on screen.
        this.Invoke("CheckShowRateGuide", 0.5f);
    }

    public void UpdateStartButton(int dayHash)
    {
        // A day already won hides the start button and shows the complete marker instead.
        bool result = DailyScoreUtil.GetDailyChallengeResult(dayHash);
        m_StartButton.SetActive(!result);
        m_Complete.SetActive(result);
    }

    public void OnDailyLevelSuccess(int dayHash)
    {
        // Guards against repeat wins. The success flag is checked before it is set, so replaying a
        // won day adds no second star or animation. Setting the flag ahead of this check would
        // skip the reward entirely.
        if (!DailyScoreUtil.GetDailyChallengeResult(dayHash))
        {
            m_ChestsController.AddStars(1);
            m_ChallengeCalendar.PlayCalendarStarAnim(dayHash);
            DailyScoreUtil.SetDailyChallengeResult(dayHash, true);
            m_ChallengeCalendar.OnChallengeSuccess(dayHash);
        }
        

    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case 20007:
                // arg1 carries the day hash sent by DailyChallengeCompleteMain.
                int dayHash = msg.arg1;
                OnDailyLevelSuccess(dayHash);
                break;
            case 20009:
                isFromGuide = true;
                GuideDailyChallenge3 = GeneralDialog.ShowGeneralDialog("GuideDailyChallenge3", m_GameMain);
                RectTransform rectTransform3 = m_StartButton.GetComponent<RectTransform>();
                // Masks the screen around the start button with no offset, leaving that button as
                // the guide's target.
                GuideDailyChallenge3.AddMaskAround(rectTransform3, Vector2.zero, null);
                break;
        }
        return true;
    }

    private void UpdateCoinText()
    {
        GameData gd = GameData.GetInstance();
        int coin = gd.GetInt(KeyDef.GD_COINS);
        GameObject go = SceneUtil.FindChild(this.gameObject, "coin_text");
        SceneUtil.SetText(go, "" + coin);
    }

    private void OnGuideDailyChallenge(Dialog dialog, GameObject go)
    {

    }

    private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        if (userBuy && addCoin > 0)
        {
            UpdateCoinText();
        }
    }

    void OnDestroy()
    {
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);

        AdManager.RemoveADUpdateListener(OnADUpdate);
    }

    override public bool OnBannerChange(int bannerHeight)
    {
        // The start and ranking group moves up 80 units whenever a banner is present.
        RectTransform rf = SceneUtil.FindChildRectTransform(transform, "start_and_ranking1");
        if (bannerHeight <= 0)
        {
            rf.anchoredPosition = new Vector2(0f, 0);
        }
        else
        {
            rf.anchoredPosition = new Vector2(0f, 80);
        }
        return true;
    }

    private void CheckShowRateGuide()
    {
        GameData gd = GameData.GetInstance();
        int finishedChallengeCount = gd.GetInt(KeyDef.GD_DAILY_CHALLENGE_COMPLETE_COUNT);
        // Requires at least two won challenge rounds, as counted by the result layer. Four further
        // conditions must all hold: this prompt has not been shown before, there has been no
        // earlier general rate prompt, a store is available, and a network connection exists.
        if (finishedChallengeCount >= 2)
        {
            bool showGuide = true;
            showGuide &= !gd.GetBool(KeyDef.GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN);
            showGuide &= (gd.GetInt(KeyDef.GD_GUIDE_RATE_SHOW_COUNT) <= 0);
            showGuide &= AppUtils.HasMarket();
            showGuide &= AppUtils.HasNetwork();
            if (showGuide)
            {
                // The flag is set before the dialog is shown, so the prompt is attempted only
                // once, even if ShowGuideDialog returns null.
                gd.SetBool(KeyDef.GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN, true);
                Dialog dialog = PlayerGuide.ShowGuideDialog("GuideHavingFun", m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideHavingFunClick;
                    AppUtils.Upload101WithTab("word_rate_show", "", 1);
                }
            }
        }
    }

    private void OnShowBackCrossWordDialog()
    {
        GameData gd = GameData.GetInstance();
        // One-time prompt: the flag is set before the dialog appears, so it never shows twice.
        if (!gd.GetBool(KeyDef.GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD))
        {
            gd.SetBool(KeyDef.GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD, true);
            var dialog = GeneralDialog.ShowGeneralDialog("BackToCrossword", m_GameMain);
            if (dialog != null)
            {
                dialog.listener = (dialog2, go) =>
                {
                    // Close only dismisses the dialog. Positive dismisses it and plays the level
                    // numbered one past LevelManager.sLevelFinished.
                    switch (go.name)
                    {
                        case "btn_close":
                            dialog.Dismiss();
                            break;
                        case "btn_positive":
                            dialog2.Dismiss();
                            int targetLevelId = LevelManager.sLevelFinished + 1;
                            m_GameMain.PlayLevel(targetLevelId, false, 4);
                            break;
                    }
                };
            }
        }
    }

    public void OnGuideHavingFunClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_positive":
                dialog.Dismiss();
                // Positive opens the rate-us step; negative and close go straight to the
                // back-to-crossword prompt.
                dialog = PlayerGuide.ShowGuideDialog("GuideRateUs", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideRateUsClick;
                }
                AppUtils.Upload101WithTab("word_star_show", "", 0);
                break;
            case "btn_negative":
                dialog.Dismiss();
                OnShowBackCrossWordDialog();
                break;
            case "btn_close":
                dialog.Dismiss();
                OnShowBackCrossWordDialog();
                break;
        }
    }

    public void OnGuideRateUsClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_positive":
                dialog.Dismiss();
                GameData gd = GameData.GetInstance();
                gd.SetBool(KeyDef.GD_GUIDE_RATE_FINISHED, true);
                // Rating accepted: marks the rate flow finished and sends host message 4110, then
                // offers the back-to-crossword prompt.
                AppUtils.SendHostMessage(4110, 0, 0);
                AppUtils.Upload101WithTab("word_star_gp", "", 0);
                OnShowBackCrossWordDialog();
                break;
            case "btn_negative":
                dialog.Dismiss();
                // Declining to rate leads to the feedback dialog rather than the back-to-crossword
                // prompt.
                dialog = PlayerGuide.ShowGuideDialog("GuideFeedback", dialog.m_GameMain);
                if (dialog != null)
                {
                    dialog.listener = OnGuideFeedbackClick;
                }
                AppUtils.Upload101WithTab("word_feedback_show", "", 0);
                break;
            case "btn_close":
                dialog.Dismiss();
                OnShowBackCrossWordDialog();
                break;
        }
    }

    public void OnGuideFeedbackClick(Dialog dialog, GameObject go)
    {
        switch (go.name)
        {
            case "btn_negative":
                dialog.Dismiss();
                OnShowBackCrossWordDialog();
                break;
            case "btn_positive":
                dialog.Dismiss();
                // Reads the typed text from the dialog's feedback_text input after dismissing it.
                // The text is saved locally and sent with host message 4111. This path does not
                // open the back-to-crossword prompt.
                InputField inputField = SceneUtil.FindChild(dialog.gameObject, "feedback_text").GetComponent<InputField>();
                GameData gd = GameData.GetInstance();
                gd.SetString(KeyDef.GD_GUIDE_FEEDBACK_TEXT, inputField.text);
                gd.SetBool(KeyDef.GD_GUIDE_RATE_FINISHED, true);
                AppUtils.SendHostMessage(4111, 0, 0, inputField.text);
                AppUtils.Upload101WithTab("word_feedback_send", "", 0);
                break;
            case "btn_close":
                dialog.Dismiss();
                OnShowBackCrossWordDialog();
                break;
        }
    }
}
