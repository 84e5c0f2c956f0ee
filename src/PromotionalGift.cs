/*
 * Manages a time-limited gift pack whose JSON config comes from a Resources text asset, from an
 * AppUtils request, or from a copy cached in GameData. Each config is cached and written to
 * persistent storage. Parsing fills static one-element arrays and the start/end window. Inside
 * that window, a worker thread checks the asset bundle's MD5 and a coroutine downloads it if it is
 * missing or differs, for a limited number of rounds. Once the file matches, m_IsReady turns true
 * and listeners are told the time state every minute. Prefabs are then loaded from the stored
 * bundle with their remaining-time text filled in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using SimpleJSON;

/// <summary>
/// A single instance is kept across scenes. Worker-thread results return to the main thread through
/// MainThreadHandler's queue before they touch Unity objects or callbacks.
/// </summary>
public class PromotionalGift : MonoBehaviour {

    /// <summary>
    /// When false, Log writes nothing, so all the diagnostic messages in this class stay silent.
    /// </summary>
    private const bool PROMOTIONAL_LOG_OPEN = false;
	//要使用的配置名，每期活动修改1次(需跟服务器配置一致)
	public const string CONFIG_NAME = "gift_pack_local_test";

	//资源包路径名
	public const string DIR_NAME = "PromotionalGift";

    //礼包对话框可弹出的最低关卡
    public const int SHOW_PROMOTIONAL_DIALOG_FIRST_OPEN_LEVEL_MIN = 8;

	/// <summary>
	/// Each of these arrays is rebuilt by ParseConfigJSON with exactly one element. Index 0 is the
	/// only entry used, and each array is null until a config has been parsed.
	/// </summary>
	public static string[] m_FileNames; //文件名
	public static string[] m_GiftId; //礼包ID
	public static string[] m_Urls; //文件下载url
	public static string[] m_Md5; //文件MD5
	public static string[] m_SkuId; //计费SKU
	public static string[] m_Remove; //移除广告天数
	public static string[] m_CoinAdd; //金币奖励
    public static DateTime m_StartTime {get; private set;} //活动开始时间
    public static DateTime m_EndTime {get; private set;} //活动结束时间
    /// <summary>
    /// Both ends count as inside the window. For example, a time exactly equal to m_EndTime still
    /// returns true, and one tick later returns false.
    /// </summary>
    public static bool IsInValidTime
    {
        get
        {
            DateTime now = DateTime.Now;
            return !(now.CompareTo(m_StartTime) < 0 || now.CompareTo(m_EndTime) > 0);
        }
    }

    /// <summary>
    /// Listeners receive TIME_NULL after a parse or after a finished download. From the minute loop
    /// they receive TIME_UP or TIME_DOING.
    /// </summary>
    public delegate void OnPromotionalGiftUpdateMethod (int timeState);

    /// <summary>
    /// This becomes true only after the downloaded bundle's MD5 matches the config. CanShow,
    /// GetConfig and the dialog check all depend on it.
    /// </summary>
    private static bool m_IsReady = false;
    private static List<OnPromotionalGiftUpdateMethod> mPromotionalGiftUpdateListeners = new List<OnPromotionalGiftUpdateMethod>();
	/// <summary>
	/// This caps how many download rounds OnAssetsDownloadFinish starts. It is counted per instance
	/// and set to zero in Awake.
	/// </summary>
	private const int GET_CONFIG_COUNT_LIMIT = 5; //获取网络配置次数限制

	public const int TIME_NULL = -1; //无需检查时间
	public const int TIME_UP = 0; //活动结束
	public const int TIME_DOING = 1; //活动中

	/// <summary>
	/// This keeps the last parsed config so that the Load...Prefab methods can read each prefab
	/// name from its AssetBundle section.
	/// </summary>
	private static JSONNode configJson;
	private static PromotionalGift sInstance;
	private string persistentDataPath;
	private int tryGetConfigCount = 0;
	public GameMain m_GameMain;

    /// <summary>
    /// 从local读取配置
    /// </summary>
    /// <param name="gameMain"></param>
    public static void CheckGiftConfig(GameMain gameMain)
    {
        // Reading Instance here touches the main-thread dispatcher before any worker-thread
        // callback needs it.
        MainThreadHandler mainThreadHandler = MainThreadHandler.Instance;

        TextAsset giftConfig = Resources.Load(PromotionalGift.CONFIG_NAME) as TextAsset;
        if (giftConfig != null)
        {
            // The text is given the "name,json" form that OnGetPromotionalGiftConfig splits at its
            // first comma.
            string cfg = PromotionalGift.CONFIG_NAME + "," + giftConfig.text;
            PromotionalGift.getInstance().OnGetPromotionalGiftConfig(cfg);
        }
        else
        {
            Debug.LogWarning("PromotionalGift.CheckGiftConfig: Cannot load " + PromotionalGift.CONFIG_NAME);
        }
    }

    /// <summary>
    /// Only the first instance is registered. It sets up the storage folder and clears the
    /// once-per-run dialog flag. Any later copy removes itself.
    /// </summary>
    private void Awake() {
		if( sInstance == null )	{
			sInstance = this;
			DontDestroyOnLoad( this );

			tryGetConfigCount = 0;
			if( persistentDataPath == null ){
				// On Android the storage root is taken from the activity's files directory through
				// the Java bridge. Other platforms use Unity's persistent data path.
				if (Application.platform == RuntimePlatform.Android) {
					AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
					persistentDataPath = jo.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
                }
				else {
					persistentDataPath = Application.persistentDataPath;
				}
			}

			string path = Path.Combine(persistentDataPath, DIR_NAME);
			if (!Directory.Exists(path)) {
				Directory.CreateDirectory(path);
				Log("PromotionalGift : create dir = " + path);
			}
            isActiveShownPromotionalGift = false;
        }
		else {
			// This destroys only the duplicate component, not its GameObject.
			Destroy (this);
		}
	}

    public static bool IsReady()
    {
        return m_IsReady;
    }

    // 礼包是否可以在各种场合弹出
    public static bool CanShow()
    {
        // The arrays read by IsBuyed are filled before m_IsReady can become true, so this check
        // comes first.
        if (!m_IsReady)
        {
            return false;
        }

        bool rst = !IsBuyed();
        rst = rst && IsInValidTime;
        return rst;
    }

    // 礼包是否已购买
    public static bool IsBuyed()
    {
        // With no parsed file name, nothing can match a stored purchase.
        if (m_FileNames[0] == null)
        {
            return false;
        }
        GameData gameData = GameData.GetInstance();
        string lastBuyName = gameData.GetString("last_promotional_gift_last_buy_name", string.Empty);
        Log("PromotionalGift : IsBuyed -> lastBuyGiftName = " + lastBuyName);
        Log("PromotionalGift : IsBuyed -> m_FileNames[0] = " + m_FileNames[0]);
        Log("PromotionalGift : IsBuyed -> lastBuyGiftName == m_FileNames[0] , is" + (lastBuyName == m_FileNames[0]));
        // A purchase is matched by bundle file name. A new campaign with a different file name
        // therefore counts as not bought.
        return lastBuyName == m_FileNames[0];
    }

    /// <summary>
    /// 单例
    /// </summary>
    /// <returns></returns>
	public static PromotionalGift getInstance() {
		// AddComponent runs Awake right away, and Awake sets sInstance, so the value returned
		// below is the new component.
		if (sInstance == null) {
			GameObject obj = new GameObject(DIR_NAME);
			obj.AddComponent <PromotionalGift>();
		} 
		return sInstance;
	}

    /// <summary>
    /// 配置存储路径
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <returns></returns>
	private string GetConfigPersistentPath(string configName)
    {
        // Each config gets its own folder under DIR_NAME. For config "x" the folder is
        // <root>/PromotionalGift/x.
        return Path.Combine(persistentDataPath, Path.Combine(DIR_NAME, configName));
    }

    /// <summary>
    /// 存储文件路径
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="fileName">要获取路径的文件名</param>
    /// <returns></returns>
	private string GetFilesPersistentPath(string configName, string fileName)
    {
        return Path.Combine(GetConfigPersistentPath(configName), fileName);
    }

    /// <summary>
    /// The bundle file is always the one named by m_FileNames[0] under CONFIG_NAME, whatever config
    /// name was parsed.
    /// </summary>
    private GameObject LoadGameObject(string assetName)
    {
        // AssetBundle
        AssetBundle bundle = AssetBundle.LoadFromFile(GetFilesPersistentPath(CONFIG_NAME, m_FileNames[0]));
        GameObject asset = bundle.LoadAsset<GameObject>(assetName);
        // Unload(false) frees the bundle but keeps the asset already loaded from it. This lets the
        // same file be opened again on the next call.
        bundle.Unload(false);
        
		return asset;
    }

	/// <summary>
    /// 加载促销礼包入口
    /// </summary>
    public GameObject LoadPromotionalGiftEntrancePrefab()
    {
        // The prefab name comes from configJson's AssetBundle.gift_entrance.prefab_name. This
        // needs a parsed config.
        GameObject asset = LoadGameObject((string)configJson["AssetBundle"].AsObject["gift_entrance"].AsObject["prefab_name"]);
        refreshEntranceTimeLeft(asset);

        return asset;
    }

    /// <summary>
    /// 加载促销礼包对话框
    /// </summary>
    public GameObject LoadPromotionalGiftDialogPrefab()
    {
        GameObject asset = LoadGameObject((string)configJson["AssetBundle"].AsObject["gift_dialog"].AsObject["prefab_name"]);
        refreshDialogTimeLeft(asset);

        return asset;
    }

    /// <summary>
    /// 获取促销礼包商店项目UI
    /// </summary>
    /// <returns></returns>
    public GameObject LoadPromotionalGiftShopItemPrefab()
    {
        GameObject asset = LoadGameObject((string)configJson["AssetBundle"].AsObject["gift_shop_item"].AsObject["prefab_name"]);
        if (asset != null)
        {
            refreshShopItemTimeLeft(asset);
        }

        return asset;
    }
	
	/// <summary>
    /// 刷新促销礼包入口 剩余时间
    /// </summary>
    /// <param name="prefab">入口</param>
	private void refreshEntranceTimeLeft(GameObject prefab)
    {
        // Once the end time has passed, the text is set to empty. Otherwise it shows days and
        // hours, for example 2 days 5 hours 40 minutes becomes "2D 5H".
        TimeSpan timeLeft = m_EndTime - DateTime.Now;
        string timeInfo = string.Empty;
        if (timeLeft >= TimeSpan.Zero)
        {
            timeInfo = timeInfo + timeLeft.Days + "D " + timeLeft.Hours + "H";
        }
        SceneUtil.SetText(SceneUtil.FindChild(prefab, "time_text"), timeInfo);
    }
	
	/// <summary>
    /// 刷新促销礼包对话框 剩余时间
    /// </summary>
    /// <param name="prefab">入口</param>
    private void refreshDialogTimeLeft(GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }
        TimeSpan timeLeft = m_EndTime - DateTime.Now;
        string timeInfo = "OFFER ENDS IN: ";
        // If less than a day is left, the text switches to hours and minutes and turns white. For
        // example, 3h 12m gives "OFFER ENDS IN: 3H, 12M".
        if (timeLeft.Days > 0) {
			timeInfo = timeInfo + timeLeft.Days + "D, " + timeLeft.Hours + "H";
		} else {
			timeInfo = timeInfo + timeLeft.Hours + "H, " + timeLeft.Minutes + "M";
			SceneUtil.SetColor (SceneUtil.FindChild (prefab, "timer"), Color.white);
		}
        SceneUtil.SetText(SceneUtil.FindChild(prefab, "timer"), timeInfo);
    }
	
	/// <summary>
    /// 刷新商城物品栏 剩余时间
    /// </summary>
    /// <param name="prefab">入口</param>
    private void refreshShopItemTimeLeft(GameObject prefab)
    {
        TimeSpan timeLeft = m_EndTime - DateTime.Now;
        string timeInfo = "OFFER ENDS IN: ";
        // Uses the same format as the dialog, but targets the child "time_text" instead of
        // "timer".
        if (timeLeft.Days > 0) {
			timeInfo = timeInfo + timeLeft.Days + "D, " + timeLeft.Hours + "H";
		} else {
			timeInfo = timeInfo + timeLeft.Hours + "H, " + timeLeft.Minutes + "M";
			SceneUtil.SetColor (SceneUtil.FindChild (prefab, "time_text"), Color.white);
		}
        SceneUtil.SetText(SceneUtil.FindChild(prefab, "time_text"), timeInfo);
    }

    /// <summary>
    /// 获取配置
    /// </summary>
    /// <param name="configName">配置文件名</param>
    /// <param name="gameMain">主游戏逻辑</param>
    public void GetConfig(string configName, GameMain gameMain)
    {
        // After the bundle is ready, repeated calls do nothing.
        if (m_IsReady)
        {
            return;
        }
        Log("PromotionalGift：开始请求配置");
        m_GameMain = gameMain;
        //从网络读配置
        AppUtils.GetPromotionalGiftConfig (configName);

        GetCacheConfig();
    }

    /// <summary>
    /// 获取配置成功
    /// </summary>
    /// <param name="config"></param>
    public void OnGetPromotionalGiftConfig(string config)
    {
        Log("PromotionalGift : OnGetPromotionalGiftConfig, config = " + config);
        // The config must contain a comma. Everything before the first comma is the config name
        // and everything after it is JSON.
        if (config != null)
        {
            GameData gameData = GameData.GetInstance();
            // The raw string is stored so that GetCacheConfig can later replay it through this
            // same method.
            gameData.SetString("promotiuonal_gift_confid_cache", config);
            
            //分割gift_pack1和配置内容
            int index = config.IndexOf(',');
            string configName = config.Substring(0, index);
            string configContent = config.Substring(index + 1);

			string filePath = GetFilesPersistentPath(configName, configName);

			//存储下来
			if (File.Exists(GetConfigPersistentPath(configName))) {
                File.Delete(GetConfigPersistentPath(configName));
			}
            if (!Directory.Exists(GetConfigPersistentPath(configName))) {
                Directory.CreateDirectory(GetConfigPersistentPath(configName));
			}
            // The config is written on a worker thread. Parsing below does not wait for that
            // write.
            ThreadPool.QueueUserWorkItem((a) =>
            {
                File.WriteAllText(filePath, configContent);
            });

			//解析数据
			ParseConfigJSON(configContent);

            // Bundle files are checked and downloaded only while the campaign window is open.
            if(PromotionalGift.IsInValidTime)
            {
                //检查文件
                CheckAssetsAsync(configName, m_FileNames, m_Md5, OnAssetsChecked);
            }
		}
	}

	/// <summary>
    /// 检查文件是否存在，返回不完整的数组ID
    /// </summary>
    public void CheckAssetsAsync(string configName, string[] fileNames, string[] md5, Action<int[]> onFinish)
    {
        Log("PromotionalGift：CheckAssetsAsync, configName = " + configName);
        
        // The MD5 of each file is computed on the thread pool, so large bundles do not hold up the
        // frame. The callback is queued back to the main thread.
        ThreadPool.QueueUserWorkItem((a) =>
        {
            List<int> rets = new List<int>();

            //循环获取，判断文件是否存在
            for (int i = 0; i < fileNames.Length; i++)
            {
                string filePath = GetFilesPersistentPath(configName, fileNames[i]);
                bool exists = File.Exists(filePath);
                string realMd5 = string.Empty;
                if (exists)
                {
                    realMd5 = FileUtils.GetFileMD5(filePath);
                }

                Log("PromotionalGift：CheckAssetsAsync, filePath = " + filePath 
                    + "\nexists = " + exists 
                    + "\nrealMd5 = " + realMd5
                    + "\nmd5 = " + md5[i] 
                    + " md5Match=" + (realMd5 == md5[i])
                );

                // An index is reported as incomplete if its file is missing or its MD5 is not
                // exactly equal to the configured string.
                if (!exists || realMd5 != md5[i])
                {
                    rets.Add(i);
                }

            }
            int[] filesArray = rets.ToArray();

            MainThreadHandler.Instance.Enqueue(() =>
            {
                onFinish(filesArray);
            });
        });
    }
    
    /// <summary>
    /// 检查文件回调
    /// </summary>
    private void OnAssetsChecked(int[] incompletes)
    {
        // This sends check results to the same handler used after a download, which then decides
        // whether to download.
        OnAssetsDownloadFinish(incompletes);
    }

    /// <summary>
    /// 检查文件结束
    /// </summary>
	private void OnAssetsDownloadFinish(int[] incompletes){
		//有不完整的
		if (incompletes.Length > 0 && tryGetConfigCount++ < GET_CONFIG_COUNT_LIMIT) {
            // After each download round the files are checked again and the result comes back
            // here. For example, with the counter at 0 to 4 a new round starts, and at 5 the loop
            // stops.
            DownloadFilesAsync(CONFIG_NAME, m_FileNames, m_Urls, (failed) => CheckAssetsAsync(CONFIG_NAME, m_FileNames, m_Md5, OnAssetsDownloadFinish));
		} else {//没有不完整的，或已达数限
            // Giving up after the limit leaves m_IsReady false, so the gift stays hidden.
            if (incompletes.Length > 0)
            {
                Log("PromotionalGift: failed to download all files, incompletes.Length=" + incompletes.Length);
            }
            else
            {
                //已完成下载
                m_IsReady = true;
                // Listeners are told first with TIME_NULL. FlushTimeText then starts the
                // per-minute TIME_UP/TIME_DOING updates.
                foreach (OnPromotionalGiftUpdateMethod method in mPromotionalGiftUpdateListeners)
                {
                    method(TIME_NULL);
                }

                StartCoroutine(FlushTimeText());
            }
		}
	}

	/// <summary>
    /// 从网络下下载 AssetBundle
    /// </summary>
    /// <param name="configName">配置名称</param>  
	public void DownloadFilesAsync(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish)
    {
        Log("PromotionalGift：DownloadFilesAsync, configName = " + configName);
		StartCoroutine (DownloadFilesImpl (configName, fileNames, urls, onFinish));
	}

	/// <summary>
	/// Downloads run one after another. Yielding the WWW object waits until that request has
	/// finished.
	/// </summary>
	private IEnumerator DownloadFilesImpl(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish){
		int counter = 0;
		List<int> rets = new List<int>();
		for (int i = 0; i < urls.Length; i++) {
			WWW www = new WWW(urls[i]);
			Log("PromotionalGift：开始下载AssetBundle资源， urls= " + urls[i]);
			yield return www;
			byte[] data = www.bytes;
			if (string.IsNullOrEmpty(www.error)) {
				Log("PromotionalGift：AssetBundle资源下载完成， urls= " + urls[i]);
                // 避免了闭包内部使用index
                int filesCount = fileNames.Length;
				//写入AssetBundle到本地 本地存储
				WriteFileAsync(GetFilesPersistentPath(configName, fileNames[i]), data, () => 
                {
                    // The count is raised on the main thread after the file is written. onFinish
                    // fires once the successful writes and failures add up to the file count. With
                    // one file, onFinish runs after its single write or error.
                    MainThreadHandler.Instance.Enqueue(() => 
                    {
						counter++;
                        Log("PromotionalGift：counter = " + counter + ", files count = " + filesCount);
                        if (counter == filesCount)
                        {
                            onFinish(rets.ToArray());
                        }
                    });
                });
			} else {
                Log("PromotionalGift：下载AssetBundle资源出错, error: " + www.error);
                // A failed index is counted at once, on this coroutine, because no file is written
                // for it.
                rets.Add(i);
                counter ++;
                Log("PromotionalGift：counter = " + counter + ", files count = " + fileNames.Length);
                if (counter == fileNames.Length) {
                    onFinish(rets.ToArray());
                }
			}
		}
	}

	/// <summary>
    /// 写入文件
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <param name="data">bytes 数据</param>
    /// <param name="onFinish">回调</param>
    private void WriteFileAsync(string filePath, byte[] data, Action onFinish)
    {
        // The write runs on the thread pool. onFinish is also called from that worker thread.
        ThreadPool.QueueUserWorkItem((a) =>
        {
            File.WriteAllBytes(filePath, data);
            Log("PromotionalGift：finish write file");
            onFinish();
        });
    }

    /// <summary>
    /// 是否可以弹出促销礼包
    /// </summary>
    /// <returns></returns>
    private static bool isActiveShownPromotionalGift;
    /// <summary>
    /// A true result means the dialog was shown here. It is shown at most once while the static
    /// flag stays set, and it needs a ready, unbought gift and at least 8 finished levels.
    /// </summary>
    public bool ActiveShowPromotionalGiftDialogFirstOpen()
    {
        if (!m_IsReady)
        {
            return false;
        }
        int levelCount = LevelManager.sLevelFinished;

        if (levelCount < SHOW_PROMOTIONAL_DIALOG_FIRST_OPEN_LEVEL_MIN)
        {
            return false;
        }

        if (IsBuyed())
        {
            return false;
        }
        if (!isActiveShownPromotionalGift)
        {
            isActiveShownPromotionalGift = true;
            GiftUtil.getInstance().ShowPromotionalGiftDialog();
            return true;
        }
        return false;
    }

    private void ParseConfigJSON(string configContent)
    {
        // A parse that gives null leaves all earlier arrays, times and listeners untouched.
        configJson = JSON.Parse(configContent);

        if (configJson != null)
        {
            JSONObject asset = configJson["AssetBundle"].AsObject;

            m_FileNames = new string[1] { (string)asset["file_name"] };
            m_Urls = new string[1] { (string)asset["url"] };
            m_Md5 = new string[1] { (string)asset["md5"] };
            // The start and end times are parsed from the JSON strings with DateTime.Parse, which
            // throws if a value is missing or badly formed.
            m_StartTime = DateTime.Parse(((string)asset["start_time"]));
            m_EndTime = DateTime.Parse(((string)asset["end_time"]));
            m_SkuId = new string[1] { (string)asset["sku_id"] };
            m_CoinAdd = new string[1] { (string)asset["add_coin"] };
            m_Remove = new string[1] { (string)asset["remove_ad"] };

            // The Hint section is cached as JSON text. PropUtil reads this cache to set hint
            // prices.
            string hintJson = configJson["Hint"].ToString();

            GameData gameData = GameData.GetInstance();
            gameData.SetString("hint_activity_config_cache", hintJson);

            // Listeners are told after every successful parse, even before any download. PropUtil
            // uses this to recheck its hint pricing.
            foreach (OnPromotionalGiftUpdateMethod method in mPromotionalGiftUpdateListeners)
            {
                method(TIME_NULL);
            }

            Log("===============PromotionalGift 配置信息 Start=================");
            Log("PromotionalGift: m_FileNames = " + m_FileNames[0]);
            Log("PromotionalGift: m_Urls = " + m_Urls[0]);
            Log("PromotionalGift: m_Md5 = " + m_Md5[0]);
            Log("PromotionalGift: m_StartTime = " + m_StartTime);
            Log("PromotionalGift: m_EndTime = " + m_EndTime);
            Log("PromotionalGift: m_SkuId = " + m_SkuId[0]);
            Log("PromotionalGift: m_CoinAdd = " + m_CoinAdd[0]);
            Log("PromotionalGift: m_Remove = " + m_Remove[0]);
            Log("PromotionalGift: hintJson = " + hintJson);
            Log("===============PromotionalGift 配置信息 End===================");
        }
    }

    private void GetCacheConfig()
    {
        GameData gameData = GameData.GetInstance();

        string giftConfig = gameData.GetString("promotiuonal_gift_confid_cache", string.Empty);

        // An empty value means nothing was ever received, so nothing is replayed.
        if (giftConfig != string.Empty)
        {
            OnGetPromotionalGiftConfig(giftConfig);
        }

    }

    public static void AddPromotionalGiftListener(OnPromotionalGiftUpdateMethod deleg)
    {
        mPromotionalGiftUpdateListeners.Add(deleg);
    }

    public static void RemovePromotionalGiftListener(OnPromotionalGiftUpdateMethod deleg)
    {
        mPromotionalGiftUpdateListeners.Remove(deleg);
    }

    /// <summary>
    /// Listeners are notified every 60 seconds for as long as m_IsReady is true. They get TIME_UP
    /// once the end time is reached and TIME_DOING before that.
    /// </summary>
    private IEnumerator FlushTimeText()
    {

        while (true)
        {
            if (!m_IsReady)
            {
                yield break;
            }
            DateTime now = DateTime.Now;
            TimeSpan timeLeft = m_EndTime - now;
            foreach (OnPromotionalGiftUpdateMethod method in mPromotionalGiftUpdateListeners)
            {
                method(timeLeft <= TimeSpan.Zero ? TIME_UP : TIME_DOING);
            }

            yield return new WaitForSeconds(60);
        }
    }
    
    private static void Log(string msg)
    {
		if (PROMOTIONAL_LOG_OPEN)
			Debug.Log(msg);
    }
}
