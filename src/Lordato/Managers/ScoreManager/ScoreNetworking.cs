/*
 * Sends and receives the player's score over the network as one 32-bit integer. write adds the
 * local ScoreComponent score, or 0 when there is none, and read stores the peer's value in
 * TheirStatComponent.Score if that exists. Both sides must call these at matching points, so the
 * reader consumes exactly the one value the writer added.
 */
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using Lordato.MultiStuff;

namespace Lordato.Managers.ScoreManager
{
    public class ScoreNetworking
    {
        #region Variables

        static ScoreNetworking _instance;

        #endregion

        #region Accessors

        public static ScoreNetworking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ScoreNetworking();
                }

                return _instance;
            }
        }

        #endregion

        public void read()
        {
            int score = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            if (TheirStatComponent.Score != null)
            {
                TheirStatComponent.Score.NumPoints = score;
            }
        }
        public void write()
        {
            if(ScoreComponent.Instance != null)
                TalbeRix.NetworkingGlobals.packetWriter.Write(ScoreComponent.Instance.Score);
            else 
                TalbeRix.NetworkingGlobals.packetWriter.Write(0);
        }
        public void kill()
        {
            _instance = null;
        }
    }
}
