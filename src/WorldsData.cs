/*
 * Loads the level order from the server and groups the levels into worlds. A fetch runs on
 * construction and again for every new player. The success callback splits the ordered level ids
 * into worlds, each closed by a boss level. GetWorld maps an out-of-range world number back into
 * the list by stepping back through the last worlds.
 */
using GameRequests;
using DradaVia;
using KWServer.Events;
using KWServer.Requests;
using KWServer.Server;
using System.Collections;
using System.Collections.Generic;

public class WorldsData : LevelServer.IDelegate
{
    public struct World
    {
        public List<string> Scenes;
        public List<string> ObjectIDs;
    }

    LevelServer m_levelServer;

    readonly int m_repeatLast = 30;

    private List<World> m_worlds = new List<World>();

    public WorldsData()
    {
        ServerEvents.NewPlayer += HandleNewPlayer;

        // Each fetch creates a new LevelServer that reports back through this object's delegate
        // methods.
        FetchLevels();
    }

    private void HandleNewPlayer(Player player)
    {
        FetchLevels();
    }

    private void FetchLevels()
    {
        m_levelServer = new LevelServer(this);
        m_levelServer.GetLevels();
    }

    public World GetWorld(int world)
    {
        int worldIndex = world;
        int repeatXLevels = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.repeatLastXLevels;
        // Example: with 10 worlds and repeatLastXLevels 3, world 12 becomes 9, so worlds 7 to 9
        // repeat.
        while (worldIndex >= m_worlds.Count)
        {
            worldIndex -= repeatXLevels;
        }
        // Clamps to the first world when stepping back goes below zero.
        if (worldIndex < 0)
        {
            worldIndex = 0;
        }
        return m_worlds[worldIndex];
    }


    #region LevelServer.IDelegate
    public void GetLevelsSuccess(ResponseObjectHandler objHandler)
    {
        if(m_worlds != null)
        {
            // A successful response replaces all earlier worlds.
            m_worlds.Clear();
        }

        LevelOrder tmpOrder = objHandler.GetHelperObject<LevelOrder>();
        int levelCount = tmpOrder.orderedLevelIDs.Length;

        World tmpWorld = new World
        {
            Scenes = new List<string>(),
            ObjectIDs = new List<string>()
        };
        for (int i = 0; i < levelCount; ++i)
        {
            string levelId = tmpOrder.orderedLevelIDs[i];
            Level level = objHandler.GetHit<Level>(levelId);
            tmpWorld.Scenes.Add(level.clientId);
            tmpWorld.ObjectIDs.Add(level.objectID);

            // A boss level ends the current world, and a fresh one starts.
            if (level.levelType == "boss")
            {
                m_worlds.Add(tmpWorld);
                tmpWorld = new World
                {
                    Scenes = new List<string>(),
                    ObjectIDs = new List<string>()
                };
            }
        }

        // Levels after the last boss form a final world of their own.
        if (tmpWorld.Scenes.Count > 0)
        {
            m_worlds.Add(tmpWorld);
        }
    }

    /// <summary>
    /// On failure, the worlds from any earlier success are kept.
    /// </summary>
    public void GetLevelsFail(Hashtable error)
    {
        
    }
    #endregion
}
