using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh engine and an empty save folder.
public abstract class GameTest : IDisposable
{
    protected readonly string mDataPath;

    protected GameTest()
    {
        mDataPath = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(mDataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDataPath);
        PlayerPrefs.Reload();
        Debug.output = null;
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(mDataPath, true); } catch (IOException) { }
    }
}
