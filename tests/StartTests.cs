/*
 * The start: its scenes on the server stand-in, played from typed commands as a user would.
 */
using Example;
using UnityEngine;
using Xunit;

public class StartTests : TestGame
{
    [Fact]
    public void TypedCommandsClearTheFirstStageAndARestartKeepsTheGems()
    {
        StartGame();
        foreach (string line in new[] { "wait 2", "press ContinueButton", "tap", "wait 2", "press ClaimButton", "wait 2" })
        {
            Example.Program.Execute(line);
        }

        Assert.Equal(1, LevelManager.Instance.Level);
        Assert.Equal(5, Ellavio.GetInt("GEMS"));

        Restart();
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(5, Ellavio.GetInt("GEMS"));
    }
}
