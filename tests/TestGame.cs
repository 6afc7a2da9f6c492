/*
 * What the tests that boot the game share: a server stand-in and a save folder of their own, gone
 * after each test, and boots that start from the static state of a new process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DradaVia;
using Example;
using GameServer;
using UnityEngine;

public abstract class TestGame : IDisposable
{
    protected readonly string m_url = GameServerHost.Start(0);
    protected readonly string m_save = Path.Combine(Path.GetTempPath(), "gunpuzzle-tests-" + Guid.NewGuid().ToString("N"));

    public virtual void Dispose()
    {
        Host.Reset(Path.Combine(m_save, "done"));
        GameServerHost.Stop();
        if (Directory.Exists(m_save))
        {
            Directory.Delete(m_save, true);
        }
    }

    // A new process has none of the game's handlers on the static events (the game's and the ad
    // SDK's) and no gunmen in Gunman's static sets; earlier boots in this one left theirs there, on
    // managers that Host.Reset cannot destroy. The test's own handlers stay.
    protected static void NewProcess()
    {
        foreach (Type type in typeof(Umbrella).Assembly.GetTypes().Concat(typeof(IronSourceEvents).Assembly.GetTypes()))
        {
            foreach (EventInfo e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                FieldInfo field = type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic);
                Delegate[] handlers = ((Delegate)field.GetValue(null))?.GetInvocationList() ?? new Delegate[0];
                field.SetValue(null, Delegate.Combine(handlers.Where(h => h.Method.DeclaringType.Assembly == typeof(TestGame).Assembly).ToArray()));
            }
        }
        foreach (string set in new[] { "s_aliveEnemies", "s_gunmenWithGuns" })
        {
            ((HashSet<Gunman>)typeof(Gunman).GetField(set, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
    }

    // Starts the game on the save folder as a new process does.
    protected void StartGame()
    {
        NewProcess();
        GameScene.Start(m_url, m_save);
    }

    // Quits the running game (saving, as the OS would) and starts it again on the same save.
    protected void Restart()
    {
        Host.Quit();
        StartGame();
    }
}
