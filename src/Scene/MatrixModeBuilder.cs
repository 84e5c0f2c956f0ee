/*
 * Builds the timed letter-matrix layer and wires its parts into the MatrixModeMain it returns. The
 * layer gets the coin display, a pause button, score, target and time labels, a score bar, three
 * priced props plus a theme button, hidden reward and seed widgets, and the count-down and time-up
 * animators. BuildLetterMatrix makes the matrix area with its prefabs, sprites and word lists, and
 * the LetterMatrix and MatrixModeMain then point at each other.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MatrixMode layer: the letter matrix with its letter, blast and hand prefabs and its word lists,
/// the props, score, target and time, and the count-down and time-up animators.
/// </summary>
public static class MatrixModeBuilder
{
    public const float TIME_UP_ANIMATION = 1.5f;
    public const float SCORE_TEXT_ANIMATION = 0.8f;

    public static LayerMain Build(GameObject layers, GameObject awingCoin)
    {
        GameObject layer = UIBuilder.Stretch(layers, "MatrixMode");
        UIBuilder.Picture(layer, "theme_bg", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        Text coinText = UIBuilder.Coins(layer, 300f, 850f);
        GameObject pause = UIBuilder.Button(layer, "pause", -440f, 850f);
        // The red dot is a child of the pause button, offset 50 right and 50 up from its centre.
        GameObject redDot = UIBuilder.Node(pause, "red_dot", 50f, 50f, 30f, 30f);
        Text score = UIBuilder.Label(layer, "score_text", "SCORE:0", -250f, 700f);
        Text target = UIBuilder.Label(layer, "target_score_text", "0", 250f, 700f);
        Text time = UIBuilder.Label(layer, "rest_time_text", "3:00", 0f, 700f);
        MaskProgressBar scoreBar = UIBuilder.Node(layer, "score_bar", 0f, 620f, 800f, 30f).AddComponent<MaskProgressBar>();
        scoreBar.m_Bar = scoreBar.gameObject.AddComponent<Image>();

        GameObject props = UIBuilder.Node(layer, "props", 0f, -780f, 1000f, 200f);
        // Props sit in one row at x -300, -100 and 100 inside the props strip at y -780; the costs
        // 20, 10 and 30 become their price labels.
        GameObject propTime = Prop(props, "item_time", -300f, 20);
        GameObject propShuffle = Prop(props, "item_shuffle", -100f, 10);
        GameObject propHint = Prop(props, "item_hint", 100f, 30);
        UIBuilder.Button(props, "item_theme", 300f, 0f);

        LetterMatrix matrix = BuildLetterMatrix(layer);

        MatrixModeMain main = layer.AddComponent<MatrixModeMain>();
        main.m_MenuRedDot = redDot;
        main.m_LetterMatrix = matrix;
        main.m_SeedText = UIBuilder.Node(layer, "seed_text").AddComponent<InputField>();
        main.m_SeedText.gameObject.SetActive(false);
        main.m_ScoreText = score;
        main.m_TargetScoreText = target;
        main.m_RestTimeText = time;
        main.m_ScoreBar = scoreBar;
        main.m_PropTime = propTime;
        main.m_PropShuffle = propShuffle;
        main.m_PropHint = propHint;
        main.m_RewardWordBg = UIBuilder.Hidden(layer, "reward_word_bg", 0f, 400f);
        main.m_RewardWord = UIBuilder.Hidden(layer, "reward_word", 0f, 400f);
        main.m_CountDownAnimator = UIBuilder.Node(layer, "count_down").AddComponent<Animator>();
        // The time-up label carries its own animator and starts hidden once its end event is
        // registered.
        GameObject timeUp = UIBuilder.Label(layer, "time_up", "TIME UP!", 0f, 200f).gameObject;
        main.m_TimeUpAnimator = timeUp.AddComponent<Animator>();
        main.m_TimeUpAnimator.AddEvent(string.Empty, TIME_UP_ANIMATION, "OnTimeUpAnimationEnd");
        timeUp.SetActive(false);
        main.m_CoinIcon = SceneUtil.FindChild(layer, "coin_icon");
        main.m_AwingCoin = awingCoin;
        main.m_CoinText = coinText;
        main.m_AwingChestPrefab = PrefabBuilder.BuildAwingChest();
        matrix.m_MatrixModeMain = main;
        return main;
    }

    /// <summary>
    /// Makes one prop button with a price label and a FREE label at the same spot 70 below its
    /// centre. FREE starts hidden, so the price shows first. Only the button is returned.
    /// </summary>
    private static GameObject Prop(GameObject props, string name, float x, int cost)
    {
        GameObject prop = UIBuilder.Button(props, name, x, 0f);
        UIBuilder.Label(prop, "coin_text", string.Empty + cost, 0f, -70f);
        GameObject free = UIBuilder.Label(prop, "free_text", "FREE", 0f, -70f).gameObject;
        free.SetActive(false);
        return prop;
    }

    private static LetterMatrix BuildLetterMatrix(GameObject layer)
    {
        GameObject area = UIBuilder.Node(layer, "letter_matrix", 0f, -50f, 1000f, 1200f);
        GameObject container = UIBuilder.Stretch(area, "letters");
        RectTransform containerRect = container.transform as RectTransform;
        // A bottom-centre pivot with zero offsets keeps the stretched container filling the area,
        // while any height or scale change grows it upward from its bottom edge.
        containerRect.pivot = new Vector2(0.5f, 0f);
        containerRect.anchoredPosition = Vector2.zero;
        UIBuilder.Node(container, "arrows");
        // letters_rect and each letter are anchored and pivoted at the container's bottom centre,
        // so their positions count x from the centre and y upward from the bottom.
        GameObject lettersRect = UIBuilder.Node(container, "letters_rect");
        (lettersRect.transform as RectTransform).anchorMin = (lettersRect.transform as RectTransform).anchorMax = new Vector2(0.5f, 0f);
        (lettersRect.transform as RectTransform).pivot = new Vector2(0.5f, 0f);

        // The area is 1200 high, so y 650 puts the current word 50 above the area's top edge.
        GameObject currentWord = UIBuilder.Label(area, "current_word", string.Empty, 0f, 650f).gameObject;
        GameObject scoreText = UIBuilder.Node(container, "score_text_container");
        UIBuilder.Label(scoreText, "title", string.Empty);
        Animator scoreAnimator = scoreText.AddComponent<Animator>();
        // The score popup's animator pairs the show name with SCORE_TEXT_ANIMATION and the
        // OnScoreTextAnimationEnd callback name.
        scoreAnimator.AddEvent("show", SCORE_TEXT_ANIMATION, "OnScoreTextAnimationEnd");
        GameObject handContainer = UIBuilder.Node(area, "hand_container");

        LetterMatrix matrix = area.AddComponent<LetterMatrix>();
        matrix.m_LetterPrefab = LetterPrefab();
        matrix.m_LetterContainer = containerRect;
        matrix.m_CurrentWord = currentWord;
        matrix.m_LetterCameraScissor = UIBuilder.Node(layer, "letter_camera").AddComponent<CameraScissor>();
        // One blank sprite per Alphabet.SIZE entry, named matrix_letters_0, matrix_letters_1 and
        // so on.
        matrix.m_LetterImages = UIBuilder.Sprites(area, "matrix_letters", Alphabet.SIZE);
        matrix.m_DictionaryText = Resources.Load<TextAsset>("matrix_words");
        matrix.m_LargeDictionaryText = Resources.Load<TextAsset>("matrix_words_large");
        matrix.m_ScoreTextContainer = scoreText;
        matrix.m_ScoreTextAnimator = scoreAnimator;
        matrix.m_HandContainer = handContainer;
        // Hand, blast and letter prefabs are made with no path, so they live under the inactive
        // prefab root and are reachable only through these fields.
        matrix.m_HandPrefab = UIBuilder.Prefab("matrix_hand");
        matrix.m_BlastPrefab = UIBuilder.Prefab("matrix_blast");
        matrix.m_BlastPrefab.AddComponent<ParticleSystem>();
        return matrix;
    }

    /// <summary>
    /// Builds the letter template: 160 by 160, anchored at bottom centre like letters_rect, with
    /// its sprite renderer on a scaler child so scaling the child leaves the letter's rect alone.
    /// </summary>
    private static GameObject LetterPrefab()
    {
        GameObject letter = UIBuilder.Prefab("matrix_letter");
        RectTransform rt = letter.transform as RectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0f);
        rt.sizeDelta = new Vector2(160f, 160f);
        letter.tag = CrosswordBuilder.DYNAMIC_ATTACH;
        GameObject scaler = UIBuilder.Node(letter, "scaler");
        MatrixLetter matrixLetter = letter.AddComponent<MatrixLetter>();
        matrixLetter.m_LetterSprites = new SpriteRenderer[] { scaler.AddComponent<SpriteRenderer>() };
        matrixLetter.m_Animator = letter.AddComponent<Animator>();
        return letter;
    }
}
