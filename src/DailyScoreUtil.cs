/*
 * Keeps daily challenge results in GameData. Each day's best score and win flag live in two JSON
 * objects stored as strings, keyed by a prefix plus the day hash, while a separate value holds the
 * running total of daily bests for one month. A day hash packs a date as year<<9 | month<<5 | day,
 * and the helpers at the end unpack it by shifting. SaveScore and GetMonthlyScore both reset the
 * monthly total when the day's month differs from the stored one, then adjust or read it.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class DailyScoreUtil
{
    public const string PREFIX_KEY_DAILY_HIGHEST_SCORE = "daily_hightest_score_hash";
    public const string PREFIX_KEY_DAILY_CHALLENGE_SUCCESS = "daily_challenge_success_hash";

    public static void SaveScore(int dayHash, int score)
    {
        // Only the monthly update is called; the per-day best is written inside
        // UpdateMonthlyScore.
        UpdateMonthlyScore(dayHash, score);
    }

    public static void UpdateMonthlyScore(int dayHash, int score)
    {
        GameData gd = GameData.GetInstance();
        if (!IsCurrentMonth(dayHash))
        {
            MonthChange(DailyScoreUtil.GetMonthDayHash(dayHash));
        }
        int monthlyScore = gd.GetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0);
        // A new best replaces the old best in the total. With a total of 100, an old best of 40
        // and a score of 55, the total becomes 100 - 40 + 55 = 115 and 55 is stored. A lower score
        // changes nothing; an equal score rewrites the same values.
        if (IsDailyHighestScore(dayHash, score))
        {
            monthlyScore -= GetDailyHighestScore(dayHash);
            monthlyScore += score;
            SaveDailyHighestScore(dayHash, score);
            gd.SetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE,monthlyScore);
        }

    }

    

    public static void SaveDailyHighestScore(int dayHash, int score)
    {
        GameData gd = GameData.GetInstance();
        string jsonString = gd.GetString(KeyDef.GD_DAILY_CHALLENGE_HIGHEST_SCORE_JSONARRAY, "");
        JSONNode jsonNode;
        // An empty stored string means no scores yet, so a fresh JSON object is started.
        if (jsonString == "")
        {
            jsonNode = new JSONObject();
        }
        else
        {
            jsonNode = JSONNode.Parse(jsonString);
        }
        // Scores are stored as strings and read back through int casts in the getters below.
        jsonNode.Add(DailyScoreUtil.PREFIX_KEY_DAILY_HIGHEST_SCORE + dayHash, "" + score);
        gd.SetString(KeyDef.GD_DAILY_CHALLENGE_HIGHEST_SCORE_JSONARRAY, jsonNode.ToString());
    }

    public static bool IsDailyHighestScore(int dayHash, int score)
    {
        GameData gd = GameData.GetInstance();
        string jsonString = gd.GetString(KeyDef.GD_DAILY_CHALLENGE_HIGHEST_SCORE_JSONARRAY, "");
        if (jsonString == "")
        {
            // With nothing stored, any score counts as a new best.
            return true;
        }
        JSONNode jsonNode = JSONNode.Parse(jsonString);
        return (int)jsonNode[DailyScoreUtil.PREFIX_KEY_DAILY_HIGHEST_SCORE + dayHash] <= score;
    }

    public static int GetDailyHighestScore(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        string jsonString = gd.GetString(KeyDef.GD_DAILY_CHALLENGE_HIGHEST_SCORE_JSONARRAY, "");
        if (jsonString == "")
        {
            return 0;
        }
        JSONNode jsonNode = JSONNode.Parse(jsonString);
        return (int)jsonNode[DailyScoreUtil.PREFIX_KEY_DAILY_HIGHEST_SCORE + dayHash];
    }

    public static bool IsCurrentMonth(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        // Holds a month number from 1 to 12; -1 is the default when nothing has been saved, and it
        // never matches.
        int currentMonth = gd.GetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTH, -1);
        return currentMonth == DailyScoreUtil.GetMonthDayHash(dayHash);
    }

    public static void MonthChange(int newMonth)
    {
        GameData gd = GameData.GetInstance();
        gd.SetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTH,newMonth);
        // Only the monthly total is cleared; per-day bests and win flags stay in their JSON
        // objects.
        gd.SetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0);

    }

    public static int GetMonthlyScore(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        if (!IsCurrentMonth(dayHash))
        {
            MonthChange(DailyScoreUtil.GetMonthDayHash(dayHash));
        }
        return gd.GetInt(KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0);
    }

    public static void SetDailyChallengeResult(int dayHash, bool result)
    {
        GameData gd = GameData.GetInstance();
        string jsonString = gd.GetString(KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, "");
        JSONNode jsonNode;
        if (jsonString == "")
        {
            jsonNode = new JSONObject();
        }
        else
        {
            jsonNode = JSONNode.Parse(jsonString);
        }
        jsonNode.Add(DailyScoreUtil.PREFIX_KEY_DAILY_CHALLENGE_SUCCESS + dayHash, "" + result);
        gd.SetString(KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, jsonNode.ToString());
    }

    public static bool GetDailyChallengeResult(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        string jsonString = gd.GetString(KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, "");
        if (jsonString == "")
        {
            return false;
        }
        JSONNode jsonNode = JSONNode.Parse(jsonString);
        // Days with no entry count as not won.
        if (jsonNode[DailyScoreUtil.PREFIX_KEY_DAILY_CHALLENGE_SUCCESS+dayHash] == null)
        {
            return false;
        }
        // SetDailyChallengeResult stores the text of a bool, so bool.Parse reads it back.
        return bool.Parse((string)jsonNode[DailyScoreUtil.PREFIX_KEY_DAILY_CHALLENGE_SUCCESS + dayHash]);
    }

    /// <summary>
    /// Unpacking example with month 3 and day 15: hash = year*512 + 96 + 15. Shifting right by 9
    /// gives the year; removing year&lt;&lt;9 leaves 111; 111&gt;&gt;5 = 3 is the month; and 111 -
    /// 96 = 15 is the day.
    /// </summary>
    public static int GetYearDayHash(int dayHash)
    {
        return dayHash >> 9;
    }
    public static int GetMonthDayHash(int dayHash)
    {
        dayHash -= GetYearDayHash(dayHash) << 9 ;
        // Returns the month alone (1–12), without the year bits.
        return dayHash >> 5;
    }

    public static int GetDayDayHash(int dayHash)
    {
        dayHash -= GetYearDayHash(dayHash) << 9;
        dayHash -= GetMonthDayHash(dayHash) << 5;
        return dayHash;
    }

    public static int DateToDayHash(DateTime date)
    {
        // The day needs 5 bits (up to 31) and the month 4 bits (up to 12, in bits 5–8), so the
        // three fields do not overlap.
        return date.Year << 9 | date.Month  << 5 | date.Day ;
    }

}
