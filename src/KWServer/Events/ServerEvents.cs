/*
 * Static events raised through the Send methods; each method checks for subscribers first, so
 * raising an event with no handlers attached does nothing.
 */
using KWServer.Requests;

namespace KWServer.Events
{
    public class ServerEvents
    {
        public delegate void BasicEvent();
        public delegate void PlayerEvent(Player player);

        /// <summary>
        /// Because the events are static, handlers stay attached across all instances until they
        /// are removed with -=.
        /// </summary>
        public static event BasicEvent PlayableAdShown;
        public static void SendPlayableAdShownEvent()
        {
            if (PlayableAdShown != null)
                PlayableAdShown();
        }
        
        public static event PlayerEvent NewPlayer;
        /// <summary>
        /// The same Player object is passed to every subscribed handler.
        /// </summary>
        public static void SendNewPlayerEvent(Player player)
        {
            if (NewPlayer != null)
                NewPlayer(player);
        }

        public static event BasicEvent ServerRecievedCountryCode;
        public static void SendServerRecievedCountryCodeEvent()
        {
            if (ServerRecievedCountryCode != null)
                ServerRecievedCountryCode();
        }
    }
}
