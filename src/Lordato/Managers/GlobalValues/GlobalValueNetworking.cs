/*
 * Mirrors one value across the network: write puts the local multi index into the outgoing packet,
 * and read takes the other player's index as an Int32, so both sides must place it at the same
 * position in the packet.
 */
using TalbeRix;
using Lordato.Globals;

namespace Lordato.Managers.GlobalValues
{
    public class GlobalValueNetworking
    {
        static GlobalValueNetworking _instance;
        public static GlobalValueNetworking Instance { get { return _instance; } set { _instance = value; } }

        public static void read()
        {
            MultiGlobals.TheirMultiIndex = NetworkingGlobals.packetReader.ReadInt32();
        }

        public static void write()
        {
            NetworkingGlobals.packetWriter.Write(MultiGlobals.MultiIndex);
        }
    }
}
