using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh engine and an empty save folder; StartGame starts the game as the player does.
public abstract class GameTest : IDisposable
{
    protected readonly string mDataPath;
    protected GameMain mGameMain;

    // The game writes files from other threads, so a test's folder stays until the next run starts.
    static readonly string sRoot = Path.Combine(Path.GetTempPath(), "wordgame-tests");

    static GameTest()
    {
        // Files still held open from another run raise IOException; those folders are left in
        // place.
        try { Directory.Delete(sRoot, true); } catch (IOException) { }
    }

    protected GameTest()
    {
        // A new folder for each test, so no save carries over between tests.
        mDataPath = Path.Combine(sRoot, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(mDataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDataPath);
        // Reloaded after the path changes, so the prefs come from the new, empty folder.
        PlayerPrefs.Reload();
        Debug.output = null;
    }

    // A new start of the app: the static state a new process would have.
    protected void StartGame()
    {
        // These statics would keep their values from an earlier test in the same process, so they
        // are set as a new process would have them.
        HomeMain.mHasShowLoginRewardDialog = false;
        SupportMain.sAddCoin = 0;
        LuckyConfig.mRewardBean = null;
        ResetStatic(typeof(PromotionalGift), "m_IsReady", false);
        foreach (var list in new[] { (typeof(AdManager), "sListeners"), (typeof(BillingManager), "sListeners"),
                                     (typeof(ThemeManager), "mThemeChangeListeners"), (typeof(PromotionalGift), "mPromotionalGiftUpdateListeners") })
            ((System.Collections.IList)list.Item1.GetField(list.Item2, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        AndroidHost.GameHost.Install();
        mGameMain = MainScene.Build();
        PlayerLoop.Run(1f);
    }

    static void ResetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    protected void Restart()
    {
        // The frame loop is reset before the prefs reload, so nothing of the old game writes into
        // the reloaded data.
        PlayerLoop.Reset();
        PlayerPrefs.Reload();
        StartGame();
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            string error = Player.Execute(command);
            // A failed command shows the screen as it was.
            Assert.True(error == null, command + ": " + error + "\n" + Player.Screen());
        }
    }

    // Runs frames while the game's background threads get real time, until the condition holds or time is out.
    protected static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        // Checks every 50 ms and runs 0.2 s of frames each time. Returns false if the condition
        // still fails after the time.
        for (int waited = 0; !condition() && waited < milliseconds; waited += 50)
        {
            System.Threading.Thread.Sleep(50);
            PlayerLoop.Run(0.2f);
        }
        return condition();
    }

    protected static string Text(string name)
    {
        GameObject go = Player.FindOnScreen(name, typeof(UnityEngine.UI.Text));
        Assert.True(go != null, "no text " + name + " on the screen\n" + Player.Screen());
        return go.GetComponent<UnityEngine.UI.Text>().text;
    }

    protected string Top()
    {
        return mGameMain.GetCurrentLayer().name;
    }

    // What the game left running on other threads ends in a handler that goes with a second reset, not in the next test.
    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        // The pause lets other threads reach the loop, so the second reset clears what they
        // queued.
        System.Threading.Thread.Sleep(150);
        PlayerLoop.Reset();
    }
}
