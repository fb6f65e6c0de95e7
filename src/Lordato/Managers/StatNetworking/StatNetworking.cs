/*
 * Exchanges the local player's multiplayer record with the opponent and updates that record after
 * a match. write sends four integers from LordatoGlobals.Stats, and read stores the peer's four
 * into MultiGlobals. calculateStats folds the finished match into wins, losses and the running
 * average. A single lazily created instance is shared until kill clears it.
 */
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Util;

using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;

using Lordato.Globals;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Lordato.MultiStuff;


namespace Lordato.Managers.StatNetworking
{
    public class StatNetworking
    {
        private static StatNetworking _instance;
        public static StatNetworking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StatNetworking();

                }

                return _instance;
            }
        }

        #region Stat reading and writing
        /// <summary>
        /// Reads losses, wins, DNFs and average score in that order, which has to match the order
        /// write sends them in.
        /// </summary>
        public void read()
        {


            MultiGlobals.TheirMultiLosses = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            MultiGlobals.TheirMultiWins = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            MultiGlobals.TheirDNFs = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            MultiGlobals.TheirAvgScore = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            
          
        }

        public void write()
        {
          

            TalbeRix.NetworkingGlobals.packetWriter.Write(LordatoGlobals.Stats.MultiLoses);
            TalbeRix.NetworkingGlobals.packetWriter.Write(LordatoGlobals.Stats.MultiWins);
            TalbeRix.NetworkingGlobals.packetWriter.Write(LordatoGlobals.Stats.MultiDNF);
            TalbeRix.NetworkingGlobals.packetWriter.Write(LordatoGlobals.Stats.MultiAvgScore);

           
        }

        public void calculateStats()
        {
            // A tie counts as a loss, since only a strictly higher score sets youWon.
            if (ScoreComponent.Instance.Score > TheirStatComponent.Score.NumPoints)
            {

                LordatoGlobals.Stats.MultiWins++;
                MultiGlobals.youWon = true;
            }
            else
            {
                LordatoGlobals.Stats.MultiLoses++;
                MultiGlobals.youWon = false;

            }


            //average score stuff
            int newAvgScore = (LordatoGlobals.Stats.MultiAvgScore * LordatoGlobals.Stats.MultiGames) + RequirementComponent.Instance.Score;
            LordatoGlobals.Stats.MultiGames++;
            newAvgScore = newAvgScore / LordatoGlobals.Stats.MultiGames;
            LordatoGlobals.Stats.MultiAvgScore = newAvgScore;
        }
        #endregion
        /// <summary>
        /// Clearing the field makes the next Instance access build a fresh object.
        /// </summary>
        public void kill()
        {
            _instance = null;
        }
    }
}
