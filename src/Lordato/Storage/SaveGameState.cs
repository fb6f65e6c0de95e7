/*
 * A lazily created singleton that holds current and previous FSMState values for a save-game state
 * machine; SaveState's Execute returns null, and SavingGame inherits that behaviour unchanged.
 */
using GarageGames.Torque.Util;

namespace Lordato.Storage
{
    public class SaveGameState : IFSMObject
    {
        private static SaveGameState _instance = null;

        public FSMState CurrentState { get; set; }
        public FSMState PreviousState { get; set; }

        public SaveGameState()
        {
        }

        /// <summary>
        /// Created on first access; all callers share this one object and its states.
        /// </summary>
        public static SaveGameState Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SaveGameState();
                }
                return _instance;
            }
        }

        protected class SaveState : FSMState
        {
            public override string Execute(IFSMObject obj)
            {
                return null;
            }
        }

        protected class SavingGame : SaveState
        {
        }
    }
}
