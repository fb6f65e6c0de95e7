/*
 * Plays spoken dialogue as a queue of conversations, each the pages of the current level's dialog
 * that share an index. playGameSound enqueues an index and starts it at once if the queue was
 * empty. Each tick the next page's cue plays when the current one stops; a finished conversation
 * leaves the queue and the next one starts. init must run before play, as it creates the
 * registered, ticking instance and loads the level's dialog.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;

using Lordato.Globals;
using Lordato.Utils;

namespace TalbeRix.Dialog
{
    public class ConversationManager : TorqueObject, ITickObject
    {
        /// <summary>
        /// Static, so the dialog survives init replacing the instance.
        /// </summary>
        private static LevelDialog _currentLevelDialog;
        
        private List<Page> _currentConversation;
        /// <summary>
        /// The head of the queue is the conversation playing now; it is removed only after its last
        /// page finishes.
        /// </summary>
        private List<int> _queue = new List<int>();
        private Cue _currentLine;
        /// <summary>
        /// Position of the playing page within _currentConversation.
        /// </summary>
        private int _currentLineIndex;

        static ConversationManager() { }
        private static ConversationManager _instance;
        public static ConversationManager Instance
        {
            get
            {
                // Created lazily, but init replaces it with the instance that actually ticks.
                if (_instance == null)
                    _instance = new ConversationManager();
                return _instance;
            }
        }
        /// <summary>
        /// The tick processing
        /// </summary>
        public virtual void ProcessTick( GarageGames.Torque.Sim.Move move, float elapsed )
        {
            //IsPaused isn't being checked here for a reason
            //The sound manager should continue on when the game is paused
            if( _currentLine != null && _currentConversation != null)
            {
                // A stopped cue moves on to the next page of the same conversation.
                if (_currentLine.IsStopped) {
                    _currentLineIndex++;
                    if (_currentLineIndex < _currentConversation.Count) {
                        _currentLine = SoundManager.Instance.PlaySound(_currentConversation[_currentLineIndex].Group, _currentConversation[_currentLineIndex].Cue);
                        return;
                    }
                    _currentConversation = null;
                    _currentLine = null;
                    _currentLineIndex = 0;
                    // The finished conversation is dropped and the next queued index, if any,
                    // starts at its first page.
                    _queue.RemoveAt(0);
                    if (_queue.Count > 0) {
                        _currentConversation = Conversation(_currentLevelDialog, _queue[0]);
                        _currentLine = SoundManager.Instance.PlaySound(_currentConversation[0].Group, _currentConversation[0].Cue);
                    } 
                }
            }
            else if (_queue.Count > 0)
            {
                // Starts a queued conversation when nothing is playing.
                _currentConversation = Conversation(_currentLevelDialog, _queue[0]);
                _currentLine = SoundManager.Instance.PlaySound(_currentConversation[0].Group, _currentConversation[0].Cue);
            }
        }

        /// <summary>
        /// must be called before gameplay!  Preferrably in lordato.initializedialog
        /// </summary>
        public void init() {
            _instance = new ConversationManager();
            _currentLevelDialog = LevelDialog.LoadFromXml(LordatoGlobals.CurrentLevel);
            TorqueObjectDatabase.Instance.Register(_instance);
            ProcessList.Instance.AddTickCallback(_instance);
        }

        /// <summary>
        /// The tick interpolation
        /// </summary>
        public virtual void InterpolateTick( float k )
        {
        }

        /// <param name="index"></param>
        public void playGameSound(int index) {
            // An empty queue means nothing is playing, so the conversation starts now; otherwise
            // it waits: playGameSound(3) during conversation 2 gives queue [2, 3].
            if (_queue.Count == 0) {
                _currentConversation = Conversation(_currentLevelDialog, index);
                _currentLine = SoundManager.Instance.PlaySound(_currentConversation[0].Group, _currentConversation[0].Cue);
            }
            _queue.Add(index);
        }

        public void stopSound() {
            // Clearing the queue and stopping the cue immediately leaves the next tick with
            // nothing to play.
            _queue.Clear();
            _currentConversation = null;
            if (_currentLine != null) _currentLine.Stop(AudioStopOptions.Immediate);
            _currentLine = null;
            _currentLineIndex = 0;
        }

        /// <summary>
        /// Collects the pages whose Index matches, in dialog order; no match gives an empty list.
        /// </summary>
        public static List<Page> Conversation(LevelDialog _dialogs, int index) {
            List<Page> conv = new List<Page>();
            foreach (Page p in _dialogs.Dialogs)
                if (p.Index == index) conv.Add(p);
            return conv;
        }

        public LevelDialog CurrentLevelDialog {
            get { return _currentLevelDialog; }
            set { _currentLevelDialog = value; }
        }
    }
}
