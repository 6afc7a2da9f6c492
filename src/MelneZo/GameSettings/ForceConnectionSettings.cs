/*
 * Serializable block of boot, session and game thresholds plus an enabled flag. AddMappings
 * registers a getter for each of the four fields under a key equal to the field's name.
 */
using System;
using KWServer.Requests;

namespace MelneZo.GameSettings
{
    [Serializable]
    public class ForceConnectionSettings : ServerObjectBase
    {
        public int showAfterXBoots;
        public int showAfterXSessions;
        public int showAfterXGames;
        public bool enabled;

        protected override void AddMappings()
        {
            AddMapping<int>("showAfterXBoots", () => showAfterXBoots);            
            AddMapping<int>("showAfterXSessions", () => showAfterXSessions);            
            AddMapping<int>("showAfterXGames", () => showAfterXGames);            
            AddMapping<bool>("enabled", () => enabled);            
        }
    }
}
