/*
 * Holds a three-page new-player guide dialog and static helpers that read guide flags and load
 * guide prefabs. GuideNewPlayer finds its page1 to page3 children in Awake, and each page click
 * then shows exactly one page. Only btn_gotit saves guide_new_player before dismissing.
 * PlayerGuide's Has...Shown methods read flags stored in GameData, and ShowGuideDialog loads a
 * prefab from UIRes/PlayerGuide, adds it as a layer and links the dialog back to gameMain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuideNewPlayer : Dialog
{
    private GameObject mPage1;
    private GameObject mPage2;
    private GameObject mPage3;

    public override void Awake()
    {
        // Pages are looked up once here; the ShowPage methods use these references, so Awake must
        // run before any click.
        base.Awake();
        mPage1 = SceneUtil.FindChild(gameObject, "page1");
        mPage2 = SceneUtil.FindChild(gameObject, "page2");
        mPage3 = SceneUtil.FindChild(gameObject, "page3");
    }

    public override void OnClick(GameObject go)
    {
        switch (go.name)
        {
            // Closing this way does not save the flag, so the guide still counts as unshown unless
            // a level has been finished.
            case "btn_close":
                Dismiss();
                break;
            case "btn_gotit":
                GameData gameData = GameData.GetInstance();
                gameData.SetBool("guide_new_player", true);
                Dismiss();
                break;
            // Two object names lead to each transition, so both the page area and its button can
            // change the page.
            case "next_page_1":
            case "btn_next_1":
                ShowPage2();
                break;
            case "next_page_2":
                ShowPage3();
                break;
            case "prev_page_1":
                ShowPage1();
                break;
            case "btn_next_2":
                ShowPage3();
                break;
            case "prev_page_2":
                ShowPage2();
                break;
            default:
                break;
        }
    }

    private void ShowPage1()
    {
        mPage1.SetActive(true);
        mPage2.SetActive(false);
        mPage3.SetActive(false);
    }

    private void ShowPage2()
    {
        mPage1.SetActive(false);
        mPage2.SetActive(true);
        mPage3.SetActive(false);
    }

    private void ShowPage3()
    {
        mPage1.SetActive(false);
        mPage2.SetActive(false);
        mPage3.SetActive(true);
    }
}
public class PlayerGuide
{
    public const int GUIDE_NEW_PLAYER_LEVEL = 1;
    public const int GUIDE_PROPS_LEVEL = 3;
    public const int GUIDE_SPECIAL_WORD_LEVEL = 10;
    public const int GUIDE_RATE = 12;

    public static bool HasNewPlayerGuideShown()
    {
        GameData gameData = GameData.GetInstance();
        // Counts as shown once the flag is set or at least one level is finished; sLevelFinished
        // of 1 returns true even without the flag.
        return gameData.GetBool("guide_new_player") || LevelManager.sLevelFinished > 0;
    }
    public static bool HasExtraWordsGuideShown()
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetBool("guide_extra_words");
    }

    public static bool HasSpecialWordGuideShown()
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetBool("guide_special_word");
    }

    public static bool HasPropsGuideShown()
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetBool("guide_props");
    }

    public static Dialog ShowGuideDialog(string prefabName, GameMain gameMain)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/PlayerGuide/" + prefabName, false);
        // Returns null when AddLayer's result is not a Dialog, so callers must check before use.
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;
        return dialog;
    }
}
