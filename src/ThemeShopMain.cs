/*
 * Shows each theme's state on a row built from a prefab and lets the player select owned themes or
 * buy locked ones, keeping everything in GameData. UpdateItems sets each item.state through
 * GetState and redraws the rows. OnClick acts on that state for the row named "theme_<id>". Select
 * stores the states and the selected id, then applies the theme and redraws.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The theme shop: lists the themes with their states; an owned or unlocked theme becomes the selected one,
/// a locked one with a price is bought for its coins. A new unlock is shown once, then is an owned theme.
/// </summary>
public class ThemeShopMain : LayerMain
{
    public Transform m_Content;
    public GameObject m_ItemPrefab;

    private readonly List<GameObject> mItems = new List<GameObject>();

    public override void OnShow()
    {
        GameData gameData = GameData.GetInstance();
        gameData.SetBool(KeyDef.GD_GUIDE_THEME_UNLOCK_RED_DOT, false);
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), string.Empty + gameData.GetInt(KeyDef.GD_COINS));
        // Rows are drawn before NEW states are stored as OWN, so this visit still shows NEW with a
        // red dot and the next visit shows OWNED.
        UpdateItems();
        foreach (ThemeItem item in ThemeManager.mAllThemeItems)
        {
            if (item.state == ThemeItem.STATE_NEW_UNLOCK)
            {
                gameData.SetInt(KeyDef.GD_THEME_STATE + item.id, ThemeItem.STATE_OWN);
            }
        }
    }

    /// <summary>
    /// The selected id wins over anything stored, and a stored OWN or NEW is kept. Any other theme
    /// is owned only while it is free and reached: coin 0 with unlockLevel 5 gives OWN when
    /// sLevelFinished is 5 and LOCK when it is 4.
    /// </summary>
    private static int GetState(ThemeItem item)
    {
        GameData gameData = GameData.GetInstance();
        if (item.id == gameData.GetInt(KeyDef.GD_SELECTED_THEME_ID))
        {
            return ThemeItem.STATE_SELECTED;
        }
        int state = gameData.GetInt(KeyDef.GD_THEME_STATE + item.id);
        if (state == ThemeItem.STATE_OWN || state == ThemeItem.STATE_NEW_UNLOCK)
        {
            return state;
        }
        bool free = item.coin == 0 && item.unlockLevel <= LevelManager.sLevelFinished;
        return free ? ThemeItem.STATE_OWN : ThemeItem.STATE_LOCK;
    }

    private void UpdateItems()
    {
        List<ThemeItem> themes = ThemeManager.mAllThemeItems;
        // Only rows missing from mItems are created, so row i stays tied to theme i and repeated
        // calls reuse earlier rows.
        for (int i = mItems.Count; i < themes.Count; i++)
        {
            GameObject go = Instantiate(m_ItemPrefab, m_Content);
            go.name = "theme_" + themes[i].id;
            SceneUtil.AttachNguiButton(go, OnClick);
            mItems.Add(go);
        }
        for (int i = 0; i < themes.Count; i++)
        {
            ThemeItem item = themes[i];
            item.state = GetState(item);
            string text;
            switch (item.state)
            {
                case ThemeItem.STATE_SELECTED:
                    text = "SELECTED";
                    break;
                case ThemeItem.STATE_OWN:
                    text = "OWNED";
                    break;
                case ThemeItem.STATE_NEW_UNLOCK:
                    text = "NEW";
                    break;
                default:
                    // A locked theme shows its price, such as "120 COINS", or, with no price, its
                    // level gate, such as "UNLOCK AT LV 7".
                    text = item.coin > 0 ? item.coin + " COINS" : "UNLOCK AT LV " + item.unlockLevel;
                    break;
            }
            SceneUtil.SetText(SceneUtil.FindChild(mItems[i], "state_text"), text);
            SceneUtil.FindChild(mItems[i], "red_dot").SetActive(item.state == ThemeItem.STATE_NEW_UNLOCK);
        }
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        if (go.name == "back")
        {
            PopLayer();
            return;
        }
        if (!go.name.StartsWith("theme_"))
        {
            return;
        }
        // The id is read back from the row's name, so "theme_12" gives 12.
        int id = int.Parse(go.name.Substring("theme_".Length));
        ThemeItem item = ThemeManager.mAllThemeItems.Find(theme => theme.id == id);
        GameData gameData = GameData.GetInstance();
        // item.state is the one computed at the last redraw. A click on the selected theme matches
        // no case and does nothing.
        switch (item.state)
        {
            case ThemeItem.STATE_OWN:
            case ThemeItem.STATE_NEW_UNLOCK:
                Select(item);
                break;
            case ThemeItem.STATE_LOCK:
                if (item.coin <= 0)
                {
                    return;
                }
                if (gameData.GetInt(KeyDef.GD_COINS) < item.coin)
                {
                    PushLayer("Shop");
                    return;
                }
                // The price is taken before selecting, so 500 coins and a price of 120 leave 380,
                // and the label is redrawn at once.
                gameData.AddInt(KeyDef.GD_COINS, -item.coin);
                SceneUtil.SetText(SceneUtil.FindChild(gameObject, "coin_text"), string.Empty + gameData.GetInt(KeyDef.GD_COINS));
                Select(item);
                break;
        }
    }

    private void Select(ThemeItem item)
    {
        GameData gameData = GameData.GetInstance();
        // The old selection is demoted before the new one is stored, so picking the theme that is
        // already selected still ends as SELECTED.
        gameData.SetInt(KeyDef.GD_THEME_STATE + gameData.GetInt(KeyDef.GD_SELECTED_THEME_ID), ThemeItem.STATE_OWN);
        gameData.SetInt(KeyDef.GD_THEME_STATE + item.id, ThemeItem.STATE_SELECTED);
        gameData.SetInt(KeyDef.GD_SELECTED_THEME_ID, item.id);
        ThemeManager.ChangeTheme(item.id);
        UpdateItems();
    }
}
