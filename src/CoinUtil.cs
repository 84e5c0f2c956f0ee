using UnityEngine;
using UnityEngine.UI;

public class CoinUtil
{
    /// <summary>
    /// Adds to the saved coins (never below 0 nor above the maximum) and shows them in coinText.
    /// </summary>
    public static bool AddCoin(int add, bool playSound, Text coinText)
    {
        GameData gameData = GameData.GetInstance();
        int coins = gameData.GetInt(KeyDef.GD_COINS);
        // A total below 0 or above the maximum saves nothing, plays no sound and returns false: 10
        // coins plus -20 is refused.
        if (coins + add < 0 || coins + add > KeyDef.GD_MAX_COINS)
        {
            return false;
        }
        gameData.SetInt(KeyDef.GD_COINS, coins + add);
        if (playSound)
        {
            GameMain.PlaySound("get_coin");
        }
        if (coinText != null)
        {
            coinText.text = string.Empty + (coins + add);
        }
        return true;
    }

    public static bool AddCoin(int add, Text coinText)
    {
        return AddCoin(add, true, coinText);
    }

    /// <summary>
    /// Shows the saved coins in the layer's "coin_text".
    /// </summary>
    public static void UpdateCoins(GameObject layer)
    {
        int coins = GameData.GetInstance().GetInt(KeyDef.GD_COINS);
        SceneUtil.SetText(SceneUtil.FindChild(layer, "coin_text"), string.Empty + coins);
    }

    public static void PlayAwingCoinAnim(GameObject from, GameObject coinIcon, GameObject awingCoinPrefab, int count,
        AwingCoinController.OnAwingCoinReach onReach)
    {
        PlayAwingCoinAnim(from, coinIcon, awingCoinPrefab, count, onReach, 0);
    }

    /// <summary>
    /// Flies count coins from one object to the coin icon; each arrival is reported with the entrance.
    /// </summary>
    public static void PlayAwingCoinAnim(GameObject from, GameObject coinIcon, GameObject awingCoinPrefab, int count,
        AwingCoinController.OnAwingCoinReach onReach, int entrance)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject coin = Object.Instantiate(awingCoinPrefab, from.transform.position, Quaternion.identity);
            AwingCoinController controller = coin.GetComponent<AwingCoinController>();
            // The coin was just placed at from's position, so its flight starts there.
            controller.setOrigin(coin.transform);
            controller.setTerminus(coinIcon.transform);
            // Flights take 25, 30, 35 ... frames, so the coins land one after another; the last
            // lands after 20 + 5*count frames. A count of 0 makes no coins.
            controller.initBezier(20 + (i + 1) * 5);
            controller.setCurrentLayer(entrance);
            controller.setFirstAwingCoin(i == 0);
            controller.setLastAwingCoin(i == count - 1);
            controller.setAwingCoinReachListener(onReach);
        }
    }
}
