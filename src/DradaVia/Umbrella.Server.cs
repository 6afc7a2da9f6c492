/*
 * The server part of the Umbrella's boot: the request queue (to the URL of the scene's
 * ServerInterface), the game's server object types, the player, and the game settings (offline
 * ones from the scene's GameSettingsInterface until the server answers). It then asks for the
 * settings and the levels; the boot waits for their answers once the other parts have started
 * (so that they hear the settings arrive), and the levels are then in the disk cache, and thus
 * answered at once, when the game first asks for them.
 */
using System.Collections;
using GameRequests;
using KWServer.Requests;
using KWServer.Server;
using MelneZo.GameSettings;
using UnityEngine;

namespace DradaVia
{
    public partial class Umbrella
    {
        // The boot only fills the cache; the game reads the levels through its own WorldsData.
        private class BootLevels : LevelServer.IDelegate
        {
            public void GetLevelsSuccess(ResponseObjectHandler objHandler)
            {
            }

            public void GetLevelsFail(Hashtable error)
            {
            }
        }

        private partial IEnumerator BootServer()
        {
            ServerInterface serverInterface = GetComponentInChildren<ServerInterface>();
            Server = new ServerManager(serverInterface.ServerURL, serverInterface.LiveEnvironment);
            serverInterface.RegisterServerObjects();

            Server.RequestPlayer();
            yield return new WaitWhile(Server.HasPendingRequests);

            GameSettings = new GameSettingsManager();
            GameSettings.Initialise(GetComponentInChildren<GameSettingsInterface>());
            GameSettings.GetGameSettings();
            new LevelServer(new BootLevels()).GetLevels();
        }
    }
}
