/*
 * Builds the Crossword play layer in code and wires its parts together. The panel gets a cell
 * prefab and a hint prefab. The keyboard gets key and current-word letter prefabs plus line
 * sprites. CrosswordMain receives every node it drives, and the panel and keyboard then get a back
 * reference to it. The cell, hint and key prefabs made here all carry the DYNAMIC_ATTACH tag.
 */
using UnityEngine;
using UnityEngine.UI;
using VG;

/// <summary>
/// The Crossword layer: the panel with its cell prefab, the keyboard with its key and current-word prefabs,
/// the coins, the props and the entrances.
/// </summary>
public static class CrosswordBuilder
{
    /// <summary>
    /// The tag put on each cell, hint and key prefab built in this class.
    /// </summary>
    public const string DYNAMIC_ATTACH = "DynamicAttach";

    public static LayerMain Build(GameObject layers, GameObject awingCoin)
    {
        GameObject layer = UIBuilder.Stretch(layers, "Crossword");
        UIBuilder.Picture(layer, "theme_bg", 0f, 0f, MainScene.WIDTH, MainScene.HEIGHT);
        UIBuilder.Label(layer, "title", "LEVEL", 0f, 850f);
        Text coinText = UIBuilder.Coins(layer, 300f, 850f);
        UIBuilder.Button(layer, "pause", -440f, 850f);

        CrosswordPanel panel = UIBuilder.Node(layer, "panel", 0f, 350f, 1000f, 900f).AddComponent<CrosswordPanel>();
        panel.m_LetterCellPrefab = BuildCellPrefab();
        panel.m_HintAnimPrefab = UIBuilder.Prefab("hint_anim");
        panel.m_HintAnimPrefab.tag = DYNAMIC_ATTACH;

        GameObject currentWord = UIBuilder.Node(layer, "CurrentWord", 0f, -150f, 800f, 120f);
        Keyboard keyboard = UIBuilder.Node(layer, "Keyboard", 0f, -550f, 640f, 640f).AddComponent<Keyboard>();
        UIBuilder.Node(keyboard.gameObject, "Path").AddComponent<Path>();
        keyboard.m_CurrentWord = currentWord;
        keyboard.m_LetterKeyPrefab = BuildKeyPrefab("letter_key", false);
        keyboard.m_CurrentWordLetterPrefab = BuildKeyPrefab("current_word_letter", true);
        // Keys are 200 units, matching the letter_key prefab size and LetterKey.m_Size.
        keyboard.m_KeySize = 200f;
        // Four blank line sprites from UIBuilder.BlankSprites.
        keyboard.m_LineSprites = UIBuilder.BlankSprites("line_", 4);

        GameObject hint = UIBuilder.Button(layer, "hint", 420f, -350f);
        // The hint price label shows PropUtil.HINT_COST as text, set once at build time.
        UIBuilder.Label(hint, "hint_price_text", "" + PropUtil.HINT_COST, 0f, -70f);
        GameObject timer = UIBuilder.Node(hint, "timer", 0f, 70f);
        UIBuilder.Label(timer, "hint_timer_text", string.Empty);
        // The timer under the hint button starts hidden.
        timer.SetActive(false);
        UIBuilder.Button(layer, "shuffle", -420f, -350f);

        GameObject extraWords = UIBuilder.Button(layer, "extra_words", -420f, -850f);
        extraWords.AddComponent<Animator>();
        UIBuilder.Node(extraWords, "extra_content");
        GameObject menu = UIBuilder.Button(layer, "menu", 420f, -850f);
        GameObject menuRedDot = UIBuilder.Node(menu, "red_dot", 50f, 50f, 30f, 30f);
        GameObject goldenFinger = UIBuilder.Button(layer, "golden_finger", 0f, -850f);

        GameObject giftEntrance = UIBuilder.Node(layer, "gift_entrance", 420f, 650f);
        giftEntrance.AddComponent<GiftEntranceController>();

        CrosswordMain main = layer.AddComponent<CrosswordMain>();
        main.m_Panel = panel;
        main.m_Keyboard = keyboard;
        main.m_CoinText = coinText;
        main.m_CoinIcon = SceneUtil.FindChild(layer, "coin_icon");
        // One sprite slot per letter, Alphabet.SIZE (26) of them, for both the panel letters and
        // the current-word letters.
        main.m_LettersSprites = UIBuilder.Sprites(layer, "letters", Alphabet.SIZE);
        main.m_CurrentWordsLettersSprites = UIBuilder.Sprites(layer, "current_word_letters", Alphabet.SIZE);
        main.m_RewardWordBg = UIBuilder.Hidden(layer, "reward_word_bg", 0f, 100f);
        main.m_RewardWord = UIBuilder.Hidden(layer, "reward_word", 0f, 100f);
        main.m_AwingCoin = awingCoin;
        main.m_AwingChestPrefab = PrefabBuilder.BuildAwingChest();
        main.m_GiftEntrance = giftEntrance;
        main.m_Hint = hint;
        main.m_MenuRedDot = menuRedDot;
        main.m_GoldenFinger = goldenFinger;
        main.mExtraWords = extraWords;
        // Back references let the panel and keyboard reach the controller.
        panel.m_CrosswordMain = main;
        keyboard.m_CrosswordMain = main;
        return main;
    }

    /// <summary>
    /// The cell template starts inactive with its coin image hidden; its single letter
    /// SpriteRenderer sits on the child letter node, not on the cell.
    /// </summary>
    private static GameObject BuildCellPrefab()
    {
        GameObject cell = UIBuilder.Prefab("letter_cell");
        cell.tag = DYNAMIC_ATTACH;
        LetterCell letterCell = cell.AddComponent<LetterCell>();
        letterCell.m_Background = cell.AddComponent<Image>();
        letterCell.m_Animator = cell.AddComponent<Animator>();
        letterCell.m_LetterWrapper = UIBuilder.Node(cell, "letter");
        letterCell.m_LetterSprites = new SpriteRenderer[] { letterCell.m_LetterWrapper.AddComponent<SpriteRenderer>() };
        letterCell.m_CoinImage = UIBuilder.Picture(cell, "coin", 30f, -30f, 40f, 40f);
        letterCell.m_CoinImage.gameObject.SetActive(false);
        cell.SetActive(false);
        return cell;
    }

    /// <summary>
    /// Keyboard keys and current-word letters share the same component set. Only current-word
    /// letters are 96 square and get a LayoutElement, while m_Size stays 200 for both.
    /// </summary>
    private static GameObject BuildKeyPrefab(string name, bool inCurrentWord)
    {
        GameObject key = UIBuilder.Prefab(name);
        RectTransform rt = key.transform as RectTransform;
        rt.sizeDelta = inCurrentWord ? new Vector2(96f, 96f) : new Vector2(200f, 200f);
        key.tag = DYNAMIC_ATTACH;
        LetterKey letterKey = key.AddComponent<LetterKey>();
        letterKey.m_Size = 200f;
        letterKey.m_Animator = key.AddComponent<Animator>();
        letterKey.m_LetterSprites = new SpriteRenderer[] { UIBuilder.Node(key, "letter").AddComponent<SpriteRenderer>() };
        if (inCurrentWord)
        {
            key.AddComponent<LayoutElement>();
        }
        return key;
    }
}
