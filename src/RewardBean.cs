/*
 * Picks a login chest reward by weighted random draw. GetLuckyReward refills the static reward
 * list for the chest index, stores cumulative weights in each RewardBean's mRightPercent and picks
 * the first bean whose bound reaches a random number; the picked bean is kept in mRewardBean and
 * returned by every later call regardless of chest index.
 */
using UnityEngine;
using System.Collections.Generic;

public class LuckyConfig
{

	public const int CHEST_SIGN_IN_3 = 0;
	public const int CHEST_SIGN_IN_7 = 1;

	public static List<RewardBean> sRewards = new List<RewardBean>();
	public static int sSumPercent = 0;
	
	public static RewardBean mRewardBean;

    public static RewardBean GetLuckyReward(int chestIndex)
    {
        SetRewardsList(chestIndex);

		if (mRewardBean != null)
		{
			return mRewardBean;
		}

		sSumPercent = 0;

		for (int i = 0; i < sRewards.Count; i++)
		{
			sSumPercent = sRewards[i].mPercent + sSumPercent;
			sRewards[i].mRightPercent = sSumPercent;
		}
		
		// Example with weights 33, 33, 33: bounds are 33, 66, 99 and the draw is 0 to 98, so 0–33
		// picks the first, 34–66 the second and 67–98 the third.
		int percent = Random.Range(0, sSumPercent);

		for (int i = 0; i < sRewards.Count; i++)
		{
			if (percent <= sRewards[i].mRightPercent)
			{
				mRewardBean = sRewards[i];
				return mRewardBean;
			}
		}
		
		// With an empty list this index throws.
		mRewardBean = sRewards[0];
		return mRewardBean;
	}

    private static void SetRewardsList(int chestIndex)
    {
        // Any other index leaves the list as it was.
        switch (chestIndex)
        {
            case LuckyConfig.CHEST_SIGN_IN_3:

                sRewards.Clear();
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_COIN, 33, 50, 0));
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_COIN, 33, 60, 0));
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_DISCOUNT, 33, 0, 5));

                break;
            case LuckyConfig.CHEST_SIGN_IN_7:

                sRewards.Clear();
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_COIN, 33, 100, 0));
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_COIN, 33, 120, 0));
                sRewards.Add(RewardBean.Create("", RewardBean.KIND_DISCOUNT, 33, 0, 5));

                break;
        }
    }
}

/// <summary>
/// Data for one reward: mKind chooses coin or discount, mPercent is the draw weight and
/// mRightPercent is filled in by GetLuckyReward.
/// </summary>
public class RewardBean
{	
	public const int KIND_COIN = 0;
	
	public const int KIND_DISCOUNT = 1;

	public string mName;

	public int mCoinCount;
	
	public int mDiscount;
	
	public int mPercent;
	
	public int mKind;
	
	public int mRightPercent;

	public static RewardBean Create(string name, int kind, int percent, int coinCount, int discount)
	{
		RewardBean bean = new RewardBean();
		bean.mName = name;
		bean.mKind = kind;
		bean.mPercent = percent;
		bean.mCoinCount = coinCount;
		bean.mDiscount = discount;
		return bean;
	}
}
