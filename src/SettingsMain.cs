/*
 * Settings dialog that shows and toggles sound, music and privacy permission, and navigates to the
 * challenge, theme shop, home, about and support screens. Static close flags keep the switch
 * states across dialog instances. OnShow pushes those flags into the SimpleSwitch views and labels
 * the challenge button according to whether the layer underneath is MatrixMode. In that mode,
 * challenge and home clicks set isBackToHome and open a quit confirmation; JumpToDailyChallenge
 * then pops to Home or DailyChallenge. Sound and music toggles save their new values to GameData.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsMain : Dialog
{
    public GameObject m_PermissionItem;
    public SimpleSwitch soundSwitch;
    public SimpleSwitch musicSwitch;
    public SimpleSwitch permissionSwitch;

    /// <summary>
    /// True means sound is off; the value is saved unchanged under sound_open.
    /// </summary>
    public static bool closeSound;
    public static bool closeMusic;
    public static bool closePermission;

    public GameObject challengeText;
    public const string FOLLOW_US_ON_FACEBOOK = "https://www.facebook.com/examplepage/";
    public const string AD_CHOICE = "https://m.facebook.com/ads/ad_choices";
    public const string PRIVACY_POLICY = "http://privacy.example/games/wordflower_statement.html";

    public override void OnShow()
    {
        soundSwitch.Switch(closeSound);
        musicSwitch.Switch(closeMusic);
        permissionSwitch.Switch(closePermission);
        // The permission row is shown only when the saved flag is set, and the flag defaults to
        // false.
        m_PermissionItem.SetActive(GameData.GetInstance().GetBool("gdpr_setting_switch_active", false));
        // When MatrixMode is underneath, the button reads ABORT and leads to the quit dialog.
        if (m_GameMain.GetUnderLayer().name == "MatrixMode")
        {
            SceneUtil.SetText(challengeText, "ABORT");
        }
        else
        {
            SceneUtil.SetText(challengeText, "CHALLENGE");
        }

    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        switch (go.name)
        {
            case "close":
                PopLayer();
                break;
            case "resume":
                PopLayer();
                break;
            case "challenge":
                int levelFinished = LevelManager.sLevelFinished;
                // While locked the click does nothing and no event is uploaded.
                if (levelFinished < KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL)
                {
                    return;
                }
                if (m_GameMain.GetUnderLayer().name == "MatrixMode")
                {
                    // JumpToDailyChallenge reads this flag after the quit dialog to choose the
                    // target layer.
                    isBackToHome = false;
                    ShowQuitGameDialog();
                }
                else
                {
                    PopLayer();
                    PushLayer("DailyChallenge");
                }
                AppUtils.Upload101WithEntrance("word_daily_enter", "", "2");
                break;
            case "sound":
                closeSound = !closeSound;
                // Turning sound off stops the current sound, while turning it back on starts
                // nothing here.
                if (closeSound)
                {
                    GameMain.m_SoundAudioSource.Stop();
                }
                soundSwitch.Switch(closeSound);
                GameData gameData = GameData.GetInstance();
                gameData.SetBool("sound_open", closeSound);
                break;
            case "music":
                closeMusic = !closeMusic;
                // Turning music back on restarts game_bgm.
                if (closeMusic)
                {
                    GameMain.m_BgmAudioSource.Stop();
                }
                else
                {
                    GameMain.PlayBgm("game_bgm");
                }
                musicSwitch.Switch(closeMusic);
                GameData gameData1 = GameData.GetInstance();
                gameData1.SetBool("music_open", closeMusic);
                break;
            case "permission":
                AppUtils.Upload101WithEntrance("word_authorization_click", "", "");
                GdprController.Instance.ShowGdprCancelAuthorizeDialog(m_GameMain);
                break;
            case "theme":
                PopLayer();
                AppUtils.Upload101("word_themes", "", "3");
                PushLayer("ThemeShop");
                break;
            case "home":
                if (m_GameMain.GetUnderLayer().name == "MatrixMode")
                {
                    isBackToHome = true;
                    ShowQuitGameDialog();
                }
                else
                {
                    // If Home is directly underneath, closing this dialog is enough.
                    if (m_GameMain.GetUnderLayer().name != "Home")
                    {
                        PopToLayer("Home");
                    }
                    else
                    {
                        PopLayer();
                    }
                }
                break;
            case "about":
                PopLayer();
                ShowAboutUsDialog();
                break;
            case "support":
                ShowSupportDialog(m_GameMain);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Chooses Home (true) or DailyChallenge (false) as the pop target after the user confirms
    /// quitting.
    /// </summary>
    private bool isBackToHome;


    private void ShowAboutUsDialog()
    {
        GeneralDialog generalDialog = GeneralDialog.ShowGeneralDialog("AboutUsDialog", m_GameMain);

        // Shows the text as V<version name> (<version code>).
        SceneUtil.SetText(SceneUtil.FindChild(generalDialog.gameObject, "version"), "V" + AppUtils.GetVersionName() + " (" + AppUtils.GetVersionCode() + ")");

        generalDialog.listener = delegate (Dialog dialog2, GameObject go)
        {
            switch (go.name)
            {
                case "btn_close":
                    dialog2.Dismiss();
                    break;
                case "rate":
                    AppUtils.SendHostMessage(4110, 0, 0);
                    break;
                case "privacy":
                    Application.OpenURL(PRIVACY_POLICY);
                    break;
                default:
                    break;
            }
        };
    }

    private void ShowQuitGameDialog()
    {
        GeneralDialog generalDialog = GeneralDialog.ShowGeneralDialog("QuitDailyChallengeDialog", m_GameMain);

        generalDialog.listener = delegate (Dialog dialog2, GameObject go)
        {
            switch (go.name)
            {
                case "btn_positive":
                    dialog2.Dismiss();
                    break;
                case "btn_negative":
                    // The negative button confirms the quit; the jump runs 0.5 s later through
                    // Invoke, which looks the method up by name, so renaming JumpToDailyChallenge
                    // breaks this call.
                    Invoke("JumpToDailyChallenge", .5f);
                    dialog2.Dismiss();
                    break;
                default:
                    break;
            }
        };
    }

    public void JumpToDailyChallenge()
    {
        PopToLayer(isBackToHome ? "Home" : "DailyChallenge");
    }

    public Dialog ShowSupportDialog(GameMain gameMain)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/Support/SupportDialog", false);
        // Returns null when the added layer is not a Dialog.
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;
        return dialog;
    }
}
