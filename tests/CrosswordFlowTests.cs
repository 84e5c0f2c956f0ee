using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CompleteTests : CrosswordTest
{
    [Fact]
    public void TheChapterEndPaysItsCoinsAndNextPlaysTheNextLevel()
    {
        StartAtLevel(3);
        Do("click play_", "wait 2");
        Play("send"); Play("ends"); Play("dens");
        Do("wait 2");
        Assert.Equal("Complete", Top());
        Do("wait 6");
        Assert.Equal("100%", Text("progress_text"));
        Assert.Equal(145, Coins());

        Do("click next", "wait 2");
        Assert.Equal("Crossword", Top());
        Assert.Equal("LEVEL 5", Text("title"));

        // The next chapter end, left early by next, still pays its coins, and only once.
        foreach (string[] words in new[] { new[] { "stop", "spot", "pots" }, new[] { "heart", "heat", "rate" }, new[] { "melon", "mole", "lemon" }, new[] { "plane", "panel", "nap" } })
        {
            foreach (string word in words) Play(word);
            Do("wait 4");
            Assert.Equal("Complete", Top());
            // The last of the four stays on Complete so the coins can be read before its next
            // click.
            if (words[0] != "plane") Do("click next", "wait 2");
        }
        int coins = Coins();
        Do("click next", "wait 6");
        Assert.Equal("LEVEL 9", Text("title"));
        Assert.Equal(coins + 30, Coins());
    }

    [Fact]
    public void TheLastLevelStartsTheLastGrowthGiftAndThenMoreAreComingSoon()
    {
        StartAtLevel(38);
        Do("click play_", "wait 2");
        Play("recent"); Play("enter"); Play("ten");
        Do("wait 4");
        // Level 39 is the last level and the third growth gift's level, so finishing it must set
        // that start time.
        Assert.True(GameData.GetInstance().GetLong("growth_gift_lv3_start_time") > 0);
        Do("click next");
        Assert.Equal("ComingSoonDialog", Top());
        Do("click btn_positive", "wait 1");
        Assert.Equal("Home", Top());
        // Play from Home after the last level also leads to ComingSoonDialog, not to a level.
        Do("click play_");
        Assert.Equal("ComingSoonDialog", Top());
        Do("click btn_positive", "wait 1");
        Assert.Equal("Home", Top());
    }

    [Fact]
    public void TheRateGuideLeadsToFeedbackWhoseTextIsKept()
    {
        StartAtLevel(0);
        GameData.GetInstance().SetBool("guide_rate_finished", false);
        GameData.GetInstance().SetLong("guide_rate_start_time", 1);
        Do("click play_", "wait 2");
        Play("cat"); Play("act");
        Do("wait 2");
        Assert.Equal("GuideHavingFun", Top());
        Do("click btn_positive");
        Assert.Equal("GuideRateUs", Top());
        Do("click btn_negative");
        Assert.Equal("GuideFeedback", Top());
        Do("type feedback_text more levels please", "click btn_positive");
        Assert.Equal("more levels please", GameData.GetInstance().GetString("guide_feedback_text"));
        Assert.True(GameData.GetInstance().GetBool("guide_rate_finished"));
        Assert.Contains(AndroidHost.GameHost.received, m => m.Contains("\"what\":4111") && m.Contains("more levels please"));
    }
}

public class GuideTests : CrosswordTest
{
    [Fact]
    public void EachGuideShowsAtItsLevelOnce()
    {
        StartAtLevel(0);
        GameData gameData = GameData.GetInstance();
        foreach (string guide in new[] { "guide_new_player", "guide_props", "guide_special_word", "guide_extra_words",
                                         "guide_theme_unlock_1", "guide_theme_unlock_2", "guide_daily_challenge" })
            gameData.SetBool(guide, false);

        Do("click play_", "wait 2");
        Assert.Equal("GuideNewPlayer", Top());
        Do("click btn_next_1", "click btn_next_2", "click btn_gotit");
        Assert.Equal("Crossword", Top());
        Play("at");
        Do("wait 3");
        Assert.Equal("GuideExtraWords", Top());
        Do("click btn_positive");

        Assert.Equal("GuideProps", GuideAt(3));
        Do("click btn_positive");
        Assert.Equal("GuideThemeUnlock", GuideAt(5));
        // The theme guide's TagData carries the theme it unlocks; the positive button then selects
        // it.
        Assert.Equal(1, mGameMain.GetCurrentLayer().GetComponent<TagData>().data);
        Do("click btn_positive");
        Assert.Equal(1, gameData.GetInt("selected_theme_id"));
        Assert.Equal("GuideThemeUnlock", GuideAt(8));
        Do("click btn_positive");
        Assert.Equal(2, gameData.GetInt("selected_theme_id"));
        Assert.Equal("GuideSpecialWord", GuideAt(10));
        Do("click btn_positive");
        Assert.Equal("GuideDailyChallengeUnlock", GuideAt(11));
        Do("click btn_positive");
        Assert.Equal("GuideDailyChallenge1", Top());

        // A guide already seen must not show again: these levels now open straight on the
        // crossword.
        Assert.Equal("Crossword", GuideAt(1));
        Assert.Equal("Crossword", GuideAt(3));
        Assert.Equal("Crossword", GuideAt(10));
    }

    string GuideAt(int level)
    {
        while (mGameMain.GetCurrentLayer().IsDialog()) mGameMain.PopLayer();
        mGameMain.PlayLevel(level, false, 1);
        Do("wait 2");
        return Top();
    }
}

public class MenuTests : CrosswordTest
{
    [Fact]
    public void BeforeLevel11TheChallengeIsLockedAndHomeReturns()
    {
        StartAtLevel(3);
        Do("click play_", "wait 2", "click menu");
        Assert.Equal("Menu", Top());
        Do("click challenge_unlock");
        Assert.Equal("Unlock at Lv 11!", Text("content"));
        Do("click btn_positive", "click home");
        Assert.Equal("Home", Top());
    }
}

public class CrosswordRuleTests : CrosswordTest
{
    [Fact]
    public void LevelsLoadFromBothSheets()
    {
        LevelManager.LoadLevels();
        // Index is id - 1: entry 3 is level 4, whose progress is 25 × ((4 - 1) % 4 + 1) = 100.
        Assert.Equal(39, LevelManager.mAllLevelConfigs.Count);
        Assert.Equal(new List<string> { "planet", "plant", "net", "tape" }, CrosswordPanel.FindWordsInMap(LevelManager.mAllLevelConfigs[10].config));
        Assert.Equal(100, LevelManager.mAllLevelConfigs[3].progress);
        Assert.Equal(20, LevelManager.mAllLevelConfigs[3].coin);
        foreach (Level level in LevelManager.mAllLevelConfigs)
        {
            SimpleJSON.JSONNode config = SimpleJSON.JSON.Parse(level.config);
            string letters = (string)config["letters"];
            List<string> grid = CrosswordPanel.FindWordsInMap(level.config);
            foreach (string word in grid) Assert.True(MadeOf(word, letters), level.id + ": " + word);
            // Bonus words must be made of the letters yet never be grid words.
            foreach (string word in ((string)config["bonus"]).Split('|'))
                Assert.True(MadeOf(word, letters) && !grid.Contains(word), level.id + ": bonus " + word);
            // From level 5 on, each level's special word must be in its grid.
            if (level.id >= 5) Assert.Contains((string)config["special"], grid);
            Assert.Equal(25 * ((level.id - 1) % 4 + 1), level.progress);
        }

        LevelManager.sUncrossMode = true;
        // Uncross mode swaps in a set of 3 levels; it is switched back so later tests see the
        // crossword set.
        Assert.Equal(3, LevelManager.mAllLevelConfigs.Count);
        LevelManager.sUncrossMode = false;
    }

    /// <summary>
    /// Each letter of letters is used at most once: "tat" from "tac" is false, since the second t
    /// has none left.
    /// </summary>
    static bool MadeOf(string word, string letters)
    {
        foreach (char c in word)
        {
            int at = letters.IndexOf(c);
            if (at < 0) return false;
            letters = letters.Remove(at, 1);
        }
        return true;
    }

    [Fact]
    public void UncrossModeAsksForTheRowsOnly()
    {
        StartAtLevel(0);
        LevelManager.sUncrossMode = true;
        mGameMain.PlayLevel(1, false, 1);
        Do("wait 2");
        Play("cat");
        Play("act");
        Do("wait 2");
        Assert.Equal("Complete", Top());
        Assert.Equal(1, GameData.GetInstance().GetInt("uncross_level_finish"));
        // Uncross finishes are counted apart: level_finish stays 0.
        Assert.Equal(0, GameData.GetInstance().GetInt("level_finish"));
        LevelManager.sUncrossMode = false;
    }

    [Fact]
    public void OnlyAFirstWordLongerThanTheShortestIsPraised()
    {
        StartAtLevel(2);
        Do("click play_", "wait 2");
        Play("star");
        Do("wait 0.5");
        Assert.Equal("GREAT", Text("reward_word"));
        Do("wait 2");
        Play("tar");
        Do("wait 0.5");
        Assert.DoesNotContain("reward_word:", Player.Screen());
    }

    [Fact]
    public void APushOfAnUnknownLayerLeavesTheOthersWorking()
    {
        StartAtLevel(0);
        // An unknown layer throws, and the game must still play afterwards.
        Assert.Throws<System.Exception>(() => mGameMain.PushLayer("NoSuchLayer"));
        Do("click play_", "wait 2");
        Assert.Equal("Crossword", Top());
    }

    [Fact]
    public void AOneLetterWordIsWrong()
    {
        StartAtLevel(0);
        Do("click play_", "wait 2", "drag c c");
        Assert.Equal(1, LastResult());
    }

    [Fact]
    public void HintsGoToOtherWordsBeforeTheSpecialWordAndAreSaved()
    {
        StartAtLevel(4, 1000);
        Do("click play_", "wait 2");
        for (int i = 0; i < 7; i++) Do("click hint", "wait 0.2");
        Do("wait 3");
        Assert.Equal("s t o p/p     $/o     $/t     $", Grid());
        Assert.Equal(651, Coins());
        string saved = GameData.GetInstance().GetString("last_level_hint_position").Trim();
        // Fourteen numbers, two for each of the seven hints.
        Assert.Equal(14, saved.Split(' ').Length);
        Assert.Contains("3 0", saved);

        Do("click hint", "wait 3");
        Assert.Equal(602, Coins());
        Assert.Equal(2, Grid().Split('$').Length - 1);
    }
}

public class HintPriceTests : CrosswordTest
{
    [Fact]
    public void TheHintCostsLessDuringALoginDiscountOrAnOpenActivity()
    {
        StartAtLevel(2, 300);
        Do("click play_", "wait 2");
        Assert.Equal("50", Text("hint_price_text"));

        GameData gameData = GameData.GetInstance();
        gameData.SetBool("has_discount", true);
        // Now minus 3575 s: the "wait 25" further down lets the discount run out mid-test.
        gameData.SetString("discount_end_time", System.DateTime.Now.AddSeconds(25 - 3600).ToString());
        Do("click menu", "click home", "click play_", "wait 2");
        Assert.Equal("25", Text("hint_price_text"));
        Do("click hint", "wait 1");
        // 300 - 25 = 275.
        Assert.Equal(275, Coins());

        gameData.SetString("hint_activity_config_cache", "{\"start_time\":\"" + System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss")
            + "\",\"end_time\":\"" + System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"price\":\"30\"}");
        Do("click menu", "click home", "click play_", "wait 2");
        // With both the discount and the activity open, the activity's 30 is shown, not the
        // discount's 25.
        Assert.Equal("30", Text("hint_price_text"));
        Do("click hint", "wait 1");
        // 275 - 30 = 245.
        Assert.Equal(245, Coins());
        // The login discount's time runs out during the activity: the activity's price stays.
        Do("wait 25");
        Assert.Equal("30", Text("hint_price_text"));
        Do("click hint", "wait 1");
        // 245 - 30 = 215.
        Assert.Equal(215, Coins());
    }
}
