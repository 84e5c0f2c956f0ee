/*
 * Home screen layer. It routes clicks by GameObject name to play, shop, gift, daily challenge and
 * settings, and it shows a quit confirmation on back. It keeps the coin label in step with
 * finished reward videos, user purchases and redeems. Ad and purchase listeners are registered in
 * Awake and removed in OnDestroy. Each OnShow refreshes coins and wires the gift entrance
 * callbacks. When the promotional gift dialog closes or is skipped, the daily sign-in dialog is
 * offered once if today's reward is still unclaimed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeMain : LayerMain {

	/// <summary>
	/// Static, so it is shared by every HomeMain and stays set once the sign-in dialog has been
	/// shown.
	/// </summary>
	public static bool mHasShowLoginRewardDialog = false;
	
	public GameObject m_GiftEntrance;
	public GameObject m_AwingCoin;
	private int mExitDialogContentClickCount;

	public HomeMain () : base()
	{
	}

	public override void Awake()
	{
		base.Awake();

		// These are paired with the removals in OnDestroy, so callbacks stop once this layer is
		// destroyed.
		AdManager.AddADUpdateListener(OnADUpdate);
		BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
	}
	
	public override void OnClick(GameObject go)
	{
		if (!CanClick()) return;
		
		// Set before the switch, so any accepted click sets it, even one on an object whose name
		// matches no case.
		AdManager.isEnterGame = true;
		
		switch (go.name)
		{
		case "play_":
		{
			m_GameMain.PlayNextLevel();
			break;
		}
		case "shop_":
		case "coin_add":
		{
			AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "1");
			PushLayer("Shop");
			break;
		}
		// Unity appends "(Clone)" to instantiated objects, so the gift entrance is matched by that
		// full name.
		case "gift_entrance(Clone)":
		{
			GiftUtil.getInstance().ShowPromotionalGiftDialog();
			break;
		}
		case "daily_challenge_":
		{
			int levelFinished = LevelManager.sLevelFinished;
			// Below the minimum finished level the click does nothing; OnShow shows the "unlock"
			// marker in that case.
			if(levelFinished >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL)
			{
				PushLayer("DailyChallenge");
				AppUtils.Upload101("word_daily_enter", string.Empty, string.Empty, 1, true);
			}
			break;
		}
		case "setting":
		{
			PushLayer("Settings");
			break;
		}
		}
	}
	
	public override void OnBackPressed()
	{
		var dialog = GeneralDialog.ShowGeneralDialog("QuitGameDialog", m_GameMain);
		// The negative button leaves the game, through a quit ad when one can be shown; the
		// positive button only closes the dialog.
		dialog.listener = delegate(Dialog dialog2, GameObject go)
		{
			switch (go.name)
			{
			case "btn_negative":
			{
				if (AdManager.canShowQuitGameFullScreen())
				{
					AdManager.ShowFullScreenAd(AdManager.FULL_SCREEN_QUIT_GAME);
				}
				else
				{
					Application.Quit();
				}
				break;
			}
			case "btn_positive":
			{
				dialog2.Dismiss();
				break;
			}
			}
		};


		if (AppUtils.IsGoldenFingerEnabled())
		{
			GameObject golden_finger_click_rect = SceneUtil.FindChild(dialog.gameObject, "golden_finger_click_rect");

			// The counter is reset each time the dialog opens, and the check is == 3, so only the
			// third tap in one showing acts.
			mExitDialogContentClickCount = 0;
			SceneUtil.AttachNguiButton(golden_finger_click_rect, delegate(GameObject go) {
				if ((++mExitDialogContentClickCount) == 3)
				{
					Debug.Log("mExitDialogContentClickCount = " + mExitDialogContentClickCount);
					GameObject.Find("/Canvas/Layers/QuitGameDialog").GetComponent<GeneralDialog>().Dismiss();
					AppUtils.SendHostMessage(4102, 0, 0);
				}
			});

		}
	}

	public override void OnShow ()
	{
		GameMain.PlayBgm("home_bgm");

		GameData gameData = GameData.GetInstance();	
		int coin = gameData.GetInt("coins");
		SceneUtil.SetText(SceneUtil.FindChild(this.gameObject, "coin_text"), "" + coin);
		m_GiftEntrance.GetComponent<GiftEntranceController>().OnShow();
		// Listeners are added on every OnShow; the static flag in both handlers keeps the sign-in
		// dialog to a single showing.
		m_GiftEntrance.GetComponent<GiftEntranceController>().AddPromotionalDialogCloseListener(OnPromotionalGiftDialogClose);
		m_GiftEntrance.GetComponent<GiftEntranceController>().AddOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow);
		int level = LevelManager.sLevelFinished;
		SceneUtil.FindChild(gameObject, "unlock").SetActive(level < KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL);
	}
	
	private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
	{
		// Only a finished reward video refreshes coins; banner state and size are ignored.
		if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH)
		{
			UpdateCoins();
		}
	}
	
	public override void OnTranslucentShow()
	{
		SupportMain.CheckRedeem(m_GameMain, OnRedeem);
	}

	private void OnRedeem(string type, int value)
	{
		switch (type)
		{
		case SupportMain.REDEEM_TYPE_COIN:
			CoinUtil.AddCoin(value, null);
			UpdateCoins();
			break;
		}
	}
	
	public void UpdateCoins()
	{
		GameData gameData = GameData.GetInstance();
		int coin = gameData.GetInt("coins");
		SceneUtil.SetText(SceneUtil.FindChild(this.gameObject, "coin_text"), "" + coin);
	}
	
	private void OnPurchaseUpdate(bool removeAd, int addCoin, int shopIndex, bool buyByUser)
	{
		// The coin label refreshes only when the user bought something that adds coins.
		if (buyByUser && addCoin > 0) {
			UpdateCoins();
		}
		if (shopIndex == BillingManager.PROMOTIONAL_GIFT_INDEX) {
			GiftEntranceController giftEntranceController = m_GiftEntrance.GetComponent<GiftEntranceController>();
			if (giftEntranceController != null) {
				giftEntranceController.HidePromotionalGiftDialog();
			}
		}
		
		// Shop indices 8 through 10 inclusive close the growth gift dialog.
		if (shopIndex <= 10 && shopIndex >= 8) {
			GiftEntranceController giftEntranceController = m_GiftEntrance.GetComponent<GiftEntranceController>();
			if (giftEntranceController != null) {
				giftEntranceController.HideGrowthGiftDialog();
			}
		}
		
	}
	
	void OnDestroy ()
	{
		AdManager.RemoveADUpdateListener(OnADUpdate);
		BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
	}
	
	private void OnPromotionalGiftDialogClose() {
		// All three must hold: the reward is unclaimed today, the dialog has not been shown, and
		// this layer is active.
		if(!CheckGetLoginReward()&&!mHasShowLoginRewardDialog&&gameObject.activeSelf){
			mHasShowLoginRewardDialog = true;
			SignInDialog.ShowLoginRewardDialog (m_GameMain, UpdateCoins);
		}
	}
	
	private void OnPromotionalGiftDialogNotShow() {
		if(!CheckGetLoginReward()&&!mHasShowLoginRewardDialog&&gameObject.activeSelf){
			mHasShowLoginRewardDialog = true;
			SignInDialog.ShowLoginRewardDialog (m_GameMain, UpdateCoins);
		}
	}
	
	private bool CheckGetLoginReward () {
		// Once the dialog has been shown, the reward counts as claimed without reading storage.
		if(mHasShowLoginRewardDialog){
			return true;
		}
		bool getIt = false;
		GameData gameData = GameData.GetInstance ();
		int year = System.DateTime.Now.Year;
		int month = System.DateTime.Now.Month;
		int day = System.DateTime.Now.Day;
		string lastSignDay = gameData.GetString ("last_sign_in_reward_time");
		// Zero-padded month and day (month 3, day 7 give "-03-07") keep string order in line with
		// date order. A stored date equal to or later than today means claimed, and a null stored
		// value sorts before any string, so it means unclaimed.
		string thisDay = string.Format ("{0:D}-{1:D2}-{2:D2}", year, month, day);
		getIt = string.Compare (lastSignDay, thisDay) >= 0;
		return getIt;
	}
	
	public override bool HandleMessage(Message msg)
	{

		switch (msg.what) {
		// This message opens a guide dialog masked around "daily_challenge" and returns true; any
		// other message returns false so the caller can keep looking.
		case 20010:
			GeneralDialog dialog = GeneralDialog.ShowGeneralDialog ("GuideDailyChallenge2", m_GameMain);
			dialog.listener = OnDailyChallengeGuide;
			GameObject daily_challenge = SceneUtil.FindChild (this.gameObject, "daily_challenge");
			RectTransform daily_challenge_rt = daily_challenge.GetComponent<RectTransform> ();
			#pragma warning disable CS0618
			// CS0618 is the obsolete-member warning, silenced only around this call.
			dialog.AddMaskAround (daily_challenge_rt, Vector2.zero, null);
			#pragma warning restore CS0618
			break;
	
		default:
			return false;
		}
		return true;
	}
		
	private void OnDailyChallengeGuide(Dialog dialog, GameObject go)
	{
						
	}

}
