/*
 * Runs the shop dialog. Awake loads the shop sheet into a static shared by all instances and
 * subscribes to purchase and ad updates, which OnDestroy removes again. Each OnShow re-arms the
 * watch-video prompt, rebuilds the gift strip under m_GiftContent and refreshes the coin label.
 * Gift items are instantiated once and kept in fields; every check reorders them and refreshes the
 * scroll picker half a second later. Clicks on objects whose name starts with "button_" start a
 * purchase by their tag index, and purchase callbacks hide or destroy bought items, store bought
 * flags and re-run the gift check a second later.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopMain : Dialog
{
    /// <summary>
    /// Static, so the sheet is parsed only by the first dialog instance and then reused. OnClick
    /// indexes its rows by the button's tag data.
    /// </summary>
    static SimpleJSON.JSONArray sConfig;

    [SerializeField]
    public GameObject StarterParkPurchased;
    public GameObject ButtonStarterPark;

    public GameObject RemovedAdsPurchased;
    public GameObject ButtonRemovedAds;

	public GameObject m_GiftContent;
	public GameObject m_GrowthGiftLv1Prefab;
	public GameObject m_GrowthGiftLv2Prefab;
	public GameObject m_GrowthGiftLv3Prefab;
    public ScrollPicker m_GiftScrollRect;
    int mGiftScrollRectItemToScroll;
    int mNowGiftScrollRectItem;
    int mLastGiftContentItem;

    public Text m_CoinText;

    private GameObject mPromotionalGiftItem;

    /// <summary>
    /// Each growth gift is instantiated at most once and kept until a purchase destroys it. Note
    /// that mGrowthGiftLv3 holds the item gated at 39 finished levels, and mGrowthGiftLv1 holds the
    /// one gated at 14.
    /// </summary>
    private GameObject mGrowthGiftLv1;
    private GameObject mGrowthGiftLv2;
    private GameObject mGrowthGiftLv3;

	/// <summary>
	/// Cleared by a purchase click or after the prompt is shown once, so closing the shop offers
	/// the video dialog at most once per OnShow.
	/// </summary>
	private bool mShouldShowRewardVideoDialog = true;

    public override void Awake()
    {
        base.Awake();
        // Skipped when an earlier instance already filled the static.
        if (sConfig == null)
        {
            sConfig = ResourceManager.LoadSheet("shop_Sheet1");
        }
		// These registrations must stay paired with the removals in OnDestroy, or the static lists
		// keep calling a destroyed dialog.
		BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
		AdManager.AddADUpdateListener(OnADUpdate);

		AppUtils.SendHostMessage (4006, 0, 0);
		AppUtils.SendHostMessage (4006, 1, 0);
	}

	public override void OnShow()
	{
		mShouldShowRewardVideoDialog = true;
        CheckGiftContent();
		UpdateCoins();
		BillingManager.m_Entrance = 1;
	}

    private void CheckGiftContent()
    {
        bool showPromotion = true;

        bool giftShouldShow = false;

		if (PromotionalGift.CanShow())
		{
            // The item is reused on later shows. If the prefab fails to load, nothing is created
            // and the promotion does not count as visible.
            if (mPromotionalGiftItem == null)
            {
				GameObject promotionalGiftPrefab = PromotionalGift.getInstance().LoadPromotionalGiftShopItemPrefab();
				if (promotionalGiftPrefab != null)
				{
					mPromotionalGiftItem = Instantiate(promotionalGiftPrefab, m_GiftContent.transform);
					var button = SceneUtil.FindChild(mPromotionalGiftItem, "button_promotional_gift");
					SceneUtil.AttachNguiButton(button, OnClick);
                    Invoke("UpdateGiftScroll", 0.5f);
                    giftShouldShow = true;
				}
            }
            else
            {
                giftShouldShow = true;
            }
		}

		if (CheckGrowthGift())
		{
			// showPromotion is never changed, so any visible growth gift forces the strip on.
			giftShouldShow |= showPromotion;
		}

		// The scroll view and its content are hidden together when neither the promotion nor any
		// growth gift qualifies.
		m_GiftScrollRect.gameObject.SetActive(giftShouldShow);
		m_GiftContent.SetActive(giftShouldShow);

	}

	/// <summary>
	/// Creates each growth gift whose level threshold is met, whose time text is non-empty and
	/// which is not marked bought. It then orders all live gift items and reports whether any
	/// growth gift qualified. The time text is written only at creation, so later calls do not
	/// update it on an existing item.
	/// </summary>
	private bool CheckGrowthGift()
	{
		GameData gameData = GameData.GetInstance();

		string timeTextLv1 = GiftUtil.getInstance().GetGrowthGiftTimeText(true, 3);
		string timeTextLv2 = GiftUtil.getInstance().GetGrowthGiftTimeText(true, 2);
		string timeTextLv3 = GiftUtil.getInstance().GetGrowthGiftTimeText(true, 1);

        bool shouldShow = false;


		bool buyedLv3 = gameData.GetBool("growth_gift_lv3_buyed", false);
		bool buyedLv2 = gameData.GetBool("growth_gift_lv2_buyed", false);
		bool buyedLv1 = gameData.GetBool("growth_gift_lv1_buyed", false);

		int levelFinished = LevelManager.sLevelFinished;

		// For example, with sLevelFinished = 30 only the 24 and 14 thresholds pass, so at most the
		// Lv2 and Lv1 items appear.
		if (levelFinished >= 39 && timeTextLv1 != string.Empty && !buyedLv3)
		{
			if (mGrowthGiftLv3 == null && m_GrowthGiftLv3Prefab != null)
			{ 
				mGrowthGiftLv3 = Instantiate(m_GrowthGiftLv3Prefab, m_GiftContent.transform);
				SceneUtil.SetText(SceneUtil.FindChild(mGrowthGiftLv3, "lv1_time_text"), timeTextLv1);
				LayoutRebuilder.ForceRebuildLayoutImmediate(SceneUtil.FindChild(mGrowthGiftLv3, "timer").GetComponent<RectTransform>());

				var button = SceneUtil.FindChild(mGrowthGiftLv3, "button_growth_lv1");
				SceneUtil.AttachNguiButton(button, OnClick);
			}
			shouldShow = true;
		}

		if (levelFinished >= 24 && timeTextLv2 != string.Empty && !buyedLv2)
		{
			if (mGrowthGiftLv2 == null && m_GrowthGiftLv2Prefab != null)
			{ 
				mGrowthGiftLv2 = Instantiate(m_GrowthGiftLv2Prefab, m_GiftContent.transform);
				SceneUtil.SetText(SceneUtil.FindChild(mGrowthGiftLv2, "lv1_time_text"), timeTextLv2);
				LayoutRebuilder.ForceRebuildLayoutImmediate(SceneUtil.FindChild(mGrowthGiftLv2, "timer").GetComponent<RectTransform>());

				var button = SceneUtil.FindChild(mGrowthGiftLv2, "button_growth_lv1");
				SceneUtil.AttachNguiButton(button, OnClick);
			}
			shouldShow = true;
		}


		if (levelFinished >= 14 && timeTextLv3 != string.Empty && !buyedLv1)
		{

			if (mGrowthGiftLv1 == null && m_GrowthGiftLv1Prefab != null)
			{ 
                mGrowthGiftLv1 = Instantiate(m_GrowthGiftLv1Prefab, m_GiftContent.transform);
				SceneUtil.SetText(SceneUtil.FindChild(mGrowthGiftLv1, "lv1_time_text"), timeTextLv3);
				LayoutRebuilder.ForceRebuildLayoutImmediate(SceneUtil.FindChild(mGrowthGiftLv1, "timer").GetComponent<RectTransform>());

				var button = SceneUtil.FindChild(mGrowthGiftLv1, "button_growth_lv1");
				SceneUtil.AttachNguiButton(button, OnClick);
			}
			shouldShow = true;
		}

		// Indices start at 1 and follow the order Lv3, promotion, Lv2, Lv1, skipping absent items.
		// With only Lv2 and Lv1 alive, they get indices 1 and 2.
		int siblingIndex = 0;

		if (mGrowthGiftLv3 != null && !buyedLv3)
		{
			mGrowthGiftLv3.transform.SetSiblingIndex(++siblingIndex);
		}

		if (mPromotionalGiftItem != null && PromotionalGift.CanShow())
		{
			mPromotionalGiftItem.transform.SetSiblingIndex(++siblingIndex);
		}

		if (mGrowthGiftLv2 != null && !buyedLv2)
		{
			mGrowthGiftLv2.transform.SetSiblingIndex(++siblingIndex);
		}

		if (mGrowthGiftLv1 != null && !buyedLv1)
		{
			mGrowthGiftLv1.transform.SetSiblingIndex(++siblingIndex);
		}

        // Runs on every check, including when no new item was created, so the picker re-reads its
        // content after reordering.
        Invoke("UpdateGiftScroll", 0.5f);
		return shouldShow;
	}

    override public void OnClick(GameObject go)
    {
		// Every branch below, including close, is blocked while CanClick is false.
		if (!CanClick()) {
			return;
		}
        switch (go.name)
        {
            case "close":
                OnBackPressed();
                break;
        }

        // The name "close" does not start with "button_", so a close click never reaches the
        // purchase code.
        if (go.name.StartsWith("button_"))
        {
            // The tag index doubles as the sku index and as the row in sConfig. Index 7 is routed
            // to the promotional gift purchase instead of the sheet.
            int index = SceneUtil.GetTagData(go);
            AppUtils.Upload101("word_pay_click", string.Empty, "1", index, true);

            if (index == 7)
            {
                BillingManager.StartPurchasePromotionalGiftSku();
            } else {
                var item = sConfig[index].AsObject;
                string id = item["id"];
                int rewards = item["reward"].AsInt;
                BillingManager.StartPurchaseSku(index, id);
            }

			// A purchase attempt suppresses the video prompt that OnBackPressed would otherwise
			// show.
			mShouldShowRewardVideoDialog = false;
        }
    }

    void UpdateGiftScroll()
    {
        m_GiftScrollRect.OnContentChange();
    }


	public override void OnBackPressed()
	{
		base.OnBackPressed();
		// Runs after base.OnBackPressed and passes the stored "playing_level_id" as the level.
		if (mShouldShowRewardVideoDialog)
		{
			var gameData = GameData.GetInstance();
			int currentLevel = gameData.GetInt("playing_level_id");
			m_GameMain.m_AdManager.showWatchVideoDialog(AdManager.ENTRANCE_SHOP, currentLevel);
			mShouldShowRewardVideoDialog = false;
		}
	}

    void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy)
    {
        // Indices 0 and 1 swap their buy buttons for purchased markers, while the gift indices
        // destroy their items instead.
        if (skuIndex == 0)
        {
            StarterParkPurchased.SetActive(true);
            ButtonStarterPark.SetActive(false);
        }
        if (skuIndex == 1)
        {
            RemovedAdsPurchased.SetActive(true);
            ButtonRemovedAds.SetActive(false);
        }

        if (skuIndex == BillingManager.PROMOTIONAL_GIFT_INDEX)
        {
            Destroy(mPromotionalGiftItem);
            // The recheck is delayed by a second, so Unity has finished the Destroy and the field
            // then compares equal to null.
            Invoke("CheckGiftContent", 1);
        }

		// Index 8 removes the item gated at 14 levels, 9 the one at 24, and 10 the one at 39. Each
		// stores the matching bought flag before the delayed recheck runs, so that gift is not
		// recreated.
		if (skuIndex == 8)
        {
			Destroy(mGrowthGiftLv1);
			Invoke("CheckGiftContent", 1);
			GameData.GetInstance().SetBool("growth_gift_lv1_buyed", true);
		}

		if (skuIndex == 9)
        {
			Destroy(mGrowthGiftLv2);
			Invoke("CheckGiftContent", 1);
			GameData.GetInstance().SetBool("growth_gift_lv2_buyed", true);
		}

		if (skuIndex == 10)
        {
			Destroy(mGrowthGiftLv3);
			Invoke("CheckGiftContent", 1);
			GameData.GetInstance().SetBool("growth_gift_lv3_buyed", true);
		}

        // Runs for every sku, because any purchase may have changed the stored coin count.
        UpdateCoins();
    }

    void OnDestroy()
    {
        BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        AdManager.RemoveADUpdateListener(OnADUpdate);
    }


    void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize)
    {
        UpdateCoins();
    }

    void UpdateCoins()
    {
        var gameData = GameData.GetInstance();
        int coins = gameData.GetInt("coins");

        // Concatenating with string.Empty turns the int into text, so 250 coins shows as "250".
        m_CoinText.text = string.Empty + coins;
    }
}
