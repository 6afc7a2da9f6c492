/*
 * Sends a consent (agreed or refused, with the device time in ms it was given at) to the server,
 * which keeps it in the player's consent record.
 */
using DradaVia;
using DradaVia.Utils;
using KWServer.Server;

namespace KWServer.Requests
{
    public class GDPRServer : BaseServer
    {
        public void UpdateGDPRAgreed(string consentID, bool agreed, long deviceTime)
        {
            Request request = new Request()
            {
                method = "POST",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/gdpr",
            };
            request.requestData.args["consentID"] = consentID;
            request.requestData.args["agreed"] = agreed;
            request.requestData.args["deviceTime"] = deviceTime;

            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), null, null, null, 0, -1f);
        }
    }
}
