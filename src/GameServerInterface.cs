/*
 * Maps two server type keys to the Level and LevelOrder classes the factory builds.
 */
using GameRequests;
using KWServer.Server;

public class GameServerInterface : ServerInterface
{
    public override void RegisterServerObjects()
    {
        ServerObjectFactory.RegisterType<Level>("gunpuzzle_level");
        ServerObjectFactory.RegisterType<LevelOrder>("level_order");
    }
}
