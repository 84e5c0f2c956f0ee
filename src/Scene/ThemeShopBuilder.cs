/*
 * Builds the theme shop layer with a content area and an item prefab, both handed to
 * ThemeShopMain.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ThemeShopBuilder
{
    public static LayerMain Build(GameObject layers)
    {
        GameObject layer = UIBuilder.Stretch(layers, "ThemeShop");
        UIBuilder.Label(layer, "coin_text", "0", 300f, 850f);
        UIBuilder.Button(layer, "back", -440f, 850f);
        GameObject content = UIBuilder.Node(layer, "content", 0f, 0f, 1000f, 1500f);

        // The item prefab is unregistered; its red dot at (130, 200) sits near the top-right
        // corner of the 300 by 450 item.
        GameObject item = UIBuilder.Prefab("theme_item");
        (item.transform as RectTransform).sizeDelta = new Vector2(300f, 450f);
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        UIBuilder.Label(item, "state_text", string.Empty, 0f, -180f);
        UIBuilder.Node(item, "red_dot", 130f, 200f, 30f, 30f);

        ThemeShopMain main = layer.AddComponent<ThemeShopMain>();
        main.m_Content = content.transform;
        main.m_ItemPrefab = item;
        return main;
    }
}
