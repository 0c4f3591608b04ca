using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void HostRunsTheGivenFramesAndExits()
    {
        Assert.Equal(0, Program.Main(new[] { "10" }));
        Assert.Equal(Scenes.First, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HostStopsWhenTheGameQuits()
    {
        Application.Quit();
        Assert.Equal(0, Program.Main(new string[0]));
        Assert.True(EngineHost.QuitRequested);
    }
}
