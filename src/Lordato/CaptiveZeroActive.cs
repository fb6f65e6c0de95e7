/*
 * Gives the owner a spin when it registers and then turns gravity in the physics manager along the
 * angle where the player stops it. On registration it gathers the physics bodies of live pieces
 * and cores, sets the owner spinning, plays one of two voice cues and raises the possess and
 * prompt events. selectA keeps the manager's current gravity strength, points gravity along the
 * owner's rotation, stops the spin and hands control back to the BasicController. From then on
 * ProcessTick counts down _lifeTime. When the countdown ends it sets gravity along +Y at the saved
 * strength and deletes the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.FarseerEngine;
using Microsoft.Xna.Framework;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using Lordato.Dialog;
using Lordato.Globals;
using SaveTheCore;
using Lordato.Campaign;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class CaptiveZeroActive : ActiveAbility
    {
        /// <summary>
        /// Filled in _OnRegister with the FSBodyComponent of each non-template scene object that
        /// also carries a ControllablePiece or a CorePieceComponent.
        /// </summary>
        List<FSBodyComponent> _fsBodys = new List<FSBodyComponent>();
        /// <summary>
        /// Seconds left after selectA before gravity is reset and the owner is deleted. It only
        /// counts down while _activated is set.
        /// </summary>
        private float _lifeTime = 1.0f;
        private bool _activated = false;
        private Vector2 _direction = Vector2.Zero;
        /// <summary>
        /// Gravity strength. selectA overwrites it with the manager's current gravity length, so
        /// the final reset keeps that strength. For example, gravity (0,-2.5) gives 2.5, and the
        /// reset sets (0,2.5).
        /// </summary>
        float _power = 2.5f;

        public  override void ProcessTick(Move move, float dt)
        {
            // The owner is pinned at the origin every tick, so only its rotation changes while it
            // spins.
            this.SceneObject.Position = Vector2.Zero;

            if (_activated)
            {
                // With a 1/60 s tick and the default lifetime of 1.0, the reset happens about 60
                // ticks after selectA.
                _lifeTime -= dt;
                if (_lifeTime < 0)
                {
                    T2DSceneObject physmanager = TorqueObjectDatabase.Instance.FindObject("FSManager") as T2DSceneObject;
                    FSPhysicsManagerComponent fsmanager = physmanager.Components.FindComponent<FSPhysicsManagerComponent>();
                    // The reset direction is fixed at (0,1), whatever direction selectA chose.
                    // Only the strength from _power carries over.
                    _direction = new Vector2(0,1);//ZeroAngle
                    fsmanager.Gravity = _direction * _power;
                    // Marking the owner for deletion and removing it from the process list stop
                    // this countdown from running again.
                    SceneObject.MarkForDelete = true;
                    ProcessList.Instance.RemoveObject(SceneObject);
                }
            }
            
            
            base.ProcessTick(move, dt);
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
           
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails unless the base succeeds and the owner is a T2DSceneObject.
            if (!base._OnRegister(owner) ||!(owner is T2DSceneObject))
                return false;

            List<T2DSceneObject> scnLst = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            foreach (T2DSceneObject scn in scnLst)
            {
                // Templates are skipped so that only placed instances contribute bodies.
                if (!scn.IsTemplate)
                {
                    ControllablePiece piece = scn.Components.FindComponent<ControllablePiece>();
                    CorePieceComponent cor = scn.Components.FindComponent<CorePieceComponent>();
                    FSBodyComponent fs = scn.Components.FindComponent<FSBodyComponent>();
                    if (piece != null || cor != null)
                    {
                        if (fs != null)
                        {
                            _fsBodys.Add(fs);
                        }
                    }
                }
            }
            // The spin sets the owner's rotation, and selectA later reads that rotation as the
            // gravity direction.
            SceneObject.Physics.AngularVelocity = 360f;
            // Picks at random between two voice cues. selectA makes the same kind of choice later.
            if(TorqueUtil.GetFastRandomInt(0,2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("zero", "Captive Zero 8"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("zero", "Captive Zero 9"));
            EventRouter.Instance.update(ActiveAbilityPosses);
            EventRouter.Instance.update("ZeroPrompt");
            return true;
        }

        public  override  void selectA()
        {
            // Outside active play the ability only unpossesses. Gravity, stats and the use count
            // are left alone.
            if (!LordatoGlobals.PlayingGame)
            {
                onUnPosses();
                return;
            }
            LordatoGlobals.Stats.GravitySpinner++;
            //get gravity strenth from managercomponent
            T2DSceneObject physmanager = TorqueObjectDatabase.Instance.FindObject("FSManager") as T2DSceneObject;
            FSPhysicsManagerComponent component = physmanager.Components.FindComponent<FSPhysicsManagerComponent>();
            // Only the direction of gravity changes from here on. Its magnitude is read once and
            // stored.
            _power = component.Gravity.Length();
            // Uses up one of the powers still available.
            RequirementComponent.Instance.NumPowersYouCanUse -= 1;
            // The gravity direction is the owner's rotation at the moment of selection.
            _direction = T2DVectorUtil.VectorFromAngle(SceneObject.Rotation);
            _activated = true;
            
            //give initial pulse

            component.Gravity = _direction * _power;
            // Stops the spin so the rotation stays at the chosen angle.
            SceneObject.Physics.AngularVelocity = 0f;
            // Control goes back to the piece stored in ControllablePiece.firstLocatoin, and player
            // 0 is pointed at the BasicController's scene object.
            BasicController.Instance.ControlledItem = ControllablePiece.firstLocatoin;
            PlayerManager.Instance.GetPlayer(0).ControlObject = BasicController.Instance.SceneObject;
            EventRouter.Instance.update(ActiveAbilityUnposses);
            if(TorqueUtil.GetFastRandomInt(0,2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("zero", "Captive Zero 10"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("zero", "Captive Zero 11"));
                
            // Raises the requirement event named after the CaptvZeroAbility enum value.
            EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.CaptvZeroAbility.ToString());
        }
    }
}
