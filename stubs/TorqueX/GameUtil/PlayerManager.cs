// Stand-in for the Torque X engine: the local players, each with the object it controls, its input map and the
// move that its map's stick bindings fill and its control object gets each tick.
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.GameUtil
{
    public partial class PlayerManager
    {
        public partial class Player
        {
            internal readonly Move Move = new Move();
            readonly InputMap _inputMap;

            internal Player() { _inputMap = new InputMap { PlayerMove = Move }; }

            public TorqueObject ControlObject { get; set; }
            public InputMap InputMap { get { return _inputMap; } }
        }

        static PlayerManager _instance = new PlayerManager();
        public static PlayerManager Instance { get { return _instance; } }

        readonly Player[] _players = new Player[4];

        PlayerManager() { Clear(); }

        public Player GetPlayer(int index) { return _players[index]; }

        /// <summary>The move of the player that controls the object; null when no player does.</summary>
        internal Move MoveOf(TorqueObject obj)
        {
            foreach (Player p in _players)
                if (p.ControlObject == obj) return p.Move;
            return null;
        }

        /// <summary>Fresh players with empty maps (tests call it first).</summary>
        public void Clear()
        {
            for (int i = 0; i < _players.Length; i++)
                _players[i] = new Player();
        }
    }
}
