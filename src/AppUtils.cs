using SimpleJSON;
using UnityEngine;

/// <summary>
/// The game's line to its Android host: messages as Message JSON to the host class, whose answers come back
/// through UnitySendMessage; the app's version, market and network; analytics events (message 101).
/// </summary>
public class AppUtils
{
    public const string HOST_CLASS = "com.example.wordgame.GameHost";

    public const int MSG_UPLOAD_101 = 101;
    public const int MSG_GET_PROMOTIONAL_GIFT_CONFIG = 4007;

    private static AndroidJavaClass sHost;

    private static AndroidJavaClass Host
    {
        get
        {
            // The host class is looked up on first use and then reused.
            if (sHost == null)
            {
                sHost = new AndroidJavaClass(HOST_CLASS);
            }
            return sHost;
        }
    }

    public static void SendHostMessage(int what, int arg1, int arg2)
    {
        // An empty extra rather than null.
        SendHostMessage(what, arg1, arg2, string.Empty);
    }

    public static void SendHostMessage(int what, int arg1, int arg2, string extra)
    {
        Message msg = Message.Obtain(what, arg1, arg2, null);
        msg.extra = extra;
        Host.CallStatic("onUnityMessage", msg.ToJson());
    }

    public static string GetVersionName()
    {
        return Host.CallStatic<string>("getVersionName");
    }

    public static int GetVersionCode()
    {
        return Host.CallStatic<int>("getVersionCode");
    }

    public static bool HasMarket()
    {
        return Host.CallStatic<bool>("hasMarket");
    }

    public static bool HasNetwork()
    {
        return Host.CallStatic<bool>("hasNetwork");
    }

    /// <summary>
    /// The level-skipping cheat is there in test builds: version code 0 or odd.
    /// </summary>
    public static bool IsGoldenFingerEnabled()
    {
        int versionCode = GetVersionCode();
        // Version code 0 or 7 turns it on and 8 turns it off; a negative odd code turns it on too,
        // since -3 % 2 is -1.
        return versionCode == 0 || versionCode % 2 != 0;
    }

    public static void GetPromotionalGiftConfig(string configName)
    {
        SendHostMessage(MSG_GET_PROMOTIONAL_GIFT_CONFIG, 0, 0, configName);
    }

    public static void Upload101(string action)
    {
        Upload101(action, string.Empty, string.Empty, null, false);
    }

    public static void Upload101(string action, string value, string entrance)
    {
        Upload101(action, value, entrance, null, false);
    }

    public static void Upload101(string action, string value, string entrance, object tab)
    {
        Upload101(action, value, entrance, tab, false);
    }

    /// <summary>
    /// Hands an analytics event to the host; immediately asks it to send at once rather than in a batch.
    /// </summary>
    public static void Upload101(string action, string value, string entrance, object tab, bool immediately)
    {
        // A null value or entrance, or a null tab, goes as an empty string; a tab goes as its
        // ToString, so 2 is sent as "2".
        JSONObject json = new JSONObject();
        json.Add("action", action);
        json.Add("value", value ?? string.Empty);
        json.Add("entrance", entrance ?? string.Empty);
        json.Add("tab", tab == null ? string.Empty : tab.ToString());
        // arg1 is 1 only for an immediate send; every shorter overload passes false.
        SendHostMessage(MSG_UPLOAD_101, immediately ? 1 : 0, 0, json.ToString());
    }

    public static void Upload101WithEntrance(string action, string value, string entrance)
    {
        Upload101(action, value, entrance, null, false);
    }

    public static void Upload101WithTab(string action, string value, int tab)
    {
        Upload101(action, value, string.Empty, tab, false);
    }
}
