/*
 * Keeps a static list of theme-change listeners, and ChangeTheme calls each one in registration
 * order. It also loads a theme's background sprite, either from built-in resources or from an
 * asset bundle in the Android files directory. The theme list is parsed from a sheet on first
 * access and cached statically. The component survives scene loads.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using SimpleJSON;

public class ThemeManager : MonoBehaviour {

	public static List<ThemeItem> mThemeItems;

	public const string MODULE_ID = "354";
	public const string ALL_ITEMS_ID = "103525";
	public const string HOT_ITEMS_ID = "103529";
	public const string NEW_ITEMS_ID = "103527";

	public GameMain m_GameMain;

	/// <summary>
	/// Theme ids 0 to 8 ship as resources, and any id from 9 upward is read from a downloaded
	/// bundle.
	/// </summary>
	public const int LOCAL_THEME_COUNT = 9;


	static List<OnThemeChange> mThemeChangeListeners = new List<OnThemeChange>();

	public delegate void OnThemeChange (int themeId);


	void Awake() {
		DontDestroyOnLoad (this);
	}


	public static void AddThemeChangeListeners(OnThemeChange deleg) {
		mThemeChangeListeners.Add (deleg);
	}

	public static void RemoveThemeChangeListeners(OnThemeChange deleg) {
		mThemeChangeListeners.Remove (deleg);
	}

	public static void ChangeTheme(int themeId) {
		foreach (OnThemeChange item in mThemeChangeListeners) {
			item (themeId);
		}
	}

	/// <summary>
	/// Puts the sprite on the UI image of the "theme_bg" child. For example, id 3 loads
	/// "UIRes/Theme/b3", while id 12 reads the bundle file "theme/12".
	/// </summary>
	public static void OnChangeTheme(int themeId, GameObject go) {
		Sprite sprite = null;

		if (themeId < LOCAL_THEME_COUNT) {
			sprite = ResourceManager.LoadSprite ("UIRes/Theme/b" + themeId);
		} else {

			sprite = LoadThemeSprite (themeId);

		}
		SceneUtil.SetImage (SceneUtil.FindChild (go, "theme_bg"), sprite);
	}

	/// <summary>
	/// Same lookup as OnChangeTheme, but assigns the sprite to a SpriteRenderer on "theme_bg"
	/// instead of a UI image.
	/// </summary>
	public static void OnChangeThemeSprite(int themeId, GameObject go) {
		Sprite sprite = null;

		if (themeId < LOCAL_THEME_COUNT) {
			sprite = ResourceManager.LoadSprite ("UIRes/Theme/b" + themeId);
		} else {

			sprite = LoadThemeSprite (themeId);

		}
		SceneUtil.FindChild (go, "theme_bg").GetComponent<SpriteRenderer> ().sprite = sprite;
	}

	/// <summary>
	/// Unload(false) frees the bundle but keeps assets already loaded from it, so the returned
	/// sprite stays usable.
	/// </summary>
	public static Sprite LoadThemeSprite(int themeId) {
		AssetBundle bundle = AssetBundle.LoadFromFile(GetFilesPersistentPath(themeId));
		Sprite sprite = bundle.LoadAsset<Sprite>("b" + themeId);
		bundle.Unload (false);
		return sprite;
	}

	static string GetFilesPersistentPath(int id)  
	{  
		return  Path.Combine ( persistentDataPath, "theme/" + id);  
	}  

	/// <summary>
	/// Parses the sheet on first read only. mThemeItems is public, so a list assigned there
	/// directly is returned as is.
	/// </summary>
	static public List<ThemeItem> mAllThemeItems {
		get {
			if(mThemeItems == null) {
				mThemeItems = LoadItems("ThemeItems_Sheet1");
			} 
			return mThemeItems;
		} 
	}

	/// <summary>
	/// Asks the current Android activity for getFilesDir().getPath(). The using blocks release each
	/// Java reference, and AndroidJavaClass only works on Android.
	/// </summary>
	static string persistentDataPath
	{
		get
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject dir = jo.Call<AndroidJavaObject>("getFilesDir"))
			{
				return dir.Call<string>("getPath");
			}
		}
	}

	/// <summary>
	/// Builds one item per sheet row. url, preview and state keep their defaults, so state starts
	/// at 0, which matches none of the STATE_ codes.
	/// </summary>
	static List<ThemeItem> LoadItems(string sheet) {
		List<ThemeItem> items = new List<ThemeItem> ();

		var data = ResourceManager.LoadSheet (sheet);

		for(int i = 0; i < data.Count; i++) {
			ThemeItem item = new ThemeItem ();
			item.id = data [i] ["id"].AsInt;
			item.coin = data [i] ["coin"].AsInt;
			item.unlockLevel = data [i] ["unlock_level"].AsInt;
			item.type = data [i] ["type"].AsInt;
			items.Add (item);
		}

		return items;
	}
}
