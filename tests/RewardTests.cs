/*
 * Tests for the sign-in, redeem-code, privacy and theme features, run by driving the game through
 * scripted UI commands. Each test seeds persisted GameData values and starts at a level, then
 * issues clicks, typing and waits through Do. It asserts on the topmost dialog, the coin balance
 * and on-screen text. A Restart partway through checks which state survives a new session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SignInTests : CrosswordTest
{
    /// <summary>
    /// Sets the stored day count before the first start, then clears the last reward time between
    /// that start and Restart, so the restarted session finds no reward already taken today and
    /// opens the sign-in dialog.
    /// </summary>
    void StartSignIn(int signInCount)
    {
        GameData gameData = GameData.GetInstance();
        gameData.SetInt("sign_in_count", signInCount);
        StartAtLevel(0);
        gameData.SetString("last_sign_in_reward_time", string.Empty);
        Restart();
    }

    [Fact]
    public void TheFirstHomeOfADayPaysTheDaysCoinsOnce()
    {
        StartSignIn(0);
        Assert.Equal("SignInDialog", Top());
        Do("click btn_ok", "wait 3");
        Assert.Equal("Home", Top());
        // Coins begin at 125 in these tests, so the first day pays 15: 125 + 15 = 140.
        Assert.Equal(140, Coins());
        Assert.Equal("140", Text("coin_text"));
        Assert.Equal(1, GameData.GetInstance().GetInt("sign_in_count"));

        // A second session on the same day must go straight to Home, proving the day's coins are
        // paid only once.
        Restart();
        Assert.Equal("Home", Top());
    }

    [Fact]
    public void TheThirdDayOpensTheChestLotteryAndTheSeventhStartsTheWeekAgain()
    {
        // A stored count of 2 becomes 3 once the dialog is confirmed, and that third day opens the
        // chest lottery instead of paying coins straight away.
        StartSignIn(2);
        Do("click btn_ok", "wait 1");
        Assert.Equal("LoginRewardDialog", Top());
        Assert.Equal(3, GameData.GetInstance().GetInt("sign_in_count"));
        Do("click chest_close_3", "wait 2");
        Assert.Equal("CONGRATULATIONS!", Text("text_congratulation"));
        // The reward the chest drew is held in LuckyConfig.mRewardBean, so the test branches on
        // whichever kind came out.
        RewardBean reward = LuckyConfig.mRewardBean;
        if (reward.mKind == RewardBean.KIND_COIN)
        {
            Assert.Equal("" + reward.mCoinCount, Text("get_coin"));
            Do("click collect_coin", "wait 3");
            // The balance is the starting 125 plus the chest's coins only, so the third day itself
            // adds no other coins.
            Assert.Equal(125 + reward.mCoinCount, Coins());
        }
        else
        {
            Do("click collect_discount");
            Assert.True(GameData.GetInstance().GetBool("has_discount"));
            Do("click play_", "wait 1");
            // With the discount held, a hint costs 25 in the crossword.
            Assert.Equal("25", Text("hint_price_text"));
        }

        // A count of 6 wraps to 0 once confirmed, so the seventh day restarts the week while still
        // showing the reward dialog.
        GameData.GetInstance().SetInt("sign_in_count", 6);
        GameData.GetInstance().SetString("last_sign_in_reward_time", string.Empty);
        Restart();
        Do("click btn_ok", "wait 1");
        Assert.Equal("LoginRewardDialog", Top());
        Assert.Equal(0, GameData.GetInstance().GetInt("sign_in_count"));
    }

    [Fact]
    public void TheLotteryDrawsOnlyTheChestsRewards()
    {
        Dictionary<int, HashSet<string>> seen = new Dictionary<int, HashSet<string>>();
        foreach (int chest in new[] { LuckyConfig.CHEST_SIGN_IN_3, LuckyConfig.CHEST_SIGN_IN_7 })
        {
            seen[chest] = new HashSet<string>();
            for (int i = 0; i < 300; i++)
            {
                // The stored reward is reset before each draw so that every call starts without
                // one.
                LuckyConfig.mRewardBean = null;
                RewardBean reward = LuckyConfig.GetLuckyReward(chest);
                // Each result is keyed as kind and coin count, for example "0:50".
                seen[chest].Add(reward.mKind + ":" + reward.mCoinCount);
            }
        }
        // The day-three chest gives 50 or 60 coins or the kind-1 reward with no coins; the
        // day-seven chest gives 100 or 120 coins or that same reward. 300 draws per chest are
        // relied on to hit every outcome.
        Assert.Equal(new HashSet<string> { "0:50", "0:60", "1:0" }, seen[LuckyConfig.CHEST_SIGN_IN_3]);
        Assert.Equal(new HashSet<string> { "0:100", "0:120", "1:0" }, seen[LuckyConfig.CHEST_SIGN_IN_7]);
    }
}

public class RedeemTests : CrosswordTest
{
    [Fact]
    public void AGoodCodeClosesTheDialogsAndTheCrosswordPaysIt()
    {
        StartAtLevel(2);
        Do("click play_", "wait 2", "click pause", "click support");
        Assert.Equal("SupportDialog", Top());
        Do("click ok");
        Assert.Equal("Code is wrong, please try again.", Text("msg_text"));
        // An empty code and a 31-character code are both rejected, and the dialog stays open.
        Do("type input_code " + new string('A', 31), "click ok");
        Assert.Equal("Code is wrong, please try again.", Text("msg_text"));
        Assert.Equal("SupportDialog", Top());

        // WORDCOIN100 opens the confirm dialog, and confirming closes both dialogs and pays 100:
        // 125 + 100 = 225.
        Do("type input_code WORDCOIN100", "click ok", "wait 1");
        Assert.Equal("RedeemCoinDialog", Top());
        Do("click btn_positive", "wait 3");
        Assert.Equal("Crossword", Top());
        Assert.Equal(225, Coins());
        Assert.Equal("225", Text("coin_text"));
    }

    [Fact]
    public void RefusedCodesShowTheServersReason()
    {
        StartAtLevel(2);
        Do("click setting", "click support");
        Assert.Equal("Code is expired.", Redeem("SPRING2020"));
        Assert.Equal("Code has been used.", Redeem("USEDCODE"));
        Assert.Equal("Code is wrong, please try again.", Redeem("NOSUCHCODE"));
        // The server's reply is sent straight to the dialog, reaching the connection-failure text
        // without a network call. SupportMain.sAddCoin staying 0 shows no coins were queued.
        GameObject.Find("SupportDialog").SendMessage("OnRedeemCodeChecked", "{\"what\":4113,\"arg1\":0,\"arg2\":0,\"extra\":\"TIMEOUT\"}");
        Assert.Equal("Connection fail, please try again later.", Text("msg_text"));
        Assert.Equal(0, SupportMain.sAddCoin);
    }

    [Fact]
    public void ACodeRedeemedFromHomeIsPaidOnHomeAndOnlyOnce()
    {
        StartAtLevel(2);
        Do("click setting", "click support", "type input_code WORDCOIN3", "click ok", "wait 1");
        Assert.Equal("RedeemCoinDialog", Top());
        Do("click btn_positive");
        Assert.Equal("Home", Top());
        // Redeemed from Home, WORDCOIN3 pays on Home at once: 125 + 3 = 128.
        Assert.Equal(128, Coins());
        Assert.Equal("128", Text("coin_text"));

        Restart();
        Do("click setting", "click support");
        // After a restart the same code is refused as used.
        Assert.Equal("Code has been used.", Redeem("WORDCOIN3"));
    }

    /// <summary>
    /// Types a code, submits it and asserts the dialog stayed open, returning the message the code
    /// produced.
    /// </summary>
    string Redeem(string code)
    {
        Do("type input_code " + code, "click ok", "wait 1");
        Assert.Equal("SupportDialog", Top());
        return Text("msg_text");
    }
}

public class PrivacyTests : CrosswordTest
{
    [Fact]
    public void WithdrawingConsentIsStoredAndToldToTheHost()
    {
        StartAtLevel(0);
        Do("click setting");
        // The permission entry stays hidden until gdpr_setting_switch_active is set.
        Assert.DoesNotContain("permission", Player.Screen());
        Do("click close");
        GameData.GetInstance().SetBool("gdpr_setting_switch_active", true);
        Do("click setting", "click permission");
        Assert.Equal("GdprCancelAuthorizeDialog", Top());
        Do("click btn_positive");
        Assert.True(GameData.GetInstance().GetBool("permission_open"));
        // Confirming stores permission_open and sends the host a message containing what 4010.
        Assert.Contains(AndroidHost.GameHost.received, m => m.Contains("\"what\":4010"));

        // After a restart the settings screen shows the off state only.
        Restart();
        Do("click setting");
        Assert.Contains("permission_off", Player.Screen());
        Assert.DoesNotContain("permission_on", Player.Screen());
    }
}

public class ThemeTests : CrosswordTest
{
    /// <summary>
    /// Reads the sprite name of the theme_bg child under the named layer of the game.
    /// </summary>
    static string Background(GameMain gameMain, string layer)
    {
        return SceneUtil.FindChild(gameMain.GetLayer(layer).gameObject, "theme_bg").GetComponent<UnityEngine.UI.Image>().sprite.name;
    }

    [Fact]
    public void ChoosingAThemeChangesTheBackgroundsAndIsRemembered()
    {
        // The second argument gives 400 coins here, enough for the 300-coin theme: 400 - 300 = 100
        // after buying theme 3.
        StartAtLevel(8, 400);
        Do("click play_", "wait 2", "click menu", "click theme");
        Assert.Equal("ThemeShop", Top());
        Assert.Equal("SELECTED", StateOf(0));
        Assert.Equal("OWNED", StateOf(1));
        Assert.Equal("300 COINS", StateOf(3));

        Do("click theme_1");
        Assert.Equal("SELECTED", StateOf(1));
        Assert.Equal("b1", Background(mGameMain, "Crossword"));
        Do("click theme_3");
        Assert.Equal(100, Coins());
        Assert.Equal("SELECTED", StateOf(3));
        Assert.Equal("OWNED", StateOf(1));
        // With 100 coins the unbought theme 5 cannot be paid for, so the Shop opens and the
        // balance is unchanged.
        Do("click theme_5");
        Assert.Equal("Shop", Top());
        Assert.Equal(100, Coins());

        Restart();
        Do("click play_", "wait 2");
        // The chosen theme's background is still used after a restart.
        Assert.Equal("b3", Background(mGameMain, "Crossword"));
    }

    [Fact]
    public void AThemeReachingItsLevelIsMarkedNewOnce()
    {
        StartAtLevel(4);
        Do("click play_", "wait 2");
        Play("stop"); Play("spot"); Play("pots");
        Do("wait 8");
        // Finishing level 4 marks theme 1 as newly unlocked.
        Assert.Equal(ThemeItem.STATE_NEW_UNLOCK, GameData.GetInstance().GetInt("gd_theme_state_1"));
        Do("click next", "wait 2", "click menu", "click theme");
        Assert.Equal("NEW", StateOf(1));
        // Reopening the shop shows OWNED, so NEW appears only on the first visit.
        Do("click back", "click menu", "click theme");
        Assert.Equal("OWNED", StateOf(1));
    }

    string StateOf(int id)
    {
        return SceneUtil.FindChild(GameObject.Find("theme_" + id), "state_text").GetComponent<UnityEngine.UI.Text>().text;
    }
}
