/*
 * Offers the gifts through one lazily created instance. ShowPromotionalGiftDialog reuses an
 * attached dialog layer or adds one from the prefab, stamps the show time, and sets a listener
 * that buys on the gift button and raises onPromotionalGiftDialogClose on close. CheckGrowthGift
 * stamps a start time for each level threshold reached, once only, and GetGrowthGiftTimeText turns
 * that stamp plus 48 hours into the time left.
 */
using System;
using UnityEngine;

/// <summary>
/// The gift offers: the promotional gift's dialog and the growth gifts, which start at levels 14, 24 and 39
/// and last GROWTH_GIFT_HOURS.
/// </summary>
public class GiftUtil
{
    public const int GROWTH_GIFT_HOURS = 48;
    /// <summary>
    /// GROWTH_GIFT_LEVELS[i] pairs with GROWTH_GIFT_START_KEYS[i], so both arrays must keep the
    /// same length and order.
    /// </summary>
    private static readonly int[] GROWTH_GIFT_LEVELS = { 14, 24, 39 };
    private static readonly string[] GROWTH_GIFT_START_KEYS = {
        KeyDef.GD_GROWTH_GIFT_LV1_START_TIME, KeyDef.GD_GROWTH_GIFT_LV2_START_TIME, KeyDef.GD_GROWTH_GIFT_LV3_START_TIME
    };

    private static GiftUtil sInstance;

    /// <summary>
    /// Only the close button of the promotional dialog raises this. GiftEntranceController
    /// subscribes to it to learn when the dialog closed.
    /// </summary>
    public event Action onPromotionalGiftDialogClose;

    public static GiftUtil getInstance()
    {
        if (sInstance == null)
        {
            sInstance = new GiftUtil();
        }
        return sInstance;
    }

    public void ShowPromotionalGiftDialog()
    {
        if (!PromotionalGift.CanShow())
        {
            return;
        }
        GameObject prefab = PromotionalGift.getInstance().LoadPromotionalGiftDialogPrefab();
        if (prefab == null)
        {
            return;
        }
        GameMain gameMain = GameObject.Find("/Canvas").GetComponent<GameMain>();
        Dialog dialog;
        // A layer already attached under the prefab's name is pushed again. Otherwise AddLayer
        // creates it, and its m_GameMain is set here.
        if (gameMain.IsLayerAttached(prefab.name))
        {
            dialog = gameMain.PushLayer(prefab.name) as Dialog;
        }
        else
        {
            dialog = gameMain.AddLayer(prefab) as Dialog;
            dialog.m_GameMain = gameMain;
        }
        GameData.GetInstance().SetLong(KeyDef.GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME, TimeUtil.GetCurrentTimeStamp());
        // The listener is replaced on every show, so a reused dialog never holds two.
        dialog.listener = delegate (Dialog dialog2, GameObject go)
        {
            switch (go.name)
            {
                case "button_promotional_gift":
                    BillingManager.StartPurchasePromotionalGiftSku();
                    break;
                case "btn_close":
                    dialog2.Dismiss();
                    if (onPromotionalGiftDialogClose != null)
                    {
                        onPromotionalGiftDialogClose();
                    }
                    break;
            }
        };
    }

    /// <summary>
    /// Starts the time of each growth gift whose level is reached.
    /// </summary>
    public void CheckGrowthGift(int levelFinished)
    {
        GameData gameData = GameData.GetInstance();
        for (int i = 0; i < GROWTH_GIFT_LEVELS.Length; i++)
        {
            // A stored zero means not started. Once stamped, a key is never rewritten, so
            // finishing more levels does not restart the 48 hours. With levelFinished 30, gifts 1
            // and 2 start and gift 3 (level 39) waits.
            if (levelFinished >= GROWTH_GIFT_LEVELS[i] && gameData.GetLong(GROWTH_GIFT_START_KEYS[i]) == 0)
            {
                gameData.SetLong(GROWTH_GIFT_START_KEYS[i], TimeUtil.GetCurrentTimeStamp());
            }
        }
    }

    /// <summary>
    /// The time left of growth gift lv (1 to 3), empty when it has not started or is over.
    /// </summary>
    public string GetGrowthGiftTimeText(bool withDays, int lv)
    {
        // lv is 1-based: 1 reads the first key, and lv 0 or 4 falls outside the array and throws.
        long start = GameData.GetInstance().GetLong(GROWTH_GIFT_START_KEYS[lv - 1]);
        if (start == 0)
        {
            return string.Empty;
        }
        // 48 hours is 172,800,000 ms, added to the start stamp; the current time is subtracted to
        // give what is left.
        TimeSpan left = TimeSpan.FromMilliseconds(start + GROWTH_GIFT_HOURS * 3600000L - TimeUtil.GetCurrentTimeStamp());
        if (left <= TimeSpan.Zero)
        {
            return string.Empty;
        }
        if (withDays && left.Days > 0)
        {
            // With 30h15m left and withDays set, this gives "1D 6H".
            return left.Days + "D " + left.Hours + "H";
        }
        // TotalHours is cut to whole hours and keeps the days, so 30h15m gives "30H 15M".
        return (int)left.TotalHours + "H " + left.Minutes + "M";
    }
}
