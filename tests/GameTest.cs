using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh engine and an empty save folder; StartGame starts the game as the player does.
public abstract class GameTest : IDisposable
{
    protected readonly string mDataPath;
    protected GameMain mGameMain;

    protected GameTest()
    {
        mDataPath = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(mDataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDataPath);
        PlayerPrefs.Reload();
        Debug.output = null;
    }

    // A new start of the app: what a new process would have.
    protected void StartGame()
    {
        HomeMain.mHasShowLoginRewardDialog = false;
        SupportMain.sAddCoin = 0;
        AndroidHost.GameHost.Install();
        mGameMain = MainScene.Build();
        PlayerLoop.Run(1f);
    }

    protected void Restart()
    {
        PlayerLoop.Reset();
        PlayerPrefs.Reload();
        StartGame();
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            string error = Player.Execute(command);
            Assert.True(error == null, command + ": " + error + "\n" + Player.Screen());
        }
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

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(mDataPath, true); } catch (IOException) { }
    }
}
