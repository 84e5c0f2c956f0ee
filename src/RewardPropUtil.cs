/*
 * Draws a random prop reward by splitting a roll of 1 to 99 into weighted ranges, with separate
 * ranges for when time has already been used.
 */
using UnityEngine;

public class RewardPropUtil : MonoBehaviour
{
    //每日挑战，道具抽奖概率
    public static int PROP_REWARD_RATE_TIME = 30;
    public static int PROP_REWARD_RATE_SHUFFLE = 20;
    public static int PROP_REWARD_RATE_HINT = 50;
    //围城通关，去时间道具抽奖概率
    public static int PROP_WITHOUT_TIME_REWARD_RATE_SHUFFLE = 40;
    public static int PROP_WITHOUT_TIME_REWARD_RATE_HINT = 60;
    public enum REWARD_PROP
    {
        PropTime = 0,
        PropShuffle,
        PropHint
    }
    public static REWARD_PROP GetRewardRandom(bool timeUsed)
    {
        // The int overload excludes the upper bound, so the roll is 1 to 99.
        int randomValue = UnityEngine.Random.Range(1, 100);
        UnityEngine.Debug.Log("抽奖randomValue = " + randomValue);
        if (!timeUsed)
        {
            // With the default values: 1 to 30 gives Time, 31 to 50 gives Shuffle, and 51 to 99
            // gives Hint.
            return randomValue <= PROP_REWARD_RATE_TIME ? REWARD_PROP.PropTime : (randomValue <= PROP_REWARD_RATE_HINT ? REWARD_PROP.PropShuffle : REWARD_PROP.PropHint);
        }
        else
        {
            // With the default values: 1 to 60 gives Shuffle and 61 to 99 gives Hint; Time is
            // never returned here.
            return randomValue <= PROP_WITHOUT_TIME_REWARD_RATE_HINT ? REWARD_PROP.PropShuffle : REWARD_PROP.PropHint;
        }
    }
}
