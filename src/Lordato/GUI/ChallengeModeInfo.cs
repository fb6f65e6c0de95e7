/*
 * Rotates one in-scene text element through a player's recorded stats for the current challenge
 * level, while a second text element shows what the level requires. State classes are registered
 * with the FSM singleton under string keys. Each state writes one stat line in Enter, adds tick
 * time in update, and returns the next state's key from Execute once TimeToShowAccomplishments is
 * exceeded. ProcessTick calls update and then FSM.Execute on every tick. The requirement text is
 * rewritten each time the "RoundStarted" event fires.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;
using Lordato.GUI;
using Lordato.Globals;

namespace Lordato.GUI
{
    /// <summary>
    /// Cycles through the player's stats for the current challenge level and shows the level's requirement.
    /// </summary>
    [TorqueXmlSchemaType]
    public class ChallengeModeInfo : TorqueComponent,
        ITickObject, IFSMObject
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public T2DSceneObject CurrentReqs
        {
            get { return _currentReqs; }
            set { _currentReqs = value; }
        }

        public T2DSceneObject PastAccomplishments
        {
            get
            {
                return _pastAccomplishments;
            }
            set
            {
                _pastAccomplishments = value;
            }
        }

        public float TimeToShowAccomplishments
        {
            get
            {
                return _timeToShowAccomplishments;
            }
            set
            {
                _timeToShowAccomplishments = value;
            }
        }

        [XmlIgnore]
        public FSMState CurrentState
        {
            get { return _currentState; } 
            set { _currentState = value; } 
        }

        [XmlIgnore]
        public FSMState PreviousState
        {
            get { return _prevState; }
            set { _prevState = value; }
        }

        public void ProcessTick(Move move, float dt)
        {
            // For levels 43 and above, every tick returns before any setup or state work, so no
            // stat text is written.
            if (LordatoGlobals.CurrentLevel >= 43)
            {
                return;
            }
            // The two text components are looked up once, on the first tick that passes the level
            // check, rather than at registration.
            if (!doneSetup)
            {
                _currentReqsText = _currentReqs.Components.FindComponent<InSceneTextElement>();
                _accomplishText = _pastAccomplishments.Components.FindComponent<InSceneTextElement>();
                doneSetup = true;
            }

            // On the first tick the machine starts in HighScore, and its Enter is called directly
            // so the first stat line and currentLevelShowing are set before update runs.
            if (CurrentState == null)
            {
                CurrentState = FSM.Instance.GetState(this, High_Score);
                CurrentState.Enter(this);
            }

            (CurrentState as ChallengeModeInfoState).update(this, dt);

            // Because update runs before FSM.Execute, the timer already includes this tick's dt
            // when the current state's Execute compares it.
            FSM.Instance.Execute(this);
        }

        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        private FSMState _currentState, _prevState;

        protected const String Fastest_Loss = "FastestLoss";
        protected const String Slowest_Win = "SlowestWin";
        protected const String Fastest_Win = "FastestWin";

        protected const String Total_Losses = "TotalLosses";
        protected const String Total_Wins = "TotalWins";

        protected const String Average_Score = "AverageScore";
        protected const String High_Score = "HighScore";

        T2DSceneObject _pastAccomplishments;
        T2DSceneObject _currentReqs;

        float _timeToShowAccomplishments;

        InSceneTextElement _accomplishText; InSceneTextElement _currentReqsText;

        /// <summary>
        /// This timer is static, so it is shared by every ChallengeModeInfo instance: each Enter
        /// resets it, and each live instance adds its own dt to it.
        /// </summary>
        protected static float showStartElapsed = 0.0f;
        /// <summary>
        /// This is the level whose stats are on screen. Only HighScoreState.Enter sets it, so the
        /// other states compare CurrentLevel against it and return to HighScore when the level
        /// changes.
        /// </summary>
        protected int currentLevelShowing = 0;

        private bool doneSetup = false;

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            // In campaign or tutorial the owner is marked for deletion, but registration still
            // succeeds. No tick callback, states or event handler are added.
            if (CampaignGlobals.inCampaign || LordatoGlobals.InTutorial)
            {
                SceneObject.MarkForDelete = true;
                return true;
            }
            ProcessList.Instance.AddTickCallback(owner, this);

            FSM.Instance.RegisterState<HighScoreState>(this,
                High_Score);
            FSM.Instance.RegisterState<SlowestWin>(this,
                Slowest_Win);
            FSM.Instance.RegisterState<FastestLoss>(this,
                Fastest_Loss);

            FSM.Instance.RegisterState<FastestWinState>(this,
               Fastest_Win);
            FSM.Instance.RegisterState<TotalLosses>(this,
               Total_Losses);
            FSM.Instance.RegisterState<TotalWins>(this,
                Total_Wins);

            FSM.Instance.RegisterState<AverageScore>(this,
               Average_Score);

            // The handler added here is removed again in _OnUnregister, so an unregistered
            // component no longer receives round-start events.
            GarageGames.Torque.GameUtil.EventRouter.Instance.add("RoundStarted", roundStarted);
            return true;
        }

        protected override void _OnUnregister()
        {
            GarageGames.Torque.GameUtil.EventRouter.Instance.remove("RoundStarted", roundStarted);
            if (SceneObject != null)
            {
                ProcessList.Instance.RemoveObject(SceneObject);
            }
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        public void roundStarted()
        {
            // The text component is looked up again here, so this handler does not depend on
            // ProcessTick having run its one-time setup.
            _currentReqsText = _currentReqs.Components.FindComponent<InSceneTextElement>();
            // A MaxPoints requirement shows "Required Score: N"; any other requirement kind shows
            // "Destroy Limit: N", where N is ValueToSatisfy.
            if (RequirementComponent.Instance.LevelRequirements == RequirementComponent.Requirements.MaxPoints)
            {
                _currentReqsText.Text = "Required Score: " + RequirementComponent.Instance.ValueToSatisfy;
            }
            else
			{
				_currentReqsText.Text = "Destroy Limit: " + RequirementComponent.Instance.ValueToSatisfy;
            }
        }

        /// <summary>
        /// This adds an update hook that ProcessTick calls every tick with dt. Each concrete state
        /// keeps its own Enter and Execute.
        /// </summary>
        protected abstract class ChallengeModeInfoState : FSMState
        {
            public abstract override string Execute(IFSMObject obj);

            public virtual void update(ChallengeModeInfo info, float elapsed)
            {
            }
        }

        protected class HighScoreState : ChallengeModeInfoState
        {
            /// <summary>
            /// The stats row index is Math.Abs(CurrentLevel - 1): level 1 reads row 0, and level 0
            /// reads row 1 instead of -1. Entering also resets the shared timer and records which
            /// level is being shown.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "High Score: " +
                    LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)].HighScore.ToString();
                showStartElapsed = 0.0f;
                (obj as ChallengeModeInfo).currentLevelShowing = LordatoGlobals.CurrentLevel;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
                // HighScore handles a level change here by re-entering itself, which rewrites the
                // text for the new level and restarts the timer, since its Execute never returns
                // High_Score.
                if (LordatoGlobals.CurrentLevel != info.currentLevelShowing)
                {
                    Enter(info);
                }
            }

            public override string Execute(IFSMObject obj)
            {
                // With TimeToShowAccomplishments 3 and ticks of 1 second, the timer reads 1, 2 and
                // 3 without effect, and the move to TotalLosses happens on the fourth tick.
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return Total_Losses;
                }
                return null;
            }
        }

        protected class FastestWinState : ChallengeModeInfoState
        {
            /// <summary>
            /// The fastest time is rounded to two decimal places before " Seconds" is appended;
            /// this row is also indexed through Math.Abs.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Fastest Win: " + 
                    TorqueUtil.ToDecimalPlaces(LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)].FastestTime, 2).ToString()
                    + " Seconds";
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            public override string Execute(IFSMObject obj)
            {
                // The level check comes before the timeout, so a level change always leads back to
                // HighScore, even when the display time has also run out.
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return Slowest_Win;
                }
                return null;
            }
        }

        protected class SlowestWin : ChallengeModeInfoState
        {
            /// <summary>
            /// Unlike HighScore, FastestWin and TotalLosses, this row is indexed with CurrentLevel
            /// - 1 directly, with no Math.Abs.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Latest Victory: " +
                    TorqueUtil.ToDecimalPlaces(LordatoGlobals.Stats.ChallengeLevels[LordatoGlobals.CurrentLevel - 1].SlowestTime, 2).ToString()
                    + " Seconds";
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            public override string Execute(IFSMObject obj)
            {
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return Total_Wins;
                }
                return null;
            }
        }

        protected class TotalWins : ChallengeModeInfoState
        {
            /// <summary>
            /// Shows the win count; after its display time it hands over to TotalLosses.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Total Wins: " + LordatoGlobals.Stats.ChallengeLevels[LordatoGlobals.CurrentLevel - 1].Wins.ToString();
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            public override string Execute(IFSMObject obj)
            {
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return Total_Losses;
                }
                return null;
            }
        }

        protected class TotalLosses : ChallengeModeInfoState
        {
            /// <summary>
            /// Shows the loss count under the label "Attempts", using the Math.Abs row index.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Attempts: " +
                    LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)].Losses.ToString();
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            /// <summary>
            /// Both branches lead to HighScore, so when starting from HighScore the display
            /// alternates between HighScore and this state.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return High_Score;
                }
                return null;
            }
        }

        protected class AverageScore : ChallengeModeInfoState
        {
            /// <summary>
            /// Shows the average score; its Execute moves on to FastestLoss, which then returns to
            /// HighScore.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Average Score: " +
                    LordatoGlobals.Stats.ChallengeLevels[LordatoGlobals.CurrentLevel - 1].AvgScore.ToString();
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            public override string Execute(IFSMObject obj)
            {
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return Fastest_Loss;
                }
                return null;
            }
        }

        protected class FastestLoss : ChallengeModeInfoState
        {
            public override void Enter(IFSMObject obj)
            {
                (obj as ChallengeModeInfo)._accomplishText.Text = "Fastest Loss: " +
                    TorqueUtil.ToDecimalPlaces(LordatoGlobals.Stats.ChallengeLevels[LordatoGlobals.CurrentLevel - 1].FastestLost, 2).ToString()
                    + " Seconds";
                showStartElapsed = 0.0f;
                base.Enter(obj);
            }

            public override void update(ChallengeModeInfo info, float elapsed)
            {
                showStartElapsed += elapsed;
            }

            /// <summary>
            /// As in TotalLosses, either a level change or the timeout returns to HighScore.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (LordatoGlobals.CurrentLevel != (obj as ChallengeModeInfo).currentLevelShowing)
                {
                    return High_Score;
                }
                if (showStartElapsed > (obj as ChallengeModeInfo).TimeToShowAccomplishments)
                {
                    return High_Score;
                }
                return null;
            }
        }
    }
}
