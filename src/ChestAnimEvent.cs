/*
 * Animation-event handlers for opening a reward chest. One swaps the pick-up text for the animated
 * congratulation text, and the other reveals the coin or discount reward stored in
 * LuckyConfig.mRewardBean.
 */
using UnityEngine;

public class ChestAnimEvent : MonoBehaviour {
	
	public GameObject m_RewardCoin;
	public GameObject m_RewardDiscount;
	public GameObject m_TextPickUp;
	public GameObject m_TextCongratulation;

	public void ShowCongratulationText(){
		m_TextPickUp.SetActive(false);
		m_TextCongratulation.SetActive(true);
		UIAnimationManager.StartAnimation("login_reward_word",m_TextCongratulation.transform);
	}

	public void AfterChestOpen () {
		RewardBean bean = LuckyConfig.mRewardBean;
		// A reward kind other than coin or discount matches no case, so nothing is revealed.
		switch (bean.mKind) {
		case RewardBean.KIND_COIN:
			m_RewardCoin.SetActive(true);
			SceneUtil.SetText(SceneUtil.FindChild(m_RewardCoin, "get_coin"), bean.mCoinCount + "");
			break;
		case RewardBean.KIND_DISCOUNT:
			m_RewardDiscount.SetActive(true);
			break;
		}

	}
}
