/*
 * Builds the Shop layer and a ShopMain that holds its parts. Seven buy buttons are tagged with
 * their row index, and the first two get hidden PURCHASED labels on top of them. A gift area gets
 * a viewport, a content node, left and right buttons and a ScrollPicker. Three growth-gift prefabs
 * are handed to the main script.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Shop layer: coins, the buy buttons by sheet row (button_&lt;index&gt;), the gift scroll and the growth gift prefabs.
/// </summary>
public static class ShopBuilder
{
    public static LayerMain Build(GameObject layers)
    {
        GameObject layer = UIBuilder.Stretch(layers, "Shop");
        Text coinText = UIBuilder.Label(layer, "coin_text", "0", 300f, 850f);
        UIBuilder.Button(layer, "close", -440f, 850f);

        GameObject starter = BuyButton(layer, 0, 400f);
        GameObject starterPurchased = UIBuilder.Label(layer, "starter_pack_purchased", "PURCHASED", 0f, 400f).gameObject;
        starterPurchased.SetActive(false);
        GameObject removeAds = BuyButton(layer, 1, 250f);
        GameObject removeAdsPurchased = UIBuilder.Label(layer, "remove_ads_purchased", "PURCHASED", 0f, 250f).gameObject;
        removeAdsPurchased.SetActive(false);
        // Rows 2 to 6 continue downward 150 apart from row 1: y = 250 - (i - 1) * 150 gives 100
        // for row 2 and -500 for row 6.
        for (int i = 2; i <= 6; i++)
        {
            BuyButton(layer, i, 250f - (i - 1) * 150f);
        }

        GameObject scroll = UIBuilder.Node(layer, "gift_scroll", 0f, 650f, 900f, 300f);
        GameObject viewport = UIBuilder.Stretch(scroll, "viewport");
        GameObject content = UIBuilder.Node(viewport, "gift_content", 0f, 0f, 900f, 300f);
        UIBuilder.Button(scroll, "gift_button_left", -400f, 0f, 80f, 80f);
        UIBuilder.Button(scroll, "gift_button_right", 400f, 0f, 80f, 80f);
        UIBuilder.Label(scroll, "gift_content_title", string.Empty, 0f, 130f);
        ScrollPicker picker = scroll.AddComponent<ScrollPicker>();
        picker.content = content.transform as RectTransform;
        picker.viewport = viewport.transform as RectTransform;

        ShopMain main = layer.AddComponent<ShopMain>();
        main.m_CoinText = coinText;
        main.ButtonStarterPark = starter;
        main.StarterParkPurchased = starterPurchased;
        main.ButtonRemovedAds = removeAds;
        main.RemovedAdsPurchased = removeAdsPurchased;
        main.m_GiftContent = content;
        main.m_GiftScrollRect = picker;
        // Growth gift levels 1 to 3 carry tags 8, 9 and 10, following the buy buttons' 0 to 6.
        main.m_GrowthGiftLv1Prefab = GrowthGift(1, 8);
        main.m_GrowthGiftLv2Prefab = GrowthGift(2, 9);
        main.m_GrowthGiftLv3Prefab = GrowthGift(3, 10);
        return main;
    }

    /// <summary>
    /// The tag equals the index, which also forms the name, so index 3 gives button_3 tagged 3.
    /// </summary>
    private static GameObject BuyButton(GameObject parent, int index, float y)
    {
        GameObject button = UIBuilder.Button(parent, "button_" + index, 0f, y, 700f, 120f);
        SceneUtil.SetTagData(button, index);
        return button;
    }

    /// <summary>
    /// Each growth gift is an unregistered 900 by 300 prefab with a title, a timer label and a
    /// tagged buy button.
    /// </summary>
    private static GameObject GrowthGift(int lv, int index)
    {
        GameObject gift = UIBuilder.Prefab("growth_gift_lv" + lv);
        (gift.transform as RectTransform).sizeDelta = new Vector2(900f, 300f);
        UIBuilder.Label(gift, "title", "GROWTH GIFT " + lv, 0f, 100f);
        GameObject timer = UIBuilder.Node(gift, "timer", 0f, 30f);
        UIBuilder.Label(timer, "lv1_time_text", string.Empty);
        GameObject button = UIBuilder.Button(gift, "button_growth_lv1", 0f, -80f);
        SceneUtil.SetTagData(button, index);
        return gift;
    }
}
