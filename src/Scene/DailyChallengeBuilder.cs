/*
 * Builds the DailyChallenge layer and the DailyChallengeComplete layer in code. Build makes the
 * calendar with two month grids and a day prefab, the chest row with its progress bar and six
 * chest sprites, and the start area. It then connects DailyChallengeMain, the calendar and the
 * chest controller to each other and to the shared coin text. BuildComplete makes the result
 * screen with win and lose variants, a progress bar and score labels.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The DailyChallenge layer (calendar and chests) and the DailyChallengeComplete layer.
/// </summary>
public static class DailyChallengeBuilder
{
    /// <summary>
    /// awingCoin goes to the chest controller as its coin prefab.
    /// </summary>
    public static LayerMain Build(GameObject layers, GameObject awingCoin)
    {
        GameObject layer = UIBuilder.Stretch(layers, "DailyChallenge");
        Text coinText = UIBuilder.Coins(layer, 300f, 850f);
        UIBuilder.Button(layer, "back", -440f, 850f);

        GameObject calendarObject = UIBuilder.Node(layer, "calendar", 0f, 250f, MainScene.WIDTH, 900f);
        ChallengeCalendar calendar = calendarObject.AddComponent<ChallengeCalendar>();
        // Two month nodes of the same size at the same position, each holding a grid of days.
        calendar.m_Calendar1 = Month(calendarObject, "calendar1");
        calendar.m_Calendar2 = Month(calendarObject, "calendar2");
        // The day prefab is made once and shared by both months.
        calendar.m_DayItemPrefab = DayItem();
        calendar.m_MonthText = UIBuilder.Label(calendarObject, "month_text", string.Empty, 0f, 500f);
        // The month arrows are 100 by 100 buttons on either side of the month title.
        calendar.m_PrevMonthButton = UIBuilder.Button(calendarObject, "prev_month", -400f, 500f, 100f, 100f);
        calendar.m_NextMonthButton = UIBuilder.Button(calendarObject, "next_month", 400f, 500f, 100f, 100f);

        GameObject chests = UIBuilder.Node(layer, "chests", 0f, -400f, 900f, 300f);
        DailyChallengeChestsController chestsController = chests.AddComponent<DailyChallengeChestsController>();
        MaskProgressBar bar = UIBuilder.Node(chests, "progress_bar", 0f, -100f, 800f, 40f).AddComponent<MaskProgressBar>();
        // The bar's Image is on the bar node itself; MaskProgressBar.SetProgress sets its fill to
        // progress / 100, so 40 gives 0.4.
        bar.m_Bar = bar.gameObject.AddComponent<Image>();
        // thumb is a child of the bar, and only its Animator is kept.
        GameObject thumb = UIBuilder.Node(bar.gameObject, "thumb", 0f, 0f, 60f, 60f);
        chestsController.m_MaskProgressBar = bar;
        chestsController.m_ThumbAnimator = thumb.AddComponent<Animator>();
        chestsController.m_BarSp = UIBuilder.Node(chests, "bar_sp");
        chestsController.m_Blast = UIBuilder.Node(chests, "blast");
        // The blast effect starts hidden.
        chestsController.m_Blast.SetActive(false);
        Sprite[] sprites = UIBuilder.BlankSprites("chest_", 6);
        // Three chests at x = -300, 0 and 300, each 160 square at y = 50.
        chestsController.m_Chest1 = Chest(chests, "chest1", -300f);
        chestsController.m_Chest2 = Chest(chests, "chest2", 0f);
        chestsController.m_Chest3 = Chest(chests, "chest3", 300f);
        // Sprites come in closed/open pairs: index 2n is chest n+1 closed and 2n+1 is open, so
        // chest3 uses indices 4 and 5.
        chestsController.m_Chest1Close = sprites[0];
        chestsController.m_Chest1Open = sprites[1];
        chestsController.m_Chest2Close = sprites[2];
        chestsController.m_Chest2Open = sprites[3];
        chestsController.m_Chest3Close = sprites[4];
        chestsController.m_Chest3Open = sprites[5];
        chestsController.m_AwingCoinPrefab = awingCoin;
        chestsController.m_CoinText = coinText;
        chestsController.m_CoinIcon = SceneUtil.FindChild(layer, "coin_icon");

        // The start button and the COMPLETED label share the bottom node and its centre; the
        // controller gets both.
        GameObject bottom = UIBuilder.Node(layer, "start_and_ranking1", 0f, -750f, 600f, 200f);
        GameObject start = UIBuilder.Button(bottom, "start", 0f, 0f, 400f, 160f);
        GameObject complete = UIBuilder.Label(bottom, "completed", "COMPLETED").gameObject;
        // total_point is one label shared by the controller and the calendar.
        Text totalPoint = UIBuilder.Label(layer, "total_point", "0", 0f, 650f);

        DailyChallengeMain main = layer.AddComponent<DailyChallengeMain>();
        main.m_ChallengeCalendar = calendar;
        main.m_TotalPointText = totalPoint;
        main.m_ChestsController = chestsController;
        main.m_StartButton = start;
        main.m_Complete = complete;
        // The calendar's back references are set once the controller exists.
        calendar.m_DailyChallengeMain = main;
        calendar.m_TotalPoint = totalPoint;
        return main;
    }

    private static GameObject Month(GameObject calendar, string name)
    {
        GameObject month = UIBuilder.Node(calendar, name, 0f, 0f, MainScene.WIDTH, 800f);
        // Each month's days node is stretched over the month and laid out by a GridLayoutGroup.
        UIBuilder.Stretch(month, "days").AddComponent<GridLayoutGroup>();
        return month;
    }

    /// <summary>
    /// Day prefab, sized 140 by 120, with a text label and today, before and star marks that start
    /// hidden.
    /// </summary>
    private static GameObject DayItem()
    {
        GameObject item = UIBuilder.Prefab("day_item");
        (item.transform as RectTransform).sizeDelta = new Vector2(140f, 120f);
        GameObject content = UIBuilder.Stretch(item, "content");
        UIBuilder.Label(content, "text", string.Empty);
        UIBuilder.Node(content, "bg_today").SetActive(false);
        UIBuilder.Node(content, "bg_before").SetActive(false);
        GameObject star = UIBuilder.Node(content, "star");
        star.AddComponent<Animator>();
        star.SetActive(false);
        return item;
    }

    /// <summary>
    /// Each chest holds two light nodes and an OPENED label; its Image and Animator are added here
    /// but not configured.
    /// </summary>
    private static GameObject Chest(GameObject parent, string name, float x)
    {
        GameObject chest = UIBuilder.Node(parent, name, x, 50f, 160f, 160f);
        chest.AddComponent<Image>();
        chest.AddComponent<Animator>();
        UIBuilder.Node(chest, "light1");
        UIBuilder.Node(chest, "light2");
        UIBuilder.Label(chest, "Text", "OPENED");
        return chest;
    }

    public static LayerMain BuildComplete(GameObject layers)
    {
        GameObject layer = UIBuilder.Stretch(layers, "DailyChallengeComplete");
        UIBuilder.Picture(layer, "theme_bg", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        UIBuilder.Coins(layer, 300f, 850f);
        DailyChallengeCompleteMain main = layer.AddComponent<DailyChallengeCompleteMain>();
        // Win and lose elements are built in pairs at the same spots: flower at y = 500 and title
        // at y = 650.
        main.m_FlowerWin = UIBuilder.Node(layer, "flower_win", 0f, 500f);
        main.m_FlowerLose = UIBuilder.Node(layer, "flower_lose", 0f, 500f);
        main.m_Win = UIBuilder.Label(layer, "win", "WELL DONE!", 0f, 650f).gameObject;
        main.m_Lose = UIBuilder.Label(layer, "lose", "TARGET NOT REACHED", 0f, 650f).gameObject;
        // Same bar setup as in Build: the Image sits on the bar node, and a thumb child carries an
        // Animator.
        main.m_ProgressBar = UIBuilder.Node(layer, "progress_bar", 0f, 300f, 800f, 40f).AddComponent<MaskProgressBar>();
        main.m_ProgressBar.m_Bar = main.m_ProgressBar.gameObject.AddComponent<Image>();
        main.m_ThumbAnimator = UIBuilder.Node(main.m_ProgressBar.gameObject, "thumb", 0f, 0f, 60f, 60f).AddComponent<Animator>();
        main.m_BarSp = UIBuilder.Node(layer, "bar_sp");
        main.m_Blast = UIBuilder.Node(layer, "blast");
        main.m_Blast.SetActive(false);
        // The labels form two rows, with the name at x = -200 and the value at x = 200; today is
        // at y = 150 and total at y = 50.
        main.m_TodayText = UIBuilder.Label(layer, "today_text", string.Empty, -200f, 150f);
        main.m_TodayBestScore = UIBuilder.Label(layer, "today_best_score", string.Empty, 200f, 150f);
        main.m_TotalText = UIBuilder.Label(layer, "total_text", string.Empty, -200f, 50f);
        main.m_TotalScore = UIBuilder.Label(layer, "total_score", string.Empty, 200f, 50f);
        GameObject buttons = UIBuilder.Node(layer, "buttons", 0f, -500f, 800f, 200f);
        // Three buttons under one node: continue in the middle, try_again to the left and leave to
        // the right, 200 apart.
        main.m_Complete = UIBuilder.Button(buttons, "continue", 0f, 0f);
        main.m_TryAagin = UIBuilder.Button(buttons, "try_again", -200f, 0f);
        main.m_Leave = UIBuilder.Button(buttons, "leave", 200f, 0f);
        return main;
    }
}
