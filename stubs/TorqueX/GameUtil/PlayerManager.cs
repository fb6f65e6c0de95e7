// Stand-in for the Torque X engine: the local players, each with the object it controls and its input map.
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.GameUtil
{
    public partial class PlayerManager
    {
        public partial class Player
        {
            public TorqueObject ControlObject { get; set; }
            public InputMap InputMap { get; set; }
            public Move Move { get; internal set; }
        }

        static PlayerManager _instance = new PlayerManager();
        public static PlayerManager Instance { get { return _instance; } }

        readonly Player[] _players = new Player[4];

        public PlayerManager() { Clear(); }

        public Player GetPlayer(int index) { return _players[index]; }

        public void Clear()
        {
            for (int i = 0; i < _players.Length; i++)
                _players[i] = new Player { InputMap = new InputMap(), Move = new Move() };
        }
    }
}
