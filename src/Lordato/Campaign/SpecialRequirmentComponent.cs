/*
 * Makes a campaign level's win depend on one extra event. The component subscribes to the event
 * router under the name of its chosen requirement and records when that event fires. Until it has
 * fired, determineWinLose forces a loss. Each tick it waits out loading and dialogs, shows a
 * reminder object once, then hands the tick to the base requirement logic.
 */
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GameUtil;
using Lordato.PauseGUI;

namespace Lordato.Campaign
{
    [TorqueXmlSchemaType]
    public class SpecialRequirmentComponent : RequirementComponent
    {
 
     #region Data members
        /// <summary>
        /// Starts false and only becomes true through requirementEvent; nothing here resets it.
        /// </summary>
        bool _specialRequirementMet;  // note, no set method should be called from here

        public enum Requirement
        {
            PelverenAbility,
            JohnOrSciAbility,
            CassOrSteveAbility,
            CaptvZeroAbility
        }
        /// <summary>
        /// Its ToString text, such as "PelverenAbility", is the event name added on register and
        /// removed on unregister, so it must not change while the component is registered.
        /// </summary>
        Requirement _specialRequirement;

        public Requirement SpecialRequirement
        {
            get { return _specialRequirement; }
            set { _specialRequirement = value; }
        }
        
        // set the stuff in the XML file to invoke correctly
        // requirement messages, or to invoke right instance of
        // this component.
 
        string _requirementReminder;

        public string SpecialRequirementReminder
        {
            get { return _requirementReminder; }
            set { _requirementReminder = value; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Event router handler for the requirement's event; firing it more than once has no
        /// further effect.
        /// </summary>
        public void requirementEvent()
        {
            _specialRequirementMet = true;
        }

        public override void determineWinLose()
        {
            // Without the event the round is lost whatever the base checks would decide.
            if (!_specialRequirementMet)
            {
                doWinLose(false);
                return;
            }

            base.determineWinLose();
        }


        public override void ProcessTick(Move move, float dt)
        {
            //make sure the game has not been paused and no dialog sequence is active
            //if a dialog sequence is active wait till it is finished to compute win/loss
            if (PauseManager.Instance.gameLoading) return;
            if (PauseManager.Instance.converstionDialog) return;
            if (Dialog.CampaignDialogComponent.TopDialog != null) return;
            if (Dialog.CampaignDialogComponent.LastDialog!= null) return;

            // Names of two characters or fewer are ignored, and the name is cleared after the
            // first spawn, so the reminder appears at most once per component.
            if (_requirementReminder != null && _requirementReminder.Length > 2)
            {
                T2DSceneObject guy = TorqueObjectDatabase.Instance.FindObject(_requirementReminder) as T2DSceneObject;

                // A clone is registered rather than the found object, and the added
                // LifetimeComponent with LifeTime 3.0 bounds how long the copy lives.
                T2DSceneObject newGuy = guy.Clone() as T2DSceneObject;

                LifetimeComponent lifetimeComponent = new LifetimeComponent();
                lifetimeComponent.LifeTime = 3.0f;
                newGuy.Components.AddComponent(lifetimeComponent);

                TorqueObjectDatabase.Instance.Register(newGuy);

                _requirementReminder = null;
            }

            base.ProcessTick(move, dt);
        }

        #endregion

        #region TorqueObject
        
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            ProcessList.Instance.AddTickCallback(owner, this);

            EventRouter.Instance.add(_specialRequirement.ToString(), requirementEvent);

            return true;
        }

        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove(_specialRequirement.ToString(), requirementEvent);
           
            base._OnUnregister();
        }

        #endregion
    }
}
