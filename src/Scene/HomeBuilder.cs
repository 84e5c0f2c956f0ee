/*
 * Builds the Home layer as a full-size child of the layers node: a background, the coin display,
 * the setting, shop and play buttons, a daily-challenge node holding its button and lock label,
 * and a gift entrance with its controller. HomeMain goes on the layer last and receives the gift
 * entrance and the shared coin prefab.
 */
using UnityEngine;

public static class HomeBuilder
{
    public static LayerMain Build(GameObject layers, GameObject awingCoin)
    {
        GameObject home = UIBuilder.Stretch(layers, "Home");
        UIBuilder.Picture(home, "theme_bg", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        UIBuilder.Coins(home, 300f, 850f);
        UIBuilder.Button(home, "setting", -440f, 850f);
        UIBuilder.Button(home, "shop_", -440f, 650f);
        UIBuilder.Button(home, "play_", 0f, -300f, 400f, 160f);

        GameObject dailyChallenge = UIBuilder.Node(home, "daily_challenge", 0f, -550f, 400f, 160f);
        UIBuilder.Button(dailyChallenge, "daily_challenge_", 0f, 0f, 400f, 160f);
        GameObject unlock = UIBuilder.Node(dailyChallenge, "unlock");
        UIBuilder.Label(unlock, "unlock_text", "Unlock at Lv 11!");

        GameObject giftEntrance = UIBuilder.Node(home, "gift_entrance", 440f, 650f);
        giftEntrance.AddComponent<GiftEntranceController>();

        HomeMain main = home.AddComponent<HomeMain>();
        main.m_GiftEntrance = giftEntrance;
        main.m_AwingCoin = awingCoin;
        return main;
    }
}
