/*
 * Works out a hint's coin price and keeps the price and countdown text on every registered hint
 * object up to date. While the window of the cached hint activity (written by PromotionalGift) is
 * open, its price is used. Failing that, a saved discount of 25 coins applies for up to an hour,
 * and otherwise the price is 50. Each PromotionalGift update repeats this check. The activity
 * countdown ticks each minute and the discount countdown each second, and public running flags
 * keep each coroutine single.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class PropUtil : MonoBehaviour 
{
    public const int HINT_COST = 50;
    public const int DISCOUNT_HINT_COST = 25;

    private const int DISCOUNT_TIME = 3600; // 一小时

    /// <summary>
    /// This list is static, so it is shared by all instances and survives the destruction of
    /// duplicate components.
    /// </summary>
    private static List<GameObject> mHintTimerList = new List<GameObject>();

	private static PropUtil sInstance;

    private bool mHasDiscount = false;

    private float mDiscountTime = DISCOUNT_TIME;

	private DateTime mHintStartTime;

	private DateTime mHintEndTime;

	private int mHintActivityPrice;

    public int m_HintCost;

    /// <summary>
    /// These flags mark which countdown is running, and the two text fields hold its latest text,
    /// so that a newly registered hint can be given the current text right away.
    /// </summary>
    public bool ChangeDiscountTimeTextRunning = false;
    public bool CheckHintHalfPriceRunning = false;
    public string promotionalTimeInfo = "";
    public string discountTimeInfo = "";

	public static PropUtil getInstance()
    {
		if(sInstance == null)
        {
			GameObject obj = new GameObject("PropUtil");
			obj.AddComponent<PropUtil>();
		}

		return sInstance;
	}

    private void Awake()
    {
		if(sInstance == null)
        {
			sInstance = this;
			DontDestroyOnLoad( this );
		}
        else
        {
			Destroy (this);
		}
	}

    private void Start()
    {
        PromotionalGift.AddPromotionalGiftListener(OnPromotionalGiftUpdate);
    }
    
    private void OnDestroy()
    {
        PromotionalGift.RemovePromotionalGiftListener(OnPromotionalGiftUpdate);
    }

    /// <summary>
    /// A hint registered mid-countdown gets the latest text at once instead of waiting for the next
    /// tick. The discount text is chosen first.
    /// </summary>
    public void RegisterHintTimer(GameObject hint)
    {
        mHintTimerList.Add(hint);

        if (ChangeDiscountTimeTextRunning)
        {
            SetHintTimerText(discountTimeInfo);
        }
        else if (CheckHintHalfPriceRunning)
        {
            SetHintTimerText(promotionalTimeInfo);
        }
    }

    public void UnregisterHintTimer(GameObject hint)
    {
        mHintTimerList.Remove(hint);
    }

	public void SetHintTimerActive(bool active)
    {
        foreach (GameObject hint in mHintTimerList)
        {
            GameObject timer = SceneUtil.FindChild(hint, "timer");
            if (timer != null)
            {
                timer.SetActive(active);
            }
        }
	}
	
    /// <summary>
    /// 设置所有提示的价格
    /// </summary>
    /// <param name="textInfo"></param>
    public void SetHintPriceText(string textInfo)
    {
        // Coins are read once, and each hint's price turns red when coins are below the current
        // m_HintCost.
        int userCoins = GameData.GetInstance().GetInt("coins");
        foreach (GameObject hint in mHintTimerList)
        {
            GameObject text = SceneUtil.FindChild(hint, "hint_price_text");
            if (text != null)
            {
                SceneUtil.SetText(text, textInfo);
            }
            SetHintPriceCoinTextColor(userCoins, hint);
        }
	}
	
    /// <summary>
    /// 设置所有提示的剩余时间
    /// </summary>
    /// <param name="textInfo"></param>
    public void SetHintTimerText(string textInfo)
    {
        foreach (GameObject hint in mHintTimerList)
        {
            GameObject textTimer = SceneUtil.FindChild(hint, "hint_timer_text");
            if (textTimer != null)
            {
                SceneUtil.SetText(textTimer, textInfo);
            }
        }
    }

	/// <summary>
    /// 开始检查是否有提示频道活动
    /// </summary>
    public void StartCheckPromotionalHint()
    {
		bool successGetConfig = false;

        // 默认价格为50金币
        m_HintCost = HINT_COST;

        GameData gameData = GameData.GetInstance();
        // 检查提示活动本地缓存
        string hintConfigCache = gameData.GetString("hint_activity_config_cache", string.Empty);

        if (hintConfigCache != string.Empty)
        {
            JSONNode hintConfigJson = JSON.Parse(hintConfigCache);
            mHintStartTime = DateTime.Parse(((string)hintConfigJson["start_time"]));
            mHintEndTime = DateTime.Parse(((string)hintConfigJson["end_time"]));
            // The cached Hint JSON must contain start_time, end_time and price. A value that fails
            // to parse throws here.
            mHintActivityPrice = int.Parse((string)hintConfigJson["price"]);
			successGetConfig = true;
        }
        

        if (successGetConfig)
        {
            DateTime now = DateTime.Now;
            // 检查当前时间是否还在活动时间内
            if (!(now.CompareTo(mHintStartTime) < 0 || now.CompareTo(mHintEndTime) > 0))
            {
                SetHintTimerActive(true);
                SetHintPriceText(string.Empty + mHintActivityPrice);
                m_HintCost = mHintActivityPrice;
                if (!CheckHintHalfPriceRunning)
                {
                    CheckHintHalfPriceRunning = true;
                    StartCoroutine(CheckHintHalfPrice());
                }
                // While the activity is active, the discount check is skipped. Any discount
                // countdown stops on its next tick when it sees CheckHintHalfPriceRunning.
                return;
            }
            else
            {
                OnRemoteHintFinish();
            }
        }
        else
        {
            StartCheckHasDiscount();
        }

    }

    private void OnRemoteHintFinish()
    {
        // 活动还没开始，或者已经结束
        m_HintCost = HINT_COST;
        SetHintTimerActive(false);
        SetHintPriceText(string.Empty + HINT_COST);

        StartCheckHasDiscount();
    }

    private void StartCheckHasDiscount()
    {
        mHasDiscount = GameData.GetInstance().GetBool("has_discount", false);

        if (mHasDiscount)
        {
            // 还有折扣没有使用，看还有多少剩余时间，并进行开始倒计时
            DateTime now = DateTime.Now;
            // This is the time elapsed since the saved discount_end_time value. GetString must
            // return a date string that DateTime.Parse can read.
            TimeSpan timeInfo = now - DateTime.Parse(GameData.GetInstance().GetString("discount_end_time"));
            // DISCOUNT_TIME (3600) is used as seconds per hour. For example, 0d 0h 20m 5s gives
            // 1205 seconds used, which leaves mDiscountTime at 2395.
            float discountTimeUsed = timeInfo.Days * 24 * DISCOUNT_TIME + timeInfo.Hours * DISCOUNT_TIME + timeInfo.Minutes * 60 + timeInfo.Seconds;
            if (discountTimeUsed >= DISCOUNT_TIME)
            {
                // 折扣时间已经过了，把折扣的标记设置为false
                mHasDiscount = false;
                GameData.GetInstance().SetBool("has_discount", false);
            }
            else
            {
                SetHintTimerActive(true);
                SetHintPriceText(string.Empty + DISCOUNT_HINT_COST);
                m_HintCost = DISCOUNT_HINT_COST;
                mDiscountTime = DISCOUNT_TIME - discountTimeUsed;
                mHasDiscount = true;
                if (!ChangeDiscountTimeTextRunning)
                {
                    ChangeDiscountTimeTextRunning = true;
                    StartCoroutine(ChangeDiscountTimeText());
                }
            }
        }
    }

    /// <summary>
    /// Once a minute this updates the activity countdown, such as "1D 4H". When the end time has
    /// passed, it restores the normal price and looks for a saved discount.
    /// </summary>
    private IEnumerator CheckHintHalfPrice()
    {

        while (true)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeLeft = mHintEndTime - now;
            if (timeLeft <= TimeSpan.Zero)
            {
                OnRemoteHintFinish();
                CheckHintHalfPriceRunning = false;
                yield break;
            }

            string timeInfo = timeLeft.Days + "D " + timeLeft.Hours + "H";
            promotionalTimeInfo = timeInfo;
            SetHintTimerText(timeInfo);

            yield return new WaitForSeconds(60);
        }

    }

    private IEnumerator ChangeDiscountTimeText()
    {
        // The count goes down by one second per frame yield. For example, 2395 becomes 2394 and
        // shows "39M 54S ". When it reaches zero, the normal price is restored and the saved
        // discount flag is cleared.
        while (mDiscountTime >= 0)
        {
            if (CheckHintHalfPriceRunning)
            {
                // the activity's price and timer take over; the discount's countdown starts again when it ends
                ChangeDiscountTimeTextRunning = false;
                yield break;
            }
            if (mDiscountTime == 0)
            {
                SetHintTimerActive(false);
                SetHintPriceText(HINT_COST + string.Empty);
                m_HintCost = HINT_COST;

                GameData.GetInstance().SetBool("has_discount", false);
                ChangeDiscountTimeTextRunning = false;
                yield break;
            }

            mDiscountTime -= 1;
            string timeInfo = string.Format("{0:D2}M {1:D2}S ", (int)mDiscountTime / 60, (int)mDiscountTime % 60);
            discountTimeInfo = timeInfo;
            SetHintTimerText(timeInfo);

            yield return new WaitForSeconds(1);
        }
    }

    public void SetHintPriceCoinTextColor(int coins, GameObject hint)
    {
        if (hint == null)
        {
            return;
        }

        // FindChild must return an object for GetComponent to run. A null priceText only means the
        // child has no Text component.
        Text priceText = SceneUtil.FindChild(hint, "hint_price_text").GetComponent<Text>();
        if (priceText != null)
        {
            string color = coins < m_HintCost ? "#ff1a1a" : "#ffffff";
            priceText.color = ColorUtil.HexToColor(color);
        }
    }

	//促销礼包更新
	private void OnPromotionalGiftUpdate(int timeState){
		// Every time state (TIME_NULL, TIME_UP, TIME_DOING) triggers the same full recheck of the
		// hint price.
		StartCheckPromotionalHint();
	}
}
