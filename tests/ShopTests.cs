using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : CrosswordTest
{
    [Fact]
    public void TheStoreDoesNotPayUnlessATestMakesItPay()
    {
        StartAtLevel(0);
        Do("click shop_");
        Assert.Equal("125", Text("coin_text"));
        Do("click button_3");
        // Without PayNextPurchase a click leaves coins at 125.
        Assert.Equal(125, Coins());

        StandInStore.PayNextPurchase();
        Do("click button_0");
        // The starter pack pays 600 (125 + 600 = 725) and turns on remove_ads.
        Assert.Equal(725, Coins());
        Assert.Equal("725", Text("coin_text"));
        Assert.True(GameData.GetInstance().GetBool("remove_ads"));
        Assert.Equal("PURCHASED", Text("starter_pack_purchased"));
        Do("click close");
        Assert.Equal("725", Text("coin_text"));
    }

    [Fact]
    public void ClosingTheShopOffersAVideoThatPaysCoins()
    {
        StartAtLevel(0);
        Do("click shop_", "click close");
        Assert.Equal("WatchVideoDialog", Top());
        Do("click btn_positive", "wait 0.5");
        // The video pays 25: 125 + 25 = 150.
        Assert.Equal(150, Coins());
        Assert.Equal("150", Text("coin_text"));
    }

    [Fact]
    public void GrowthGiftsShowInTheShopWhileTheirTimeLasts()
    {
        GameData gameData = GameData.GetInstance();
        // Growth gift 1 started an hour ago and gift 2 started 49 hours ago.
        gameData.SetLong("growth_gift_lv1_start_time", TimeUtil.GetCurrentTimeStamp() - 3600000L);
        gameData.SetLong("growth_gift_lv2_start_time", TimeUtil.GetCurrentTimeStamp() - 49 * 3600000L);
        StartAtLevel(30);
        Do("wait 1", "click shop_", "wait 1");
        Assert.Equal("GROWTH GIFT 1", Text("title"));
        // Gift 1 shows one day and 22 or 23 hours left, and gift 2 is no longer shown.
        Assert.Matches("^1D 2[23]H$", Text("lv1_time_text"));
        Assert.DoesNotContain("GROWTH GIFT 2", Player.Screen());
    }
}

public class AwingChestTests : CrosswordTest
{
    [Fact]
    public void TheChestGivesAFreeHintForAVideoOncePerLevel()
    {
        StartAtLevel(3);
        // No chest is shown after 20 seconds, but one is by 32.
        Do("click play_", "wait 20");
        Assert.DoesNotContain("AwingChest(Clone)", Player.Screen());
        Do("wait 12", "click AwingChest(Clone)");
        Assert.Equal("AwingChestDialog", Top());
        Do("click btn_positive", "wait 1");
        Assert.Equal(125, Coins());
        // Splitting on d, e, n and s gives one more piece than those letters occur, so exactly one
        // appears in the grid after the free hint. The coins stay at 125, since the video paid for
        // it.
        Assert.Equal(1, Grid().Split('d', 'e', 'n', 's').Length - 1);
        Assert.DoesNotContain("AwingChest(Clone)", Player.Screen());

        // After leaving and replaying the level the chest does not come back, even after 65
        // seconds.
        Do("click menu", "click home", "click play_", "wait 65");
        Assert.DoesNotContain("AwingChest(Clone)", Player.Screen());
    }
}

public class GiftOfferTests : CrosswordTest
{
    [Fact]
    public void TheLocalConfigsBundleIsFetchedAndItsOfferGoesToTheStore()
    {
        StartAtLevel(2);
        GameData.GetInstance().SetString("last_promotional_gift_last_buy_name", string.Empty);
        Assert.True(WaitFor(PromotionalGift.IsReady));
        Assert.StartsWith("OFFER ENDS IN:", PromotionalGift.getInstance().LoadPromotionalGiftDialogPrefab().transform.Find("timer").GetComponent<UnityEngine.UI.Text>().text);
        Do("click play_", "wait 2");
        Assert.Matches("^[0-9]+D [0-9]+H$", Text("time_text"));
        Do("click gift_entrance(Clone)");
        Assert.Equal("gift_dialog", Top());
        Do("click button_promotional_gift");
        Assert.Equal(125, Coins());

        StandInStore.PayNextPurchase();
        Do("click button_promotional_gift", "wait 1");
        // Once paid, the offer adds 800 coins (125 + 800 = 925), and after that it is marked as
        // bought and stops showing.
        Assert.Equal(925, Coins());
        Assert.True(PromotionalGift.IsBuyed());
        Assert.False(PromotionalGift.CanShow());
    }

    [Fact]
    public void TheOfferClosedInACrosswordAfterHomeHadOpenedItLeavesTheCrosswordOn()
    {
        StartAtLevel(7);
        GameData gameData = GameData.GetInstance();
        gameData.SetString("last_promotional_gift_last_buy_name", string.Empty);
        Assert.True(WaitFor(PromotionalGift.IsReady));
        Do("click play_", "wait 2");
        // The finished-level count is set so that returning Home opens the gift dialog.
        LevelManager.sLevelFinished = 8;
        Do("click menu", "click home", "wait 1");
        Assert.Equal("gift_dialog", Top());
        gameData.SetString("last_sign_in_reward_time", "2000-01-01");
        // Closing the offer opened from the crossword's entrance returns to Crossword, not Home.
        Do("back", "wait 1", "click play_", "wait 2", "click gift_entrance(Clone)", "click btn_close", "wait 1");
        Assert.Equal("Crossword", Top());
    }

    [Fact]
    public void AWrongMd5OrAFailedDownloadLeavesTheOfferHidden()
    {
        // The folder is restored in finally so later tests fetch from the usual location.
        string cdn = WWW.cdnFolder;
        try
        {
            WWW.cdnFolder = Path.Combine(mDataPath, "cdn");
            Directory.CreateDirectory(Path.Combine(WWW.cdnFolder, "gift"));
            // A bundle whose contents fail the MD5 check leaves the gift not ready.
            File.WriteAllText(Path.Combine(WWW.cdnFolder, "gift", "gift_pack_1"), "gift_entrance=PromotionalGift/gift_entrance\n");
            StartAtLevel(2);
            Assert.False(WaitFor(PromotionalGift.IsReady, 1500));

            // With the file deleted the download fails, and the crossword shows no entrance.
            File.Delete(Path.Combine(WWW.cdnFolder, "gift", "gift_pack_1"));
            Restart();
            Assert.False(WaitFor(PromotionalGift.IsReady, 1500));
            Do("click play_", "wait 2");
            Assert.DoesNotContain("gift_entrance(Clone)", Player.Screen());
        }
        finally
        {
            WWW.cdnFolder = cdn;
        }
    }
}
