/*
 * Unit tests for word lookup in TrieTree, per-day and per-month score storage in DailyScoreUtil,
 * and AABox collision and motion. The score tests build day keys with DateToDayHash and pass them
 * to every other DailyScoreUtil call. The box tests place boxes by hand and check positions after
 * collision tests and time steps.
 */
using System;
using UnityEngine;
using Xunit;

public class TrieTreeTests
{
    [Fact]
    public void FindsDictionaryWordsOnly()
    {
        TrieTree tree = new TrieTree();
        tree.Insert("game");
        tree.Insert("gamer");
        tree.Insert("Cat");

        // Query matches only whole inserted words, case-sensitively, so prefixes, extensions and
        // other cases fail.
        Assert.True(tree.Query("game"));
        Assert.True(tree.Query("gamer"));
        Assert.False(tree.Query("gam"));
        Assert.False(tree.Query("games"));
        Assert.False(tree.Query("GAME"));
        Assert.False(tree.Query("cat"));
    }
}

public class DailyScoreUtilTests : GameTest
{
    [Fact]
    public void OnlyTheBestScoreOfADayCountsInTheMonth()
    {
        int day1 = DailyScoreUtil.DateToDayHash(new DateTime(2026, 12, 3));
        int day2 = DailyScoreUtil.DateToDayHash(new DateTime(2026, 12, 4));

        DailyScoreUtil.SaveScore(day1, 300);
        DailyScoreUtil.SaveScore(day1, 200);
        DailyScoreUtil.SaveScore(day2, 150);
        DailyScoreUtil.SaveScore(day1, 400);

        // Only a day's highest save counts: day one keeps 400, and the month is 400 + 150 = 550.
        Assert.Equal(400, DailyScoreUtil.GetDailyHighestScore(day1));
        Assert.Equal(550, DailyScoreUtil.GetMonthlyScore(day2));
    }

    [Fact]
    public void ANewMonthStartsAtZero()
    {
        int december = DailyScoreUtil.DateToDayHash(new DateTime(2026, 12, 30));
        int january = DailyScoreUtil.DateToDayHash(new DateTime(2027, 1, 2));
        DailyScoreUtil.SaveScore(december, 500);

        // A December score does not carry into January.
        Assert.Equal(0, DailyScoreUtil.GetMonthlyScore(january));
        DailyScoreUtil.SaveScore(january, 120);
        Assert.Equal(120, DailyScoreUtil.GetMonthlyScore(january));
    }

    [Fact]
    public void ChallengeResultIsKeptPerDay()
    {
        int day = DailyScoreUtil.DateToDayHash(new DateTime(2026, 12, 8));
        Assert.False(DailyScoreUtil.GetDailyChallengeResult(day));
        DailyScoreUtil.SetDailyChallengeResult(day, true);
        Assert.True(DailyScoreUtil.GetDailyChallengeResult(day));
        Assert.False(DailyScoreUtil.GetDailyChallengeResult(day + 1));
        // The day key still yields its month, 12, and its day of the month, 8.
        Assert.Equal(12, DailyScoreUtil.GetMonthDayHash(day));
        Assert.Equal(8, DailyScoreUtil.GetDayDayHash(day));
    }
}

public class AABoxTests : GameTest
{
    /// <summary>
    /// Builds a square box with a RectTransform; an inverse mass of 0 keeps a box fixed, as the
    /// ground here.
    /// </summary>
    static AABox Box(float x, float y, int size, float invMass)
    {
        GameObject go = new GameObject("box", typeof(RectTransform));
        AABox box = go.AddComponent<AABox>();
        box.m_Width = box.m_Height = size;
        box.m_InvMass = invMass;
        box.position = new Vector2(x, y);
        return box;
    }

    [Fact]
    public void OverlappingBoxesArePushedApartAlongTheSmallerOverlap()
    {
        AABox falling = Box(0, 150, 160, 1f);
        AABox ground = Box(0, 0, 160, 0f);

        // Boxes 160 wide at y 150 and y 0 overlap by 10 vertically and 160 horizontally, so the
        // falling box is pushed up 10 to 160. The ground stays put, and once they are touching the
        // next test finds no overlap.
        Assert.True(falling.CollisionTest(ground));
        Assert.Equal(new Vector2(0, 160), falling.position);
        Assert.Equal(new Vector2(0, 0), ground.position);
        Assert.False(falling.CollisionTest(ground));
    }

    [Fact]
    public void AFallingBoxAcceleratesAndStopsOnTheGround()
    {
        AABox box = Box(0, 400, 160, 1f);
        AABox ground = Box(0, -80, 160, 0f);
        box.acceleration = new Vector2(0, -100);

        box.UpdatePosition(0.16f);
        float firstStep = 400 - box.position.y;
        box.UpdatePosition(0.16f);
        // The second step covers more distance than the first, showing the velocity grows under
        // the acceleration.
        Assert.True(400 - firstStep - box.position.y > firstStep);

        // Capped at 200 steps so that a box which never stops cannot loop forever.
        for (int i = 0; i < 200 && !box.IsStopped(); i++)
        {
            box.UpdatePosition(0.16f);
            box.CollisionTest(ground);
        }
        // Two 160-high boxes at rest have centres 160 apart, so with the ground at -80 the box
        // settles near 80.
        Assert.True(box.position.y >= 79.9f && box.position.y < 81f);
    }
}
