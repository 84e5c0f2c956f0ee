using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ads through the Android host: full-screen ads, the banner and reward videos.
/// The host answers on this object with OnAdMessage; a finished video pays what its entrance is for
/// (coins for the shop's and the complete layer's offers; the crossword and the matrix mode pay their own).
/// </summary>
public class AdManager : MonoBehaviour
{
    public delegate void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize);

    public const int MSG_SHOW_FULL_SCREEN = 4001;
    public const int MSG_SHOW_BANNER = 4002;
    public const int MSG_WATCH_VIDEO = 4003;
    public const int MSG_AD_STATE = 4004;

    public const int REWARD_VIDEO_STATE_FINISH = 2;

    /// <summary>
    /// The placement of the quit ad: when the host reports it closed, the game quits.
    /// </summary>
    public const int FULL_SCREEN_QUIT_GAME = 7797;

    public const int ENTRANCE_SHOP = 1;
    public const int ENTRANCE_COMPLETE = 3;

    /// <summary>
    /// Kept because the finish message does not say which entrance asked; a newer request
    /// overwrites it, so the reward follows the latest request.
    /// </summary>
    public static int videoEntrance;
    public static bool isEnterGame;

    private static readonly List<OnADUpdate> sListeners = new List<OnADUpdate>();
    private static int sBannerState;
    private static int sBannerSize;

    public GameMain m_GameMain;

    public static void AddADUpdateListener(OnADUpdate listener)
    {
        sListeners.Add(listener);
    }

    public static void RemoveADUpdateListener(OnADUpdate listener)
    {
        sListeners.Remove(listener);
    }

    private static bool HasRemovedAds()
    {
        return GameData.GetInstance().GetBool(KeyDef.GD_REMOVE_ADS);
    }

    /// <summary>
    /// The quit dialog shows an ad once the player has entered the game; the game quits when it closes.
    /// </summary>
    public static bool canShowQuitGameFullScreen()
    {
        return isEnterGame && !HasRemovedAds();
    }

    public static void ShowFullScreenAd(int placement)
    {
        if (HasRemovedAds())
        {
            return;
        }
        AppUtils.SendHostMessage(MSG_SHOW_FULL_SCREEN, placement, 0);
    }

    public static void ShowBanner()
    {
        if (HasRemovedAds())
        {
            return;
        }
        AppUtils.SendHostMessage(MSG_SHOW_BANNER, 0, 0);
    }

    /// <summary>
    /// Asks the host for a reward video; the reward comes when the host reports it finished.
    /// </summary>
    public bool WatchVideo(int entrance, int levelId, AwingChestController controller)
    {
        videoEntrance = entrance;
        AppUtils.SendHostMessage(MSG_WATCH_VIDEO, entrance, levelId);
        return true;
    }

    public void showWatchVideoDialog(int entrance, int levelId)
    {
        GeneralDialog.ShowGeneralDialog("WatchVideoDialog", m_GameMain, delegate (Dialog dialog, GameObject go)
        {
            switch (go.name)
            {
                case "btn_positive":
                    dialog.Dismiss();
                    WatchVideo(entrance, levelId, null);
                    break;
                case "btn_close":
                    dialog.Dismiss();
                    break;
            }
        });
    }

    // The host's answer: what = MSG_AD_STATE, arg1 = reward video state, arg2 = banner state, extra = banner size
    // (or, for a closed full-screen ad, arg1 = -1 and arg2 = its placement).
    void OnAdMessage(string json)
    {
        // Messages other than MSG_AD_STATE are ignored.
        Message msg = Message.Obtain(json);
        if (msg.what != MSG_AD_STATE)
        {
            return;
        }
        // A negative arg1 marks a closed full-screen ad; the banner state is not touched then.
        if (msg.arg1 < 0)
        {
            if (msg.arg2 == FULL_SCREEN_QUIT_GAME)
            {
                Application.Quit();
            }
            return;
        }
        int rewardVideoState = msg.arg1;
        sBannerState = msg.arg2;
        // When extra is not a whole number, TryParse sets the banner size to 0.
        int.TryParse(msg.extra, out sBannerSize);
        // Only the shop and complete entrances are paid here; other entrances are left to the
        // listeners.
        if (rewardVideoState == REWARD_VIDEO_STATE_FINISH && (videoEntrance == ENTRANCE_SHOP || videoEntrance == ENTRANCE_COMPLETE))
        {
            GameData.GetInstance().AddInt(KeyDef.GD_COINS, CrosswordMain.REWARD_VIDEO_COIN_GET);
        }
        // A copy is walked so that a listener may remove itself while it is called.
        foreach (OnADUpdate listener in sListeners.ToArray())
        {
            listener(rewardVideoState, sBannerState, sBannerSize);
        }
    }
}
