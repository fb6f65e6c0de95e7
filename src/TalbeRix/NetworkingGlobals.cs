/*
 * Holds shared multiplayer state as static fields: the current session, the sessions found and the
 * selected index, a packet reader and writer, and the host flag.
 */
using Microsoft.Xna.Framework.Net;

namespace TalbeRix
{
    public static class NetworkingGlobals
    {
        #region Network Properties
        public static NetworkSession networkSession;
        public static AvailableNetworkSessionCollection availableSessions;
        public static int selectedSessionIndex;
        public static PacketReader packetReader = new PacketReader();
        public static PacketWriter packetWriter = new PacketWriter();
        public static bool isHost = false;
        #endregion
    }

}
