/*
 * Builds three layers in code under the given layers node. Each gets a UIBuilder tree of named
 * children, with its controller component added after the tree. Each builder hands the nodes it
 * made to the controller's fields and returns the controller as a LayerMain. The Complete builder
 * also passes the caller's awingCoin to CompleteMain.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The layers around the crossword: Complete, ExtraWords and Menu.
/// </summary>
public static class CompleteBuilder
{
    public static LayerMain BuildComplete(GameObject layers, GameObject awingCoin)
    {
        GameObject layer = UIBuilder.Stretch(layers, "Complete");
        UIBuilder.Picture(layer, "theme_bg", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        layer.AddComponent<Animator>();
        Text coinText = UIBuilder.Coins(layer, 300f, 850f);
        GameObject title = UIBuilder.Label(layer, "title", "CHAPTER PROGRESS", 0f, 500f).gameObject;
        GameObject progress = UIBuilder.Node(layer, "progress", 0f, 228f, 400f, 400f);
        Text progressText = UIBuilder.Label(progress, "progress_text", "0%");
        Image bar = UIBuilder.Picture(progress, "bar", 0f, 0f, 400f, 400f);
        GameObject barLeft = UIBuilder.Node(progress, "bar_left");
        GameObject barRight = UIBuilder.Node(progress, "bar_right");
        GameObject flower = UIBuilder.Node(layer, "flower", 0f, 0f);
        Animator chest = UIBuilder.Node(flower, "chest").AddComponent<Animator>();

        GameObject bonus = UIBuilder.Node(layer, "bonus_reward", 0f, 0f, 600f, 300f);
        UIBuilder.Label(bonus, "coin_text3", string.Empty, 0f, 60f);
        UIBuilder.Button(bonus, "bonus", 0f, -60f);
        // The bonus and coin reward panels start hidden.
        bonus.SetActive(false);
        GameObject coin = UIBuilder.Node(layer, "coin_reward", 0f, 100f);
        Animator coinAnimator = coin.AddComponent<Animator>();
        UIBuilder.Label(coin, "coin_text2", string.Empty);
        coin.SetActive(false);
        UIBuilder.Button(layer, "next", 0f, 0f, 400f, 160f);

        CompleteMain main = layer.AddComponent<CompleteMain>();
        main.m_CoinText = coinText;
        main.m_ProgressText = progressText;
        main.m_Bar = bar;
        main.m_BarLeft = barLeft.transform as RectTransform;
        main.m_BarRight = barRight;
        main.m_Coin = coin;
        main.m_Bonus = bonus;
        main.m_Title = title;
        main.m_ChestAnimator = chest;
        main.m_CoinAnimator = coinAnimator;
        main.m_AwingCoin = awingCoin;
        // coin_icon is not created by name in this method; it is looked up under the finished
        // layer.
        main.m_CoinIcon = SceneUtil.FindChild(layer, "coin_icon");
        return main;
    }

    public static LayerMain BuildExtraWords(GameObject layers)
    {
        GameObject layer = UIBuilder.Stretch(layers, "ExtraWords");
        GameObject words = UIBuilder.Node(layer, "words", 0f, 0f, 800f, 1000f);
        for (int i = 0; i < 16; i++)
        {
            // Sixteen labels sit in two columns of eight: i % 2 picks x = -200 or 200, and the
            // integer i / 2 steps the row down 100 for each pair. So word_1 sits at (-200, 400)
            // and word_16 at (200, -300).
            UIBuilder.Label(words, "word_" + (i + 1), string.Empty, (i % 2 - 0.5f) * 400f, 400f - i / 2 * 100f);
        }
        UIBuilder.Button(layer, "close", 420f, 600f);
        ExtraWordsMain main = layer.AddComponent<ExtraWordsMain>();
        main.m_Words = words.transform;
        return main;
    }

    public static LayerMain BuildMenu(GameObject layers)
    {
        GameObject layer = UIBuilder.Stretch(layers, "Menu");
        UIBuilder.Button(layer, "mask", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        GameObject theme = UIBuilder.Button(layer, "theme", 0f, -400f);
        GameObject redDot = UIBuilder.Node(theme, "red_dot", 50f, 50f, 30f, 30f);
        // challenge and challenge_unlock share one position; MenuMain receives both as dailyIcon
        // and dailyIconUnlock.
        GameObject challenge = UIBuilder.Button(layer, "challenge", 0f, -550f);
        GameObject challengeUnlock = UIBuilder.Button(layer, "challenge_unlock", 0f, -550f);
        UIBuilder.Button(layer, "home", 0f, -700f);
        MenuMain main = layer.AddComponent<MenuMain>();
        main.dailyIcon = challenge;
        main.dailyIconUnlock = challengeUnlock;
        main.m_MenuRedDot = redDot;
        return main;
    }
}
