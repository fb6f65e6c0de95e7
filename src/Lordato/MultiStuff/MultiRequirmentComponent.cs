/*
 * Provides a multiplayer requirement component that maps the current Score to a taunt through
 * seven configurable thresholds. It skips requirement checks while the game is loading or a dialog
 * is open. On registration it adds itself to the tick list and subscribes missionStart to the
 * "GameStarted" event, which _OnUnregister removes again. missionStart posts a mission-start taunt
 * only when MultiGlobals.MultiIndex is 0.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Lordato.Managers.TauntNetworking;
using GarageGames.Torque.GameUtil;
using Lordato.Dialog;
using Lordato.PauseGUI;
using Lordato.Globals;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class MultiRequirmentComponent : RequirementComponent
    {
        /// <summary>
        /// getTaunt tests these from TauntWin1 downward, so the thresholds must descend for every
        /// taunt to be reachable.
        /// </summary>
        private int _tauntWin1;
        private int _ecstaticWin2;
        private int _cheerWin3;
        private int _laughWin4;
        private int _happyWin5;
        private int _angryWin6;
        private int _cryWin7;

        [TorqueXmlSchemaType(DefaultValue = "50000")]
        public int TauntWin1
        {
            get { return _tauntWin1; }
            set { _tauntWin1 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "25000")]
        public int EcstaticWin2
        {
            get { return _ecstaticWin2; }
            set { _ecstaticWin2 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "15000")]
        public int CheerWin3
        {
            get { return _cheerWin3; }
            set { _cheerWin3 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "10000")]
        public int LaughWin4
        {
            get { return _laughWin4; }
            set { _laughWin4 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "5000")]
        public int HappyWin5
        {
            get { return _happyWin5; }
            set { _happyWin5 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "2000")]
        public int AngryWin6
        {
            get { return _angryWin6; }
            set { _angryWin6 = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1500")]
        public int CryWin7
        {
            get { return _cryWin7; }
            set { _cryWin7 = value; }
        }
     
        /// <summary>
        /// Returns the first taunt whose threshold Score strictly exceeds, highest first. With the
        /// schema defaults, a Score of 12000 is not above 50000, 25000 or 15000 but is above 10000,
        /// so the result is Laugh. A Score of exactly 10000 fails that test and gives Happy, and
        /// anything at or below AngryWin6 gives Cry.
        /// </summary>
        public TauntNetworking.Taunts getTaunt()
        {
            if (Score > _tauntWin1)
                return TauntNetworking.Taunts.Taunt;
            else if (Score > _ecstaticWin2)
                return TauntNetworking.Taunts.Ecstatic;
            else if (Score > _cheerWin3)
                return TauntNetworking.Taunts.Cheer;
            else if (Score > _laughWin4)
                return TauntNetworking.Taunts.Laugh;
            else if (Score > _happyWin5)
                return TauntNetworking.Taunts.Happy;
            else if (Score > AngryWin6)
                return TauntNetworking.Taunts.Angry;
            return TauntNetworking.Taunts.Cry;
        }

        // Ignore checking requirements if we in dialog mode, etc
        #region ITickObject Members
        public override void ProcessTick(Move move, float dt)
        {
            // Each guard returns before base.ProcessTick, so requirements are not evaluated on
            // that tick.
            if (PauseManager.Instance.gameLoading)
                return;
            if (PauseManager.Instance.converstionDialog)
                return;

            if (CampaignDialogComponent.TopDialog != null)
                return;
            if (CampaignDialogComponent.LastDialog != null)
                return;

            base.ProcessTick(move, dt);
        }
        #endregion

        public void missionStart()
        {
            if(MultiGlobals.MultiIndex == 0)
                Lordato.Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, TauntNetworking.Taunts.MissionStart);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Base registration has already run at this point, but a non-scene-object owner still
            // fails registration.
            if (!(owner is T2DSceneObject))
            {
                return false;
            }

            // Register so updates get called
            ProcessList.Instance.AddTickCallback(owner, this);
            // missionStart is called each time "GameStarted" is raised while this component is
            // registered.
            EventRouter.Instance.add("GameStarted", new EventRouter.eventDelegate(missionStart));

            return true;
        }

        protected override void _OnUnregister()
        {
            // Mirrors the subscription made in _OnRegister, with a delegate for the same method.
            EventRouter.Instance.remove("GameStarted", new EventRouter.eventDelegate(missionStart));
            base._OnUnregister();
        }
    }
}
