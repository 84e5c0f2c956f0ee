using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Purchases through the store. A paid purchase adds the coins of its shop row (or of the gift),
/// removes the ads where the row says so, and tells the listeners.
/// Shop rows are indexed by button: 7 is the promotional gift (told as index -1), 8 to 10 the growth gifts.
/// </summary>
public class BillingManager
{
    public delegate void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool byUser);

    public const int PROMOTIONAL_GIFT_INDEX = -1;

    /// <summary>
    /// Where the purchase was started from (analytics).
    /// </summary>
    public static int m_Entrance;

    private static readonly List<OnPurchaseUpdate> sListeners = new List<OnPurchaseUpdate>();

    public static void AddPurchaseUpdateListener(OnPurchaseUpdate listener)
    {
        sListeners.Add(listener);
    }

    public static void RemovePurchaseUpdateListener(OnPurchaseUpdate listener)
    {
        sListeners.Remove(listener);
    }

    public static void StartPurchaseSku(int index, string sku)
    {
        SimpleJSON.JSONNode row = ResourceManager.LoadSheet("shop_Sheet1")[index];
        int coins = row[KeyDef.CFG_SHOP_REWARD_COINS].AsInt;
        bool removeAds = row[KeyDef.CFG_SHOP_REMOVE_ADS].AsInt > 0;
        Purchase(sku, index, coins, removeAds);
    }

    public static void StartPurchasePromotionalGiftSku()
    {
        if (!PromotionalGift.IsReady())
        {
            return;
        }
        int coins;
        int.TryParse(PromotionalGift.m_CoinAdd[0], out coins);
        int removeDays;
        int.TryParse(PromotionalGift.m_Remove[0], out removeDays);
        Purchase(PromotionalGift.m_SkuId[0], PROMOTIONAL_GIFT_INDEX, coins, removeDays > 0);
    }

    private static void Purchase(string sku, int index, int coins, bool removeAds)
    {
        StandInStore.InitiatePurchase(sku,
            delegate (Product product)
            {
                GameData gameData = GameData.GetInstance();
                gameData.AddInt(KeyDef.GD_COINS, coins);
                if (removeAds)
                {
                    gameData.SetBool(KeyDef.GD_REMOVE_ADS, true);
                }
                if (index == PROMOTIONAL_GIFT_INDEX)
                {
                    gameData.SetString(KeyDef.GD_LAST_PROMOTIONAL_GIFT_BUY_NAME, PromotionalGift.m_FileNames[0]);
                }
                foreach (OnPurchaseUpdate listener in sListeners.ToArray())
                {
                    listener(removeAds, coins, index, true);
                }
            },
            delegate (Product product, PurchaseFailureReason reason)
            {
                Debug.Log("BillingManager: purchase of " + product.id + " failed: " + reason);
            });
    }
}
