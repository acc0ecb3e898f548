/*
 * Loads the menu and the level once each and checks their key objects come up.
 */
using Xunit;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneStartTests : GameTest
{
    [Fact]
    public void MenuAndLevelStart()
    {
        Load("MainMenu");
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
        Assert.Contains(EngineHost.Log, l => l.Contains("consent"));

        Load("SimpleGameLevel");
        Assert.NotNull(PlayerController._playerController);
        Assert.True(GameObject.Find("JoyHint").activeSelf);
    }
}
