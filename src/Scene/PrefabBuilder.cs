/*
 * Creates the prefab templates the game instantiates: the shared coin, the chest, and every dialog
 * and guide. Each one is a node under the inactive prefab root, so none of them shows or wakes
 * while the scene runs; those made with a path are also registered under it. BuildDialogs makes
 * the simple dialogs inline and calls helpers for the sign-in, support, guide, promotional-gift
 * and login-reward prefabs. Each dialog component is set to destroy its object on close, while the
 * coin and chest prefabs are returned instead of registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs that ResourceManager.LoadPrefab and the prefab fields hand out.
/// </summary>
public static class PrefabBuilder
{
    /// <summary>
    /// Sized 60 by 60 with no path, so the returned reference is the only way to it.
    /// </summary>
    public static GameObject BuildAwingCoin()
    {
        GameObject coin = UIBuilder.Prefab("AwingCoin");
        (coin.transform as RectTransform).sizeDelta = new Vector2(60f, 60f);
        coin.AddComponent<Image>();
        coin.AddComponent<AwingCoinController>();
        return coin;
    }

    public static void BuildDialogs(GameObject awingCoin)
    {
        // Buttons are spread 300 apart around x 0 at y -200: two buttons sit at -150 and 150,
        // three at -300, 0 and 300, and none, as in RequestDialog, leaves only the content text.
        GameObject quit = UIBuilder.GeneralDialogPrefab("QuitGameDialog", "Are you sure you want to quit?", "btn_negative", "btn_positive");
        // The quit dialog also gets an extra 600 by 200 rect above the buttons.
        UIBuilder.Node(quit, "golden_finger_click_rect", 0f, 200f, 600f, 200f);
        GameObject about = UIBuilder.GeneralDialogPrefab("AboutUsDialog", "Word game", "rate", "privacy", "btn_close");
        UIBuilder.Label(about, "version", string.Empty, 0f, 100f);
        UIBuilder.GeneralDialogPrefab("ComingSoonDialog", "More levels are coming soon!", "btn_positive", "btn_close");
        UIBuilder.GeneralDialogPrefab("QuitDailyChallengeDialog", "Leave the challenge? Your score will be lost.", "btn_negative", "btn_positive");
        UIBuilder.GeneralDialogPrefab("RequestDialog", "Please wait...");
        UIBuilder.GeneralDialogPrefab("RedeemCoinDialog", "You got coins!", "btn_positive");
        UIBuilder.GeneralDialogPrefab("WatchVideoDialog", "Watch a video for 25 coins?", "btn_positive", "btn_close");
        UIBuilder.GeneralDialogPrefab("AwingChestDialog", "Watch a video to open the chest?", "btn_positive", "btn_close");
        UIBuilder.GeneralDialogPrefab("MatrixAwingChestDialog", "Watch a video for a free prop?", "btn_positive", "btn_close");

        BuildSignInDialog(awingCoin);
        BuildSupportDialog();
        BuildGuides();
        BuildPromotionalGift();
        BuildLoginRewardDialog(awingCoin);
        UIBuilder.GeneralDialogPrefab("GdprCancelAuthorizeDialog", "Withdraw your consent to personalised ads?", "btn_negative", "btn_positive", "btn_close");
    }

    public const float CHEST_OPEN_ANIMATION = 1f;

    private static void BuildLoginRewardDialog(GameObject awingCoin)
    {
        GameObject go = UIBuilder.Prefab("LoginRewardDialog", "UIRes/LoginReward/LoginRewardDialog");
        UIBuilder.Picture(go, "coin_icon", 180f, 850f, 80f, 80f);
        GameObject pickUp = UIBuilder.Label(go, "text_pick_up", "PICK A CHEST", 0f, 500f).gameObject;
        GameObject congratulation = UIBuilder.Label(go, "text_congratulation", "CONGRATULATIONS!", 0f, 500f).gameObject;
        congratulation.SetActive(false);

        // Three chests at x = (i - 1) * 320, so -320, 0 and 320, named chest_1 to chest_3.
        GameObject[] chests = new GameObject[3];
        Animator[] animators = new Animator[3];
        GameObject[] closes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            chests[i] = UIBuilder.Node(go, "chest_" + (i + 1), (i - 1) * 320f, 0f, 280f, 280f);
            animators[i] = chests[i].AddComponent<Animator>();
            // Each chest registers two callback names, AfterChestOpen and ShowCongratulationText,
            // against OpenChest at the same time.
            animators[i].AddEvent("OpenChest", CHEST_OPEN_ANIMATION, "AfterChestOpen");
            animators[i].AddEvent("OpenChest", CHEST_OPEN_ANIMATION, "ShowCongratulationText");
            // The close button has the chest's size and sits on its centre, so it covers the whole
            // chest.
            closes[i] = UIBuilder.Button(chests[i], "chest_close_" + (i + 1), 0f, 0f, 280f, 280f);
        }

        // The coin and discount reward panels share one spot at y -350 and both start hidden, as
        // does the congratulation text, which overlaps the pick-up prompt at y 500.
        GameObject rewardCoin = UIBuilder.Node(go, "reward_coin", 0f, -350f, 600f, 300f);
        UIBuilder.Label(rewardCoin, "get_coin", string.Empty, 0f, 60f);
        UIBuilder.Button(rewardCoin, "collect_coin", 0f, -80f);
        rewardCoin.SetActive(false);
        GameObject rewardDiscount = UIBuilder.Node(go, "reward_discount", 0f, -350f, 600f, 300f);
        UIBuilder.Label(rewardDiscount, "discount_text", "HALF-PRICE HINTS FOR AN HOUR", 0f, 60f);
        UIBuilder.Button(rewardDiscount, "collect_discount", 0f, -80f);
        rewardDiscount.SetActive(false);

        // ChestAnimEvent sits on the dialog root and is handed the reward panels and the two
        // header texts.
        ChestAnimEvent events = go.AddComponent<ChestAnimEvent>();
        events.m_RewardCoin = rewardCoin;
        events.m_RewardDiscount = rewardDiscount;
        events.m_TextPickUp = pickUp;
        events.m_TextCongratulation = congratulation;

        // The dialog keeps the chests, the three animators and the close buttons in matching index
        // order, plus the shared coin prefab and this prefab's coin icon.
        LoginRewardDialog dialog = go.AddComponent<LoginRewardDialog>();
        dialog.m_DestroyOnClose = true;
        dialog.m_chest1 = chests[0];
        dialog.m_chest2 = chests[1];
        dialog.m_chest3 = chests[2];
        dialog.m_ChestAnimators = animators;
        dialog.m_ChestCloses = closes;
        dialog.m_AwingCoin = awingCoin;
        dialog.m_CoinIcon = SceneUtil.FindChild(go, "coin_icon");
    }

    // What the promotional gift's asset bundle holds.
    private static void BuildPromotionalGift()
    {
        // The entrance is 160 by 160, so its time text at y -90 sits just below its bottom edge at
        // -80.
        GameObject entrance = UIBuilder.Prefab("gift_entrance", "PromotionalGift/gift_entrance");
        (entrance.transform as RectTransform).sizeDelta = new Vector2(160f, 160f);
        entrance.AddComponent<Image>();
        UIBuilder.Label(entrance, "time_text", string.Empty, 0f, -90f);

        GameObject dialog = UIBuilder.DialogPrefab<Dialog>("gift_dialog", "PromotionalGift/gift_dialog", "SPECIAL OFFER: 800 coins and no ads for 30 days", "button_promotional_gift", "btn_close");
        UIBuilder.Label(dialog, "timer", string.Empty, 0f, 100f);

        GameObject shopItem = UIBuilder.Prefab("gift_shop_item", "PromotionalGift/gift_shop_item");
        (shopItem.transform as RectTransform).sizeDelta = new Vector2(900f, 300f);
        UIBuilder.Label(shopItem, "title", "SPECIAL OFFER", 0f, 100f);
        UIBuilder.Label(shopItem, "time_text", string.Empty, 0f, 30f);
        // Tag 7 fills the gap between the shop's buy buttons, tagged 0 to 6, and the growth gifts,
        // tagged 8 to 10.
        SceneUtil.SetTagData(UIBuilder.Button(shopItem, "button_promotional_gift", 0f, -80f), 7);
    }

    /// <summary>
    /// The chest is 160 by 160 at (-420, 500), unregistered, and returned for the MatrixMode layer.
    /// </summary>
    public static GameObject BuildAwingChest()
    {
        GameObject chest = UIBuilder.Prefab("AwingChest");
        (chest.transform as RectTransform).sizeDelta = new Vector2(160f, 160f);
        (chest.transform as RectTransform).anchoredPosition = new Vector2(-420f, 500f);
        chest.AddComponent<Image>();
        AwingChestController controller = chest.AddComponent<AwingChestController>();
        controller.m_Animator = chest.AddComponent<Animator>();
        controller.m_ParticleSystem = UIBuilder.Node(chest, "particles").AddComponent<ParticleSystem>();
        return chest;
    }

    private static void BuildGuides()
    {
        GameObject newPlayer = UIBuilder.Prefab("GuideNewPlayer", "UIRes/PlayerGuide/GuideNewPlayer");
        GameObject page1 = UIBuilder.Node(newPlayer, "page1");
        UIBuilder.Label(page1, "text", "Swipe the letters to make the words of the puzzle.");
        UIBuilder.Button(page1, "btn_next_1", 200f, -300f);
        GameObject page2 = UIBuilder.Node(newPlayer, "page2");
        UIBuilder.Label(page2, "text", "Words that are not in the puzzle are bonus words.");
        UIBuilder.Button(page2, "prev_page_1", -200f, -300f);
        UIBuilder.Button(page2, "btn_next_2", 200f, -300f);
        GameObject page3 = UIBuilder.Node(newPlayer, "page3");
        UIBuilder.Label(page3, "text", "Stuck? A hint shows a letter.");
        UIBuilder.Button(page3, "prev_page_2", -200f, -300f);
        UIBuilder.Button(page3, "btn_gotit", 200f, -300f);
        // Only page1 starts visible; pages 2 and 3 are switched off after all three are built.
        page2.SetActive(false);
        page3.SetActive(false);
        UIBuilder.Button(newPlayer, "btn_close", 420f, 600f);
        // GuideNewPlayer is not made through DialogPrefab, so its script and close behaviour are
        // added by hand here.
        newPlayer.AddComponent<GuideNewPlayer>().m_DestroyOnClose = true;

        string guides = "UIRes/PlayerGuide/";
        UIBuilder.DialogPrefab<Dialog>("GuideProps", guides + "GuideProps", "Hint shows a letter, shuffle moves the letters.", "btn_positive");
        UIBuilder.DialogPrefab<Dialog>("GuideSpecialWord", guides + "GuideSpecialWord", "Find the word with coins to win them.", "btn_positive");
        UIBuilder.DialogPrefab<Dialog>("GuideExtraWords", guides + "GuideExtraWords", "Bonus words are kept here.", "btn_positive");
        UIBuilder.DialogPrefab<Dialog>("GuideHavingFun", guides + "GuideHavingFun", "Having fun?", "btn_negative", "btn_positive", "btn_close");
        UIBuilder.DialogPrefab<Dialog>("GuideRateUs", guides + "GuideRateUs", "Rate us 5 stars!", "btn_negative", "btn_positive", "btn_close");
        GameObject feedback = UIBuilder.DialogPrefab<Dialog>("GuideFeedback", guides + "GuideFeedback", "Tell us what to do better.", "btn_negative", "btn_positive", "btn_close");
        UIBuilder.Node(feedback, "feedback_text", 0f, 0f, 600f, 200f).AddComponent<InputField>();

        UIBuilder.GeneralDialogPrefab("GuideDailyChallengeUnlock", "The daily challenge is open!", "btn_positive");
        UIBuilder.GeneralDialogPrefab("GuideDailyChallenge1", "Open the menu to find the daily challenge.");
        UIBuilder.GeneralDialogPrefab("GuideDailyChallenge2", "Tap the challenge.");
        GameObject themeUnlock = UIBuilder.GeneralDialogPrefab("GuideThemeUnlock", "A new theme is unlocked!", "btn_positive");
        // The theme-unlock guide gets a TagData and, at the end of this method, a theme picture.
        themeUnlock.AddComponent<TagData>();

        GameObject target = UIBuilder.GeneralDialogPrefab("DailyChallengeTargetScore", "TARGET", "btn_positive");
        UIBuilder.Label(target, "date_text", string.Empty, 0f, 100f);
        UIBuilder.Label(target, "difficulty", string.Empty, 0f, 0f);
        UIBuilder.Label(target, "target_score", string.Empty, 0f, -100f);
        string[] matrixGuides = {
            "Drag across the letters to make the word WORD.", "Words can go backwards: make CAT.",
            "Words can turn and go diagonally: make GAME.", "Now find a word of your own.", "Make as many points as you can before the time is up!"
        };
        for (int i = 0; i < matrixGuides.Length; i++)
        {
            // Five guides, MatrixModeGuide1 to 5: the first three (i < 3) get no button, the last
            // two get one btn_positive at x 0, and every guide gets an 80 by 80 hand node.
            GameObject guide = UIBuilder.DialogPrefab<MatrixModeGuideDialog>("MatrixModeGuide" + (i + 1), "UIRes/Dialog/MatrixModeGuide" + (i + 1), matrixGuides[i], i < 3 ? new string[0] : new[] { "btn_positive" });
            UIBuilder.Node(guide, "hand", 0f, 0f, 80f, 80f);
        }
        string[] propGuides = { "A hint shows you a word.", "Shuffle mixes the letters.", "Add a minute to the clock." };
        for (int i = 0; i < propGuides.Length; i++)
        {
            GameObject guide = UIBuilder.GeneralDialogPrefab("MatrixModeGuideProps" + (i + 1), propGuides[i]);
            // The gray square's x is 100 - i * 200, so 100, -100 and -300 at y -780: the same
            // offsets as the hint, shuffle and time props on the MatrixMode layer, matching the
            // three texts in order.
            UIBuilder.Node(guide, "gray", 100f - i * 200f, -780f, 160f, 160f);
        }
        UIBuilder.GeneralDialogPrefab("GuideDailyChallenge3", "Tap START to play today's challenge.");
        UIBuilder.GeneralDialogPrefab("BackToCrossword", "Go back to the crossword levels?", "btn_positive", "btn_close");
        // Added last, the theme picture becomes the final child of the theme-unlock prefab and so
        // draws over its content label and button.
        UIBuilder.Picture(themeUnlock, "theme", 0f, 0f, 400f, 600f);
    }

    private static void BuildSignInDialog(GameObject awingCoin)
    {
        GameObject go = UIBuilder.Prefab("SignInDialog", "UIRes/SignIn/SignInDialog");
        UIBuilder.Picture(go, "coin_icon", 180f, 850f, 80f, 80f);
        Text coinText = UIBuilder.Label(go, "coin_text", "0", 300f, 850f);
        List<GameObject> days = new List<GameObject>();
        for (int i = 0; i < 7; i++)
        {
            // Days 1 to 4 form a row at y 300 with x = (i % 4 - 1.5) * 240, giving -360, -120, 120
            // and 360; days 5 to 7 start again at -360, so the lower row of three is left-aligned
            // at y 0.
            GameObject day = UIBuilder.Node(go, "day_" + (i + 1), (i % 4 - 1.5f) * 240f, i < 4 ? 300f : 0f, 220f, 260f);
            // Each day is tagged with its zero-based index, 0 to 6.
            SceneUtil.SetTagData(day, i);
            SignInDayItem item = day.AddComponent<SignInDayItem>();
            item.m_Bg = day.AddComponent<Image>();
            item.m_Complete = UIBuilder.Label(day, "complete", "DONE").gameObject;
            days.Add(day);
        }
        UIBuilder.Button(go, "btn_ok", 0f, -400f);
        UIBuilder.Button(go, "close", 420f, 700f);
        SignInDialog prototype = go.AddComponent<SignInDialog>();
        prototype.m_DestroyOnClose = true;
        prototype.m_CoinText = coinText;
        prototype.m_CoinIcon = SceneUtil.FindChild(go, "coin_icon");
        prototype.m_AwingCoin = awingCoin;
        prototype.m_Days = days.ToArray();
        // Reward labels come after the component because the coin amounts are read from its
        // REWARD_COIN_NUM. Days 3 and 7 (i 2 and 6) show CHEST, and the rest read indices 0, 1, 3,
        // 4 and 5, so the array needs at least six entries.
        for (int i = 0; i < days.Count; i++)
        {
            UIBuilder.Label(days[i], "reward", i == 2 || i == 6 ? "CHEST" : "+" + prototype.REWARD_COIN_NUM[i]);
        }
    }

    private static void BuildSupportDialog()
    {
        GameObject go = UIBuilder.Prefab("SupportDialog", "UIRes/Support/SupportDialog");
        InputField input = UIBuilder.Node(go, "input_code", 0f, 200f, 600f, 120f).AddComponent<InputField>();
        Text msg = UIBuilder.Label(go, "msg_text", string.Empty, 0f, 50f);
        UIBuilder.Button(go, "ok", 0f, -200f);
        UIBuilder.Button(go, "close", 420f, 500f);
        SupportMain support = go.AddComponent<SupportMain>();
        support.m_DestroyOnClose = true;
        support.m_InputCode = input;
        support.m_MsgText = msg;
    }
}
