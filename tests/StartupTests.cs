using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests
{
    [Fact]
    public void InitializeLoadsMainWithSavedNewGame()
    {
        var container = TestGame.Start();
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.True(container.Resolve<SaveLoad>().Load() != null);
    }
}
