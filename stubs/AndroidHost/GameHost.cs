// Stand-in for the game's Android host (the Java side reached through AndroidJavaClass
// "com.example.wordgame.GameHost"). It answers like a phone whose services are stand-ins:
// reward videos play to the end and are reported finished, full-screen ads and banners report
// shown, the redeem-code server checks codes against a small table of its own, the theme store
// has no network; analytics uploads and store, rate and feedback requests are logged.
// Answers go back with UnityPlayer.UnitySendMessage(objectName, method, messageJson).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace AndroidHost
{
    public class GameHost
    {
        public const string JAVA_CLASS = "com.example.wordgame.GameHost";

        // Every message the game sent, as JSON, oldest first.
        public static readonly List<string> received = new List<string>();

        // The redeem server's codes: the reward, or the error it answers.
        static readonly Dictionary<string, string> sCodes = new Dictionary<string, string>
        {
            { "WORDCOIN100", "coin/100" },
            { "WORDCOIN3", "coin/3" },
            { "SPRING2020", "EXPIRED" },
            { "USEDCODE", "NO_REMAIN" },
        };
        // The codes already paid, kept across runs as the server would.
        static string UsedCodesPath { get { return Path.Combine(Application.persistentDataPath, "host_used_codes.txt"); } }

        public static void Install()
        {
            AndroidJavaObject.RegisterClass(JAVA_CLASS, typeof(GameHost));
        }

        public static string getVersionName() { return "1.0.8"; }
        public static int getVersionCode() { return 18; }
        public static bool hasMarket() { return true; }
        public static bool hasNetwork() { return true; }

        static string Answer(int what, int arg1, int arg2, string extra)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "what", what }, { "arg1", arg1 }, { "arg2", arg2 }, { "extra", extra } });
        }

        public static void onUnityMessage(string json)
        {
            received.Add(json);
            JsonElement msg = JsonDocument.Parse(json).RootElement;
            int what = msg.GetProperty("what").GetInt32();
            int arg1 = msg.GetProperty("arg1").GetInt32();
            int arg2 = msg.GetProperty("arg2").GetInt32();
            string extra = msg.GetProperty("extra").GetString();
            switch (what)
            {
                case 101:
                    Debug.Log("host: analytics " + extra);
                    break;
                case 4001:
                    Debug.Log("host: full-screen ad " + arg1 + " shown");
                    UnityPlayer.UnitySendMessage("Canvas", "OnAdMessage", Answer(4004, -1, arg1, string.Empty));
                    break;
                case 4002:
                    Debug.Log("host: banner shown");
                    UnityPlayer.UnitySendMessage("Canvas", "OnAdMessage", Answer(4004, 0, 1, "0"));
                    break;
                case 4003:
                    Debug.Log("host: reward video " + arg1 + " played to the end");
                    UnityPlayer.UnitySendMessage("Canvas", "OnAdMessage", Answer(4004, 2, 1, "0"));
                    break;
                case 4112:
                    UnityPlayer.UnitySendMessage("SupportDialog", "OnRedeemCodeChecked", CheckCode(extra));
                    break;
                case 4501:
                    Debug.Log("host: theme store asked, no network");
                    UnityPlayer.UnitySendMessage("Crossword", "HandleStoreResult", Answer(4502, 0, 0, "fail"));
                    break;
                case 4110:
                    Debug.Log("host: opens the store page to rate the game");
                    break;
                case 4111:
                    Debug.Log("host: feedback sent: " + extra);
                    break;
                default:
                    Debug.Log("host: message " + what + " (" + arg1 + ", " + arg2 + ") " + extra);
                    break;
            }
        }

        static string CheckCode(string code)
        {
            string result;
            if (!sCodes.TryGetValue(code, out result)) return Answer(4113, 0, 0, "INVALID_CODE");
            if (!result.Contains("/")) return Answer(4113, 0, 0, result);
            if (File.Exists(UsedCodesPath) && Array.IndexOf(File.ReadAllLines(UsedCodesPath), code) >= 0) return Answer(4113, 0, 0, "LIMIT_REACH");
            File.AppendAllLines(UsedCodesPath, new[] { code });
            return Answer(4113, 1, 0, result);
        }
    }
}
