/*
 * Plays a campaign conversation one voiced line at a time. doDialog loads the pages for the
 * current level or for the end of the game, takes controller input and starts a DialogChecker
 * thread. Ticks from both the process list and that thread then advance playback. Each time the
 * previous line's sound cue has stopped, a tick plays the next page's cue and shows a dialog box
 * cloned from a template chosen by aspect ratio. After the last page, or when Start is pressed,
 * EndConversation releases control, closes the dialog view, loads the credits or resumes music,
 * and marks the manager for deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using SaveTheCore;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using System.Runtime.CompilerServices;
using TalbeRix.Utils;
using TalbeRix.Menu;
using StarterGame2D;
using Lordato;
using Lordato.Dialog;
using Lordato.Globals;
using Lordato.Music;
using Lordato.Utils;

namespace TalbeRix.Dialog
{
    public class CampaignDialogManager : TorqueObject, ITickObject, IPieceControllable
    {
        /// <summary>
        /// Dialog boxes created on a checker tick (elapsed 0) wait here until a process-list tick
        /// with positive elapsed time registers them and fills in their text.
        /// </summary>
        private List<T2DSceneObject> registerQueue = new List<T2DSceneObject>();
        private List<int> _queue = new List<int>();
        public bool playingDialog;
        /// <summary>
        /// Static, so it is shared by all managers. It is set to 1 whenever a new line starts,
        /// which makes the next tick from either source return at once.
        /// </summary>
        private static int parity;
        private LevelDialog _currentLevelDialog;
        /// <summary>
        /// Copy of the loaded pages. It is null before doDialog and after EndConversation, and
        /// while it is null ProcessTick starts no lines.
        /// </summary>
        private List<Page> _currentConversation;
        private Cue _currentLine;
        private int _currentLineIndex;
        private CampaignDialogManager _instance;
        private bool skippingImages;

        private Thread _checkerThread;
        private DialogChecker _checker;

        private class DialogChecker
        {
            private CampaignDialogManager _campaignDialogManager;
            public void checkDialog()
            {
                // Waits up to 8 x 250 ms, about two seconds, before ticking. It gives up early if
                // the guide is shown, the game is over, the manager is gone or unregistered, or a
                // quit is in progress.
                for (int i = 0; i < 8; i++)
                {
                    Thread.Sleep(250);
                    if (Guide.IsVisible)
                        return;
                    if (Game.gameOver)
                        return;
                    if (_campaignDialogManager == null || !_campaignDialogManager.IsRegistered)
                        return;
                    if (QuitUtils.quiting)
                        return;
                }
                while (_campaignDialogManager != null)
                {
                    if (Guide.IsVisible)
                        return;
                    if (Game.gameOver)
                        return;
                    // Reads the shared field into a local once, so a kill on another thread
                    // between the check and the ProcessTick call cannot leave a null reference.
                    CampaignDialogManager cdm = _campaignDialogManager;
                    if (cdm == null || !cdm.IsRegistered)
                        return;
                    if (QuitUtils.quiting)
                        return;
                    // Elapsed 0 marks a checker tick: ProcessTick then queues boxes instead of
                    // registering them, and never ends the conversation itself.
                    cdm.ProcessTick(null, 0.0f);
                    Thread.Sleep(250);
                }
            }
            public void init(CampaignDialogManager cdm)
            {
                _campaignDialogManager = cdm;
            }
            public void kill()
            {
                _campaignDialogManager = null;
            }
        }
        #region IPieceControllable Members

        public void onPosses()
        {
        }

        public void onUnPosses()
        {
        }

        public void moveLeft()
        {
        }

        public void moveRight()
        {
        }

        public void moveUp()
        {
        }

        public void moveDown()
        {
        }

        public void selectA()
        {
        }

        public void selectB()
        {
        }

        /// <summary>
        /// Start skips the remaining lines and ends the conversation immediately.
        /// </summary>
        public void selectStart()
        {
            EndConversation();
        }

        public void selectSelect()
        {
        }

        public void rightTrigger()
        {
        }

        public void leftTrigger()
        {
        }

        public void rightBumper()
        {
        }

        public void leftBumper()
        {
        }

        #endregion

        #region ITickObject Members

        // The checker thread and the process list both tick this manager, and Start ends the
        // conversation from the main thread: these run one at a time.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void ProcessTick(Move move, float elapsed)
        {
            // Once the manager is unregistered, the checker is told to stop and nothing else runs.
            if (!IsRegistered)
            {
                _checker.kill();
                return;
            }

            if (parity > 0)
            {
                parity--;
                return;
            }

            // Without a controller there is no input target to take, so the tick waits.
            if (BasicController.Instance == null)
                return;
            if (elapsed > 0)
            {
                // Drains queued boxes only while a conversation is loaded. Each box's text, image
                // and title come from the page at the index stored when the box was queued.
                if (registerQueue.Count > 0 && _currentConversation != null)
                {
                    while (registerQueue.Count > 0)
                    {   
                        TorqueObjectDatabase.Instance.Register(registerQueue[0]);
                        CampaignDialogComponent cdc = registerQueue[0].Components.FindComponent<CampaignDialogComponent>();
                        cdc.setDialog(_currentConversation[cdc.DialogIndex].Text);
                        cdc.setImage(_currentConversation[cdc.DialogIndex].Image);
                        cdc.setTitle(_currentConversation[cdc.DialogIndex].Title);
                        if (cdc.DialogIndex == _currentConversation.Count)
                        {
                             CampaignDialogComponent.LastDialog = registerQueue[0];
                        }

                        registerQueue.RemoveAt(0);
                    }
                }


            }


            if (_currentConversation != null)
            {
                // A new line starts only when no cue has played yet or the previous one has
                // finished, so each line's voice sets the pace.
                if (_currentLine == null || _currentLine.IsStopped)
                {
                    parity = 1;
                    // The process list is paused and control retaken on every new line, not only
                    // at the start.
                    ProcessList.Instance.IsPaused = true;

                    BasicController.Instance.ControlledItem = this;

                    if (_currentLineIndex < _currentConversation.Count)
                    {
                        _currentLine = SoundManager.Instance.PlaySound(_currentConversation[_currentLineIndex].Group, _currentConversation[_currentLineIndex].Cue);

                        T2DSceneObject dialogboxTemplate;
                        // 16:9 canvases use the "DialogBox169" template; others use "DialogBox43".
                        if (ResolutionUtils.is16x9()) dialogboxTemplate = TorqueObjectDatabase.Instance.FindObject("DialogBox169") as T2DSceneObject;
                        else dialogboxTemplate = TorqueObjectDatabase.Instance.FindObject("DialogBox43") as T2DSceneObject;

                        T2DSceneObject dialogbox = dialogboxTemplate.Clone() as T2DSceneObject;
                        // If the clone or its CampaignDialogComponent is missing,
                        // CampaignView.Instance gets a new empty folder and the tick returns
                        // without advancing the line index, after the line's cue has already
                        // started.
                        if (dialogbox == null)
                        {
                            CampaignView.Instance.Folder = new TorqueFolder();
                            return;
                        }
                        CampaignDialogComponent cdc = dialogbox.Components.FindComponent<CampaignDialogComponent>();
                        if (cdc == null)
                        {
                            CampaignView.Instance.Folder = new TorqueFolder();
                            return;
                        }
                        if (_currentConversation == null) return;
                        // Boxes for every speaker other than "Gertrude" are flipped horizontally.
                        if (_currentConversation[_currentLineIndex].Title != "Gertrude")
                        {
                            dialogbox.FlipX = true;
                        }
                        // Checker ticks only queue the box and record which page it shows;
                        // process-list ticks register and fill it right away.
                        if (elapsed == 0)
                        {
                            registerQueue.Add(dialogbox);
                            cdc.DialogIndex = _currentLineIndex;
                        }
                        else
                        {
                            TorqueObjectDatabase.Instance.Register(dialogbox);
                            cdc.setDialog(_currentConversation[_currentLineIndex].Text);
                            cdc.setImage(_currentConversation[_currentLineIndex].Image);
                            cdc.setTitle(_currentConversation[_currentLineIndex].Title);
                        }

                        _currentLineIndex++;
                        // Reaching the count means this box belongs to the final page. With three
                        // pages, the index goes 0, 1, 2, and the box shown for index 2 becomes
                        // LastDialog.
                        if (_currentLineIndex == _currentConversation.Count)
                        {
                            CampaignDialogComponent.LastDialog = dialogbox;
                        }
                    }
                    else
                    {
                        // Past the last page, a checker tick returns, so the conversation ends
                        // only on a process-list tick with positive elapsed time or through Start.
                        if (elapsed == 0)
                        {
                            return;
                        }
                        EndConversation();
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void EndConversation()
        {
            _currentConversation = null;
            _currentLine = null;
            EventRouter.Instance.update("EndingConversationCampaign");
            // Control is released only if this manager still holds it, so another controlled item
            // is left alone.
            if (BasicController.Instance.ControlledItem == this)
            {
                BasicController.Instance.ControlledItem = null;
            }
            DialogView.Instance.kill();
            _checker.kill();
            // A level number one past NumLevels marks the end of the campaign, so the credits load
            // instead of music resuming; with 10 levels, that is level 11.
            if (LordatoGlobals.CurrentLevel == (LordatoGlobals.NumLevels + 1))
            {
                LevelLoader.Instance.loadLevel(StartUtils.startCreditsScreen);
            }
            else
            {
                MusicManager.Instance.PlayMusic(true);
            }
            MarkForDelete = true;
        }
        #endregion

        #region Operations

        public void init()
        {
            doDialog(false);
        }

        /// <summary>
        /// Runs in this order: music off, the conversation start event, input taken, pages loaded,
        /// the checker thread started and the line index reset. The first line plays on a later
        /// tick, not here.
        /// </summary>
        public void doDialog(bool endOfGame)
        {
            MusicManager.Instance.PlayMusic(false);
            EventRouter.Instance.update("StartingConversationCampaign");
            BasicController.Instance.ControlledItem = this;
            // The end-game dialog is loaded by a fixed name, and the level dialog by the current
            // level.
            if (endOfGame) _currentConversation = Conversation(LevelDialog.LoadFromXml("EndGameDialog"));
            else _currentConversation = Conversation(LevelDialog.LoadFromXml(LordatoGlobals.CurrentLevel));
            _checker = new DialogChecker();
            _checker.init(this);
            Thread checkerThread = new Thread(_checker.checkDialog);
            checkerThread.Start();
            _currentLineIndex = 0;
            DialogView.Instance.init();
        }

        #endregion

        /// <summary>
        /// Registering pauses the process list, takes input and adds this manager to the tick
        /// callbacks. It also sets IsPersistent and subscribes kill to the QuitingGame event, which
        /// marks the manager for deletion.
        /// </summary>
        public override bool OnRegister()
        {
            base.OnRegister();
            
            ProcessList.Instance.IsPaused = true;
            BasicController.Instance.ControlledItem = this;

            ProcessList.Instance.AddTickCallback(this);
            

            IsPersistent = true;

            EventRouter.Instance.add(QuitUtils.QuitingGame, kill);
            return true;
        }

        public void kill()
        {
            MarkForDelete = true;
        }

        public override void OnUnregister()
        {
            // Undoes OnRegister: stops the checker, leaves the process list and unsubscribes from
            // QuitingGame. The base call is made only if the manager is still registered.
            _checker.kill();
            ProcessList.Instance.RemoveObject(this);
            EventRouter.Instance.remove(QuitUtils.QuitingGame, kill);
            if (IsRegistered)
                base.OnUnregister();
        }

        #region ITickObject Members

        public virtual void InterpolateTick(float k) { }

        #endregion

        public LevelDialog CurrentLevelDialog
        {
            get { return _currentLevelDialog; }
            set { _currentLevelDialog = value; }
        }
        /// <summary>
        /// Copies the page references into a new list, so later changes to the LevelDialog's
        /// collection do not alter the manager's list.
        /// </summary>
        public List<Page> Conversation(LevelDialog _dialogs)
        {
            List<Page> pages = new List<Page>();
            
            foreach (Page p in _dialogs.Dialogs)
            {
                pages.Add(p);
            }

            return pages;
        }
    }
}
