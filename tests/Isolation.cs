using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh persistent-data folder (PlayerPrefs, saves, records) for one test.</summary>
public static class Isolation
{
    public static string FreshDataPath([CallerFilePath] string source = "")
    {
        Environment.SetEnvironmentVariable("ASSETS_PATH", Path.Combine(Path.GetDirectoryName(source), "..", "assets"));
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", path);
        UnityEngine.Engine.Reset();
        return path;
    }
}
