/*
 * Gives the possessed piece a one-shot power that drops a balloon where it stands. When the
 * component registers, it plays one of two voice lines and raises the possession and prompt
 * events. Pressing A then clones BalloonTemplate at the owner's position, spends one of the
 * player's usable powers, counts the balloon in the stats and hands control back through
 * onUnPosses. Outside an active game, A only releases control.
 */
using System.Collections.Generic;
using Lordato.Campaign;
using Lordato.Dialog;
using Lordato.Globals;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Lordato
{
    [TorqueXmlSchemaType]
    public class CassActive : ActiveAbility
    {
        // Per-object data.    
        T2DSceneObject _balloonTemplate;

        [TorqueXmlSchemaType]
        public T2DSceneObject BalloonTemplate
        {
            get { return _balloonTemplate; }
            set { _balloonTemplate = value; }
        }
        
        /// <summary>
        /// The template reference is passed on as it is, so every clone spawns balloons from the
        /// same template.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CassActive cloneObject = obj as CassActive;
            cloneObject.BalloonTemplate = this.BalloonTemplate;
        }

        public override void ProcessTick(Move move, float dt)
        {
            base.ProcessTick(move, dt);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails if the base refuses or the owner is not a scene object, because
            // the balloon is later placed at SceneObject.Position.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            
            if (TorqueUtil.GetFastRandomInt(0, 2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("cass", "Cass 8_1"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("cass", "Cass 9_1"));

            EventRouter.Instance.update(ActiveAbilityPosses);
            EventRouter.Instance.update("CassPrompt");
            return true;
        }

        public override void selectA()
        {
            if (!LordatoGlobals.PlayingGame)
            {
                onUnPosses();

                return;
            }

            LordatoGlobals.Stats.BalloonsCreated++; 
            RequirementComponent.Instance.NumPowersYouCanUse -= 1;

            // The position is set before the clone is registered, so it enters the scene already
            // on the owner's spot.
            T2DSceneObject balloon = _balloonTemplate.Clone() as T2DSceneObject;
            balloon.Position = this.SceneObject.Position;

            TorqueObjectDatabase.Instance.Register(balloon);
            onUnPosses();

            if (TorqueUtil.GetFastRandomInt(0, 2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("cass", "Cass 10_1"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("cass", "Cass 11_1"));
            // Raises the requirement event shared by this and another ability, so a use of either
            // counts.
            EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.CassOrSteveAbility.ToString());
        }

    }
}
