/*
 * Shows a three-chest progress bar for daily-challenge stars. Stars map onto 0–100 progress, and
 * each chest opens when the animated bar passes exactly its threshold (30, 62, 100). AddStars
 * saves the star count, which wraps after nine, and starts the SetProgressWithAnim coroutine,
 * which steps the bar one point at a time. CheckChests pays each chest's coins partly at once and
 * partly through flying coins, which IsCoinAnimPlaying tracks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DailyChallengeChestsController : MonoBehaviour {
	public MaskProgressBar m_MaskProgressBar;
	public GameObject m_Chest1;
	public Sprite m_Chest1Open;
	public Sprite m_Chest1Close;
	public GameObject m_Chest2;
	public Sprite m_Chest2Open;
	public Sprite m_Chest2Close;
	public GameObject m_Chest3;
	public Sprite m_Chest3Open;
	public Sprite m_Chest3Close;
	public GameObject m_AwingCoinPrefab;
	public Text m_CoinText;
	public GameObject m_CoinIcon;
	public GameObject m_Blast;

	
	public GameObject m_BarSp;
	public Animator m_ThumbAnimator;
	
	
	private GameData mGameData;
    
	/// <summary>
	/// The bar advances one point per step, so every threshold value is hit exactly and
	/// ReachChestsProgress can test for equality.
	/// </summary>
	private const int PROGRESS_ADD = 1;
    
	private const int CHESTS_OPEN_SCORE_FIRST = 3;
	private const int CHESTS_OPEN_SCORE_SECOND = 7;
	private const int CHESTS_OPEN_SCORE_THREE = 9;
    
	private const int CHESTS_OPEN_PROGRESS_FIRST = 30;
	private const int CHESTS_OPEN_PROGRESS_SECOND = 62;
	private const int CHESTS_OPEN_PROGRESS_THREE = 100;
    
	private const int CHESTS_OPEN_COIN_REWARD_FIRST = 20;
	private const int CHESTS_OPEN_COIN_REWARD_SECOND = 50;
	private const int CHESTS_OPEN_COIN_REWARD_THREE = 125;
    
    /// <summary>
    /// Counts coin-flight animations that have started but whose last coin has not yet arrived.
    /// </summary>
    private int mCoinAnimPlaying = 0;
    
    // Use this for initialization
	void Start () {
		mGameData = GameData.GetInstance();
		// Sets the bar straight to the saved star count's progress, with no animation and no chest
		// rewards.
		int starsNum = mGameData.GetInt("daily_challenge_stars_num", 0);
		int progress = StarsNumToProgress(starsNum);
		m_MaskProgressBar.SetProgress(progress);
        mCoinAnimPlaying = 0;
	}

	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Only updates the chest sprites and hides the bar effect. It does not move the progress bar.
	/// </summary>
	public void OnShow(int starsNum)
	{
		if (mGameData == null)
		{
			mGameData = GameData.GetInstance();
		}
		initChests(starsNum);
		m_BarSp.SetActive(false);
	}
	
	private void initChests(int starsNum)
	{
        bool s1 = starsNum >= CHESTS_OPEN_SCORE_FIRST;
        bool s2 = starsNum >= CHESTS_OPEN_SCORE_SECOND;
        bool s3 = starsNum >= CHESTS_OPEN_SCORE_THREE;
		chestOpen(s1, m_Chest1, m_Chest1Open, m_Chest1Close);
		chestOpen(s2, m_Chest2, m_Chest2Open, m_Chest2Close);
		chestOpen(s3, m_Chest3, m_Chest3Open, m_Chest3Close);
	}
	
	/// <summary>
	/// Resets every chest to a still open or closed sprite. The Animator is disabled so it can't
	/// override the assigned sprite.
	/// </summary>
	private void chestOpen(bool open, GameObject chest, Sprite openSprite, Sprite closeSprite)
	{
		if (open)
		{
			chest.GetComponent<Image>().sprite = openSprite;
		}
		else 
		{
			chest.GetComponent<Image>().sprite = closeSprite;
		}
		SceneUtil.FindChild(chest, "light1").SetActive(false);
		SceneUtil.FindChild(chest, "light2").SetActive(false);
		SceneUtil.FindChild(chest, "Text").SetActive(false);
		chest.GetComponent<Animator>().enabled = false;
	}
	
	/// <summary>
	/// The lights and label appear one second after the open animation starts.
	/// </summary>
	private IEnumerator PlayOpenChestAnim(GameObject chest)
	{
		chest.GetComponent<Animator>().enabled = true;
		chest.GetComponent<Animator>().SetBool("openChest", true);
		yield return new WaitForSeconds(1f);
		SceneUtil.FindChild(chest, "light1").SetActive(true);
		SceneUtil.FindChild(chest, "light2").SetActive(true);
		SceneUtil.FindChild(chest, "Text").SetActive(true);
	}
	
	public void AddStars(int starsAdd)
	{
		mGameData = GameData.GetInstance();
		int starsNum = mGameData.GetInt("daily_challenge_stars_num", 0);
		// The target is capped at nine stars (progress 100), while the saved count wraps. For
		// example, 8 stars + 2 animates to 100 and saves 1.
		int progress = StarsNumToProgress(Mathf.Min(starsNum + starsAdd, CHESTS_OPEN_SCORE_THREE));
		SetProgress(progress);
		starsNum = (starsNum + starsAdd)% CHESTS_OPEN_SCORE_THREE;
		
		mGameData.SetInt("daily_challenge_stars_num", starsNum);
	}
	
    public void SetProgress(int toProgress)
    {
        StartCoroutine(SetProgressWithAnim(toProgress));
    }
    
    private IEnumerator SetProgressWithAnim(int toProgress)
    {
        m_ThumbAnimator.SetTrigger("rotate");
		m_BarSp.SetActive(true);
		// Taken before any reset. CheckChests uses it so that chests already passed before this
		// animation don't pay out again.
		int fromProgress = m_MaskProgressBar.m_Progress;
		
		SceneUtil.FindChild(m_MaskProgressBar.gameObject, "thumb").GetComponent<Animator>().Play("thumbanm2");
		yield return new WaitForSeconds(1.5f);
        
		// A bar left full from an earlier cycle starts again from zero, so the next stars refill
		// it from the first chest.
		if (m_MaskProgressBar.m_Progress >= CHESTS_OPEN_PROGRESS_THREE)
		{
		    m_MaskProgressBar.SetProgress(0);
		    fromProgress = 0;
		}
        
        
        // A target below the current value snaps down at once, with no rewards.
        if (m_MaskProgressBar.m_Progress > toProgress)
        {
            m_MaskProgressBar.SetProgress(toProgress);
        }
        while (m_MaskProgressBar.m_Progress < toProgress)
		{
			m_MaskProgressBar.SetProgress(m_MaskProgressBar.m_Progress + PROGRESS_ADD);
			if (m_MaskProgressBar.m_Progress == CHESTS_OPEN_PROGRESS_THREE)
			{
				m_Blast.SetActive(true);
			}
			CheckChests(fromProgress, m_MaskProgressBar.m_Progress);
			yield return new WaitForSeconds(0.01f);
		}
		yield return new WaitForSeconds(0.5F);
		m_ThumbAnimator.SetTrigger("normal");
		m_BarSp.SetActive(false);
	}
	
	/// <summary>
	/// Stars 0–3 give 10 points each (3 → 30). Stars 4–7 give 8 each above 30 (7 → 62). Stars 8–9
	/// give 19 each above 62 (8 → 81, 9 → 100). Counts above 9 return 0.
	/// </summary>
	private int StarsNumToProgress(int starsNum)
	{
		if (starsNum <= CHESTS_OPEN_SCORE_FIRST)
		{
			float progressPerStart = 10;
			return (int)(progressPerStart * starsNum);
		}
		else if (starsNum <= CHESTS_OPEN_SCORE_SECOND && starsNum > CHESTS_OPEN_SCORE_FIRST)
		{
			float progressPerStart = 8;
			return (int)(CHESTS_OPEN_PROGRESS_FIRST + progressPerStart * (starsNum - CHESTS_OPEN_SCORE_FIRST));
		}
		else if (starsNum <= CHESTS_OPEN_SCORE_THREE && starsNum > CHESTS_OPEN_SCORE_SECOND)
		{
			float progressPerStart = 19;
			return (int)(CHESTS_OPEN_PROGRESS_SECOND + progressPerStart * (starsNum - CHESTS_OPEN_SCORE_SECOND));
		}
		return 0;
	}
	
	/// <summary>
	/// Each chest pays its reward minus 5 at once, and the last 5 coins fly and add one each on
	/// arrival. The first chest, for example, gives 15 + 5 = 20. An analytics event then reports
	/// the chest index.
	/// </summary>
	private void CheckChests(int fromProgress, int progress)
	{
		if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_FIRST))
		{
			//open chests
			StartCoroutine(PlayOpenChestAnim(m_Chest1));
			CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_FIRST-5, false, m_CoinText);
            StartCoroutine(PlayCoinAnim(m_Chest1, 5));

			AppUtils.Upload101("word_daily_reward", "", "", 1, true);
		}
		if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_SECOND))
		{
			//open chests
			StartCoroutine(PlayOpenChestAnim(m_Chest2));
            
			CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_SECOND-5, false, m_CoinText);
            StartCoroutine(PlayCoinAnim(m_Chest2, 5));
			AppUtils.Upload101("word_daily_reward", "", "", 2, true);
		}
		if (ReachChestsProgress(fromProgress, progress, CHESTS_OPEN_PROGRESS_THREE))
		{
			//open chests
			StartCoroutine(PlayOpenChestAnim(m_Chest3));
            
			CoinUtil.AddCoin(CHESTS_OPEN_COIN_REWARD_THREE-5, false, m_CoinText);
            StartCoroutine(PlayCoinAnim(m_Chest3, 5));
			AppUtils.Upload101("word_daily_reward", "", "", 3, true);
		}
		
	}
    
    /// <summary>
    /// True only at the exact step where the bar reaches the chest's value and the animation began
    /// below it.
    /// </summary>
    private bool ReachChestsProgress(int fromProgress, int progress, int chestProgress)
    {
        return progress == chestProgress && fromProgress < chestProgress;
    }
    
    // 保证宝箱金币动画播放结束再跳转其他界面.
    public bool IsCoinAnimPlaying()
    {
        return mCoinAnimPlaying > 0;
    }

    /// <summary>
    /// The counter goes up at once, but the coins only start flying after two seconds.
    /// </summary>
    private IEnumerator PlayCoinAnim(GameObject chest, int coinNum)
    {
        mCoinAnimPlaying++;

        yield return new WaitForSeconds(2f);
        
        CoinUtil.PlayAwingCoinAnim(chest, m_CoinIcon, m_AwingCoinPrefab, coinNum, OnCoinReach, 3);
    }

    /// <summary>
    /// Only callbacks tagged with entrance 3, the value PlayCoinAnim passes, are counted. The last
    /// coin closes one animation in the counter.
    /// </summary>
    private void OnCoinReach(bool playSound, int entrance, bool lastCoin) {
        if (entrance != 3) {
            return;
        }
        CoinUtil.AddCoin(1, playSound, m_CoinText);
        
        if(lastCoin)
        {
            mCoinAnimPlaying--;
        }
    }
}
