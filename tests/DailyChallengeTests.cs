/*
 * Tests the daily challenge: the calendar of days, the timed letter-matrix game, its win and loss
 * results, and the matrix rules. DailyChallengeTest builds on the crossword setup at level 10,
 * where the daily challenge button opens its layer. It adds a save already past the matrix guides
 * and helpers that read the live matrix and the hint's letters by reflection. Other helpers drag
 * letters by cell names, read the score text, and open today's game through its target-score
 * dialog. Tests write save keys, such as scores and day hashes, before starting, or while a round
 * runs so that the next replay picks them up.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public abstract class DailyChallengeTest : CrosswordTest
{
    /// <summary>
    /// Computed at each read from the local date, so it always matches the day the calendar opens
    /// on.
    /// </summary>
    protected static int Today { get { return ChallengeCalendar.DayHash(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); } }

    // Past the matrix guide and the props guide; today plays the second preset layout.
    protected void StartAfterGuides(int coins = 1000)
    {
        GameData gameData = GameData.GetInstance();
        gameData.SetBool("daily_challenge_guide_finish", true);
        gameData.SetBool("daily_challenge_prop_guide", true);
        gameData.SetIntInArray("daily_challenge_day_hashes", 0, 1);
        StartAtLevel(10, coins);
    }

    /// <summary>
    /// Looked up on each use, so after a replay it returns the matrix of the new round.
    /// </summary>
    protected LetterMatrix Matrix { get { return mGameMain.GetLayer("MatrixMode").GetComponent<MatrixModeMain>().m_LetterMatrix; } }

    /// <summary>
    /// Uses the same names the drag command takes, such as "r5c1".
    /// </summary>
    protected static string Cell(MatrixLetter letter) { return "r" + letter.row + "c" + letter.col; }

    // The letters the last hint marked, in the order of the word.
    protected List<MatrixLetter> HintedWord()
    {
        // mHintLetters is private, so it is read by reflection. If the field is renamed, GetField
        // returns null and the next line throws.
        FieldInfo f = typeof(LetterMatrix).GetField("mHintLetters", BindingFlags.Instance | BindingFlags.NonPublic);
        // The letters are copied into a new list, so later changes to the matrix's own list leave
        // the test's copy as it was.
        return new List<MatrixLetter>((List<MatrixLetter>)f.GetValue(Matrix));
    }

    protected string Word(List<MatrixLetter> letters)
    {
        string word = string.Empty;
        foreach (MatrixLetter letter in letters) word += letter.letter;
        return word;
    }

    protected void DragLetters(List<MatrixLetter> letters)
    {
        List<string> cells = new List<string>();
        foreach (MatrixLetter letter in letters) cells.Add(Cell(letter));
        // Cells are dragged in list order, so the word is traced letter by letter. The wait lets
        // the result settle before the score is read.
        Do("drag " + string.Join(" ", cells), "wait 2");
    }

    protected int Score()
    {
        // Expects text of the form "SCORE:<n>". Anything else after the prefix makes int.Parse
        // throw.
        return int.Parse(Text("score_text").Substring("SCORE:".Length));
    }

    protected void OpenToday()
    {
        Do("click daily_challenge_", "wait 1", "click start", "wait 4");
        // The target-score dialog must be on top here, so no guide layer stands in the way.
        // btn_positive then starts the round.
        Assert.Equal("DailyChallengeTargetScore", Top());
        Do("click btn_positive", "wait 1");
    }
}

public class CalendarTests : DailyChallengeTest
{
    [Fact]
    public void TodayIsChosenAndOnlyPastDaysOfThisMonthCanBeChosen()
    {
        DateTime now = DateTime.Now;
        DateTime lastMonth = now.AddMonths(-1);
        // The first challenge month is set to last month, so the calendar can go back exactly one
        // month. Last month's first day holds 90 and today holds 240.
        GameData.GetInstance().SetInt("first_chllenge_month_hash", ChallengeCalendar.DayHash(lastMonth.Year, lastMonth.Month, 1));
        DailyScoreUtil.SaveScore(ChallengeCalendar.DayHash(lastMonth.Year, lastMonth.Month, 1), 90);
        DailyScoreUtil.SaveScore(Today, 240);
        StartAtLevel(10);
        Do("click daily_challenge_", "wait 1");
        Assert.Equal("DailyChallenge", Top());
        Assert.Equal(ChallengeCalendar.GetMonthShortName(now.Month), Text("month_text").Substring(0, 3));
        Assert.Equal("240", Text("total_point"));
        ChallengeCalendar calendar = mGameMain.GetLayer("DailyChallenge").GetComponent<DailyChallengeMain>().m_ChallengeCalendar;
        Assert.Equal(Today, calendar.GetCurrentChooseDayHash());

        // DayOfWeek counts Sunday as 0, so day d sits in cell firstCell + d - 1. The number after
        // ':' counts matches from 1, as in "e:2". For a month starting on Wednesday (3) with today
        // the 10th, ":12" is cell 11, which is the 9th.
        int firstCell = (int)new DateTime(now.Year, now.Month, 1).DayOfWeek;
        // On the 1st there is no earlier day in this month to choose.
        if (now.Day > 1)
        {
            Do("click day_item(Clone):" + (firstCell + now.Day - 1));
            Assert.Equal(Today - 1, calendar.GetCurrentChooseDayHash());
        }
        if (now.Day < DateTime.DaysInMonth(now.Year, now.Month))
        {
            int before = calendar.GetCurrentChooseDayHash();
            // Tomorrow's cell does not change the chosen day.
            Do("click day_item(Clone):" + (firstCell + now.Day + 1));
            Assert.Equal(before, calendar.GetCurrentChooseDayHash());
        }

        // In the current month next_month is hidden, and in the first challenge month prev_month
        // is hidden, so navigation stays between these two months.
        Assert.False(SceneUtil.FindChild(calendar.gameObject, "next_month").activeSelf);
        Do("click prev_month", "wait 1");
        Assert.Equal(ChallengeCalendar.GetMonthShortName(lastMonth.Month), Text("month_text").Substring(0, 3));
        Assert.Equal("90", Text("total_point"));
        Assert.False(SceneUtil.FindChild(calendar.gameObject, "prev_month").activeSelf);
        Do("click next_month", "wait 1");
        Assert.Equal(ChallengeCalendar.GetMonthShortName(now.Month), Text("month_text").Substring(0, 3));
    }

    [Fact]
    public void DayHashesAndTheMonthLayout()
    {
        int hash = ChallengeCalendar.DayHash(2026, 12, 11);
        Assert.Equal(11, ChallengeCalendar.GetDayFromHash(hash));
        Assert.Equal(12, ChallengeCalendar.GetMonthFromHash(hash));
        Assert.Equal(2026, ChallengeCalendar.GetYearFromHash(hash));
        Assert.Equal(hash, DailyScoreUtil.DateToDayHash(new DateTime(2026, 12, 11)));
        // Hashes keep date order across a year boundary, so they can be compared as dates.
        Assert.True(ChallengeCalendar.DayHash(2026, 12, 31) < ChallengeCalendar.DayHash(2027, 1, 1));
        Assert.Equal("DEC", ChallengeCalendar.GetMonthShortName(12));

        StartAtLevel(10);
        Do("click daily_challenge_", "wait 1");
        ChallengeCalendar calendar = mGameMain.GetLayer("DailyChallenge").GetComponent<DailyChallengeMain>().m_ChallengeCalendar;
        Transform days = calendar.m_Calendar1.transform.Find("days");
        DateTime first = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        int firstCell = (int)first.DayOfWeek;
        int count = DateTime.DaysInMonth(first.Year, first.Month);
        // Only cells from firstCell to firstCell + count - 1 show a day, and each such cell's tag
        // data is its day hash. For a 30-day month starting Tuesday, cells 2 to 31 show days.
        for (int i = 0; i < days.childCount; i++)
        {
            bool valid = i >= firstCell && i < firstCell + count;
            Assert.Equal(valid, days.GetChild(i).GetChild(0).gameObject.activeSelf);
            if (valid) Assert.Equal(DailyScoreUtil.DateToDayHash(first.AddDays(i - firstCell)), SceneUtil.GetTagData(days.GetChild(i).gameObject));
        }
    }
}

public class MatrixModeTests : DailyChallengeTest
{
    [Fact]
    public void TheFirstGameTeachesWordCatAndGame()
    {
        StartAtLevel(10);
        // Without StartAfterGuides the first game opens the guide layers. Guide 1 has no
        // btn_positive, so only the drag moves it on.
        Do("click daily_challenge_", "wait 1", "click start", "wait 4");
        Assert.Equal("MatrixModeGuide1", Top());
        Assert.Null(SceneUtil.FindChild(mGameMain.GetCurrentLayer().gameObject, "btn_positive"));
        // Each guide step takes one fixed drag: four cells along row 5, then three along row 4
        // going left, then four going down to row 0.
        Do("drag r5c1 r5c2 r5c3 r5c4", "wait 3");
        Assert.Equal("MatrixModeGuide2", Top());
        Do("drag r4c3 r4c2 r4c1", "wait 3");
        Assert.Equal("MatrixModeGuide3", Top());
        Do("drag r3c2 r2c3 r1c3 r0c4", "wait 3");
        Assert.Equal("MatrixModeGuide4", Top());
        Do("click btn_positive");
        Assert.Equal("DailyChallengeTargetScore", Top());
        Assert.Equal("100", Text("target_score"));
        Assert.True(GameData.GetInstance().GetBool("daily_challenge_guide_finish"));
    }

    [Fact]
    public void WordsScoreAndThePropsCostTheirCoins()
    {
        StartAfterGuides();
        OpenToday();
        Assert.Equal("MatrixMode", Top());
        string clock = Text("rest_time_text");
        Do("wait 2");
        Assert.NotEqual(clock, Text("rest_time_text"));

        // A hint costs 30 of the 1000 coins, and the screen dump shows '[' once letters are
        // marked.
        Do("click item_hint", "wait 1");
        List<MatrixLetter> word = HintedWord();
        Assert.True(word.Count >= 3);
        Assert.Contains("[", Player.Screen());
        Assert.Equal(970, Coins());
        DragLetters(word);
        int n = word.Count;
        // The hinted word scores n*(n-2)*8, so a four-letter word gives 4*2*8 = 64.
        Assert.Equal(n * (n - 2) * 8, Score());

        // A two-cell drag adds nothing to the score.
        Do("drag r0c0 r0c1", "wait 2");
        Assert.Equal(n * (n - 2) * 8, Score());

        string before = Player.Screen();
        // The shuffle costs 10 (970 to 960) and the extra time costs 20 (960 to 940).
        Do("click item_shuffle", "wait 2");
        Assert.Equal(960, Coins());
        Assert.NotEqual(before, Player.Screen());

        int rest = ParseClock(Text("rest_time_text"));
        Do("click item_time", "wait 1");
        Assert.Equal(940, Coins());
        // The added minute is 60 seconds, less what the clock ran down during the wait, so 58 to
        // 60.
        Assert.InRange(ParseClock(Text("rest_time_text")) - rest, 58, 60);
    }

    [Fact]
    public void APropOpensTheShopWhenCoinsAreShort()
    {
        // With 5 coins the hint cannot be paid, so the shop opens and the coins stay at 5.
        StartAfterGuides(5);
        OpenToday();
        Do("click item_hint");
        Assert.Equal("Shop", Top());
        Assert.Equal(5, Coins());
    }

    static int ParseClock(string text)
    {
        string[] parts = text.Split(':');
        // Reads "m:ss" as seconds, so "2:05" gives 125. Text without a colon throws.
        return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
    }
}

public class DailyResultTests : DailyChallengeTest
{
    void PlayUntil(int target)
    {
        // Stops at the target or after 20 tries, whichever comes first. Twenty hints at 30 coins
        // cost 600, within the 1000 that StartAfterGuides gives. A hint with no letters skips the
        // drag.
        for (int tries = 0; Score() < target && tries < 20; tries++)
        {
            Do("wait 1", "click item_hint", "wait 1");
            List<MatrixLetter> word = HintedWord();
            if (word.Count > 0) DragLetters(word);
        }
    }

    [Fact]
    public void AWinPutsAStarOnTheDayAndTheThirdStarOpensTheFirstChest()
    {
        // Two stars are stored first, so this win brings the count to the third.
        GameData.GetInstance().SetInt("daily_challenge_stars_num", 2);
        StartAfterGuides();
        OpenToday();
        PlayUntil(150);
        int score = Score();
        // Two hundred seconds of frames let the round reach its end.
        Do("wait 200");
        Assert.Equal("DailyChallengeComplete", Top());
        Assert.Equal("WELL DONE!", Text("win"));
        Assert.Equal("" + score, Text("today_best_score"));
        Assert.Equal(score, DailyScoreUtil.GetMonthlyScore(Today));
        int coins = Coins();

        Do("click continue", "wait 6");
        Assert.Equal("DailyChallenge", Top());
        Assert.True(DailyScoreUtil.GetDailyChallengeResult(Today));
        // The calendar cell shows the day number from Today % 32 followed by a '*' for the won
        // day.
        Assert.Contains(Today % 32 + "*", Player.Screen());
        Assert.Equal(3, GameData.GetInstance().GetInt("daily_challenge_stars_num"));
        // The chest opened by the third star adds 20 coins.
        Assert.Equal(coins + 20, Coins());
        Assert.Equal("OPENED", Text("Text"));
    }

    [Fact]
    public void ALossKeepsTheBestScoreAndTryAgainReplaysTheDay()
    {
        // With no letters dragged, the round ends below target, and the stored 90 stays as today's
        // best and the month's total.
        DailyScoreUtil.SaveScore(Today, 90);
        StartAfterGuides();
        OpenToday();
        Do("wait 200");
        Assert.Equal("DailyChallengeComplete", Top());
        Assert.Equal("TARGET NOT REACHED", Text("lose"));
        Assert.Equal("90", Text("today_best_score"));
        Assert.Equal("90", Text("total_score"));

        Do("click try_again", "wait 5");
        Assert.Equal("DailyChallengeTargetScore", Top());
        Do("click btn_positive", "wait 200", "click leave", "wait 1");
        Assert.Equal("DailyChallenge", Top());
        // Leaving after a second lost round still records today as not won.
        Assert.False(DailyScoreUtil.GetDailyChallengeResult(Today));
    }
}

public class LetterMatrixRuleTests : DailyChallengeTest
{
    [Fact]
    public void AShuffleWorksOnALargerMatrixThanTheLastGame()
    {
        StartAfterGuides();
        GameData gameData = GameData.GetInstance();
        // Writing the day-hash list decides the layout: with Today at index 2 the matrix has 6
        // rows. After the entries change while this round runs, the replay started by try_again
        // has 7 rows.
        gameData.SetIntInArray("daily_challenge_day_hashes", 1, 2);
        gameData.SetIntInArray("daily_challenge_day_hashes", 2, Today);
        OpenToday();
        Assert.Equal(6, Matrix.m_Rows);
        Do("click item_shuffle", "wait 2");

        gameData.SetIntInArray("daily_challenge_day_hashes", 1, Today);
        gameData.SetIntInArray("daily_challenge_day_hashes", 2, 3);
        Do("wait 200", "click try_again", "wait 5", "click btn_positive", "wait 1");
        Assert.Equal(7, Matrix.m_Rows);
        string before = Player.Screen();
        Do("click item_shuffle", "wait 2");
        Assert.NotEqual(before, Player.Screen());
    }

    [Fact]
    public void OnlyWordsOfTheListAreAcceptedAndAHintMarksOne()
    {
        StartAfterGuides();
        OpenToday();
        Do("drag r0c0 r0c1 r0c2", "wait 2");
        HashSet<string> accepted = new HashSet<string>(Resources.Load<TextAsset>("matrix_words_large").text.Split('\n'));
        // Today's layout is taken to have "edx" at r0c0 to r0c2. It scores 48 only if the list
        // contains that word.
        Assert.Equal(accepted.Contains("edx") ? 48 : 0, Score());

        Do("click item_hint", "wait 1");
        List<MatrixLetter> word = HintedWord();
        Assert.Contains(Word(word), accepted);
        for (int i = 1; i < word.Count; i++)
        {
            // Consecutive hinted letters touch, diagonals included, and each letter after the
            // first carries the hint flag.
            Assert.True(Math.Abs(word[i].row - word[i - 1].row) <= 1 && Math.Abs(word[i].col - word[i - 1].col) <= 1);
            Assert.True(word[i].hint);
        }
    }

    [Fact]
    public void LettersAboveARemovedWordFallAndLandInPlace()
    {
        StartAfterGuides();
        OpenToday();
        LetterMatrix matrix = Matrix;
        Do("click item_hint", "wait 1");
        List<MatrixLetter> word = HintedWord();
        MatrixLetter lowest = word[0];
        // Row 0 is lowest, since y grows with row. "above" is the letter one row over the word's
        // lowest letter in the same column that is not part of the word.
        foreach (MatrixLetter l in word) if (l.row < lowest.row) lowest = l;
        MatrixLetter above = null;
        foreach (MatrixLetter l in matrix.GetComponentsInChildren<MatrixLetter>())
            if (l.col == lowest.col && l.row == lowest.row + 1 && !word.Contains(l)) above = l;
        DragLetters(word);
        Do("wait 2");

        int count = 0;
        foreach (MatrixLetter l in matrix.GetComponentsInChildren<MatrixLetter>())
        {
            // Letters at or beyond m_Rows lie outside the grid and are skipped.
            if (!l.gameObject.activeSelf || l.row >= matrix.m_Rows) continue;
            count++;
            Assert.Equal(MatrixLetterState.Normal, l.state);
            Assert.False(l.hint);
            // Each letter rests at its cell, centred on the columns. With 6 columns, col 0 has x =
            // -2.5 widths, and row 0 has y = 0.5 heights.
            Assert.Equal(new Vector2((l.col - (matrix.m_Cols - 1) / 2f) * matrix.m_LetterWidth, (l.row + 0.5f) * matrix.m_LetterHeight), l.position);
        }
        // The grid is full again after the word is removed, and the letter above has fallen to a
        // lower row.
        Assert.Equal(matrix.m_Rows * matrix.m_Cols, count);
        if (above != null) Assert.True(above.row < lowest.row + 1);
    }
}
