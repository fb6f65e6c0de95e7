/*
 * Plays a conversation as a chain of sound cues. playGameSound takes every Page with the given
 * index from the loaded LevelDialog, in order, and starts the first cue. On each tick, once the
 * current cue has stopped, the next page's cue starts, and after the last page the state is
 * cleared. init destroys the old singleton and creates a new one, loads the dialog for
 * LordatoGlobals.CurrentLevel, then registers the new instance and adds it to the tick list. Only
 * that new instance is ticked, so playback calls should go through Instance after init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Util;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using TalbeRix.Dialog;

namespace TalbeRix.PauseGUI
{
    public class PauseConversationManager : TorqueObject, ITickObject
    {

        private static PauseConversationManager _instance;
        /// <summary>
        /// Static, so the loaded dialog is shared across instances and survives when init replaces
        /// the singleton.
        /// </summary>
        private static LevelDialog _currentLevelDialog;
        private List<Page> _currentConversation;   // the conversation currently playing
        private Microsoft.Xna.Framework.Audio.Cue _currentLine;     // The line currently playing
        /// <summary>
        /// Position in _currentConversation of the cue now playing.
        /// </summary>
        private int _currentLineIndex;              // the current line of what conversation is currently being played
        /// <summary>
        /// init does not read this value. It loads from LordatoGlobals.CurrentLevel instead.
        /// </summary>
        private int _currentLevel = 1;


        /// <summary>
        /// singleton
        /// </summary>
        public static PauseConversationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PauseConversationManager();
                }
                return _instance;
            }
        }

        public int CurrentLevel
        {
            get { return _currentLevel; }
            set { _currentLevel = value; }
        }

        #region ITickObject Members

        /// <summary>
        /// This updates the current conversation
        /// </summary>
        /// <param name="move">What should we do?</param>
        /// <param name="elapsed">The elapsed time since the last tick</param>
        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (_currentLine != null && _currentConversation != null)
            {
                // The next line starts only after the current cue has stopped, so lines never
                // overlap.
                if (_currentLine.IsStopped)
                {
                    _currentLineIndex++;
                    //play the next line
                    if (_currentLineIndex < _currentConversation.Count)
                    {
                        
                        TorqueObject obj = TorqueObjectDatabase.Instance.FindObject("DialogBtn");
                        
                        
                            _currentLine = SoundManager.Instance.PlaySound(
                            _currentConversation[_currentLineIndex].Group,
                            _currentConversation[_currentLineIndex].Cue);
                    }
                    else
                    {
                        // After the last page the conversation is cleared, and ticks do nothing
                        // until the next playGameSound call.
                        _currentConversation = null;
                        _currentLine = null;
                        _currentLineIndex = 0;
                    }
                }
            }
        }
        #endregion
        #region IInterpolateObject Members
        /// <summary>
        /// Interpolate tick. Not needed, implemented to satisfy interface
        /// </summary>
        /// <param name="k">Interpolation value</param>
        public virtual void InterpolateTick(float k)
        {
        }

        #endregion
        #region IPersistent Members
        /// <summary>
        /// Initializes the conversationManager
        /// </summary>
        public void init()
        {
            // The old instance is removed from the process list and disposed before it is
            // replaced.
            if (_instance != null)
            {
                _instance.Destroy();
            }

            _instance = new PauseConversationManager();
            _currentLevelDialog = LevelDialog.LoadFromXml(Lordato.Globals.LordatoGlobals.CurrentLevel);

            TorqueObjectDatabase.Instance.Register(_instance);
            ProcessList.Instance.AddTickCallback(_instance);
        }

        public void playGameSound(int index)
        {
            if (_currentLine != null)
            {
                // Cuts the previous line off at once, and the conversation is replaced before the
                // next tick can advance it.
                _currentLine.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
            }

            
            // At least one page must have this index. If none do, the list is empty and the [0]
            // access below throws ArgumentOutOfRangeException.
            _currentConversation = Conversation(_currentLevelDialog, index);
            

                ///set the index of the conversation
            _currentLine = SoundManager.Instance.PlaySound(
                _currentConversation[0].Group, _currentConversation[0].Cue);
            _currentLineIndex = 0;
        }

        public void stopSound()
        {
            if (_currentLine != null)
            {
                // Stops the cue as authored rather than immediately. Clearing both fields
                // afterwards keeps ProcessTick from starting another line.
                _currentLine.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
                
            }
            _currentConversation = null;
            _currentLine = null;
        }

        public LevelDialog CurrentLevelDialog
        {
            get 
            {
                return _currentLevelDialog;
            }
            set 
            {
                _currentLevelDialog = value;
            }

        }

        /// <summary>
        /// Keeps the order pages have in Dialogs. For example, pages with indexes 1, 2, 1 and a
        /// request for 1 give the first and third pages.
        /// </summary>
        public static List<Page> Conversation(LevelDialog _dialogs, int index)
        {
            List<Page> _newdial = new List<Page>();

            foreach (Page p in _dialogs.Dialogs)
            {
                if (p.Index == index)
                    _newdial.Add(p);
            }

            return _newdial;
        }

        public void Destroy()
        {
            // remove this from the processing list
            ProcessList.Instance.RemoveObject(this);

            // tell the TorqueObject to dispose of itself
            Dispose();

            // After this, the next read of Instance creates a fresh instance that is neither
            // registered nor ticked until init runs.
            _instance = null;
        }
        #endregion
    }
}
