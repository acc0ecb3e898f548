/*
 * Sets the engine's data path to a per-instance temporary folder after a reset, zeroes the input
 * axes and registers the scenes; Dispose resets again and deletes the folder.
 */
using System;
using System.IO;
using CnControls;
using UnityEngine;

// Each test starts from an empty engine, fresh run data and registered scenes.
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Echo = false;
        Directory.CreateDirectory(DataDir);
        EngineHost.Reset();
        EngineHost.DataPath = DataDir;
        foreach (var axis in new[] { "Horizontal", "Vertical", "Horizontal_M", "Vertical_M" })
            CnInputManager.SetAxis(axis, 0);
        MenuScenes.Register();
        LevelScene.Register();
    }

    protected static void Load(string scene, int frames = 1)
    {
        EngineHost.LoadScene(scene);
        EngineHost.Step(frames);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        // A folder that cannot be removed is left in place instead of failing the test.
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
