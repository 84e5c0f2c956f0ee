/*
 * Drives a month-view challenge calendar: it fills a 42-cell day grid for a month, marks each
 * day's state (played, unplayed, chosen, today), totals the month's highest scores and lets the
 * player pick a past or current day of the current month. Two calendar objects take turns, so
 * GotoMonth fills the hidden one with SetMonth and slides both across the screen. Day items carry
 * a packed day hash (from DayHash) as tag data, and selection, "today" and button logic all
 * compare these hashes. Start must run before Init, because Init selects mTodayItem, which only
 * SetMonth assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChallengeCalendar : MonoBehaviour {
	/// <summary>
	/// Index 0 is empty so that a month number from 1 to 12 indexes its name directly.
	/// </summary>
	private static readonly string[] MONTHS = new string[] {"", "January", "February", "March", "April",
		"May", "June", "July", "August", "September", "October", "November", "December"};
	
	private const int MAX_DAYS = 42;  // Maximum number of days used in a calenda.
	
	public GameObject m_Calendar1;
	public GameObject m_Calendar2;
	public GameObject m_DayItemPrefab;
	public Text m_MonthText;
	public Text m_TotalPoint;
	
	public GameObject m_PrevMonthButton;
	public GameObject m_NextMonthButton;
	
	private GameObject mTodayItem;  // Calendar item for today.
	
	public DailyChallengeMain m_DailyChallengeMain;
	
	private DateTime mCurrentDate;  // First day of the current month.
	private int mTodayHash;         // Hash of today.
	/// <summary>
	/// Day hash that marks the earliest month the player may browse back to. IsFirstMonth compares
	/// against it.
	/// </summary>
	private int mFirstMonthHash;
	
	private float mScreenWidth;
	
	/// <summary>
	/// Tells which of the two calendar objects is currently on screen. GotoMonth flips it before
	/// filling the other one.
	/// </summary>
	private bool mShowingCalendar2;
	
	/// <summary>
	/// Packed hash of the day the player has selected. UpdateStartButton treats 0 as "no
	/// selection".
	/// </summary>
	private int currentChooseDayHash;
	private GameObject currentChooseDayItem;
	
	/// <summary>
	/// The y padding and spacing used when the month fits in five week rows. m_SpacingY6 replaces
	/// it when a sixth row is needed.
	/// </summary>
	public int m_SpacingY5 = 15;
	
	public int m_SpacingY6 = 6;
	
	public int todayHash {
		get {
			return mTodayHash;
		}
	}
	
	public int GetCurrentChooseDayHash()
	{
		return currentChooseDayHash;
	}

	/// <summary>
	/// Expects Start to have run already, so that mTodayHash and mTodayItem point at today's cell.
	/// It then marks today as chosen and moves the selection to the first unplayed day through
	/// OnClick. The closing Start call rebuilds the grid, so the highlights match the selection.
	/// </summary>
	public void Init()
	{
		SceneUtil.AttachNguiButton(m_PrevMonthButton, OnClick, false);
		SceneUtil.AttachNguiButton(m_NextMonthButton, OnClick, false);
		
		// 加入初始化选中今日item逻辑.     
		currentChooseDayHash = mTodayHash;
		currentChooseDayItem = mTodayItem;
		
		SceneUtil.FindChild(currentChooseDayItem, "bg_today").SetActive(true);
		UpdateStartButton(currentChooseDayHash);
		
		// Prefers today if it is still unplayed, otherwise the earliest unplayed day up to today.
		// When every day is done, the selection stays on today.
		GameObject dayItem = GetValidDayItem();
		if (dayItem != null)
		{
		    OnClick(dayItem);
		}
		
		Start();
	}

	public void Start() {
		mCurrentDate = System.DateTime.Today;
		mTodayHash = DayHash(mCurrentDate.Year, mCurrentDate.Month, mCurrentDate.Day);
		mScreenWidth = (transform as RectTransform).rect.width;

		GameObject calendar = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;

		SetMonth(mCurrentDate, 0, calendar);	
		
		GameData gameData = GameData.GetInstance();
		// A stored value of 0 means no first month has been recorded yet.
		mFirstMonthHash = gameData.GetInt("first_chllenge_month_hash");
		if (mFirstMonthHash == 0) {
			mFirstMonthHash = DayHash(mCurrentDate.Year, mCurrentDate.Month, 1);
			// The stored value is today's hash, while the field holds day 1. Either way,
			// IsFirstMonth is true for the current month, because its day-1 hash is not greater
			// than either value.
			gameData.SetInt("first_chllenge_month_hash", mTodayHash);
		}
		
		if (m_PrevMonthButton != null) {
			m_PrevMonthButton.SetActive(!IsFirstMonth());
		}
		if (m_NextMonthButton != null) {
			m_NextMonthButton.SetActive(!IsCurrentMonth(mCurrentDate));
		}
		
		CheckIfDayChange();
	}
	
	/// <summary>
	/// The selection goes stale when the month rolls over while the screen stays alive. If the
	/// chosen hash's month no longer matches the current month, the highlight moves back to today
	/// and then on to the first unplayed day.
	/// </summary>
	private void CheckIfDayChange()
	{
	    if (currentChooseDayItem == null)
	    {
	        return;
	    }
	    
	    if(DateTime.Now.Month != DailyScoreUtil.GetMonthDayHash(currentChooseDayHash))
	    {
	        SceneUtil.FindChild(currentChooseDayItem, "bg_today").SetActive(false);
	        currentChooseDayHash = mTodayHash;
	        currentChooseDayItem = mTodayItem;
		    SceneUtil.FindChild(currentChooseDayItem, "bg_today").SetActive(true);
		    UpdateStartButton(currentChooseDayHash);

            GameObject dayItem = GetValidDayItem();
            if (dayItem != null)
            {
                OnClick(dayItem);
            }
	    }
	}

    /// <summary>
    /// Rebuilds one calendar for the month at date plus deltaMonths, and leaves mCurrentDate on day
    /// 1 of that month. It also refreshes mTodayItem whenever today's cell falls in the shown
    /// month.
    /// </summary>
    private void SetMonth(DateTime date, int deltaMonths, GameObject calendarObj) {
    	date = date.AddMonths(deltaMonths);
    	
    	// Moves back to day 1, e.g. day 17 gives AddDays(-16).
    	date = date.AddDays(1 - date.Day);
		
		// Recomputed from the current clock, so a calendar built after midnight marks the new day.
		mTodayHash = DayHash(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		
		Transform daysTransform = SceneUtil.FindChildTransform(calendarObj.transform, "days");
		int spacing = m_SpacingY5;

        // Add
		if (daysTransform.childCount <= 0) {
			// The 42 day cells are created only once per calendar, the first time its "days"
			// container is empty. Later calls reuse them.
			for (int i = 0; i < MAX_DAYS; ++i) {
				Instantiate(m_DayItemPrefab, daysTransform);
			}
		}

		// DayOfWeek counts Sunday as 0, so the grid's first column is Sunday. For a month starting
		// on a Wednesday (3), cell 0 gets day -2 and cell 3 gets day 1.
		int firstDayOfWeekIndex = (int)date.DayOfWeek;
		int maxDayOfMonth = DateTime.DaysInMonth(date.Year, date.Month);
		long totalScore = 0;
		for (int i = 0; i < MAX_DAYS; ++i) {
			Transform item = daysTransform.GetChild(i);
			// Cells before day 1 or after the month's last day still get a number and a hash, but
			// their first child is hidden and they add nothing to the total.
			int day = i - firstDayOfWeekIndex + 1;
			int hash = DayHash(date.Year, date.Month, day);
			bool dayValid = 1 <= day && day <= maxDayOfMonth;
            bool hasStar = DailyScoreUtil.GetDailyChallengeResult(hash);
            // Cells get click handlers only while the shown month is the real current month. Past
            // months are view-only.
            bool isCurrentMonth = date.Month == DateTime.Now.Month && date.Year == DateTime.Now.Year;
            
			item.GetChild(0).gameObject.SetActive(dayValid);
			SceneUtil.SetTitle(item.gameObject, "" + day);
			SceneUtil.SetTagData(item.gameObject, hash);
			if (isCurrentMonth) {
				SceneUtil.AttachNguiButton(item.gameObject, OnClick, false);

			}
			if (dayValid) {
			    totalScore += DailyScoreUtil.GetDailyHighestScore(hash);
			}
			if(currentChooseDayHash == hash && dayValid)
			{
			    currentChooseDayItem = item.gameObject;
			    
			}
            // Only a valid cell of the current month that matches the chosen hash shows the
            // selection background.
            SceneUtil.FindChildTransform(item, "bg_today").gameObject.SetActive(isCurrentMonth && currentChooseDayHash == hash && dayValid);
		    // In the current month, days up to today that have no star get the "before"
		    // background, marking them as still playable.
		    SceneUtil.FindChildTransform(item, "bg_before").gameObject.SetActive(hash <= mTodayHash && isCurrentMonth && !hasStar);
			SceneUtil.FindChildTransform(item, "star").gameObject.SetActive(hasStar);
			
			Color color1 = new Color(0.6901961f, 0.47058824f, 0.5411765f);
			Color color2 = new Color(1, 0.92941177f, 0.92941177f);
			SceneUtil.SetColor(SceneUtil.FindChildTransform(item, "text").gameObject, hasStar? color2: color1);
			
			if(hash == mTodayHash)
			{
				mTodayItem = item.gameObject;
			}
			
			// 这里显示不全，会有溢出，所以加大y间距.
			if (dayValid && i == 35) {
			    // With seven cells per week row, cell 35 starts the sixth row. A valid day there
			    // means a six-row month. For example, a 31-day month starting on Friday (5) puts
			    // day 31 in cell 35.
			    spacing = m_SpacingY6;
			}
		}
		
		// The chosen spacing is applied to both the grid's top padding and its vertical cell
		// spacing.
		GridLayoutGroup glg = daysTransform.GetComponent<GridLayoutGroup>();
		RectOffset offset = glg.padding;
		offset.top = spacing;
		glg.padding = offset;
        Vector2 space = glg.spacing;
        space.y = spacing;
        glg.spacing = space;
		
		if (m_MonthText != null)
		{
		    m_MonthText.text = MONTHS[date.Month].ToUpper();
		}
		
		if (m_TotalPoint != null)
		{
		    m_TotalPoint.text = "" + totalScore;
		}
		
		mCurrentDate = date;
    }

    /// <summary>
    /// The calendar can't go back past the first recorded month or forward past the current month.
    /// </summary>
    public void GotoMonth(bool next) {
    	if (IsFirstMonth() && !next) {
    		return;
    	}
    	if (next && IsCurrentMonth(mCurrentDate)) {
    		return;
    	}
    	float duration = 0.35f;
    	
    	int delta = next ? 1 : -1;
    	
    	GameObject fromCalendar = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;
    	GameObject toCalendar = mShowingCalendar2 ? m_Calendar1 : m_Calendar2;
    	
    	// The flag flips before SetMonth, so calls made during the slide see the incoming calendar
    	// as the shown one.
    	mShowingCalendar2 = !mShowingCalendar2;
    	
    	SetMonth(mCurrentDate, delta, toCalendar);
    	
    	// With delta 1 (next), the old calendar slides from 0 to -width and the new one comes in
    	// from +width to 0. For previous, the directions are mirrored.
    	TranslateAnimation anim1 = new TranslateAnimation(0, fromCalendar.transform.localPosition.y, -delta * mScreenWidth, fromCalendar.transform.localPosition.y);
    	TranslateAnimation anim2 = new TranslateAnimation(delta * mScreenWidth, toCalendar.transform.localPosition.y, 0, toCalendar.transform.localPosition.y);
    	
    	anim1.duration = anim2.duration = duration;
    	anim1.Start(fromCalendar);
    	anim2.Start(toCalendar);
    	// The arrow buttons are updated only when the incoming slide has finished.
    	anim2.endListener = delegate(UIAnimation anim) {
    	    if (m_PrevMonthButton != null) {
			    m_PrevMonthButton.SetActive(!IsFirstMonth()); 
		    }
		    if (m_NextMonthButton != null)
            {
			    m_NextMonthButton.SetActive(!IsCurrentMonth(mCurrentDate));
		    }
    	};
    }
    
    /// <summary>
    /// Dispatches on the clicked object's name. Day cells are instantiated clones, hence the
    /// "(Clone)" suffix.
    /// </summary>
    public void OnClick(GameObject go) {
    	switch (go.name) {
    	case "prev_month":
    		GotoMonth(false);
    		break;
    	case "next_month":
    		GotoMonth(true);
    		break;
    	case "day_item(Clone)":
    		int nextDayHash = SceneUtil.GetTagData(go);
    		// Rejects any day whose month differs from the current month, and any day after today.
    		if(DailyScoreUtil.GetMonthDayHash(nextDayHash)!= DateTime.Now.Month || nextDayHash > mTodayHash)
    		{
    		    return;
    		}
    		currentChooseDayHash = nextDayHash;
    		// The old cell is deselected before currentChooseDayItem is replaced, so the old
    		// highlight does not stay on.
    		ChangeDayItemChooseState(currentChooseDayItem, false);
    		currentChooseDayItem = go;
    		ChangeDayItemChooseState(currentChooseDayItem, true);
    		UpdateStartButton(currentChooseDayHash);
    		break;
    	}
    }
    
    /// <summary>
    /// A starred day never shows the "before" background. An unstarred day shows it only while it
    /// is not chosen.
    /// </summary>
    private void ChangeDayItemChooseState(GameObject dayItem, bool choose)
    {
        if(SceneUtil.FindChild(dayItem, "star").activeInHierarchy)
        {
            SceneUtil.FindChild(dayItem, "bg_before").SetActive(false);
        	SceneUtil.FindChild(dayItem, "bg_today").SetActive(choose);
        }
        else
        {
            SceneUtil.FindChild(dayItem, "bg_before").SetActive(!choose);
            SceneUtil.FindChild(dayItem, "bg_today").SetActive(choose);
        }
    }
    
    /// <summary>
    /// A mismatched hash only logs a warning. The star still appears on whatever cell is currently
    /// chosen.
    /// </summary>
    public void PlayCalendarStarAnim(int dayHash)
    {
        if (dayHash != currentChooseDayHash)
        {
            Debug.LogWarning("播放完成的星星动画的dayhash不对");
        }
        if (currentChooseDayItem != null)
        {
            SceneUtil.FindChild(currentChooseDayItem, "star").SetActive(true);
            Color textColor = new Color(1, 0.92941177f, 0.92941177f);
			SceneUtil.SetColor(SceneUtil.FindChild(currentChooseDayItem, "text").gameObject, textColor);
			Animator daystarAnim = SceneUtil.FindChild(currentChooseDayItem, "star").GetComponent<Animator>();
			daystarAnim.Play("show_up");
        }
        
    }

	/// <summary>
	/// Moves the selection on to the next playable day. If none is left, it only refreshes the
	/// start button for the finished day.
	/// </summary>
	public void OnChallengeSuccess(int dayHash) {
		GameObject dayItem = GetValidDayItem();
		if (dayItem != null) {
			OnClick(dayItem);
		} else {
			UpdateStartButton(dayHash);
		}
	}
	
	/// <summary>
	/// A hash of 0 is replaced by today's hash from DailyScoreUtil, which also becomes the chosen
	/// hash.
	/// </summary>
	private void UpdateStartButton(int dayHash) {
		if (dayHash == 0) {
			DateTime now = System.DateTime.Now;
			dayHash = DailyScoreUtil.DateToDayHash(now);
			currentChooseDayHash = DailyScoreUtil.DateToDayHash(now);
		}
		m_DailyChallengeMain.UpdateStartButton(dayHash);
	}

	/// <summary>
	/// Packs a date so that hashes sort by date: the day takes the low 5 bits, the month the next 4
	/// and the year the rest. For example, (2024, 3, 15) gives 2024×512 + 3×32 + 15 = 1036399.
	/// </summary>
	public static int DayHash(int year, int month, int day) {
    	return (year << 9) | (month << 5) | day;
    }
    
    // 返回几号
    public static int GetDayFromHash(int hash) {
    	// The low 5 bits hold the day (0–31).
    	return hash & 31;
    }
    
    public static int GetMonthFromHash(int hash) {
    	return (hash >> 5) & 15;
    }
    
    public static int GetYearFromHash(int hash) {
    	return hash >> 9;
    }
    
    /// <summary>
    /// Expects a month from 1 to 12 and returns its first three letters in upper case, e.g. 2 gives
    /// "FEB".
    /// </summary>
    public static string GetMonthShortName(int month) {
    	return MONTHS[month].Substring(0, 3).ToUpper();
    }
    
    public GameObject GetTodayItem() {
    	return mTodayItem;
    }
    
    /// <summary>
    /// Compares day 1 of the shown month with the stored first-month hash, so any month at or
    /// before it counts as first.
    /// </summary>
    private bool IsFirstMonth() {
		return DayHash(mCurrentDate.Year, mCurrentDate.Month, 1) <= mFirstMonthHash; 
    }
    
    private bool IsCurrentMonth(DateTime date) {
    	return DateTime.Now.Month == date.Month && date.Year == DateTime.Now.Year;
    }
    
    /// <summary>
    /// Scans the visible calendar's cells in grid order, skipping cells with a hidden first child
    /// (days outside the month). It returns the earliest day up to today without a recorded result,
    /// or null.
    /// </summary>
    public GameObject GetValidDayItem() {
        if (mTodayItem != null)
        {
		    int tagData = SceneUtil.GetTagData(mTodayItem);
		    if (!DailyScoreUtil.GetDailyChallengeResult(tagData))
		    {
			    return mTodayItem;
		    }
        }
		
		GameObject calendar = mShowingCalendar2 ? m_Calendar2 : m_Calendar1;
		Transform daysTransform = SceneUtil.FindChildTransform(calendar.transform, "days");
		for (int i = 0; i < MAX_DAYS; ++i) {
			Transform item = daysTransform.GetChild(i);
			if (!item.GetChild(0).gameObject.activeSelf) {
				continue;
			}
			int hash = SceneUtil.GetTagData(item.gameObject);
			if (hash <= todayHash && !DailyScoreUtil.GetDailyChallengeResult(hash))
			{
				return item.gameObject;
			}
		}
		
		return null;
    }
}
