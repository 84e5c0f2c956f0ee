/*
 * Runs a seven-day sign-in cycle whose position is the sign_in_count value in GameData. OnShow
 * marks earlier days taken and the current one as today; pressing OK grants the current day's
 * reward once, advances the count modulo 7 and records today's date. The third and seventh days
 * close this dialog and open LoginRewardDialog with a chest index; other days fly coins to the
 * coin icon and close when the last coin lands.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SignInDialog : Dialog
{
    public static Action OnDialogClose { get; set; }
    public GameObject m_CoinIcon;

    public Text m_CoinText;

    public GameObject m_AwingCoin;

    public GameObject[] m_Days;

    /// <summary>
    /// Coins per zero-based day; the zeros are chest days, which never read this array.
    /// </summary>
    public readonly int[] REWARD_COIN_NUM = { 15, 25, 0, 45, 55, 65, 0};

    private int signInCount;

    private bool isAwingCoinAnimShowing;

    private bool isSignInFinish;

    /*显示触发方法
     **/
    override public void OnShow()
    {
        AppUtils.Upload101WithEntrance("word_login_show", string.Empty, string.Empty);
        GameData gameData = GameData.GetInstance();
        m_CoinText.text = string.Empty + gameData.GetInt("coins");

        // Stored modulo 7, so it stays 0 to 6 and needs at least seven entries in m_Days.
        signInCount = gameData.GetInt("sign_in_count");
        for(int i=0; i< signInCount; ++i)
        {
            SetItemState(m_Days[i], SignInDayItem.SIGN_IN_STATE_TAKEN);
        }

        for(int i=signInCount+1; i<m_Days.Length; i++)
        {
            SetItemState(m_Days[i], SignInDayItem.SIGN_IN_STATE_UNTAKEN);
        }
        SetItemState(m_Days[signInCount], SignInDayItem.SIGN_IN_STATE_TODAY);

        isSignInFinish = false;
    }

    private void SetItemState(GameObject go, int state)
    {
        if(go == null)
        {
            return;
        }
        SignInDayItem signInDayItem = go.GetComponent<SignInDayItem>();
        signInDayItem.SetDayItemState(state);
    }

    public override void OnClick(GameObject go)
    {
        switch(go.name)
        {
            case "btn_ok":
                // Both flags block a second grant while coins are still flying or after the day is
                // taken.
                if(!isSignInFinish && !isAwingCoinAnimShowing)
                {
                    isSignInFinish = true;
                    isAwingCoinAnimShowing = true;

                    AppUtils.Upload101("word_login_award", string.Empty,string.Empty ,signInCount+1);

                    SetItemState(m_Days[signInCount], SignInDayItem.SIGN_IN_STATE_TAKEN);
                    if (signInCount == 2 || signInCount == 6)
                    {
                        Close();
                        int chestIndex = signInCount == 2 ? LuckyConfig.CHEST_SIGN_IN_3 : LuckyConfig.CHEST_SIGN_IN_7;
                        LoginRewardDialog.ShowLoginRewardDialog(m_GameMain, true, chestIndex);
                    }
                    else
                    {
                        // Example: day 0 gives 15, so 10 coins are added now and 5 fly in, each
                        // adding one.
                        CoinUtil.AddCoin(REWARD_COIN_NUM[signInCount]-5, false, m_CoinText);
                        CoinUtil.PlayAwingCoinAnim(m_Days[signInCount], m_CoinIcon, m_AwingCoin, 5, OnAwingCoinReach, 7);
                    }

                    GameData gameData = GameData.GetInstance();
                    // After the seventh day the count wraps to 0.
                    gameData.SetInt("sign_in_count", (signInCount + 1) % 7);
                    gameData.SetString("last_sign_in_reward_time", 
                        string.Format("{0:D}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
                }
                break;
            case "close":
                Close();
                break;
        }
    }

    private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin)
    {
        if(entrance != 7)
        {
            return;
        }
            CoinUtil.AddCoin(1, playSound, m_CoinText);
        if(lastCoin)
        {
            isAwingCoinAnimShowing = false;
            Close();
        }
    }

    private void Close()
    {
        // The callback is static, so it is cleared after one call to keep it from firing again.
        if(OnDialogClose != null)
        {
            OnDialogClose();
            OnDialogClose = null;
        }
        Dismiss();
    }

    /// <summary>
    /// Stores the close callback, loads the sign-in prefab and adds it as a layer; returns null if
    /// the layer is not a Dialog.
    /// </summary>
    public static Dialog ShowLoginRewardDialog(GameMain gameMain, Action onDialogClose)
    {
        OnDialogClose = onDialogClose;
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/SignIn/SignInDialog", false);
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;
        return dialog;
    }
}
