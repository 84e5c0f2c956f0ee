/*
 * Menu dialog that shows the daily challenge entry or its locked form according to levels
 * finished, shows a red dot for newly unlocked themes, and routes button clicks to navigation.
 * OnShow reads LevelManager.sLevelFinished and GameData. OnClick checks CanClick, then dispatches
 * on the clicked object's name. HandleMessage opens a guide dialog on message 20009 and keeps it
 * in GuideDailyChallenge2. A later challenge click dismisses that guide and passes a new 20009
 * message on to the DailyChallenge layer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuMain : Dialog
{
    public GameObject dailyIcon;
    public GameObject dailyIconUnlock;
    public GameObject m_MenuRedDot;
    /// <summary>
    /// Non-null only while the guide opened by message 20009 is showing; the challenge click uses
    /// this to decide whether to forward 20009.
    /// </summary>
    GeneralDialog GuideDailyChallenge2;

    public override void OnShow()
    {
        int levelFinished = LevelManager.sLevelFinished;
        // Exactly one of the two icons is active, because the two conditions are complements of
        // each other.
        dailyIcon.SetActive(levelFinished >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL);
        dailyIconUnlock.SetActive(levelFinished < KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL);

        GameData gameData = GameData.GetInstance();

        // The dot is switched off for each theme before the first one saved as STATE_NEW_UNLOCK,
        // then switched on and the loop stops; with no themes it keeps its previous state.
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
        // The theme-unlock guide flag forces the dot on whatever the saved theme states are.
        if (gameData.GetBool("guide_theme_unlock_red_dot"))
        {
            m_MenuRedDot.SetActive(true);
        }
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        GameData gameData = GameData.GetInstance();
        switch (go.name)
        {
            case "mask":
                PopLayer();
                break;
            case "theme":
                PopLayer();
                // Clearing the flag here means the next OnShow no longer forces the dot on.
                if (gameData.GetBool("guide_theme_unlock_red_dot"))
                {
                    gameData.SetBool("guide_theme_unlock_red_dot", false);
                }
                AppUtils.Upload101("word_themes", "", "1");
                PushLayer("ThemeShop");
                break;
            case "challenge":
                Message msg = null;
                if (GuideDailyChallenge2 != null)
                {
                    GuideDailyChallenge2.Dismiss();
                    GuideDailyChallenge2 = null;
                    msg = Message.Obtain(20009, 0, 0, null);
                }
                PopLayer();
                AppUtils.Upload101("word_daily_enter", "", "", 3);
                // msg stays null unless the guide was open, so DailyChallenge receives 20009 only
                // in that case.
                m_GameMain.PushLayer("DailyChallenge",msg);
                break;
            case "home":
                AppUtils.Upload101("word_home");
                PopToLayer("Home");
                break;
            case "challenge_unlock":
                GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("ComingSoonDialog", m_GameMain);
                // The unlock text is fixed here and is not derived from
                // KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL.
                SceneUtil.SetText(SceneUtil.FindChild(dialog.gameObject, "content"),"Unlock at Lv 11!" );
                dialog.listener = delegate (Dialog dialog2, GameObject gameObject)
                {
                    // Both the positive and the close button only dismiss; any other click is
                    // ignored.
                    switch (gameObject.name)
                    {
                        case "btn_positive":
                            dialog.Dismiss();
                            break;
                        case "btn_close":
                            dialog.Dismiss();
                            break;
                        default:
                            break;
                    }
                };
                break;
            default:
                break;
        }
    }
    public override bool HandleMessage(Message msg)
    {
        // Returns true only for 20009 to mark it handled; every other code returns false.
        switch (msg.what)
        {
            case 20009:
                GuideDailyChallenge2 = GeneralDialog.ShowGeneralDialog("GuideDailyChallenge2", m_GameMain);
                return true;
        }
        return false;
    }
}
