/*
 * Runs a temporary, player-steered ability piece. Registering on a T2DSceneObject takes player 0's
 * control and the BasicController's input routing, and may move the piece onto the red wisp or the
 * origin. Each tick turns the left stick into motion and keeps the piece inside the world limits.
 * B, or the game leaving play, calls onUnPosses, which deletes the piece, returns control to the
 * BasicController's scene object and posts the unpossess event; subclasses add their effect by
 * overriding selectA.
 */
using System.Xml.Serialization;
using Lordato.Globals;
using Lordato.Campaign;
using Lordato.Dialog;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using SaveTheCore;
using StarterGame2D;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class ActiveAbility : TorqueComponent, ITickObject, IPieceControllable
    {
        /// <summary>
        /// Static, so it reflects the latest register or unregister of any ActiveAbility, not of
        /// one instance.
        /// </summary>
        public static bool IsActive = false;

        /// <summary>
        /// Event name posted through EventRouter on unpossess; the possess name below is posted by
        /// subclasses such as SteveActive.
        /// </summary>
        public const string ActiveAbilityUnposses = "ActiveUnposses";

        public const string ActiveAbilityPosses = "ActivePosses";

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public void onPosses() { }

        /// <summary>
        /// The controller drops its reference only if it still points here, and control goes back
        /// to the controller's own object before listeners hear the unpossess event.
        /// </summary>
        public void onUnPosses()
        {
            if (SceneObject != null)
            {
                SceneObject.MarkForDelete = true;
            }

            if (BasicController.Instance.ControlledItem == this)
            {
                BasicController.Instance.ControlledItem = null;
            }

            PlayerManager.Instance.GetPlayer(0).ControlObject = BasicController.Instance.SceneObject;
            EventRouter.Instance.update(ActiveAbilityUnposses);
        }

        public void moveLeft() { }
        public void moveRight() { }
        public void moveUp() { }
        public void moveDown() { }
        public virtual void selectA() { }
        public void selectB()
        {
            onUnPosses();
        }

        public void selectStart() { }
        public void selectSelect() { }
        public void rightTrigger() { }
        public void leftTrigger() { }
        public void rightBumper() { }
        public void leftBumper() { }

        //--------- Sim Functions -------

        public virtual void ProcessTick(Move move, float dt)
        {
            if(SceneObject == null)
            {
                return;
            }

            // Undoes slow motion for stick input: at a scale of 0.5, a dt of 0.016 becomes 0.032;
            // scales at or below 0.01 are left alone. Only the impulse branch below uses dt.
            if (StarterGame2D.Game.Instance.Engine.GameTimeScale > 0.01f)
            {
                dt /= StarterGame2D.Game.Instance.Engine.GameTimeScale;
            }

            if (LordatoGlobals.PlayingGame == false)
            {
                onUnPosses();
                return;
            }

            if (move != null)
            {
                // Setting velocity stops the piece as soon as the stick is released, while
                // PelverenActive accumulates impulses instead. Stick Y is negated so pushing up
                // lowers scene Y.
                if (!(this is PelverenActive))
                {
                    SceneObject.Physics.Velocity = new Vector2(move.Sticks[0].X, -move.Sticks[0].Y) * 150.0f;
                }
                else
                {
                    SceneObject.Physics.ApplyImpulse(new Vector2(move.Sticks[0].X, -move.Sticks[0].Y) * 1000.0f * dt);
                }
            }

            Vector2 pos = SceneObject.Position;
            // The maximum Y is widened by 128, letting pieces travel that far past the usual
            // limit; the position is written back only when clamping changed it.
            pos = Vector2.Clamp(SceneObject.Position, LordatoGlobals.PieceWorldLimitMin,
                LordatoGlobals.PieceWorldLimitMax + new Vector2(0.0f, 128.0f));
            if (SceneObject.Position != pos)
            {
                SceneObject.Position = pos;
            }
        }

        public virtual void InterpolateTick(float k) { }

        //-------Private Functions-------

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!(base._OnRegister(owner) && (owner is T2DSceneObject)))
                return false;

            IsActive = true;

            ProcessList.Instance.AddTickCallback(owner, this);
            PlayerManager.Instance.GetPlayer(0).ControlObject = owner;
            BasicController.Instance.ControlledItem = this;

            // CaptiveZeroActive and JohnActive start at the origin and other abilities on the
            // wisp, and only while a red wisp exists and the requirement component allows
            // destroying a piece.
            if ((ControllablePiece.RedWisp != null) && RequirementComponent.Instance.canDestroyPiece())
            {
                if ((this is CaptiveZeroActive) || (this is JohnActive))
                {
                    SceneObject.Position = Vector2.Zero;
                }
                else
                {
                    SceneObject.Position = ControllablePiece.RedWisp.Position;
                }
            }

            return true;
        }

        protected override void _OnUnregister()
        {
            IsActive = false;
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
