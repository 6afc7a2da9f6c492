/*
 * The start: its scenes on the server stand-in, played from typed commands as a user would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Example;
using GameServer;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TypedCommandsClearTheFirstStageAndARestartKeepsTheGems()
    {
        string save = Path.Combine(Path.GetTempPath(), "gunpuzzle-start-" + Guid.NewGuid().ToString("N"));
        string server = GameServerHost.Start(0);
        // A new process starts with no gunmen in Gunman's static sets; earlier boots in this one
        // left theirs there.
        foreach (string set in new[] { "s_aliveEnemies", "s_gunmenWithGuns" })
        {
            ((HashSet<Gunman>)typeof(Gunman).GetField(set, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
        try
        {
            GameScene.Start(server, save);
            foreach (string line in new[] { "wait 2", "press ContinueButton", "tap", "wait 2", "press ClaimButton", "wait 2" })
            {
                Assert.True(Example.Program.Execute(line));
            }

            Assert.Equal(1, LevelManager.Instance.Level);
            Assert.Equal(5, Ellavio.GetInt("GEMS"));

            Host.Quit();
            GameScene.Start(server, save);
            Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel"));
            Assert.Equal(5, Ellavio.GetInt("GEMS"));
        }
        finally
        {
            GameplayEvents.SendResetLevelEvent();
            GameServerHost.Stop();
            Directory.Delete(save, true);
        }
    }
}
