/*
 * Shows three closed chests that share one reward drawn at startup for the chest index given to
 * ShowLoginRewardDialog. The first chest click hides the other two, slides the chosen chest to the
 * middle chest's place and opens it; the collect buttons then store today's date and either a coin
 * grant or a discount flag in GameData, send an analytics event and close the dialog. Coins are
 * granted partly at once and partly as flying coins that each add one on arrival.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LoginRewardDialog : Dialog
{
    public GameObject m_chest1;
    public GameObject m_chest2;
    public GameObject m_chest3;
    public GameObject m_chestAll1;
    public GameObject m_chestAll2;
    public GameObject m_chestAll3;
    public Animator[] m_ChestAnimators;
    public GameObject[] m_ChestCloses;
    public GameObject m_AwingCoin;
    public GameObject m_CoinIcon;

    private string mCurrentTime;

    private RewardBean mRewardBean;
    private GameData mGameData;

    private bool mHasClick = false;

    private static int mChestIndex;

    public static bool mhasOtherDialog = false;

    void Start()
    {
        mGameData = GameData.GetInstance();
        // Reads the static mChestIndex, so ShowLoginRewardDialog must set it before Start runs.
        mRewardBean = LuckyConfig.GetLuckyReward(mChestIndex);
        int year=DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        // Year, then month and day padded to two digits, joined by hyphens; the same format
        // SignInDialog writes for last_sign_in_reward_time.
        mCurrentTime = string.Format("{0:D}-{1:D2}-{2:D2}", year, month, day);
    }

    public static Dialog ShowLoginRewardDialog(GameMain gameMain, bool hasOtherDialog, int chestIndex)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/LoginReward/LoginRewardDialog", false);
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;
		mhasOtherDialog = hasOtherDialog;
        mChestIndex = chestIndex;

        return dialog;
    }

    /*实现父类的OnClick方法
	*/
    public override void OnClick(GameObject go)
    {
        // Buttons are matched by GameObject name, so renaming them in the prefab breaks this
        // dispatch.
        switch(go.name)
        {
            case "chest_close_1":
                ClickChest(mRewardBean.mKind, 0, m_chest1);
                break;
            case "chest_close_2":
                ClickChest(mRewardBean.mKind, 1, m_chest2);
                break;
            case "chest_close_3":
                ClickChest(mRewardBean.mKind, 2, m_chest3);
                break;
            case "collect_coin":
                ClickCollectCoin(go);
                Dismiss();
                break;
            case "collect_discount":
                ClickCollectDiscount();
                AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,5);
                Dismiss();
                break;
            default:
                break;
        }
    }

    private void ClickChest(int kind, int selectedChestIndex, GameObject selectedChest)
    {
        // Only the first chest click counts; later ones return here.
        if(mHasClick)
        {
            return;
        }
        mHasClick = true;

        // 去掉按钮的监听器,避免不缺点按钮以外的区域
        m_ChestCloses[0].GetComponent<Button>().onClick.RemoveAllListeners();
        m_ChestCloses[1].GetComponent<Button>().onClick.RemoveAllListeners();
        m_ChestCloses[2].GetComponent<Button>().onClick.RemoveAllListeners();

        // Sends the chest number counted from 1.
        AppUtils.Upload101WithEntrance("word_login_show",string.Empty,(selectedChestIndex+1)+string.Empty);

        //消失没被选中宝箱，其他两个
        for(int i=0; i<m_ChestAnimators.Length; i++)
        {
            if(selectedChestIndex != i)
            {
                m_ChestAnimators[i].SetBool("DisappearChest", true);
            }
            
        }

        Vector2 pos = (Vector2)selectedChest.transform.localPosition;
        Vector2 dstPos = (Vector2)m_chest2.transform.localPosition;
        // If the chosen chest already sits where the middle chest is, it opens without sliding.
        if(pos == dstPos)
        {
            m_ChestAnimators[selectedChestIndex].SetBool("OpenChest", true);
            return;
        }

        // Otherwise it slides to the middle chest's place over 0.3 s after a 0.05 s delay and
        // opens when the slide ends.
        TranslateAnimation anim = new TranslateAnimation(pos.x, pos.y, dstPos.x, dstPos.y);
        anim.duration = 0.3f;
        anim.startDelay = 0.05f;
        anim.Start(selectedChest);
        anim.endListener = (anim21) =>{
            m_ChestAnimators[selectedChestIndex].SetBool("OpenChest", true);
        };
    }

    private void ClickCollectCoin(GameObject go)
    {
        mGameData.SetString("last_login_reward_time", mCurrentTime);
        mGameData.SetBool("has_discount", false);

        GameObject gameHomeCoinIcon = SceneUtil.FindChild(GameObject.Find("Home"), "coin_icon");
        // Adds all but five coins at once, never below zero; the rest fly in, each adding one via
        // OnAwingCoinReach. Example: 50 coins gives 45 now and 5 in flight; 3 coins gives 0 now
        // and 3 in flight.
        CoinUtil.AddCoin(Mathf.Max(0, mRewardBean.mCoinCount - 5), false, GameObject.Find("coin_text").GetComponent<Text>());
        CoinUtil.PlayAwingCoinAnim(go, gameHomeCoinIcon, m_AwingCoin, Mathf.Min(5, mRewardBean.mCoinCount),
            OnAwingCoinReach, 2);

        // Other amounts send no analytics event.
        switch(mRewardBean.mCoinCount)
        {
            case 15:
                AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,1);
                break;
            case 25:
                AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,2);
                break;
            case 50:
                AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,3);
                break;
            case 75:
                AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,4);
                break;
        }
    }

    private void ClickCollectDiscount()
    {
        mGameData.SetString("last_login_reward_time", mCurrentTime);
        mGameData.SetBool("has_discount", true);

        // Stores the current local time as formatted by DateTime.ToString for the current culture.
        mGameData.SetString("discount_end_time", DateTime.Now.ToString());
    }

    private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin)
    {
        // Ignores coins from flights started with another entrance number; this dialog uses 2.
        if(entrance != 2)
        {
            return;
        }
        CoinUtil.AddCoin(1, playSound, GameObject.Find("coin_text").GetComponent<Text>());
    }
}
