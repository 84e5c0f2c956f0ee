/*
 * Plays crossword levels through the player's text commands and checks the grid, the coins and the
 * top layer. CrosswordTest writes a save that has finished a given level with every guide flag
 * set, then starts the game. Its helpers turn a word into one drag over the keyboard, read the
 * last word's result from the current-word keys, flatten the screen dump's grid rows into one
 * string and read coins from the save. CrosswordPlayTests use Restart to check what the save
 * keeps.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public abstract class CrosswordTest : GameTest
{
    protected void StartAtLevel(int levelFinished, int coins = 125)
    {
        GameData gameData = GameData.GetInstance();
        gameData.SetInt("level_finish", levelFinished);
        gameData.SetBool("inited", true);
        gameData.SetInt("coins", coins);
        gameData.SetBool("guide_new_player", true);
        gameData.SetBool("guide_props", true);
        gameData.SetBool("guide_special_word", true);
        gameData.SetBool("guide_extra_words", true);
        gameData.SetBool("guide_theme_unlock_1", true);
        gameData.SetBool("guide_theme_unlock_2", true);
        gameData.SetBool("guide_daily_challenge", true);
        gameData.SetBool("guide_rate_finished", true);
        gameData.SetString("last_sign_in_reward_time", System.DateTime.Now.ToString("yyyy-MM-dd"));
        gameData.SetString("last_promotional_gift_last_buy_name", "gift_pack_1");
        StartGame();
    }

    // Drags from key to key by way of the keyboard's centre, so that no other key is crossed; a letter's second key is "e:2".
    protected void Play(string word)
    {
        Vector3 keyboard = GameObject.Find("Keyboard").transform.position;
        string centre = (int)keyboard.x + "," + (int)keyboard.y;
        List<string> keys = new List<string>();
        for (int i = 0; i < word.Length; i++)
        {
            // Counts the occurrences of word[i] up to and including i, since splitting on it gives
            // one more piece than it has occurrences. For "eke" at i = 2, the prefix splits into
            // three pieces, so n = 2 and the key is "e:2".
            int n = word.Substring(0, i + 1).Split(word[i]).Length - 1;
            keys.Add(n > 1 ? word[i] + ":" + n : "" + word[i]);
        }
        // For "cat" this gives "drag c X,Y a X,Y t", with the centre point between each pair of
        // keys.
        Do("drag " + string.Join(" " + centre + " ", keys));
    }

    // What the keyboard was told about the last word: 1 wrong, 2 exists, 3 right.
    protected int LastResult()
    {
        // Only the first active key is read, and with none active the result is 0, which none of
        // the three results uses.
        foreach (LetterKey key in GameObject.Find("CurrentWord").GetComponentsInChildren<LetterKey>())
            if (key.gameObject.activeSelf) return key.m_Animator.GetInteger("WordHideState");
        return 0;
    }

    protected string Grid()
    {
        string screen = Player.Screen();
        List<string> rows = new List<string>();
        // Rows are the screen lines that begin with "  | ", with that prefix dropped and trailing
        // spaces trimmed. "C A T/  _/  _" is a three-cell row over two single cells under its
        // middle letter.
        foreach (string line in screen.Split('\n'))
            if (line.StartsWith("  | ")) rows.Add(line.Substring(4).TrimEnd());
        return string.Join("/", rows);
    }

    protected int Coins()
    {
        return GameData.GetInstance().GetInt("coins");
    }
}

public class CrosswordPlayTests : CrosswordTest
{
    [Fact]
    public void WordsAreRevealedCheckedAndCollectedUntilTheLevelIsComplete()
    {
        StartAtLevel(0);
        Do("click play_", "wait 2");
        Assert.Equal("_ _ _/  _/  _", Grid());

        // Once "cat" is placed, the same word gives 2 and a reordering of its letters gives 1.
        Play("cat");
        Assert.Equal(3, LastResult());
        Do("wait 1");
        Assert.Equal("C A T/  _/  _", Grid());
        Play("cat");
        Assert.Equal(2, LastResult());
        Do("wait 1");
        Play("tca");
        Assert.Equal(1, LastResult());
        Do("wait 1");

        // A right word with no place in the grid goes to the extra words list.
        Play("at");
        Assert.Equal(3, LastResult());
        Do("click extra_words");
        Assert.Equal("ExtraWords", Top());
        Assert.Equal("AT", Text("word_1"));
        Do("click close");

        // Filling the last column ends the level, with the finished count at 1 and the coins one
        // above the 125 started with.
        Play("act");
        Do("wait 2");
        Assert.Equal(1, LevelManager.sLevelFinished);
        Assert.Equal("Complete", Top());
        Assert.Equal(126, Coins());
    }

    [Fact]
    public void TheSpecialWordPaysItsCoins()
    {
        StartAtLevel(4);
        Do("click play_", "wait 2");
        Assert.Equal("_ _ _ $/_     $/_     $/_     $", Grid());
        // The "$" cells are the column that "pots" fills, and it raises the coins from 125 to 129.
        Play("pots");
        Do("wait 4");
        Assert.Equal(129, Coins());
        Assert.Equal("_ _ _ P/_     O/_     T/_     S", Grid());
    }

    [Fact]
    public void AHalfDoneLevelComesBackAfterARestart()
    {
        StartAtLevel(2);
        Do("click play_", "wait 2");
        Play("star");
        // Coins fall from 125 to 75. The grid taken after this holds the played word and the
        // hinted letter, and Restart must bring both back from the save.
        Do("wait 1", "click hint", "wait 1");
        string grid = Grid();
        Assert.Equal(75, Coins());

        Restart();
        Do("click play_", "wait 2");
        Assert.Equal(grid, Grid());
        Assert.Contains("S T A R", grid);
    }

    [Fact]
    public void HintTakesTheCoinsAndOpensTheShopWhenShortAndShuffleMovesTheKeys()
    {
        StartAtLevel(2, 60);
        Do("click play_", "wait 2");
        // From 60 coins one hint leaves 10, so the second hint opens the shop and takes nothing.
        Do("click hint", "wait 1");
        Assert.Equal(10, Coins());
        Assert.Equal(1, CountHinted(Grid()));

        Do("click hint");
        Assert.Equal("Shop", Top());
        Assert.Equal(10, Coins());
        Do("click close", "click btn_close");

        List<Vector2> before = KeyPositions();
        Do("click shuffle", "wait 1");
        List<Vector2> after = KeyPositions();
        // Every key must change place while the set of places stays the same, with no key left
        // where it was. Both lists rely on the same child order.
        for (int i = 0; i < before.Count; i++) Assert.NotEqual(before[i], after[i]);
        Assert.Equal(new HashSet<Vector2>(before), new HashSet<Vector2>(after));
    }

    static int CountHinted(string grid)
    {
        int n = 0;
        // Hinted letters are the only lower-case ones in the grid string.
        foreach (char c in grid) if (char.IsLower(c)) n++;
        return n;
    }

    static List<Vector2> KeyPositions()
    {
        List<Vector2> list = new List<Vector2>();
        foreach (LetterKey key in GameObject.Find("Keyboard").GetComponentsInChildren<LetterKey>())
            list.Add(new Vector2((float)System.Math.Round(key.x), (float)System.Math.Round(key.y)));
        return list;
    }
}
